/*
 * Carries a cancellable save notification with a read-only Adding flag fixed at construction;
 * handlers can set the inherited Cancel.
 */
using System.ComponentModel;

namespace Pridabex.Windows.Source
{
    internal class EditBaseControllerSaveEventArgs : CancelEventArgs
    {
        private bool _adding;

        public EditBaseControllerSaveEventArgs(bool cancel, bool adding)
            : base(cancel)
        {
            _adding = adding;
        }

        public bool Adding
        {
            get
            {
                return _adding;
            }
        }
    }
}
