/*
 * Declares three contracts with no logic of their own: ICatalogo covers catalogue reads, searches
 * and writes; ICentro covers staff, agenda, balances, calendars, holidays, attendance and export;
 * ICommon offers a single-field update by table and column name. Most Add methods take a row and
 * hand the new key back through an out parameter. A few take the key as an ordinary input, so the
 * caller must build that key before the call. Reads usually take typed row keys, but some take raw
 * long, int, Guid or DateTime values. The interfaces hold no state, so any ordering or sharing
 * rules come from whatever implements them.
 */
using System;
using System.Collections.Generic;
using ixsaNex.Pridabex.Biz;
using System.Collections;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.Biz.Entity;
using System.Collections.Concurrent;
using System.Data;
using System.Data.SqlTypes;
using System.Data.SqlServerCe;

namespace ixsaNex.Pridabex.Biz
{
    /// <summary>
    /// Catalogue contract. The classification lookups narrow step by step, from department, to
    /// category, to class, and the InProducto, InServicio and InItem variants are separate methods
    /// rather than one method with a kind flag.
    /// </summary>
    public interface ICatalogo
    {
        List<DepartamentoRow> GetAllDepartamento();

        DepartamentoRow GetDepartamento(DepartamentoRowKey departamentoKey);

        List<CategoriaRow> GetAllCategoria();

        CategoriaRow GetCategoria(CategoriaRowKey categoriaKey);

        /// <summary>
        /// AddCaja is declared in the catalogue contract even though its row type is unrelated to
        /// categories. Like the other out-key adders, it returns the new key through the out
        /// parameter.
        /// </summary>
        void AddCaja(CajaRow caja, out CajaRowKey cajaKey);

        void AddCategoria(CategoriaRow categoria, out CategoriaRowKey categoriaKey);

        List<CategoriaRow> GetSearchCategoriaByDepartamento(DepartamentoRowKey departamentoKey);

        /// <summary>
        /// usoInterno is a three-state filter. An implementation receives null as a value distinct
        /// from false, so passing false is not the same call as passing null.
        /// </summary>
        List<CategoriaRow> GetSearchCategoriaInProductoByDepartamento(DepartamentoRowKey departamentoKey, Nullable<bool> usoInterno);

        List<CategoriaRow> GetSearchCategoriaInProductoByDepartamentoAndProveedor(DepartamentoRowKey departamentoKey, Nullable<bool> usoInterno, ProveedorRowKey proveedorKey);

        List<CategoriaRow> GetSearchCategoriaInServicioByDepartamento(DepartamentoRowKey departamentoKey);

        List<ClaseRow> GetAllClase();

        ClaseRow GetClase(ClaseRowKey claseKey);

        void AddClase(ClaseRow clase, out ClaseRowKey claseKey);

        /// <summary>
        /// Returns an array, while its sibling lookups return List. Callers get a fixed-length
        /// result and cannot Add to it directly.
        /// </summary>
        ClaseRow[] GetSearchClaseByCategoria(CategoriaRowKey categoriaKey);

        List<ClaseRow> GetSearchClaseInProductoByDepartamentoAndCategoria(DepartamentoRowKey departamentoKey, CategoriaRowKey categoriaKey, Nullable<bool> usoInterno);

        List<ClaseRow> GetSearchClaseInProductoByDepartamentoAndCategoriaAndProveedor(DepartamentoRowKey departamentoKey, CategoriaRowKey categoriaKey, Nullable<bool> usoInterno, ProveedorRowKey proveedorKey);

        List<ClaseRow> GetSearchClaseInServicioByDepartamentoAndCategoria(DepartamentoRowKey departamentoKey, CategoriaRowKey categoriaKey);

        List<ClaseRow> GetSearchClaseInItemByDepartamentoAndCategoria(DepartamentoRowKey departamentoKey, CategoriaRowKey categoriaKey);

        ClaseRow[] GetSearchClaseByDepartamento(DepartamentoRowKey departamentoKey);

        /// <summary>
        /// Takes a class key and returns categories, the reverse of the category-to-class lookups
        /// above. It also returns an array rather than a List.
        /// </summary>
        CategoriaRow[] GetSearchCategoriaInProductoByDepartamentoAndClase(DepartamentoRowKey departamentoKey, ClaseRowKey claseKey, Nullable<bool> usoInterno);

        CategoriaRow[] GetSearchCategoriaInServicioByDepartamentoAndClase(DepartamentoRowKey departamentoKey, ClaseRowKey claseKey);

        ProductoRow GetProducto(ProductoRowKey productoKey);

        ProductoRow GetProductoByName(string name);

        void AddProducto(ProductoRow producto, out ProductoRowKey productoKey);

        void AddProveedorProducto(ProveedorProductoRow proveedorProducto, out ProveedorProductoRowKey proveedorProductoRowKey);

        void DeleteProveedorProducto(ProveedorProductoRowKey proveedorProductoKey);

        void DeleteProveedorProductoByProveedor(ProveedorRowKey proveedorRowKey);

        ServicioRow GetServicio(ServicioRowKey servicioKey);

        ServicioRow GetServicioByName(string name);

        void AddServicio(ServicioRow servicio, out ServicioRowKey servicioKey);

        /// <summary>
        /// Looks up one long identifier in three kinds of item at once. The language requires every
        /// out parameter to be assigned before a normal return, so all three always come back, and
        /// the caller must inspect each to see which was found.
        /// </summary>
        void GetProductoOrServicioOrBono(long identificador, out ProductoRow producto, out ServicioRow servicio, out BonoRow bono);

        /// <summary>
        /// This overload filters by department, category and class as strings. It also takes an
        /// optional supplier Guid and a price range whose bounds are each nullable.
        /// </summary>
        List<ProductoSearchResult> SearchProducto(Nullable<long> productoID, string marca, string nombre, string departamento, string categoria, string clase, Nullable<Guid> proveedorID, Nullable<double> precioMin, Nullable<double> precioMax);

        /// <summary>
        /// This overload filters by typed department, category and class keys. It has no supplier
        /// or price parameters.
        /// </summary>
        List<ProductoSearchResult> SearchProducto(Nullable<long> productoID, string marca, string nombre, DepartamentoRowKey departamentoKey, CategoriaRowKey categoriaKey, ClaseRowKey claseKey);

        List<ProductoOrBonoFotoSearchResult> SearchProductoFotoByProveedor(Nullable<long> productoID, string departamento, string categoria, string clase, Nullable<Guid> proveedorID);

        List<ProductoOrBonoFotoSearchResult> SearchProductoOrBonoFoto(Nullable<long> productoOrBonoID, string marca, string nombre, string departamento, string categoria, string clase);

        /// <summary>
        /// Same filters as SearchProductoOrBonoFoto plus a nullable tarifa value, which is passed
        /// as a long rather than a TarifaRowKey.
        /// </summary>
        List<ProductoOrBonoFotoSearchResult> SearchProductoOrBonoFotoTarifa(Nullable<long> productoOrBonoID, string marca, string nombre, string departamento, string categoria, string clase, Nullable<long> tarifa);

        List<ServicioSearchResult> SearchServicio(Nullable<long> servicioID, string nombre, string departamento, string categoria, string clase, Nullable<double> precioMin, Nullable<double> precioMax);

        List<ServicioFotoSearchResult> SearchServicioFoto(Nullable<long> servicioID, string nombre, string departamento, string categoria, string clase);

        List<ServicioFotoSearchResult> SearchServicioFotoTarifa(Nullable<long> servicioID, string nombre, string departamento, string categoria, string clase, Nullable<long> tarifa);

        ProductoRow[] GetSearchProductoByClasificacion(DepartamentoRowKey depKey, CategoriaRowKey catKey, ClaseRowKey claseKey);

        ServicioRow[] GetSearchServicioByClasificacion(DepartamentoRowKey depKey, CategoriaRowKey catKey, ClaseRowKey claseKey);

        List<ProveedorProducto> GetProductosByProveedor(ProveedorRowKey provKey);

        List<ProveedorProducto> GetProveedorProductoByProductoID(ProveedorRowKey provKey, ProductoRowKey prodKey);

        List<ProveedorRow> GetProveedoresByProducto(ProductoRowKey prodKey);

        List<ProductoServicios> GetServiciosByProducto(ProductoRowKey prodKey);

        List<ServicioProductos> GetProductosByServicio(ServicioRowKey servKey);

        void AddProductosServicio(ProductosServicioRow productosServicio, out ProductosServicioRowKey productosServicioRowKey);

        void DeleteProductosServicio(ProductosServicioRowKey productosServicioRowKey);

        void AddServiciosBono(BonoLineaRow bonoLinea, out BonoLineaRowKey bonoLineaRowKey);

        void DeleteServiciosBono(BonoLineaRowKey bonoLineaRowKey);

        List<BonoServicios> GetServiciosByBono(BonoRowKey bonoKey);

        void AddBono(BonoRow bono, out BonoRowKey bonoKey);

        void AddImpuesto(ImpuestoRow impuesto);

        BonoRow GetBono(BonoRowKey bonoKey);

        BonoRow GetBonoByName(string name);

        List<BonoSearchResult> SearchBono(Nullable<long> bonoID, string nombre, string departamento, string categoria, string clase, double? precioMin, double? precioMax);

        /// <summary>
        /// The four plain bool flags choose which item kinds take part in the search.
        /// useProfessional is nullable, so it carries a third state besides true and false.
        /// </summary>
        List<ItemSearchResult> SearchItem(string nombre, DepartamentoRowKey departamentID, CategoriaRowKey categoryID, ClaseRowKey classID, ProveedorRowKey dealerKey, bool useRate, bool useProduct, bool useService, bool useBonus, Nullable<bool> useProfessional);

        /// <summary>
        /// Unlike most adders, the key is an input here, not an out parameter. The caller
        /// constructs the TarifaPeriodoRowKey before the call.
        /// </summary>
        void AddTarifaPeriodo(TarifaPeriodoRow tarifaPeriodo, TarifaPeriodoRowKey tarifaPeriodoKey);

        void DeleteTarifaPeriodo(TarifaPeriodoRowKey tarifaPeriodoKey);

        List<TarifaPeriodoRow> GetPeriodosTarifas();

        List<ItemTarifaRow> GetTarifasByItem(ItemRowKey itemKey);

        ItemTarifaRow GetTarifaByItemAndTarifa(ItemRowKey itemKey, TarifaRowKey tarifaKey);

        /// <summary>
        /// Same pattern as AddTarifaPeriodo: the caller supplies the ItemTarifaRowKey instead of
        /// receiving one.
        /// </summary>
        void AddItemTarifa(ItemTarifaRow itemTarifa, ItemTarifaRowKey itemTarifaKey);

        void DeleteItemTarifa(ItemTarifaRowKey itemTarifaKey);

        void DeleteCaja(CajaRowKey cajaKey);

        void DeleteProducto(ProductoRowKey productoKey);

        void DeleteServicio(ServicioRowKey servicioKey);

        void DeleteBono(BonoRowKey bonoKey);

        void DeleteImpuesto(ImpuestoRowKey impuestoKey);

        void UpdateImpuesto(ImpuestoRow impuesto);

        /// <summary>
        /// Takes the old and new tax identifiers as plain int values rather than ImpuestoRowKey
        /// instances.
        /// </summary>
        void ActualizaImpuestoProducto(int impuestoViejo, int impuestoNuevo);

        List<BonoRow> GetAllBonos();

        /// <summary>
        /// Answers a yes/no question about a voucher key, with no list of the services involved.
        /// </summary>
        bool HasBondOutstandingService(BonoRowKey key);
        void AddFichaTecnicoConcepto(FichaTecnicoConceptoRow ficha, out FichaTecnicoConceptoRowKey fichaKey);
    }

    /// <summary>
    /// Staff and operations contract. It covers employees, agenda entries, resources and cabins,
    /// staff and client balance movements, client points, calendars, schedule types, holidays,
    /// attendance and data export.
    /// </summary>
    public interface ICentro
    {
        void AddEmpleado(EmpleadoRow empleado, out EmpleadoRowKey empleadoKey);

        Empleado GetEmpleado(EmpleadoRowKey empleadoKey);

        void AddEmpleadoHorario(EmpleadoHorarioRow empleadoHorario, out EmpleadoHorarioRowKey empleadoHorarioKey);

        void DeleteEmpleadoHorario(EmpleadoHorarioRowKey empleadoHorarioKey);

        void AddEmpleadoComision(EmpleadoComisionRow empleadoComision, out EmpleadoComisionRowKey empleadoComisionKey);

        void DeleteEmpleadoComision(EmpleadoComisionRowKey empleadoComisionKey);

        /// <summary>
        /// page and itemCount make this a paged search. activos is nullable, so an implementation
        /// can tell true, false and null apart.
        /// </summary>
        List<EmpleadoSearchResult> SearchEmpleado(string nombre, string apellidos, string telefonoFijo, string telefonoMovil, string nif, Nullable<bool> activos = null, int page = 0, int itemCount = 0);

        List<EmpleadoSearchResult> SearchEmpleadoByCode(string codigo);

        List<EmpleadoActivo> GetEmpleadosActivos();

        List<Empleado> GetEmpleados();

        /// <summary>
        /// This overload stores one agenda entry with its service rows and returns a single key.
        /// </summary>
        void AddEntradaAgenda(AgendaRow agendaEntrada, List<AgendaServiciosRow> servicios, out AgendaRowKey agendaKey);

        /// <summary>
        /// Same entry and services, given a list of dates. The keys come back as a list through the
        /// out parameter rather than as one key.
        /// </summary>
        void AddEntradaAgenda(AgendaRow agendaEntrada, List<AgendaServiciosRow> servicios, List<DateTime> dates, out List<AgendaRowKey> agendaKey);

        List<AgendaRow> GetEntradasAgenda(EmpleadoRowKey empleadoKey, DateTime fechaInicial, DateTime fechaFin);

        List<AgendaRow> GetEntradasAgendaByServicioID(long? servicioID, EmpleadoRowKey empleadoKey, DateTime fechaInicial, DateTime fechaFin);

        List<Agenda> GetEntradasAgendaMod(EmpleadoRowKey empleadoKey, DateTime fechaInicial, DateTime fechaFin);

        List<ListadosRow> GetListados();

        List<ListadoPropiedadRow> GetListadoPropiedadByListado(int listadoID);
        void DeleteEntradaAgenda(AgendaRowKey agendaKey);

        /// <summary>
        /// Identifies the entry by key only and passes the full list of service rows alongside it.
        /// </summary>
        void UpdateEntradaAgenda(AgendaRowKey agendaKey, List<AgendaServiciosRow> listServRow);

        void InsertEntradaAgendaServicios(AgendaServiciosRow agendaServicios);

        /// <summary>
        /// Receives both the agenda row and its service rows in one call, so whatever start and end
        /// handling happens here has both to hand.
        /// </summary>
        void UpdateEntradaAgenda_CalculaHora_InicioFin(AgendaRow Sagenda, List<AgendaServiciosRow> servs);

        List<ServicioRow> GetServicioByAgendaID(int agendaID);

        List<AgendaServiciosRow> GetServiciosByAgendaID(AgendaRowKey agendaKey);

        List<RecursoRow> GetRecursos();

        List<RecursoRow> GetRecursosActivos();

        void AddCabina(CabinaRow cabina, out CabinaRowKey cabinaKey);

        CabinaRow GetCabina(CabinaRowKey cabinaKey);

        /// <summary>
        /// The movement key is an input, like AddTarifaPeriodo, so the caller creates it.
        /// </summary>
        void AddEmpleadoSaldoMovimiento(EmpleadoSaldoMovimientoRow empleadoSaldoMovimiento, EmpleadoSaldoMovimientoRowKey empleadoSaldoMovimientoRowKey);

        /// <summary>
        /// Stores a client balance movement together with its list of payment rows in one call, and
        /// returns the movement key through out.
        /// </summary>
        void AddClienteSaldoMovimiento(ClienteSaldoMovimientoRow clienteSaldoMovimiento, List<ClienteSaldoMovimientoPagoRow> pagos, out ClienteSaldoMovimientoRowKey clienteSaldoMovimientoRowKey);

        ixsaNex.Pridabex.Data.Entities.ClienteSaldoMovimiento GetClienteSaldoMovimiento(ClienteSaldoMovimientoRowKey clienteSaldoMovimientoRowKey);

        void AddEmpleadoSaldoMovimientoConcepto(EmpleadoSaldoMovimientoConceptoRow empleadoSaldoMovimientoConcepto, EmpleadoSaldoMovimientoConceptoRowKey empleadoSaldoMovimientoConceptoRowKey);

        void DeleteEmpleadoSaldoMovimientoConcepto(EmpleadoSaldoMovimientoConceptoRowKey empleadoSaldoMovimientoConceptoRowKey);

        EmpleadoSaldoMovimientoConceptoRow[] GetAllEmpleadoSaldoMovimientoConcepto();

        bool EmpleadoSaldo_HasHistory(EmpleadoRowKey empleadoKey);

        /// <summary>
        /// elementsShow and pageNum page through the staff balance history.
        /// EmpleadoSaldo_HasHistory lets a caller test whether any history exists first.
        /// </summary>
        List<EmpleadoSaldoHistory> GetEmpleadoSaldoHistory(EmpleadoRowKey empleadoKey, int elementsShow, int pageNum);

        List<EmpleadoSaldoHistory> GetEmpleadoSaldo(EmpleadoRowKey empleadoKey, DateTime fechaInicial);
        /// <summary>
        /// Overload-style sibling of GetEmpleadoSaldo that bounds the history by both a start date
        /// and an end date instead of a start date only.
        /// </summary>
        List<EmpleadoSaldoHistory> GetEmpleadoSaldoByDate(EmpleadoRowKey empleadoKey, DateTime fechaInicial, DateTime fechaFinal);
        
        bool ClienteSaldo_HasHistory(ClienteRowKey clienteKey);

        bool ClientePuntos_HasHistory(ClienteRowKey clienteKey);

        /// <summary>
        /// Returns a decimal computed for one movement key.
        /// </summary>
        decimal ClienteSaldo_SumFromMov(ClienteSaldoMovimientoRowKey mov);

        List<ClienteSaldoHistory> GetClienteSaldo(ClienteRowKey clienteKey, DateTime fechaInicial);
        /// <summary>
        /// Filters client balance movements by a single DateTime with no client key, so the result
        /// can span several clients.
        /// </summary>
        List<ClienteSaldoHistory> GetClienteSaldoMoviemientoByUniqueDate(DateTime fechaMovimiento);

        List<ClientePuntosHistory> GetClientePuntos(ClienteRowKey clienteKey, DateTime fechaInicial);

        List<ClientePuntosHistory> GetLastClientePuntos(ClienteRowKey clienteKey, int top);

        void AddEmpresa(EmpresaRow empresa);

        void AddCalendario(CalendarioRow calendario);

        List<CalendarioRow> GetAllCalendario();

        void DeleteCalendario(CalendarioRowKey calendarioRowKey);

        List<ProximasCitasRow> CitasByCliente(ClienteRowKey clienteKey, DateTime fechaInicio, DateTime fechaFin);

        void AddTipoHorario(TipoHorarioRow tipoHorario);

        TipoHorarioRow GetTipoHorario(TipoHorarioRowKey tipoHorarioKey);

        List<TipoHorarioRow> GetAlltipoHorario();

        TipoHorarioRow GetTipoHorarioPredeterminado();

        /// <summary>
        /// GetCalendario has three overloads: by year, by year and month, and by key. The first two
        /// return lists and the last returns one Calendario.
        /// </summary>
        List<Calendario> GetCalendario(int year);

        List<Calendario> GetCalendario(int year, int month);

        Calendario GetCalendario(CalendarioRowKey calendarioRowKey);

        /// <summary>
        /// Unlike the other Delete methods, this one returns bool, so callers can see whether the
        /// schedule type was removed.
        /// </summary>
        bool DeleteTipoHorario(TipoHorarioRowKey tipoHorarioRowKey);

        TarifaRow GetTarifa(TarifaRowKey tarifaKey);

        /// <summary>
        /// Reports existence as an int, not a bool.
        /// </summary>
        int ExistCalendario(CalendarioRowKey calendarioRowKey);
        int NumCitas(EmpleadoRowKey empleadoKey, DateTime fechaInicio, DateTime fechaFin);

        void DeleteEmpleado(EmpleadoRowKey empleadoKey);

        ServidoresSMTPRow GetServidorSMTPByNombre(string NombreServidor);

        /// <summary>
        /// Table and property names travel as plain strings, and the result is a System.Data
        /// DataSet rather than typed rows.
        /// </summary>
        DataSet DataExport(string TableName, string Properties);

        void SetImpuestoIDentity(int valorInicial);

        List<ClienteSearchResult> GetClientesByCumpleaños();

        Entity.Agenda GetAgendaById(AgendaRowKey key);
        AgendaRow GetAgendaRowByID(AgendaRowKey ark);

        /// <summary>
        /// Non-generic IList overload. The Guid overload below returns a typed
        /// List&lt;AgendaRow&gt;, so only that one gives compile-time element typing.
        /// </summary>
        IList GetAgendaRowList();
        List<AgendaRow> GetAgendaListDate(DateTime fechaInicio, DateTime fechaFin);

        List<AgendaRow> GetCitasRecursivasByID(int citaRecursivaID);
        List <EmpleadoRowKey> GetEmpleadosAsistencia();

        /// <summary>
        /// doOnlyIfOut defaults to false. C# bakes an optional parameter's default into each call
        /// site from the static type used, so changing the default here does not alter callers that
        /// are already compiled.
        /// </summary>
        bool DoCheckInOut(EmpleadoRowKey key, bool doOnlyIfOut = false);
        EmpleadoAsistenciaRow GetLastCheckIn(EmpleadoRowKey key);
        List<AgendaRow> GetAgendaRowList(Guid empleadoID);
        List<EmpleadoVacacion> GetNextVacacionByEmpleado(EmpleadoRowKey empleadoRowKey);
        void AddEmpleadoVacacion(EmpleadoVacacionRow empleado);
        void DeleteEmpleadoVacacion(EmpleadoVacacionRowKey empleado);
        /// <summary>
        /// Takes one day and returns plain EmpleadoRow values. GetNextVacacionByEmpleado, by
        /// contrast, returns EmpleadoVacacion entities.
        /// </summary>
        List<EmpleadoRow> GetEmpleadoNoVacacionesByDay(DateTime fecha);
        List<EmpleadoVacacionRow> GetHistorialVacaciones(DateTime fechaInicio, DateTime fechaFin);
        List<EmpleadoVacacionRow> GetEmpleadoVacacionByEmployee(Guid empleadoID, DateTime fechaInicio, DateTime fechaFin);
    }

    public interface ICommon
    {
        /// <summary>
        /// Names the table, field and key column as strings, with value and key typed as object, so
        /// nothing is checked at compile time. The bool result is the only outcome the contract
        /// reports.
        /// </summary>
        bool Update(string tableName, string fieldName, object value, string keyName, object key);
    }
}
