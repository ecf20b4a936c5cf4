using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Pridabex.Windows.Controls
{
    /// <summary>
    /// A text box with up and down buttons. The arrow keys and the buttons step the value; typed
    /// text is read when Enter is pressed or the box loses focus.
    /// </summary>
    public abstract class UpDownBase : UserControl
    {
        protected readonly TextBox TextBox;

        protected UpDownBase()
        {
            TextBox = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };
            TextBox.LostKeyboardFocus += (s, e) => CommitText(TextBox.Text);

            var up = new RepeatButton { Content = "\u25B2", FontSize = 7, Focusable = false };
            up.Click += (s, e) => StepFromText(1);
            var down = new RepeatButton { Content = "\u25BC", FontSize = 7, Focusable = false };
            down.Click += (s, e) => StepFromText(-1);

            var buttons = new UniformGrid { Rows = 2, Columns = 1 };
            buttons.Children.Add(up);
            buttons.Children.Add(down);
            DockPanel.SetDock(buttons, Dock.Right);

            var panel = new DockPanel();
            panel.Children.Add(buttons);
            panel.Children.Add(TextBox);
            Content = panel;

            // Focus asked of the control itself goes on to the text box.
            Focusable = true;
            IsTabStop = false;
        }

        /// <summary>
        /// Moves the value one step up (1) or down (-1).
        /// </summary>
        protected abstract void Step(int direction);

        /// <summary>
        /// Reads the typed text into the value, or shows the value again if the text is not valid.
        /// </summary>
        protected abstract void CommitText(string text);

        /// <summary>
        /// Text typed but not yet read is taken first, so the step starts from it.
        /// </summary>
        private void StepFromText(int direction)
        {
            CommitText(TextBox.Text);
            Step(direction);
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            if (e.OriginalSource == this)
                TextBox.Focus();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                StepFromText(e.Key == Key.Up ? 1 : -1);
                e.Handled = true;
            }
            else if (e.Key == Key.Enter)
            {
                CommitText(TextBox.Text);
            }
        }
    }
}
