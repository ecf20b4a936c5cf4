/*
 * Shows a custom modal-style message box that reproduces the static Show API of a standard message
 * box, using Windows Forms button and icon enums and returning a WPF MessageBoxResult. Show stores
 * the chosen buttons and icon in static fields, builds a window, reveals the matching image and
 * buttons, and calls CustomShowDialog. The click handlers, Enter and Escape then set
 * _messageBoxResult according to the stored button set and close the window. Show then returns
 * Result. The window also scales its content proportionally when resized.
 */
using Pridabex.Windows.Source;

namespace Pridabex.Windows {
    
    
    /// <summary>
    /// MessageBoxPridaBex
    /// </summary>
    public partial class MessageBoxPridaBex : System.Windows.Window {
        
        /// <summary>
        /// Static, so it is shared by every instance; each Show call overwrites it before building
        /// its window.
        /// </summary>
        private static System.Windows.Forms.MessageBoxIcon _messageBoxIcon;
        
        /// <summary>
        /// Static and read by every click and key handler, so a window's results follow the most
        /// recent Show call rather than its own creation.
        /// </summary>
        private static System.Windows.Forms.MessageBoxButtons _messageBoxButtons;
        
        /// <summary>
        /// Captured right after InitializeComponent, so it holds the size set in markup and serves
        /// as the 1:1 reference for scaling.
        /// </summary>
        private readonly double _originalHeight;
        
        private readonly double _originalWidth;
        
        /// <summary>
        /// Starts as the enum default, MessageBoxResult.None, and stays that way if the window
        /// closes by Escape or by a button its button set does not map.
        /// </summary>
        private System.Windows.MessageBoxResult _messageBoxResult;
        
        public MessageBoxPridaBex() {
            this.InitializeComponent();
            this.PreviewKeyDown += HandleEsc;
            _originalWidth = this.Width;
            _originalHeight = this.Height;
        }
        
        public System.Windows.MessageBoxResult Result {
            get {
                return _messageBoxResult;
            }
        }
        
        private void LayoutRoot_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e) {
            // Scales by the ratio of the current size to the original; a window designed 400 wide
            // and resized to 600 gives xRatio 1.5, and width and height scale independently.
            double xRatio = ActualWidth / _originalWidth;
            double yRatio = ActualHeight / _originalHeight;
            System.Windows.Media.ScaleTransform myScaleTransform = new System.Windows.Media.ScaleTransform(xRatio, yRatio);
            LayoutRoot.LayoutTransform = myScaleTransform;
        }
        
        public static System.Windows.MessageBoxResult Show(string messageBoxText, string title) {
            // Defaults to a single OK button with the Exclamation icon.
            return Show(messageBoxText, title, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
        }
        
        public static System.Windows.MessageBoxResult Show(string messageBoxText, string title, System.Windows.Forms.MessageBoxIcon messageBoxIcon) {
            return Show(messageBoxText, title, System.Windows.Forms.MessageBoxButtons.OK, messageBoxIcon);
        }
        
        public static System.Windows.MessageBoxResult Show(string messageBoxText, string title, System.Windows.Forms.MessageBoxButtons messageBoxButtons) {
            return Show(messageBoxText, title, messageBoxButtons, System.Windows.Forms.MessageBoxIcon.Exclamation);
        }
        
        public static System.Windows.MessageBoxResult Show(string messageBoxText, string title, System.Windows.Forms.MessageBoxButtons messageBoxButtons, System.Windows.Forms.MessageBoxIcon messageBoxIcon) {
            _messageBoxIcon = messageBoxIcon;
            _messageBoxButtons = messageBoxButtons;
            MessageBoxPridaBex messageBox = new MessageBoxPridaBex() {
                lblTitle = {
                    Content = title
                },
                lblMessage = {
                    Text = messageBoxText
                }};
            // Information, Warning, Error and Stop are aliases of Asterisk, Exclamation, Hand and
            // Hand, so they land in these cases; None or any other value leaves every image
            // hidden.
            switch (_messageBoxIcon) {
                case System.Windows.Forms.MessageBoxIcon.Asterisk:
                    messageBox.imgInformation.Visibility = System.Windows.Visibility.Visible;
                    break;
                case System.Windows.Forms.MessageBoxIcon.Exclamation:
                    messageBox.imgAlert.Visibility = System.Windows.Visibility.Visible;
                    break;
                case System.Windows.Forms.MessageBoxIcon.Hand:
                    messageBox.imgError.Visibility = System.Windows.Visibility.Visible;
                    break;
                case System.Windows.Forms.MessageBoxIcon.Question:
                    messageBox.imgQuestion.Visibility = System.Windows.Visibility.Visible;
                    break;
            }
            // Right margins of 14, 83 and 153 line the visible buttons up from the right edge,
            // with the cancel-side button outermost; RetryCancel and AbortRetryIgnore match no
            // case and show no buttons.
            switch (messageBoxButtons) {
                case System.Windows.Forms.MessageBoxButtons.OK:
                    messageBox.btnAccept.Margin = new System.Windows.Thickness(0, 0, 14, 12);
                    messageBox.btnAccept.Visibility = System.Windows.Visibility.Visible;
                    break;
                case System.Windows.Forms.MessageBoxButtons.OKCancel:
                    messageBox.btnCancel.Margin = new System.Windows.Thickness(0, 0, 14, 12);
                    messageBox.btnCancel.Visibility = System.Windows.Visibility.Visible;
                    messageBox.btnAccept.Margin = new System.Windows.Thickness(0, 0, 83, 12);
                    messageBox.btnAccept.Visibility = System.Windows.Visibility.Visible;
                    break;
                case System.Windows.Forms.MessageBoxButtons.YesNo:
                    messageBox.btnReject.Margin = new System.Windows.Thickness(0, 0, 14, 12);
                    messageBox.btnReject.Visibility = System.Windows.Visibility.Visible;
                    messageBox.btnAccept.Margin = new System.Windows.Thickness(0, 0, 83, 12);
                    messageBox.btnAccept.Visibility = System.Windows.Visibility.Visible;
                    break;
                case System.Windows.Forms.MessageBoxButtons.YesNoCancel:
                    messageBox.btnCancel.Margin = new System.Windows.Thickness(0, 0, 14, 12);
                    messageBox.btnCancel.Visibility = System.Windows.Visibility.Visible;
                    messageBox.btnReject.Margin = new System.Windows.Thickness(0, 0, 83, 12);
                    messageBox.btnReject.Visibility = System.Windows.Visibility.Visible;
                    messageBox.btnAccept.Margin = new System.Windows.Thickness(0, 0, 153, 12);
                    messageBox.btnAccept.Visibility = System.Windows.Visibility.Visible;
                    break;
            }
            // The result is read only after CustomShowDialog returns, by which time a handler has
            // set it or left it at None.
            messageBox.CustomShowDialog();
            return messageBox.Result;
        }
        
        /// <summary>
        /// Enter acts like pressing the accept button for the current button set; any other key,
        /// Escape included, falls through untouched so HandleEsc can still see it.
        /// </summary>
        protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e) {
            if ((e.Key != System.Windows.Input.Key.Return)) {
                return;
            }
            switch (_messageBoxButtons) {
                case System.Windows.Forms.MessageBoxButtons.OK:
                    _messageBoxResult = System.Windows.MessageBoxResult.OK;
                    break;
                case System.Windows.Forms.MessageBoxButtons.OKCancel:
                    _messageBoxResult = System.Windows.MessageBoxResult.OK;
                    break;
                case System.Windows.Forms.MessageBoxButtons.YesNo:
                    _messageBoxResult = System.Windows.MessageBoxResult.Yes;
                    break;
                case System.Windows.Forms.MessageBoxButtons.YesNoCancel:
                    _messageBoxResult = System.Windows.MessageBoxResult.Yes;
                    break;
            }
            // Marking Enter handled keeps it from reaching later handlers that skip handled
            // events, such as a focused button reacting to the same key.
            e.Handled = true;
            this.Close();
        }
        
        private void btnAccept_Click(object sender, System.Windows.RoutedEventArgs e) {
            // Maps the accept button to OK for OK-style sets and Yes for Yes/No sets; other sets
            // leave the result unchanged.
            switch (_messageBoxButtons) {
                case System.Windows.Forms.MessageBoxButtons.OK:
                    _messageBoxResult = System.Windows.MessageBoxResult.OK;
                    break;
                case System.Windows.Forms.MessageBoxButtons.OKCancel:
                    _messageBoxResult = System.Windows.MessageBoxResult.OK;
                    break;
                case System.Windows.Forms.MessageBoxButtons.YesNo:
                    _messageBoxResult = System.Windows.MessageBoxResult.Yes;
                    break;
                case System.Windows.Forms.MessageBoxButtons.YesNoCancel:
                    _messageBoxResult = System.Windows.MessageBoxResult.Yes;
                    break;
            }
            this.Close();
        }
        
        private void btnReject_Click(object sender, System.Windows.RoutedEventArgs e) {
            // Only the Yes/No sets give No; with any other set the window closes with the result
            // left as it was.
            switch (_messageBoxButtons) {
                case System.Windows.Forms.MessageBoxButtons.YesNoCancel:
                    _messageBoxResult = System.Windows.MessageBoxResult.No;
                    break;
                case System.Windows.Forms.MessageBoxButtons.YesNo:
                    _messageBoxResult = System.Windows.MessageBoxResult.No;
                    break;
            }
            this.Close();
        }
        
        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e) {
            // Cancel is recorded only for sets that include it; elsewhere closing leaves the
            // result at its current value.
            switch (_messageBoxButtons) {
                case System.Windows.Forms.MessageBoxButtons.OKCancel:
                    _messageBoxResult = System.Windows.MessageBoxResult.Cancel;
                    break;
                case System.Windows.Forms.MessageBoxButtons.YesNoCancel:
                    _messageBoxResult = System.Windows.MessageBoxResult.Cancel;
                    break;
            }
            this.Close();
        }
        
        /// <summary>
        /// Escape closes without assigning a result, so Show returns None unless a result was
        /// already set.
        /// </summary>
        private void HandleEsc(object sender, System.Windows.Input.KeyEventArgs e) {
            if ((e.Key == System.Windows.Input.Key.Escape)) {
                this.Close();
            }
        }
    }
}
