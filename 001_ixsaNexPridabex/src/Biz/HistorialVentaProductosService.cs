/*
 * Turns each report request into one DalCompact.SPs query covering sales of products, services and
 * bonos, employee commissions, or attendance. Every public method follows the same path. It
 * normalises the date window, then forwards the window, with any employee id or family filter, to
 * a single DalCompact.SPs call. It returns that call's result without touching it. An open end
 * date becomes DateTime.Now at the moment of the call, and an end earlier than the start pulls the
 * start back to the end, so the range passed on never runs backwards. No state is kept between
 * calls, so the methods can be called in any order.
 */
using ixsaNex.Pridabex.Data.Entities;
using System;
using System.Collections.Generic;

namespace ixsaNex.Pridabex.Biz
{
    /// <summary>
    /// Implements IInformes and has no fields, so each result depends only on the arguments, the
    /// clock and what the query returns.
    /// </summary>
    public class HistorialVentaProductosService : IInformes
    {
        /// <summary>
        /// Example: a start of 10 May 00:00 with no end, called at 12 May 09:30, sends 10 May 00:00
        /// to 12 May 09:30. A start of 10 May with an end of 1 May sends 1 May to 1 May.
        /// </summary>
        public List<HistorialVentasItem> GetVentasProductos(DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (fechaFinal == null)
            {
                // Defaulting runs before the comparison below, so a missing end is compared as the
                // current time. A start set in the future is therefore pulled back to now.
                fechaFinal = DateTime.Now;
            }
            // This is a lifted nullable comparison, but fechaFinal always has a value at this
            // point, so it acts as a plain date comparison.
            if (fechaFinal < fechaInicial)
            {
                // Only the start moves and the end the caller chose is kept. A backwards range
                // therefore collapses to a single instant instead of being swapped.
                fechaInicial = fechaFinal.Value;
            }
            // fechaFinal is still passed as DateTime?, even though it can no longer be null here.
            return DalCompact.SPs.GetHistorialVentasProductos(fechaInicial, fechaFinal);
        }

        /// <summary>
        /// Same normalisation as GetVentasProductos; only the query it forwards to differs.
        /// </summary>
        public List<HistorialVentasItem> GetVentasProductosPorFamiliaYSubfamilia(DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (fechaFinal == null)
            {
                fechaFinal = DateTime.Now;
            }
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }
            return DalCompact.SPs.GetHistorialVentasProductosPorFamiliaYSubfamilia(fechaInicial, fechaFinal);
        }


        /// <summary>
        /// The end date is required here, so there is no default to now and only the
        /// backwards-range clamp applies. familia is forwarded untouched, whether null, empty or
        /// any other text.
        /// </summary>
        public List<HistorialVentasItem> GetVentasProductosPorFamilia(DateTime fechaInicial, DateTime fechaFinal, string familia)
        {
            if (fechaFinal < fechaInicial) 
            {
                fechaInicial = fechaFinal;
            }
            // The query name follows a ByFamilia pattern rather than the GetHistorial prefix used
            // by the other product methods.
            return DalCompact.SPs.GetVentasProductosByFamilia(fechaInicial, fechaFinal, familia);
        }


        // Productos por empleado
        public List<HistorialVentasItem> GetVentasProductosPorEmpleado(Guid? empleadoID, DateTime fechaInicial, DateTime? fechaFinal)
        {
            // From here on the employee methods repeat the same two steps: default the end to now,
            // then clamp the start.
            if (fechaFinal == null)
            {
                fechaFinal = DateTime.Now;
            }
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }
            // empleadoID may be null and is forwarded as is, so how a null employee is treated is
            // decided by the query.
            return DalCompact.SPs.GetHistorialVentasProductosPorEmpleado(empleadoID, fechaInicial, fechaFinal);
        }


        /// <summary>
        /// Same inputs and normalisation as GetVentasProductosPorEmpleado, forwarded to the
        /// Desglosado variant of the query.
        /// </summary>
        public List<HistorialVentasItem> GetVentasProductosPorEmpleadoDesglosado(Guid? empleadoID, DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (fechaFinal == null)
            {
                fechaFinal = DateTime.Now;
            }
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }
            return DalCompact.SPs.GetHistorialVentasProductosPorEmpleadoDesglosado(empleadoID, fechaInicial, fechaFinal);
        }


        /// <summary>
        /// Same normalisation, forwarded to the query used for the employee report. Despite the
        /// name, it is not limited to products by any filter applied here.
        /// </summary>
        public List<HistorialVentasItem> GetVentasPorEmpleadoEnInformeEmpleados(Guid? empleadoID, DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (fechaFinal == null)
            {
                fechaFinal = DateTime.Now;
            }
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }
            return DalCompact.SPs.GetHistorialVentasPorEmpleadoEnInformeEmpleados(empleadoID, fechaInicial, fechaFinal);
        }


        // Servicios
        public List<HistorialVentasItem> GetVentasServicios(DateTime fechaInicial, DateTime? fechaFinal)
        {
            // Service methods mirror the product methods one for one; only the DalCompact.SPs call
            // changes.
            if (fechaFinal == null)
            {
                fechaFinal = DateTime.Now;
            }
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }
            return DalCompact.SPs.GetHistorialVentasServicios(fechaInicial, fechaFinal);
        }
        /// <summary>
        /// Named PorFamiliasYSubfamilias (plural), but it forwards to the query ending in
        /// PorFamiliaYSubfamilia.
        /// </summary>
        public List<HistorialVentasItem> GetVentasServiciosPorFamiliasYSubfamilias(DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (fechaFinal == null)
            {
                fechaFinal = DateTime.Now;
            }
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }
            return DalCompact.SPs.GetHistorialVentasServiciosPorFamiliaYSubfamilia(fechaInicial, fechaFinal);
        }

        /// <summary>
        /// Like GetVentasProductosPorFamilia, it takes a required end date and a string familia.
        /// The only change is the clamp, with no defaulting to now.
        /// </summary>
        public List<HistorialVentasItem> GetVentasServiciosPorFamilia(DateTime fechaInicial, DateTime fechaFinal, string familia)
        {
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal;
            }
            return DalCompact.SPs.GetVentasServiciosByFamilia(fechaInicial, fechaFinal, familia);
        }



        // Servicios por empleado
        public List<HistorialVentasItem> GetVentasServiciosPorEmpleado(Guid? empleadoID, DateTime fechaInicial, DateTime? fechaFinal)
        {
            // A null end is replaced by the time of this call, so two calls moments apart can send
            // slightly different windows.
            if (fechaFinal == null)
            {
                fechaFinal = DateTime.Now;
            }
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }
            return DalCompact.SPs.GetHistorialVentasServiciosPorEmpleado(empleadoID, fechaInicial, fechaFinal);
        }


        /// <summary>
        /// Desglosado variant for services; the employee id and window pass through unchanged.
        /// </summary>
        public List<HistorialVentasItem> GetVentasServiciosPorEmpleadoDesglosado(Guid? empleadoID, DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (fechaFinal == null)
            {
                fechaFinal = DateTime.Now;
            }
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }
            return DalCompact.SPs.GetHistorialVentasServiciosPorEmpleadoDesglosado(empleadoID, fechaInicial, fechaFinal);
        }


        /// <summary>
        /// Employee-report variant for services, with the same null and backwards-range handling as
        /// the other methods.
        /// </summary>
        public List<HistorialVentasItem> GetVentasServiciosPorEmpleadoEnInformeEmpleados(Guid? empleadoID, DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (fechaFinal == null)
            {
                fechaFinal = DateTime.Now;
            }
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }
            // The result list is returned exactly as the query produced it, whether empty or null.
            return DalCompact.SPs.GetHistorialVentasServiciosPorEmpleadoEnInformeEmpleados(empleadoID, fechaInicial, fechaFinal);
        }



        // Bonos
        public List<HistorialVentasItem> GetVentasBonos(DateTime fechaInicial, DateTime? fechaFinal)
        {
            // Bono methods again repeat the product pattern; only the forwarded query differs.
            if (fechaFinal == null)
            {
                fechaFinal = DateTime.Now;
            }
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }
            return DalCompact.SPs.GetHistorialVentasBonos(fechaInicial, fechaFinal);
        }

        /// <summary>
        /// Family-and-subfamily query for bonos, using the same optional end date.
        /// </summary>
        public List<HistorialVentasItem> GetVentasBonosPorFamiliaYSubfamilia(DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (fechaFinal == null)
            {
                fechaFinal = DateTime.Now;
            }
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }
            return DalCompact.SPs.GetHistorialVentasBonosPorFamiliaYSubfamilia(fechaInicial, fechaFinal);
        }


        /// <summary>
        /// Required end date and string familia, as in the other PorFamilia methods; only the clamp
        /// applies.
        /// </summary>
        public List<HistorialVentasItem> GetVentasBonosPorFamilia(DateTime fechaInicial, DateTime fechaFinal, string familia)
        {
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal;
            }
            return DalCompact.SPs.GetVentasBonosByFamilia(fechaInicial, fechaFinal, familia);
        }



        // Bonos por empleado
        public List<HistorialVentasItem> GetVentasBonosPorEmpleados(Guid? empleadoID, DateTime fechaInicial, DateTime? fechaFinal)
        {
            // Named PorEmpleados (plural) and forwards to a query of the same name, unlike the
            // singular PorEmpleado used for products and services.
            if (fechaFinal == null)
            {
                fechaFinal = DateTime.Now;
            }
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }
            return DalCompact.SPs.GetHistorialVentasBonosPorEmpleados(empleadoID, fechaInicial, fechaFinal);
        }


        /// <summary>
        /// Desglosado variant for bonos per employee.
        /// </summary>
        public List<HistorialVentasItem> GetVentasBonosPorEmpleadosDesglosado(Guid? empleadoID, DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (fechaFinal == null)
            {
                fechaFinal = DateTime.Now;
            }
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }
            return DalCompact.SPs.GetHistorialVentasBonosPorEmpleadosDesglosado(empleadoID, fechaInicial, fechaFinal);
        }


        /// <summary>
        /// Employee-report variant for bonos.
        /// </summary>
        public List<HistorialVentasItem> GetVentasBonosPorEmpleadoEnInformeEmpleados(Guid? empleadoID, DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (fechaFinal == null)
            {
                fechaFinal = DateTime.Now;
            }
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }
            return DalCompact.SPs.GetHistorialVentasBonosPorEmpleadoEnInformeEmpleados(empleadoID, fechaInicial, fechaFinal);
        }




        // Comisiones
        public decimal? GetComisionesPorEmpleados(Guid? empleadoID, DateTime fechaInicial, DateTime? fechaFinal)
        {
            // Returns a single decimal? rather than a list; whatever the query returns, including
            // null, reaches the caller unchanged.
            if (fechaFinal == null)
            {
                fechaFinal = DateTime.Now;
            }
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }
            // The window sent here is normalised in exactly the same way as the sales methods, so
            // totals line up with those reports for the same inputs.
            return DalCompact.SPs.GetComisionesPorEmpleados(empleadoID, fechaInicial, fechaFinal);
        }


        /// <summary>
        /// Commission total forwarded to the product-specific query.
        /// </summary>
        public decimal? GetComisionesProductoPorEmpleados(Guid? empleadoID, DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (fechaFinal == null)
            {
                fechaFinal = DateTime.Now;
            }
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }
            return DalCompact.SPs.GetComisionesProductoPorEmpleados(empleadoID, fechaInicial, fechaFinal);
        }


        /// <summary>
        /// Commission total forwarded to the service-specific query.
        /// </summary>
        public decimal? GetComisionesServicioPorEmpleados(Guid? empleadoID, DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (fechaFinal == null)
            {
                fechaFinal = DateTime.Now;
            }
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }
            return DalCompact.SPs.GetComisionesServicioPorEmpleados(empleadoID, fechaInicial, fechaFinal);
        }


        /// <summary>
        /// Commission total forwarded to the bono-specific query.
        /// </summary>
        public decimal? GetComisionesBonoPorEmpleados(Guid? empleadoID, DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (fechaFinal == null)
            {
                fechaFinal = DateTime.Now;
            }
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }
            return DalCompact.SPs.GetComisionesBonoPorEmpleados(empleadoID, fechaInicial, fechaFinal);
        }




        /// <summary>
        /// Returns VentaFamilia rows instead of HistorialVentasItem; only the date window is sent,
        /// with no family filter.
        /// </summary>
        public List<VentaFamilia> GetProductsSalesbyCategory(DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (fechaFinal == null)
            {
                fechaFinal = DateTime.Now;
            }
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }
            return DalCompact.SPs.GetProductsSalesbyCategory(fechaInicial, fechaFinal);
        }

        /// <summary>
        /// Takes an int familiaId where the PorFamilia methods take a string familia, and keeps the
        /// optional end that defaults to now.
        /// </summary>
        public List<VentaFamilia> GetProductsSalesbyClass(DateTime fechaInicial, DateTime? fechaFinal, int familiaId)
        {
            if (fechaFinal == null)
            {
                fechaFinal = DateTime.Now;
            }
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }
            return DalCompact.SPs.GetProductsSalesbyClass(fechaInicial, fechaFinal, familiaId);
        }

        /// <summary>
        /// Service counterpart of GetProductsSalesbyCategory.
        /// </summary>
        public List<VentaFamilia> GetServicesSalesbyCategory(DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (fechaFinal == null)
            {
                fechaFinal = DateTime.Now;
            }
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }
            return DalCompact.SPs.GetServicesSalesbyCategory(fechaInicial, fechaFinal);
        }

        /// <summary>
        /// Service counterpart of GetProductsSalesbyClass; familiaId is forwarded without any range
        /// check.
        /// </summary>
        public List<VentaFamilia> GetServicesSalesbyClass(DateTime fechaInicial, DateTime? fechaFinal, int familiaId)
        {
            if (fechaFinal == null)
            {
                fechaFinal = DateTime.Now;
            }
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }
            return DalCompact.SPs.GetServicesSalesbyClass(fechaInicial, fechaFinal, familiaId);
        }

        /// <summary>
        /// Bono counterpart of the by-category query.
        /// </summary>
        public List<VentaFamilia> GetBondsSalesbyCategory(DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (fechaFinal == null)
            {
                fechaFinal = DateTime.Now;
            }
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }
            return DalCompact.SPs.GetBondsSalesbyCategory(fechaInicial, fechaFinal);
        }

        /// <summary>
        /// Bono counterpart of the by-class query, filtered by the int familiaId.
        /// </summary>
        public List<VentaFamilia> GetBondsSalesbyClass(DateTime fechaInicial, DateTime? fechaFinal, int familiaId)
        {
            if (fechaFinal == null)
            {
                fechaFinal = DateTime.Now;
            }
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }
            return DalCompact.SPs.GetBondsSalesbyClass(fechaInicial, fechaFinal, familiaId);
        }

        /// <summary>
        /// Returns HistorialAsistencia rows, but takes the same employee id and date handling as
        /// the sales methods.
        /// </summary>
        public List<HistorialAsistencia> GetAsistenciasPorEmpleadoEnInformeAsistencias(Guid? empleadoID, DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (fechaFinal == null)
            {
                fechaFinal = DateTime.Now;
            }
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }
            // The method is named for the attendance report but forwards to the query named
            // GetHistorialAsistenciasPorEmpleadoDesglosado.
            return DalCompact.SPs.GetHistorialAsistenciasPorEmpleadoDesglosado(empleadoID, fechaInicial, fechaFinal);
        }
    }
}
