/*
 * Wraps a product or voucher search result for the sale screen, copying its identity fields and
 * fixing the price shown for a chosen tarifa.
 */
using Pridabex.Services.Client;
using ixsaNex.Pridabex.Data.Entities;

namespace Pridabex.Windows.Source
{
  internal class ProductoOrBonoFotoSearchResult_Venta: ProductoOrBonoFotoSearchResult
  {
    public ProductoOrBonoFotoSearchResult_Venta(ProductoOrBonoFotoSearchResult item, int tarifa)
    {
      ProdOrBonoID = item.ProdOrBonoID;
      Nombre = item.Nombre;
      Foto = item.Foto;
      ProdOrBono = item.ProdOrBono;

      // A tarifa of 0 keeps the item's own Pvp; otherwise the catalogue price for this item and
      // tarifa is used, falling back to item.Pvp when no row comes back.
      if(tarifa != 0)
      {
        ItemRowKey itemKey = new ItemRowKey { ItemID = this.ProdOrBonoID };
        TarifaRowKey tarifaKey = new TarifaRowKey { TarifaID = tarifa };
        ItemTarifaRow row = Service.Catalogo.GetTarifaByItemAndTarifa(itemKey, tarifaKey);
        _actualPVP = row != null ? row.Pvp : item.Pvp;
      }
      else
        _actualPVP = item.Pvp;

      Pvp = _actualPVP;
    }
    private readonly decimal _actualPVP;
    private string _description;
    public string Description
    {
      get { _description = string.Format("{0}\r({1})", Nombre, _actualPVP.ToString("C")); return _description; }
    }
  }
}
