/*
 * A color-picker control that shows SelectedColor as the fill of recContent and edits it through
 * the context menu attached to b. A left mouse-button release on b opens that menu below b. When
 * the menu opens, AllowNoColor and AllowAlfaSideBar are copied onto cp. When it closes,
 * cp.CustomColor is written back to SelectedColor if it differs. Each SelectedColor change
 * repaints recContent and raises the bubbling SelectedColorChanged routed event, and
 * _isContexMenuOpened links the open, close and click handlers.
 */
namespace Pridabex.Windows.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;

    public partial class CustomColorPicker : UserControl
    {
        /// <summary>
        /// True from the menu's Opened event to its Closed event, so a mouse-up on b in that span
        /// does not try to open the menu again.
        /// </summary>
        private bool _isContexMenuOpened;

        /// <summary>
        /// Defaults to gray, binds two-way, and pushes to the binding source on each change;
        /// OnSelectedColorChanged runs whenever the value actually changes.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register(
                "SelectedColor",
                typeof(Color),
                typeof(CustomColorPicker),
                new FrameworkPropertyMetadata(Colors.Gray, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged, null, false, UpdateSourceTrigger.PropertyChanged));

        /// <summary>
        /// Read only in ContextMenuOpened, so a change while the menu is open takes effect on the
        /// next opening.
        /// </summary>
        public static readonly DependencyProperty AllowNoColorProperty =
            DependencyProperty.Register("AllowNoColor", typeof(bool), typeof(CustomColorPicker), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty AllowAlfaSideBarProperty = DependencyProperty.Register(
            "AllowAlfaSideBar", typeof(bool), typeof(CustomColorPicker), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Bubbles, so handlers on ancestor elements also receive it.
        /// </summary>
        public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent(
                                                                           "SelectedColorChanged",
                                                                           RoutingStrategy.Bubble,
                                                                           typeof(RoutedPropertyChangedEventHandler<Color>),
                                                                           typeof(CustomColorPicker));

        public CustomColorPicker()
        {
            InitializeComponent();
            // These subscriptions rely on InitializeComponent having created b and its
            // ContextMenu.
            this.b.ContextMenu.Closed += ContextMenuClosed;
            this.b.ContextMenu.Opened += ContextMenuOpened;
            this.b.PreviewMouseLeftButtonUp += BPreviewMouseLeftButtonUp;
        }

        public Color SelectedColor
        {
            get => (Color)this.GetValue(SelectedColorProperty);
            set => this.SetValue(SelectedColorProperty, value);
        }

        public bool AllowNoColor
        {
            get => (bool)this.GetValue(AllowNoColorProperty);
            set => this.SetValue(AllowNoColorProperty, value);
        }

        public bool AllowAlfaSideBar
        {
            get => (bool)this.GetValue(AllowAlfaSideBarProperty);
            set => this.SetValue(AllowAlfaSideBarProperty, value);
        }

        public event RoutedPropertyChangedEventHandler<Color> SelectedColorChanged
        {
            add => this.AddHandler(SelectedColorChangedEvent, value);
            remove => this.RemoveHandler(SelectedColorChangedEvent, value);
        }

        /// <summary>
        /// Static property callback that wraps the old and new colors in routed event args and
        /// hands them to the instance virtual method.
        /// </summary>
        private static void OnSelectedColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (!(obj is CustomColorPicker customColorPicker))
            {
                return;
            }

            var oldColor = (Color)args.OldValue;
            var newColor = (Color)args.NewValue;
            var evArgs = new RoutedPropertyChangedEventArgs<Color>(oldColor, newColor, SelectedColorChangedEvent);
            customColorPicker.OnSelectedColorChanged(evArgs);
        }

        /// <summary>
        /// recContent is repainted before the event is raised, so handlers already see the new
        /// color in the swatch.
        /// </summary>
        protected virtual void OnSelectedColorChanged(RoutedPropertyChangedEventArgs<Color> args)
        {
            this.recContent.Fill = new SolidColorBrush(args.NewValue);
            this.RaiseEvent(args);
        }

        private void ContextMenuOpened(object sender, RoutedEventArgs e)
        {
            this._isContexMenuOpened = true;

            this.cp.AllowNoColor = this.AllowNoColor;
            this.cp.AllowAlfaSideBar = this.AllowAlfaSideBar;
        }

        private void ContextMenuClosed(object sender, RoutedEventArgs e)
        {
            // Writes back only if the menu has not been reopened and the color changed; closing
            // without picking leaves SelectedColor untouched and raises no event.
            if (!this.b.ContextMenu.IsOpen && this.cp.CustomColor != this.SelectedColor)
            {
                this.SelectedColor = this.cp.CustomColor;
            }

            // Cleared after the write-back, so clicks on b can open the menu again.
            this._isContexMenuOpened = false;
        }

        private void BPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens only when the menu exists, is closed, and the flag shows no open session.
            if (!this._isContexMenuOpened && this.b.ContextMenu != null && !this.b.ContextMenu.IsOpen)
            {
                // Placement is set on the menu and through ContextMenuService so it appears
                // directly below b.
                this.b.ContextMenu.PlacementTarget = this.b;
                this.b.ContextMenu.Placement = PlacementMode.Bottom;
                ContextMenuService.SetPlacement(this.b, PlacementMode.Bottom);
                this.b.ContextMenu.IsOpen = true;
            }
        }
    }
}
