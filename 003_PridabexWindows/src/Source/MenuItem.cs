/*
 * Immutable menu entry pairing a caption and icon with the controller type to open. A null
 * controller is allowed and is used for the cloud entry.
 */
using System;
using System.Windows.Media;

namespace Pridabex.Windows.Source
{
    class MenuItem
    {
        private Type _controller;
        private ImageSource _source;
        private string _caption;

        public Type Controller { get { return _controller; } }
        public ImageSource Source { get { return _source; } }
        public string Caption { get { return _caption; } }

        internal MenuItem(string caption, ImageSource source, Type controller)
        {
            _caption = caption;
            _source = source;
            _controller = controller;
        }
    }
}
