using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Pridabex.Windows.Controls
{
    /// <summary>
    /// Lógica de interacción para TecladoAlfaNumerico.xaml
    /// </summary>
    public partial class TecladoAlfaNumerico : UserControl
    {
        public TecladoAlfaNumerico()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Takes plain EventArgs so it can be attached from XAML to several buttons. It uses
        /// OriginalSource so a handler placed on a container still finds the exact button that was
        /// pressed. Events from anything other than a Button are ignored.
        /// </summary>
        public void NumericButton_Click(object sender, EventArgs e)
        {
            var eve = e as RoutedEventArgs;
            if (eve == null)
                return;
            var button = eve.OriginalSource as Button;
            if (button == null)
                return;

            var textBox = default(TextBox);
            switch (button.Content.ToString())
            {
                case "1": SendTexto("1"); break;
                case "2": SendTexto("2"); break;
                case "3": SendTexto("3"); break;
                case "4": SendTexto("4"); break;
                case "5": SendTexto("5"); break;
                case "6": SendTexto("6"); break;
                case "7": SendTexto("7"); break;
                case "8": SendTexto("8"); break;
                case "9": SendTexto("9"); break;
                case "0": SendTexto("0"); break;
                case ".": SendTexto("."); break;
                case ",": SendTexto(","); break;
                case "-": SendTexto("-"); break;
                case "A": SendTexto("A"); break;
                case "B": SendTexto("B"); break;
                case "C": SendTexto("C"); break;
                case "D": SendTexto("D"); break;
                case "E": SendTexto("E"); break;
                case "F": SendTexto("F"); break;
                case "G": SendTexto("G"); break;
                case "H": SendTexto("H"); break;
                case "I": SendTexto("I"); break;
                case "J": SendTexto("J"); break;
                case "K": SendTexto("K"); break;
                case "L": SendTexto("L"); break;
                case "M": SendTexto("M"); break;
                case "N": SendTexto("N"); break;
                case "Ñ": SendTexto("Ñ"); break;
                case "O": SendTexto("O"); break;
                case "P": SendTexto("P"); break;
                case "Q": SendTexto("Q"); break;
                case "R": SendTexto("R"); break;
                case "S": SendTexto("S"); break;
                case "T": SendTexto("T"); break;
                case "U": SendTexto("U"); break;
                case "V": SendTexto("V"); break;
                case "W": SendTexto("W"); break;
                case "X": SendTexto("X"); break;
                case "Y": SendTexto("Y"); break;
                case "Z": SendTexto("Z"); break;
                // A button with empty content is treated as the space bar.
                case "": SendTexto(" "); break;
                case "Todo":
                    textBox = GetValue(TargetUIElementProperty) as TextBox;
                    if (textBox == null)
                        break;
                    textBox.Text = string.Empty;
                    break;
                // For "abc", the caret is placed at index 2 with no selection, so the Delete key
                // acts on the last character. For a non-TextBox target the caret is not moved, but
                // the key is still sent.
                case "Borrar":
                    textBox = GetValue(TargetUIElementProperty) as TextBox;
                    if(textBox != null && textBox.Text.Length > 0)
                    {
                        textBox.SelectionStart = textBox.Text.Length - 1;
                        textBox.SelectionLength = 0;
                    }
                    SendKey(Key.Delete);
                    break;
            }
        }

        /// <summary>
        /// StartComposition delivers the text as TextInput to the target, the same path typed
        /// characters take, so the target handles it as if the key were typed.
        /// </summary>
        private void SendTexto(string texto)
        {
            var target = GetValue(TargetUIElementProperty) as UIElement;
            if (target == null)
                return;

            TextCompositionManager.StartComposition(new TextComposition(InputManager.Current, target, texto));
        }

        /// <summary>
        /// Raises only a KeyDown (no KeyUp) with timestamp 0, and it is raised directly on the
        /// target rather than through the input manager.
        /// </summary>
        private void SendKey(Key key)
        {
            var target = GetValue(TargetUIElementProperty) as UIElement;
            if (target == null)
                return;

            var down = new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, key) { RoutedEvent = Keyboard.KeyDownEvent };
            down.Source = target;
            target.RaiseEvent(down);
        }

        public UIElement TargetUIElement
        {
            get { return (UIElement)GetValue(TargetUIElementProperty); }
            set { SetValue(TargetUIElementProperty, value); }
        }
        /// <summary>
        /// The metadata registers a change callback, so each new target raises
        /// TargetUIElementChanged.
        /// </summary>
        public static readonly DependencyProperty TargetUIElementProperty =
            DependencyProperty.Register(
                "TargetUIElement",
                typeof(UIElement),
                typeof(TecladoAlfaNumerico),
                new FrameworkPropertyMetadata(OnTargetUIElementChanged));

        /// <summary>
        /// Static callback from the property system. It packs the old and new values into
        /// routed-event arguments and passes them to the instance's overridable handler.
        /// </summary>
        private static void OnTargetUIElementChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var teclado = obj as TecladoAlfaNumerico;
            if (teclado == null)
                return;

            var oldValue = args.OldValue as UIElement;
            var newValue = args.NewValue as UIElement;
            var eventArgs = new RoutedPropertyChangedEventArgs<UIElement>(oldValue, newValue, TargetUIElementChangedEvent);
            teclado.OnTargetUIElementChanged(eventArgs);
        }

        /// <summary>
        /// Derived keyboards can override this to react to a target change. The base version just
        /// raises the routed event.
        /// </summary>
        protected virtual void OnTargetUIElementChanged(RoutedPropertyChangedEventArgs<UIElement> args)
        {
            RaiseEvent(args);
        }

        public event RoutedPropertyChangedEventHandler<UIElement> TargetUIElementChanged
        {
            add { AddHandler(TargetUIElementChangedEvent, value); }
            remove { RemoveHandler(TargetUIElementChangedEvent, value); }
        }

        /// <summary>
        /// Bubble routing lets a parent of the keyboard handle target changes without subscribing
        /// to the keyboard itself.
        /// </summary>
        public static readonly RoutedEvent TargetUIElementChangedEvent = EventManager.RegisterRoutedEvent(
            "TargetUIElementChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<UIElement>), typeof(TecladoAlfaNumerico));
    }
}
