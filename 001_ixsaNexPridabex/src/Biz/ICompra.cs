/*
 * Declares the purchasing contract: supplier orders and their lines, goods-receipt entries and
 * their lines, supplier records, stock alarms and purchase-history queries. Records are addressed
 * by typed row-key classes, not raw ids. Each Add method hands back the new key through an out
 * parameter, and that key type is the one the matching Get, Delete, Clone and detail methods
 * accept. Some queries take nullable dates and others require both bounds.
 */
using ixsaNex.Pridabex.Data;
using ixsaNex.Pridabex.Data.Entities;
using NLog;
using System;
using System.Collections.Generic;


namespace ixsaNex.Pridabex.Biz
{
    #region Interface



        /// <summary>
        /// Interface con las operaciones que se pueden realizar sobre el módulo de Compras
        /// </summary>

    public interface ICompra
    {
        /// <summary>
        /// The returned key has the type taken by GetPedidoProveedor, ClonePedidoProveedor and
        /// GetPedidoLineaDetalleByPedido.
        /// </summary>
        void AddPedidoProveedor(PedidoProveedorRow pedidoProveedor, out PedidoProveedorRowKey pedidoProveedorKey);
        /// <summary>
        /// The key returned here has the type that DeletePedidoProveedorLinea expects.
        /// </summary>
        void AddPedidoProveedorLinea(PedidoProveedorLineaRow pPLinea, out PedidoProveedorLineaRowKey pPLineaKey);
        void DeletePedidoProveedorLinea(PedidoProveedorLineaRowKey pPLineaKey);
        /// <summary>
        /// Takes the key type returned by AddPedidoProveedorEntradaLinea.
        /// </summary>
        void DeletePedidoProveedorEntradaLinea(PedidoProveedorEntradaLineaRowKey pPEntradaLineaKey);
        /// <summary>
        /// Both dates are nullable here. SearchPedidoProveedor and the history queries require both
        /// bounds.
        /// </summary>
        List<PedidoProveedor> GetPedidoProveedor(ProveedorRowKey proveedor,
            DateTime? fechaInicial, DateTime? fechaFinal);
        PedidoProveedor GetPedidoProveedor(PedidoProveedorRowKey pedidoKey);
        /// <summary>
        /// Send and cancel take the whole row, not its key, and return nothing, so no status value
        /// comes back to the caller.
        /// </summary>
        void SendPedidoProveedor(PedidoProveedorRow pedidoProveedor);
        void CancelPedidoProveedor(PedidoProveedorRow pedidoProveedor);

        void AddPedidoProveedorEntrada(PedidoProveedorEntradaRow pedidoPEntrada, out PedidoProveedorEntradaRowKey pedidoPEntradaKey);
        /// <summary>
        /// Unlike the Add methods, the new key comes back as the return value.
        /// </summary>
        PedidoProveedorRowKey ClonePedidoProveedor(PedidoProveedorRowKey key);
        void AddPedidoProveedorEntradaLinea(PedidoProveedorEntradaLineaRow pPELinea, out PedidoProveedorEntradaLineaRowKey pPELineaKey);
        List<PedidoProveedorEntrada> GetPedidoProveedorEntrada(ProveedorRowKey proveedor, DateTime? fechaInicial, DateTime? fechaFinal);
        void AceptPedidoProveedorEntrada(PedidoProveedorEntradaRowKey key);
        ProveedorRow GetProveedor(ProveedorRowKey proveedorKey);
        void AddProveedor(ProveedorRow proveedor, out ProveedorRowKey proveedorKey);
        List<ProveedorSearchResult> SearchProveedor
            (string nombre, string cif, string contacto, string telefono, string telMovil);
        /// <summary>
        /// Overload without parameters; the next one narrows by supplier key.
        /// </summary>
        List<AlarmaProducto> GetAlarmasProducto();
        List<AlarmaProducto> GetAlarmasProducto(ProveedorRowKey proveedor);
        List<ProveedorRow> GetAllProveedores();
        /// <summary>
        /// Takes non-nullable dates, an order-status key and three free-text filters: departamento,
        /// categoria and clase.
        /// </summary>
        List<PedidoProveedorSearchResult> SearchPedidoProveedor(ProveedorRowKey proveedor, DateTime fechaInicial,
            DateTime fechaFinal, PedidoProveedorEstadoRowKey estado, string departamento, string categoria, string clase);
        PedidoProveedorEntrada GetPedidoProveedorEntrada(PedidoProveedorEntradaRowKey pedidoEntradaKey);
        /// <summary>
        /// The four ByProveedorYFecha history queries share this supplier-plus-required-range
        /// shape.
        /// </summary>
        List<PedidoRealizadoHistoryRow> GetPedidoRealizadoByProveedorYFecha(ProveedorRowKey proveedor,
            DateTime fechaInicial, DateTime fechaFinal);
        List<PedidoRecibidoHistoryRow> GetPedidoRecibidoByProveedorYFecha(ProveedorRowKey proveedor,
            DateTime fechaInicial, DateTime fechaFinal);
        List<ProductosPedidosHistoryRow> GetProductosPedidosByProveedorYFecha(ProveedorRowKey proveedor,
            DateTime fechaInicial, DateTime fechaFinal);
        List<ProductosRecibidosHistoryRow> GetProductosRecibidosByProveedorYFecha(ProveedorRowKey proveedor,
            DateTime fechaInicial, DateTime fechaFinal);
        /// <summary>
        /// Detail rows for one receipt, keyed like AceptPedidoProveedorEntrada.
        /// </summary>
        List<PedidoEntradaLineaDetalleHistoryRow> GetPedidoEntradaLineaDetalleByPedidoEntrada(PedidoProveedorEntradaRowKey pedidoProveedorEntrada);
        List<PedidoLineaDetalleHistoryRow> GetPedidoLineaDetalleByPedido(PedidoProveedorRowKey pedidoProveedor);
        /// <summary>
        /// Mirrors SearchPedidoProveedor with a receipt-status key and an invoice-number filter.
        /// </summary>
        List<PedidoProveedorEntradaSearchResult> SearchPedidoProveedorEntrada(ProveedorRowKey prov, DateTime fechaInicial,
            DateTime fechaFinal, PedidoProveedorEntradaEstadoRowKey estado, string numFactura, string departamento, string categoria, string clase);
        /// <summary>
        /// The status rows listed here correspond to the estado key types taken by the searches.
        /// </summary>
        List<PedidoProveedorEstadoRow> GetAllPedidoProveedorEstado();
        void RecepcionPedidoProveedor(PedidoProveedorRow pedido);
        List<PedidoProveedorEntradaEstadoRow> GetAllPedidoProveedorEntradaEstado();
        void DeleteProveedor(ProveedorRowKey proveedorKey);
        /// <summary>
        /// Looks a supplier up by name string rather than by key.
        /// </summary>
        ProveedorRow GetProveedorByName(string name);
    }
    #endregion

}
