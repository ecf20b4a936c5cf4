using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Pridabex.Windows.Controls
{
    /// <summary>
    /// A text box that refuses any keystroke or paste whose resulting text fails IsValidText.
    /// </summary>
    public abstract class NumericTextBoxBase : TextBox
    {
        protected NumericTextBoxBase()
        {
            DataObject.AddPastingHandler(this, OnPasting);
        }

        protected abstract bool IsValidText(string text);

        /// <summary>
        /// The text the box would hold if the selection were replaced by the input.
        /// </summary>
        private string ProposedText(string input)
        {
            return Text.Remove(SelectionStart, SelectionLength).Insert(SelectionStart, input);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            e.Handled = !IsValidText(ProposedText(e.Text));
            base.OnPreviewTextInput(e);
        }

        /// <summary>
        /// A space raises no text input, so it is refused here.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Space)
                e.Handled = true;
            base.OnPreviewKeyDown(e);
        }

        private void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            var text = e.DataObject.GetData(typeof(string)) as string;
            if (text == null || !IsValidText(ProposedText(text)))
                e.CancelCommand();
        }
    }
}
