/*
 * Event data recording a move from one EditBaseControllerState to another, exposed read-only.
 */
using System;

namespace Pridabex.Windows.Source
{
    internal class EditBaseControllerStateChangedEventArgs : EventArgs
    {
        EditBaseControllerState _newState;
        EditBaseControllerState _oldState;

        /// <summary>
        /// The new state comes first and the old one second, so swapping the arguments at a call
        /// site would silently reverse the reported transition.
        /// </summary>
        public EditBaseControllerStateChangedEventArgs(EditBaseControllerState newState, EditBaseControllerState oldState)
        {
            _newState = newState;
            _oldState = oldState;
        }

        public EditBaseControllerState NewState
        {
            get
            {
                return _newState;
            }
        }

        public EditBaseControllerState OldState
        {
            get
            {
                return _oldState;
            }
        }
    }
}
