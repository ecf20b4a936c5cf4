/*
 * Declares the reporting contract for sales, commissions and attendance, split by bonds, products
 * and services. Results come as family totals, item histories, or a commission figure per
 * employee. Most methods require a start date, while the end date and the employee id are
 * nullable. The per-family item queries require both dates and name the family as a string.
 */
using ixsaNex.Pridabex.Data.Entities;
using System;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data.SqlCe;




namespace ixsaNex.Pridabex.Biz
{
    #region Interface


    public interface IInformes
    {
        /// <summary>
        /// Category totals come back as VentaFamilia. The ByClass counterpart narrows them to one
        /// family given by an int id.
        /// </summary>
        List<VentaFamilia> GetBondsSalesbyCategory(DateTime fechaInicial, DateTime? fechaFinal);
        List<VentaFamilia> GetBondsSalesbyClass(DateTime fechaInicial, DateTime? fechaFinal, int familiaId);
        /// <summary>
        /// Commission results are decimal?, so callers must handle a null result as well as zero.
        /// The employee id may also be null.
        /// </summary>
        decimal? GetComisionesBonoPorEmpleados(Guid? empleadoID, DateTime fechaInicial, DateTime? fechaFinal);
        decimal? GetComisionesPorEmpleados(Guid? empleadoID, DateTime fechaInicial, DateTime? fechaFinal);
        decimal? GetComisionesProductoPorEmpleados(Guid? empleadoID, DateTime fechaInicial, DateTime? fechaFinal);
        decimal? GetComisionesServicioPorEmpleados(Guid? empleadoID, DateTime fechaInicial, DateTime? fechaFinal);
        List<VentaFamilia> GetProductsSalesbyCategory(DateTime fechaInicial, DateTime? fechaFinal);
        List<VentaFamilia> GetProductsSalesbyClass(DateTime fechaInicial, DateTime? fechaFinal, int familiaId);
        List<VentaFamilia> GetServicesSalesbyCategory(DateTime fechaInicial, DateTime? fechaFinal);
        List<VentaFamilia> GetServicesSalesbyClass(DateTime fechaInicial, DateTime? fechaFinal, int familiaId);
        /// <summary>
        /// Item-level histories share HistorialVentasItem. The variants split by employee, give a
        /// breakdown (Desglosado) or filter by family.
        /// </summary>
        List<HistorialVentasItem> GetVentasBonos(DateTime fechaInicial, DateTime? fechaFinal);
        List<HistorialVentasItem> GetVentasBonosPorEmpleadoEnInformeEmpleados(Guid? empleadoID, DateTime fechaInicial, DateTime? fechaFinal);
        List<HistorialVentasItem> GetVentasBonosPorEmpleados(Guid? empleadoID, DateTime fechaInicial, DateTime? fechaFinal);
        List<HistorialVentasItem> GetVentasBonosPorEmpleadosDesglosado(Guid? empleadoID, DateTime fechaInicial, DateTime? fechaFinal);
        /// <summary>
        /// Unlike most methods here, fechaFinal is required and the family is passed as a string,
        /// not the int id used by the ByClass methods.
        /// </summary>
        List<HistorialVentasItem> GetVentasBonosPorFamilia(DateTime fechaInicial, DateTime fechaFinal, string familia);
        List<HistorialVentasItem> GetVentasBonosPorFamiliaYSubfamilia(DateTime fechaInicial, DateTime? fechaFinal);
        List<HistorialVentasItem> GetVentasPorEmpleadoEnInformeEmpleados(Guid? empleadoID, DateTime fechaInicial, DateTime? fechaFinal);
        List<HistorialVentasItem> GetVentasProductos(DateTime fechaInicial, DateTime? fechaFinal);
        List<HistorialVentasItem> GetVentasProductosPorEmpleado(Guid? empleadoID, DateTime fechaInicial, DateTime? fechaFinal);
        List<HistorialVentasItem> GetVentasProductosPorEmpleadoDesglosado(Guid? empleadoID, DateTime fechaInicial, DateTime? fechaFinal);
        List<HistorialVentasItem> GetVentasProductosPorFamilia(DateTime fechaInicial, DateTime fechaFinal, string familia);
        /// <summary>
        /// Covers families and subfamilies together, so no family parameter is taken.
        /// </summary>
        List<HistorialVentasItem> GetVentasProductosPorFamiliaYSubfamilia(DateTime fechaInicial, DateTime? fechaFinal);
        List<HistorialVentasItem> GetVentasServicios(DateTime fechaInicial, DateTime? fechaFinal);
        List<HistorialVentasItem> GetVentasServiciosPorEmpleado(Guid? empleadoID, DateTime fechaInicial, DateTime? fechaFinal);
        List<HistorialVentasItem> GetVentasServiciosPorEmpleadoDesglosado(Guid? empleadoID, DateTime fechaInicial, DateTime? fechaFinal);
        List<HistorialVentasItem> GetVentasServiciosPorEmpleadoEnInformeEmpleados(Guid? empleadoID, DateTime fechaInicial, DateTime? fechaFinal);
        List<HistorialVentasItem> GetVentasServiciosPorFamilia(DateTime fechaInicial, DateTime fechaFinal, string familia);
        List<HistorialVentasItem> GetVentasServiciosPorFamiliasYSubfamilias(DateTime fechaInicial, DateTime? fechaFinal);
        /// <summary>
        /// Attendance uses the same nullable-id, required-start, optional-end shape as the
        /// per-employee sales methods, but returns HistorialAsistencia.
        /// </summary>
        List<HistorialAsistencia> GetAsistenciasPorEmpleadoEnInformeAsistencias(Guid? guid, DateTime fechaInicial, DateTime? fechaFinal);
    }


    #endregion

}
