// Stand-in for Telerik UI for WPF: RadTileView and RadTileViewItem, on ItemsControl and
// HeaderedContentControl. Double-clicking a tile's header maximizes it (the others are minimized) and
// double-clicking it again restores them all; each change of state raises TileStateChanged.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    public enum TileViewItemState
    {
        Restored,
        Maximized,
        Minimized
    }

    public class RadTileView : ItemsControl
    {
        public static readonly RoutedEvent TileStateChangedEvent = EventManager.RegisterRoutedEvent(
            "TileStateChanged", RoutingStrategy.Bubble, typeof(EventHandler<RadRoutedEventArgs>), typeof(RadTileView));

        public event EventHandler<RadRoutedEventArgs> TileStateChanged
        {
            add { AddHandler(TileStateChangedEvent, value); }
            remove { RemoveHandler(TileStateChangedEvent, value); }
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadTileViewItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadTileViewItem();
        }

        internal void ToggleMaximized(RadTileViewItem tile)
        {
            bool maximize = tile.TileState != TileViewItemState.Maximized;
            foreach (object item in Items)
            {
                var other = ItemContainerGenerator.ContainerFromItem(item) as RadTileViewItem;
                if (other != null && other != tile)
                {
                    other.TileState = maximize ? TileViewItemState.Minimized : TileViewItemState.Restored;
                }
            }
            tile.TileState = maximize ? TileViewItemState.Maximized : TileViewItemState.Restored;
        }
    }

    public class RadTileViewItem : HeaderedContentControl
    {
        public static readonly DependencyProperty TileStateProperty = DependencyProperty.Register(
            "TileState", typeof(TileViewItemState), typeof(RadTileViewItem),
            new PropertyMetadata(TileViewItemState.Restored, OnTileStateChanged));

        public TileViewItemState TileState
        {
            get { return (TileViewItemState)GetValue(TileStateProperty); }
            set { SetValue(TileStateProperty, value); }
        }

        private static void OnTileStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tile = (RadTileViewItem)d;
            tile.RaiseEvent(new RadRoutedEventArgs(RadTileView.TileStateChangedEvent, tile));
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            // Only the header toggles; double-clicks inside the content belong to the content.
            var content = Content as UIElement;
            if (content != null && content.IsMouseOver)
            {
                return;
            }
            var owner = ItemsControl.ItemsControlFromItemContainer(this) as RadTileView;
            if (owner != null)
            {
                owner.ToggleMaximized(this);
            }
        }
    }

    public enum FluidContentControlState
    {
        Small,
        Normal,
        Large
    }

    /// <summary>
    /// Content control whose State follows the size of the tile that holds it.
    /// </summary>
    public class RadFluidContentControl : ContentControl
    {
        /// <summary>
        /// The stub never changes State, so it stays Normal unless set, whereas Telerik's
        /// RadFluidContentControl switches it between Small, Normal and Large as its size crosses
        /// its thresholds.
        /// </summary>
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register(
            "State", typeof(FluidContentControlState), typeof(RadFluidContentControl),
            new PropertyMetadata(FluidContentControlState.Normal));

        public FluidContentControlState State
        {
            get { return (FluidContentControlState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }
    }
}
