/*
 * Cancellable event data carrying the WPF Control involved in an update; the control is fixed at
 * construction, and handlers may set Cancel.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace Pridabex.Windows.Source
{
    internal class EditBaseControllerUpdateEventArgs : CancelEventArgs
    {
        Control _control;

        public EditBaseControllerUpdateEventArgs(bool cancel, Control control)
            : base(cancel)
        {
            _control = control;
        }

        public Control Control
        {
            get
            {
                return _control;
            }
        }
    }
}
