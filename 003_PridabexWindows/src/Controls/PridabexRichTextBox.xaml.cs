/*
 * Wraps a XAML rich text box, txtMensaje, in a user control, passing its tab and spell-check
 * settings through and keeping a separate string Document dependency property. A routed command,
 * bound in the constructor, clears the inner box when invoked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Pridabex.Windows.Controls {
    public partial class PridabexRichTextBox : UserControl {

        /// <summary>
        /// Static, so every instance shares one command object; each constructor binds it to that
        /// instance's own handlers.
        /// </summary>
        public static RoutedCommand DeleteAllContentCommand = new RoutedCommand();

        public static readonly DependencyProperty DocumentProperty =
           DependencyProperty.Register(nameof(Document), typeof(string), typeof(PridabexRichTextBox));

         public PridabexRichTextBox() {
            InitializeComponent();
			
            // Adding the binding to this control's CommandBindings lets the command, when raised
            // from a child element, route up to these handlers.
            var DeleteAllContent = new CommandBinding(DeleteAllContentCommand, ExecutedDeleteAllContentCommand, CanExecuteDeleteAllContentCommand);
            this.CommandBindings.Add(DeleteAllContent);
        }

        private void ExecutedDeleteAllContentCommand(object sender, ExecutedRoutedEventArgs e) {
            var textRange = new System.Windows.Documents.TextRange(
                 // TextPointer to the start of content in the RichTextBox.
                 txtMensaje.Document.ContentStart,
                 // TextPointer to the end of content in the RichTextBox.
                 txtMensaje.Document.ContentEnd
           );

            // The Text property on a TextRange object represents the current 
            // content of the TextRange.
            textRange.Text = "";

        }

        private void CanExecuteDeleteAllContentCommand(object sender, CanExecuteRoutedEventArgs e) {
            // The command is enabled only when the routed source is a Control; any other source
            // disables it.
            if (e.Source is Control) {
                e.CanExecute = true;
            }
            else {
                e.CanExecute = false;
            }

        }

        public string Document {
            get => (string)GetValue(DocumentProperty);
            set => SetValue(DocumentProperty, value);
        }

        public bool AcceptsTab {
            get => txtMensaje.AcceptsTab;
            set => txtMensaje.AcceptsTab = value;
        }

        public bool SpellCheckIsEnabled {
            get => txtMensaje.SpellCheck.IsEnabled;
            set => txtMensaje.SpellCheck.IsEnabled = value;
        }

    }
}
