/*
 * Declares history queries over supplier orders, goods receipts and a supplier's purchases, each
 * scoped by supplier key. The order and receipt queries come in overload pairs. The longer
 * overload adds department, category and class text filters, and both require the full date range.
 */
using ixsaNex.Pridabex.Data.Entities;
using NLog;
using System;
using System.Collections.Generic;


namespace ixsaNex.Pridabex.Biz
{
    #region Interface



        /// <summary>
        /// Interface con las operaciones que se pueden realizar sobre el historial de Compras
        /// </summary>

    public interface ICompraHistory
    {

        /// <summary>
        /// Obtiene los Pedidos del proveedor especificado entre las fechas indicadas
        /// </summary>
        List<PedidoHistory> GetPedidosProveedorHistory(ProveedorRowKey proveedor,
            DateTime fechaInicial, DateTime fechaFinal, PedidoProveedorEstadoRowKey estado);
        /// <summary>
        /// Same as the previous overload, plus three string filters for department, category and
        /// class.
        /// </summary>
        List<PedidoHistory> GetPedidosProveedorHistory(ProveedorRowKey proveedor,
            DateTime fechaInicial, DateTime fechaFinal, PedidoProveedorEstadoRowKey estado, string departamento, string categoria, string clase);

        /// <summary>
        /// Obtiene el Entrada de Pedido del proveedor especificado entre las fechas indicadas
        /// </summary>
        List<PedidoEntradaHistory> GetPedidosEntradaProveedorHistory(ProveedorRowKey proveedor,
            DateTime fechaInicial, DateTime fechaFinal);
        /// <summary>
        /// Takes the same three filters, but unlike order history there is no status key.
        /// </summary>
        List<PedidoEntradaHistory> GetPedidosEntradaProveedorHistory(ProveedorRowKey proveedor,
            DateTime fechaInicial, DateTime fechaFinal, string departamento, string categoria, string clase);

        /// <summary>
        /// Obtiene  el historial de compras del proveedor
        /// </summary>
        List<ProveedorCompra> GetComprasProveedorHistory(ProveedorRowKey proveedor);

    }
    #endregion

}
