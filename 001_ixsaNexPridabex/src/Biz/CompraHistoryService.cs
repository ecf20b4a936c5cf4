/*
 * Queries supplier order, goods-receipt and purchase histories by checking the arguments and
 * passing them to SPs methods. The shorter overloads call the full ones with empty filters. A null
 * supplier or state in the history queries is replaced by a newly constructed key, and its ID is
 * passed on as it stands. The purchase query instead rejects a null supplier.
 */
using System;
using System.Collections.Generic;
using ixsaNex.Pridabex.Data.Entities;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ixsaNex.Pridabex.DalCompact;

namespace ixsaNex.Pridabex.Biz
{
    public class CompraHistoryService : CommonService, ICompraHistory
    {
        public List<PedidoEntradaHistory> GetPedidosEntradaProveedorHistory(ProveedorRowKey proveedor, DateTime fechaInicial, DateTime fechaFinal)
        {
            return GetPedidosEntradaProveedorHistory(proveedor, fechaInicial, fechaFinal, String.Empty, String.Empty, String.Empty);

        }

        public List<PedidoEntradaHistory> GetPedidosEntradaProveedorHistory(ProveedorRowKey proveedor, DateTime fechaInicial, DateTime fechaFinal, string departament, string categoria, string clase)
        {
            // Only an end date strictly before the start throws; equal dates pass.
            if (fechaFinal < fechaInicial)
            {
                throw new ArgumentException("La fecha inicial es posterior a la final");
            }

            if (proveedor == null)
            {
                // A null supplier is not rejected; the ID of a default ProveedorRowKey is sent
                // instead.
                proveedor = new ProveedorRowKey();
            }

            // Each filter gets a trailing "%", so "Tin" is sent as "Tin%". An empty or null filter
            // becomes "%" alone, because concatenating null yields just the suffix.
            departament += "%";
            categoria += "%";
            clase += "%";

            return SPs.GetPedidosEntradaHistory(proveedor.ProveedorID, fechaInicial, fechaFinal, departament, categoria, clase);
        }


        public List<PedidoHistory> GetPedidosProveedorHistory(ProveedorRowKey proveedor, DateTime fechaInicial, DateTime fechaFinal, PedidoProveedorEstadoRowKey estado)
        {
            return GetPedidosProveedorHistory(proveedor, fechaInicial, fechaFinal, estado, String.Empty, String.Empty, String.Empty);
        }

        public List<PedidoHistory> GetPedidosProveedorHistory(ProveedorRowKey proveedor, DateTime fechaInicial, DateTime fechaFinal, PedidoProveedorEstadoRowKey estado, string departamento, string categoria, string clase)
        {
            if (fechaFinal < fechaInicial)
            {
                throw new ArgumentException("La fecha inicial es posterior a la final");
            }

            // A null state is handled like a null supplier: a default key is built and its ID is
            // passed on.
            if (estado == null)
            {
                estado = new PedidoProveedorEstadoRowKey();
            }

            if (proveedor == null)
            {
                proveedor = new ProveedorRowKey();
            }

            departamento += "%";
            categoria += "%";
            clase += "%";

            return SPs.GetPedidosHistory(proveedor.ProveedorID, fechaInicial, fechaFinal, estado.PedidoProveedorEstadoID, departamento, categoria, clase);
        }


        public List<ProveedorCompra> GetComprasProveedorHistory(ProveedorRowKey proveedor)
        {
            // Unlike the history queries, this one throws when no supplier is given.
            if (proveedor == null)
            {
                throw new ArgumentException("El proveedor no puede ser nulo.");
            }

            return SPs.GetComprasByProveedor(proveedor.ProveedorID);



        }

    }

    
}
