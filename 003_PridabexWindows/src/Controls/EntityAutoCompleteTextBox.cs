/*
 * Wraps a templated AutoCompleteTextBox so that typing searches customers or services, depending
 * on Mode, and exposes the picked entity as the SelectedItem dependency property. OnApplyTemplate
 * finds the inner text box and the detach button, then RegisterObservable subscribes to the box's
 * text changes. After a 400 ms pause, DoSearch queries off the UI thread and posts the results
 * back as the inner box's ItemsSource. A choice in the inner box is copied into SelectedItem,
 * whose change callback updates HasItem, clears the text when the item becomes null and raises the
 * bubbling SelectedItemChanged event. The detach button asks for confirmation before clearing the
 * selection.
 */
using ixsaNex.Pridabex.Data.Entities;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Pridabex.Windows.Controls
{
	public class EntityAutoCompleteTextBox : Control
	{
		/// <summary>
		/// Chooses which search DoSearch runs and which confirmation text the detach button shows;
		/// it defaults to Cliente.
		/// </summary>
		private EntityAutoCompleteTextBoxMode _mode;
        /// <summary>
        /// Current suggestion list; DoSearch replaces it with a new list on the UI thread rather
        /// than filling it from the search thread.
        /// </summary>
        private System.Collections.Generic.List<object> _items;
        /// <summary>
        /// Subscription to the inner box's text changes; every RegisterObservable call disposes and
        /// recreates it, so only one search pipeline is live.
        /// </summary>
        private IDisposable _observableCustomer;
        private AutoCompleteTextBox _textbox;
        private Button _buttonDetach;
        
        public EntityAutoCompleteTextBox()
        {
            _items = new List<Object>();
            _mode = EntityAutoCompleteTextBoxMode.Cliente;
        }

        public EntityAutoCompleteTextBoxMode Mode
        {
            get { return _mode; }
            // Re-subscribes so the new mode applies to the next search. Before the template is
            // applied there is no inner box, so the call only drops any old subscription.
            set { _mode = value; RegisterObservable(); }
        }

        public static readonly DependencyProperty HasItemProperty = DependencyProperty.Register("HasItem", typeof(bool), typeof(EntityAutoCompleteTextBox), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, OnHasItemChanged));
        public bool HasItem
        {
            get { return (bool)GetValue(HasItemProperty); }
            set { SetValue(HasItemProperty, value); }
        }
        private static void OnHasItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            // Only a change to false acts: the inner text is cleared so no name is left showing
            // for an entity that is gone.
            if ((bool)args.NewValue==false)
            {
                var item = d as EntityAutoCompleteTextBox;
                if (item!=null && item._textbox != null)
                    item._textbox.Text = string.Empty;
            }
        }

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(EntityAutoCompleteTextBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, OnSelectedItemChanged));

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            var backingList = new List<object>();

            SelectionChangedEventArgs eventArgs;
            // The new value wins. A change from A to B reports B as added and leaves removed
            // empty; only a change to null reports the old item as removed; null to null reports
            // nothing.
            if (args.NewValue != null)
            {
                var addedItems = new List<object>();
                addedItems.Add(args.NewValue);

                eventArgs = new SelectionChangedEventArgs(
                    SelectedItemChangedEvent,
                    addedItems,
                    backingList);
            }
            else if (args.OldValue != null)
            {
                var removedItems = new List<object>();
                removedItems.Add(args.OldValue);

                eventArgs = new SelectionChangedEventArgs(
                    SelectedItemChangedEvent,
                    backingList,
                    removedItems);
            }
            else
            {
                eventArgs = new SelectionChangedEventArgs(
                    SelectedItemChangedEvent,
                    backingList,
                    backingList);
            }

            // Clearing the inner text on null keeps the box from showing a stale name, whether the
            // clear came from Reset, the detach button or a binding.
            if (args.NewValue == null && (d as EntityAutoCompleteTextBox)._textbox != null)
                (d as EntityAutoCompleteTextBox)._textbox.Text = string.Empty;

            (d as EntityAutoCompleteTextBox).OnSelectedItemChanged(eventArgs);
        }

        protected virtual void OnSelectedItemChanged(SelectionChangedEventArgs args)
        {
            // HasItem follows SelectedItem here, so its own callback also clears the text whenever
            // the selection becomes null.
            HasItem = SelectedItem != null;
            RaiseEvent(args);
        }

        public static readonly RoutedEvent SelectedItemChangedEvent = EventManager.RegisterRoutedEvent("SelectedItemChanged", RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(EntityAutoCompleteTextBox));

        public event SelectionChangedEventHandler SelectedItemChanged
        {
            add { AddHandler(SelectedItemChangedEvent, value); }
            remove { RemoveHandler(SelectedItemChangedEvent, value); }
        }

        public void Reset()
        {
            SelectedItem = null;
            HasItem = SelectedItem != null;

            if (_textbox != null)
                _textbox.Text = string.Empty;
        }
        
        static EntityAutoCompleteTextBox()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(EntityAutoCompleteTextBox), new FrameworkPropertyMetadata(typeof(EntityAutoCompleteTextBox)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Missing template parts leave these fields null, and the control then runs without
            // searching or without the detach button.
            _textbox = this.Template.FindName("PART_AutoTextBox", this) as AutoCompleteTextBox;
            _buttonDetach = this.Template.FindName("PART_Button", this) as Button;

            if (_textbox != null)
            {
                RegisterObservable();
            }
            if (_buttonDetach != null)
                _buttonDetach.Click += _buttonDetach_Click;
        }

        private void _buttonDetach_Click(object sender, RoutedEventArgs e)
        {
            string msg = string.Empty;
            switch (this.Mode)
            {
                case EntityAutoCompleteTextBoxMode.Cliente:
                    msg = "¿Desea desvincular este cliente?";
                    break;
                case EntityAutoCompleteTextBoxMode.Servicio:
                    msg = "¿Desea desvincular este servicio?";
                    break;
                default:
                    msg = "¿Desea desvincular este elemento?";
                    break;
            }
            // The item is dropped only on Yes; clearing SelectedItem also runs the change
            // callback, which sets HasItem to false and raises SelectedItemChanged.
            if (MessageBoxPridaBex.Show(msg, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.MessageBoxResult.Yes)
            {
                _textbox.Text = string.Empty;
                SelectedItem = null;
            }
        }
        private void RegisterObservable()
        {
            // Starts by dropping any earlier subscription. The error handler below discards
            // exceptions, and under Rx rules an error also ends the pipeline, so searches stop
            // until this method runs again.
            if (_observableCustomer != null)
            {
                _observableCustomer.Dispose();
                _observableCustomer = null;
            }

            if (_textbox == null)
                return;

            // Typing while a suggestion is selected is ignored. Any other change clears the old
            // suggestions at once. A search runs only when the trimmed text has at least 3
            // characters and typing has paused for 400 ms.
            _observableCustomer = Observable.FromEventPattern<TextChangedEventArgs>(_textbox, "TextChanged")
                                    .Where(e => this._textbox.SelectedItem == null)
                                    .Select(e => _textbox.Text)
                                    .Do(s =>
                                        {
                                            // Runs on the UI thread as each change arrives, so old
                                            // suggestions vanish at once, before the throttled
                                            // search fires later on a timer thread.
                                            _items.Clear();
                                            _textbox.ItemsSource=null;
                                        })
                                    .Where(t => t.Trim().Length > 2)
                                    .Throttle(TimeSpan.FromMilliseconds(400))
                                    .Subscribe(
                                        this.DoSearch,
                                        ex => { }
                                        );

            // Removing before adding keeps a single handler, even though this method runs on each
            // Mode change and each template application.
            _textbox.SelectedItemChanged -= _textbox_SelectedItemChanged;
            _textbox.SelectedItemChanged += _textbox_SelectedItemChanged;
        }
        
        private void DoSearch(string term)
        {
            var results = new List<object>();
            switch (Mode)
            {
                case EntityAutoCompleteTextBoxMode.Cliente:
                    // Passes the term and 10 to SearchCliente and drops entries whose ClienteID
                    // IsClienteVarios accepts, so the list can hold fewer entries than returned.
                    foreach (var eachItem in Service.Venta.SearchCliente(term, 10))
                    {
                        if (!Source.Base.Const.IsClienteVarios(eachItem.ClienteID))
                            results.Add(eachItem);
                    }
                    break;
                case EntityAutoCompleteTextBoxMode.Servicio:
                    foreach (var eachItem in Service.Catalogo.SearchServicio(null, term, string.Empty, string.Empty, string.Empty, null, null))
                        results.Add(eachItem);
                    break;
            }

            // DoSearch runs on the Throttle timer thread, so the results are posted to the inner
            // box's dispatcher. A Mode without a case here posts an empty list.
            _textbox.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _items = results;
                            _textbox.ItemsSource = System.Windows.Data.CollectionViewSource.GetDefaultView(_items); ;
                        }));
        }
        private void _textbox_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Copying the inner choice into SelectedItem runs OnSelectedItemChanged, so the outer
            // control reports every inner selection change.
            SelectedItem = _textbox.SelectedItem;
        }

    }
}
