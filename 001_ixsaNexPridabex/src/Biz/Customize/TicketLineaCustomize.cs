/*
 * After a ticket line's quantity, price or discount is saved, reloads the line and recomputes its
 * total and included tax. The changed input comes from value and the others from the stored row.
 * Both results are written back through VentaService. The three switch branches differ only in
 * which input is taken from value.
 */
using System;
using System.Data.Common;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.DalCompact;

namespace ixsaNex.Pridabex.Biz.Customize
{
    internal class TicketLineaCustomize : TableCustomize
    {
        public TicketLineaCustomize()
            : base("ticketlinea")
        {
        }

        public override void PostSuccessful(string fieldName, object value, string keyName, object key)
        {
            VentaService dao = new VentaService();
            TicketLineaRowKey tkl = new TicketLineaRowKey();
            TicketLinea tl = new TicketLinea();
            int bonificacion;
            decimal pvp, totalLinea, totalImpuesto;
            double descuento, porcimpuesto;
            // Field names other than these three leave the line unchanged.
            switch (fieldName.ToLower())
            {
                case "cantidad":
                    // Unboxing requires value to be a boxed int and key to be the line's int ID.
                    int cantidad = (int) value;
                    tkl.TicketLineaID = (int) key;
                    // Get fills tl with the stored line for this ID. The quantity it holds is
                    // ignored in favour of the new value.
                    TicketLineaRowDAL.Get(tkl, tl);
                    bonificacion = tl.Bonificacion;
                    pvp = tl.Pvp;
                    descuento = tl.Descuento;
                    porcimpuesto = tl.PorcImpuesto;

                    totalImpuesto = 0;
                    // The discount is a percentage of the unit price, rounded to cents with
                    // banker's rounding. For example, pvp 10.00 with descuento 15 gives 8.50.
                    if (descuento != 0)
                    {
                       pvp = Math.Round(pvp * (1 - (decimal)descuento / 100), 2, MidpointRounding.ToEven);
                    }
                    // Bonus units are not charged. For example, cantidad 3 with bonificacion 1 at
                    // 8.50 gives 17.00.
                    totalLinea = Math.Round((cantidad - bonificacion) * pvp, 2, MidpointRounding.ToEven);
                    if (porcimpuesto != 0)
                    {
                        // Tax is extracted from a tax-inclusive total. For example, 17.00 * 21 /
                        // 121 = 2.9504, which rounds to 2.95.
                        totalImpuesto = Math.Round(totalLinea * (decimal)porcimpuesto / (100 + (decimal)porcimpuesto), 2, MidpointRounding.ToEven);
                    }
                    // The total and the tax are written as two separate updates, total first.
                    dao.Update("TicketLinea", "totalLinea", totalLinea, "TicketLineaID", key);
                    dao.Update("TicketLinea", "totalImpuesto", totalImpuesto, "TicketLineaID", key);
                    break;
                case "pvp":
                    // value must be a boxed decimal here, and the new price is discounted before
                    // use.
                    pvp = (decimal)value;
                    tkl.TicketLineaID = (int)key;
                    TicketLineaRowDAL.Get(tkl, tl);
                    cantidad = tl.Cantidad;
                    bonificacion = tl.Bonificacion;
                    descuento = tl.Descuento;
                    porcimpuesto = tl.PorcImpuesto;
                    
                    totalImpuesto = 0;
                    if (descuento != 0)
                    {
                        pvp = Math.Round(pvp * (1 - (decimal)descuento / 100), 2, MidpointRounding.ToEven);
                    }
                    totalLinea = Math.Round((cantidad - bonificacion) * pvp, 2, MidpointRounding.ToEven);
                    if (porcimpuesto != 0)
                    {
                        totalImpuesto = Math.Round(totalLinea * (decimal)porcimpuesto / (100 + (decimal)porcimpuesto), 2, MidpointRounding.ToEven);
                    }
                    dao.Update("TicketLinea", "totalLinea", totalLinea, "TicketLineaID", key);
                    dao.Update("TicketLinea", "totalImpuesto", totalImpuesto, "TicketLineaID", key);
                    break;
                case "descuento":
                    // value must be a boxed double here. A zero discount leaves the stored price
                    // unchanged.
                    descuento = (double) value;
                    tkl.TicketLineaID = (int) key;
                    TicketLineaRowDAL.Get(tkl, tl);
                    bonificacion = tl.Bonificacion;
                    pvp = tl.Pvp;
                    cantidad = tl.Cantidad;
                    porcimpuesto = tl.PorcImpuesto;
                    
                    totalImpuesto = 0;
                    if (descuento != 0)
                    {
                        pvp = Math.Round(pvp * (1 - (decimal) descuento / 100), 2, MidpointRounding.ToEven);
                    }
                    totalLinea = Math.Round((cantidad - bonificacion) * pvp, 2, MidpointRounding.ToEven);
                    if (porcimpuesto != 0)
                    {
                        // The tax rate stays zero-safe: at 0 percent the tax remains 0 and the
                        // division is skipped.
                        totalImpuesto = Math.Round(totalLinea * (decimal) porcimpuesto / (100 + (decimal) porcimpuesto), 2, MidpointRounding.ToEven);
                    }
                    dao.Update("TicketLinea", "totalLinea", totalLinea, "TicketLineaID", key);
                    dao.Update("TicketLinea", "totalImpuesto", totalImpuesto, "TicketLineaID", key);
                    break;
            }
        }
    }
}
