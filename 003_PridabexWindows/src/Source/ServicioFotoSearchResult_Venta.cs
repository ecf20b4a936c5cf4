/*
 * Wraps a service search result for the sale screen, copying its identity fields and storing a
 * price that Description shows next to the name.
 */
using ixsaNex.Pridabex.Data.Entities;

namespace Pridabex.Windows.Source
{
  internal class ServicioFotoSearchResult_Venta: ServicioFotoSearchResult
  {
    public ServicioFotoSearchResult_Venta(ServicioFotoSearchResult item, int tarifa)
    {
      ServicioID = item.ServicioID;
      Nombre = item.Nombre;
      Foto = item.Foto;

      if(tarifa != 0)
      {
        ItemRowKey servicioKey = new ItemRowKey { ItemID = this.ServicioID };
        TarifaRowKey tarifaKey = new TarifaRowKey { TarifaID = tarifa };
        ItemTarifaRow row = null;
        if(row != null)
          _actualPVP = row.Pvp;
        else
          _actualPVP = item.Pvp;
      }
      else
        _actualPVP = item.Pvp;

      Pvp = _actualPVP;
    }
    private decimal _actualPVP;
    private string _description;
    public string Description
    {
      // Rebuilt on each read: the name, a carriage return, then the price in the current culture's
      // currency format, e.g. "Corte\r(12,50 €)" for 12.5 under es-ES.
      get { _description = string.Format("{0}\r({1})", Nombre, _actualPVP.ToString("C")); return _description; }
    }
  }
}
