/*
 * Window that binds a CampaignSelectorClientesViewModel built from a campaign key, customer rows,
 * selectors and a delete flag, and refuses to close while the view model reports IsAdding. A
 * StyleSelector gives each SelectorParameter in lbParameters a style looked up by its Tipo.
 */
using System.Collections.Generic;
using System.ComponentModel;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;

using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.ViewModel;
using Pridabex.Windows.Extensions;
using Pridabex.API.Common.Marketing;
using Pridabex.API.Common.Marketing.DTO;
using NLog;
using System.Data.SqlTypes;

namespace Pridabex.Windows
{
    /// <summary>
    /// Interaction logic for CampaignSelectorClientes.xaml
    /// </summary>
    public partial class CampaignSelectorClientes : Window
    {
        #region fields

        private readonly CampaignSelectorClientesViewModel _viewModel;

        #endregion

        #region ctor
        public CampaignSelectorClientes(CampaignRowKey key, bool delete, List<CampaignClienteRow> customers, List<Selector> selectors) {
            _viewModel = new CampaignSelectorClientesViewModel(key, customers, selectors, delete);
            this.DataContext = _viewModel;

            InitializeComponent();

            // This comes after InitializeComponent because lbParameters is only assigned once the
            // XAML has loaded.
            lbParameters.ItemContainerStyleSelector = new ListBoxItemStyleSelector();
        }
        #endregion

        #region override

        /// <summary>
        /// Avoid closing the window while adding customers to the campaign
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
            // The check runs on every close attempt, so the window can close again once IsAdding
            // turns false.
            e.Cancel = _viewModel.IsAdding;
        }
        #endregion
    }

    public class ListBoxItemStyleSelector : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container) {
            var itemsControl = ItemsControl.ItemsControlFromItemContainer( container );
            var parameter = item as SelectorParameter;
            Style style = null;

            if (parameter != null) {                
                // The key is "Parameter", then Tipo after ToUpperFirstLetter, then "Style".
                // TryFindResource searches upward from the items control and yields null when
                // nothing matches.
                style = itemsControl.TryFindResource(string.Format("Parameter{0}Style", parameter.Tipo.ToUpperFirstLetter())) as Style;
            }

            // Returning null, for items that are not SelectorParameter or for keys with no match,
            // leaves the item with WPF's default style.
            return style;
        }
    }
}
