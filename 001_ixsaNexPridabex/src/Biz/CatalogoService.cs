/*
 * Serves the salon catalogue through ICatalogo by turning keys and filter values into table calls
 * on the *RowDAL classes or query calls on SPs, and by turning SQL Server Compact constraint
 * errors into domain exceptions. Productos, servicios and bonos share one ID space through Item
 * rows. Each Add method picks or checks an ID, inserts the typed row, then inserts the matching
 * Item row, so the typed insert always comes first. Prices come from system parameters 15 and 16
 * and from TarifaPeriodo rows, both when one item is fetched by ID and when SearchItem chooses the
 * price list it passes to its query. Deletions of catalogue rows try a physical delete and fall
 * back to setting the eliminado column.
 */
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.DalCompact;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Linq;

namespace ixsaNex.Pridabex.Biz
{
	/// <summary>
	/// Business Logic for Catalogo.
	/// </summary>
    public class CatalogoService : CommonService, ICatalogo
	{
		#region Departamento Methods
		
		/// <summary>
		/// Returns all Departamento objects.
		/// </summary>
		/// <remarks>Returns all Departamento objects.</remarks>
		public List<DepartamentoRow> GetAllDepartamento()
		{
			// Every list read in this class has the same shape: create an empty list, let the DAL
			// fill it in place, and return it, so the caller always gets a new list object even
			// when nothing is added.
			var list = new List<DepartamentoRow>();			
			DepartamentoRowDAL.GetList(list);
			return list;
		}
		
		/// <summary>
		/// Returns a single Departamento object based on a DepartamentoKey object.
		/// </summary>
		/// <remarks>Returns a single Departamento object based on a DepartamentoKey object.</remarks>
		public DepartamentoRow GetDepartamento(DepartamentoRowKey departamentoKey)
		{
			// The DAL copies the matching row's values into the new instance it is given; this
			// method always returns that instance and never returns null itself.
			var departamento = new DepartamentoRow();
			DepartamentoRowDAL.Get(departamentoKey, departamento);
			return departamento;
		}
		
		#endregion
		
		#region Categoria Methods
		
		/// <summary>
		/// Returns all Categoria objects.
		/// </summary>
		/// <remarks>Returns all Categoria objects.</remarks>
		public List<CategoriaRow> GetAllCategoria()
		{
			// Same fill-in-place read as the departamento list, over the categoria table.
			var list = new List<CategoriaRow>();			
			CategoriaRowDAL.GetList(list);
			return list;
		}
		
		/// <summary>
		/// Returns a single Categoria object based on a CategoriaKey object.
		/// </summary>
		/// <remarks>Returns a single Categoria object based on a CategoriaKey object.</remarks>
		public CategoriaRow GetCategoria(CategoriaRowKey categoriaKey)
		{
			var categoria = new CategoriaRow();
			CategoriaRowDAL.Get(categoriaKey, categoria);
			return categoria;
		}

		/// <summary>
		/// Add a caja to Caja database.
		/// </summary>
		/// <param name="caja">Caja data.</param>
		/// <param name="cajaKey">Key Caja output data.</param>
		public void AddCaja(ixsaNex.Pridabex.Data.Entities.CajaRow caja, out ixsaNex.Pridabex.Data.Entities.CajaRowKey cajaKey)
		{
			// The key is read back from the row after Insert, so the caller receives the CajaID
			// the row holds once the insert returns instead of building a key beforehand.
			cajaKey = new ixsaNex.Pridabex.Data.Entities.CajaRowKey();

			CajaRowDAL.Insert(caja);
			cajaKey.CajaID = caja.CajaID;
		}

        /// <summary>
        /// Tax rows go straight to the DAL with no ID bookkeeping, unlike the catalogue items
        /// below; insert errors reach the caller unchanged.
        /// </summary>
        public void AddImpuesto(ImpuestoRow impuesto)
        {
            ImpuestoRowDAL.Insert(impuesto);
        }

        public void UpdateImpuesto(ImpuestoRow impuesto)
        {
            ImpuestoRowDAL.Update(impuesto);
        }

        public void ActualizaImpuestoProducto(int impuestoViejo, int impuestoNuevo)
        {
            // Hands the old and new tax IDs to SPs in that order; nothing is read back and no
            // Impuesto row is written here.
            SPs.ActualizaImpuestoProducto(impuestoViejo, impuestoNuevo);
        }

        /// <summary>
        /// Add a categoria to Categoria database.
        /// </summary>
        /// <param name="categoria">Categoria data.</param>
        /// <param name="categoriaKey">Key Categoria output data.</param>
		public void AddCategoria(CategoriaRow categoria, out CategoriaRowKey categoriaKey)
		{
			// As with cajas, the output key copies CategoriaID from the row after the insert.
			categoriaKey = new CategoriaRowKey();

            CategoriaRowDAL.Insert(categoria);
			categoriaKey.CategoriaID = categoria.CategoriaID;
		}
		
		#endregion
		
		#region Clase Methods
		
		/// <summary>
		/// Returns all Clase objects.
		/// </summary>
		/// <remarks>Returns all Clase objects.</remarks>
		public List<ClaseRow> GetAllClase()
		{
			var list = new List<ClaseRow>();			
			ClaseRowDAL.GetList(list);
			return list;
		}
		
		/// <summary>
		/// Returns a single Clase object based on a ClaseKey object.
		/// </summary>
		/// <remarks>Returns a single Clase object based on a ClaseKey object.</remarks>
		public ClaseRow GetClase(ClaseRowKey claseKey)
		{
			var clase = new ClaseRow();
			ClaseRowDAL.Get(claseKey, clase);
			return clase;
		}
		
		/// <summary>
		/// Add a clase to Clase database.
		/// </summary>
		/// <param name="clase">Clase data.</param>
		/// <param name="claseKey">Key Clase output data.</param>
		public void AddClase(ClaseRow clase, out ClaseRowKey claseKey)
		{
			// Same insert-then-read-key pattern as AddCategoria, for clases.
			claseKey = new ClaseRowKey();

            ClaseRowDAL.Insert(clase);
			claseKey.ClaseID = clase.ClaseID;
		}
		
		#endregion
		
		#region Search Methods
		
		/// <summary>
		/// Gets categorias from departamento parameters.
		/// </summary>
		/// <param name="departamentoKey">Departamento filter.</param>
		/// <returns>categorias list filtered.</returns>
		public List<CategoriaRow> GetSearchCategoriaByDepartamento(DepartamentoRowKey departamentoKey)
		{
			// A null key passes a null filter, which drops the departamento condition; otherwise
			// the key's DepartamentoID becomes the filter.
			if (departamentoKey == null)
			{
				return SPs.GetCategoriaByDepartamento(null);
			}
			else
			{
				return SPs.GetCategoriaByDepartamento(departamentoKey.DepartamentoID);
			}
		}

        /// <summary>
        /// Gets producto categories from departamento parameters.
        /// </summary>
        /// <param name="departamentoKey">Departamento filter.</param>
        /// <returns>categorias list filtered.</returns>
        public List<CategoriaRow> GetSearchCategoriaInProductoByDepartamento(DepartamentoRowKey departamentoKey, bool? usoInterno)
        {
            // usoInterno is forwarded as given, null included; only the departamento key is
            // null-checked here.
            if (departamentoKey == null)
            {
                return SPs.GetSearchCategoriaInProductoByDepartamento(null, usoInterno);
            }
            else
            {
                return SPs.GetSearchCategoriaInProductoByDepartamento(departamentoKey.DepartamentoID, usoInterno);
            }
        }

        /// <summary>
        /// Gets servicio categories from departamento parameters.
        /// </summary>
        /// <param name="departamentoKey">Departamento filter.</param>
        /// <returns>categorias list filtered.</returns>
        public List<CategoriaRow> GetSearchCategoriaInServicioByDepartamento(DepartamentoRowKey departamentoKey)
        {
            // This variant takes no usoInterno argument; a null departamento key again becomes a
            // null filter.
            if (departamentoKey == null)
            {
                return SPs.GetSearchCategoriaInServicioByDepartamento(null);
            }
            else
            {
                return SPs.GetSearchCategoriaInServicioByDepartamento(departamentoKey.DepartamentoID);
            }
        }

        /// <summary>
		/// Gets clases from categoria parameters.
		/// </summary>
		/// <param name="categoriaKey">Categoria filter.</param>
		/// <returns>clases list filtered.</returns>
		public ClaseRow[] GetSearchClaseByCategoria(CategoriaRowKey categoriaKey)
		{
			// categoriaKey must not be null because its CategoriaID is read directly. The rows are
			// sorted by Nombre here with LINQ and copied to an array, so their order does not
			// depend on the query.
			return SPs.GetClaseByCategoria(categoriaKey.CategoriaID).OrderBy(c => c.Nombre).ToArray();
		}

        /// <summary>
        /// Gets producto clases from departamento and categoria parameters.
        /// </summary>
        /// <param name="departamentoKey">Departamento filter.</param>
        /// <param name="categoriaKey">Categoria filter.</param>
        /// <returns>clases list filtered.</returns>
        public List<ClaseRow> GetSearchClaseInProductoByDepartamentoAndCategoria(DepartamentoRowKey departamentoKey, CategoriaRowKey categoriaKey, bool? usoInterno)
        {
            // Only departamentoKey may be null. categoriaKey is always dereferenced, so a null one
            // throws NullReferenceException before any query runs.
            if (departamentoKey == null)
            {
                return SPs.GetSearchClaseInProductoByDepartamentoAndCategoria(null, categoriaKey.CategoriaID, usoInterno);
            }
            else
            {
                return SPs.GetSearchClaseInProductoByDepartamentoAndCategoria(departamentoKey.DepartamentoID, categoriaKey.CategoriaID, usoInterno);
            }
        }

        /// <summary>
        /// Gets servicio clases from departamento and categoria parameters.
        /// </summary>
        /// <param name="departamentoKey">Departamento filter.</param>
        /// <param name="categoriaKey">Categoria filter.</param>
        /// <returns>clases list filtered.</returns>
        public List<ClaseRow> GetSearchClaseInServicioByDepartamentoAndCategoria(DepartamentoRowKey departamentoKey, CategoriaRowKey categoriaKey)
        {
            // Neither key is null-checked, so both must be supplied.
            return SPs.GetSearchClaseInServicioByDepartamentoAndCategoria(departamentoKey.DepartamentoID, categoriaKey.CategoriaID);
        }

        /// <summary>
        /// Gets clases (product or servicio or bono) from departamento and categoria parameters.
        /// </summary>
        /// <param name="departamentoKey">Departamento filter.</param>
        /// <param name="categoriaKey">Categoria filter.</param>
        /// <returns>Clases list filtered.</returns>
        public List<ClaseRow> GetSearchClaseInItemByDepartamentoAndCategoria(DepartamentoRowKey departamentoKey, CategoriaRowKey categoriaKey)
        {
            // Both keys are optional, and each null key becomes a null int? filter value.
            return SPs.GetSearchClaseInItemByDepartamentoAndCategoria(departamentoKey == null ? null : (int?)departamentoKey.DepartamentoID, categoriaKey == null ? null : (int?)categoriaKey.CategoriaID);
        }
		
		/// <summary>
		/// Returns a single Producto object based on a ProductoKey object.
		/// </summary>
		/// <remarks>Returns a single Producto object based on a ProductoKey object.</remarks>
		public ProductoRow GetProducto(ProductoRowKey productoKey)
		{
			var producto = new ProductoRow();
			ProductoRowDAL.Get(productoKey, producto);
			return producto;
		}

        /// <summary>
		/// Returns a single Producto object based on its name.
		/// </summary>
		/// <remarks>Returns null when no Producto has the given name.</remarks>
		public ProductoRow GetProductoByName(string name)
        {
            // Starts as null so that a failed name search returns null instead of an empty row.
            ProductoRow producto = null;
            
            // The name search returns an ID, and 0 is the no-match value tested below; a producto
            // stored with ID 0 could never be found by name.
            var productoKey = new ProductoRowKey()
            {
                ProductoID = SPs.SearchProductoByName(name)
            };

            if (productoKey.ProductoID != 0)
            {
                producto = new ProductoRow();
                // The full row is loaded only once an ID has been found, so a miss costs a single
                // query.
                ProductoRowDAL.Get(productoKey, producto);
            }

			return producto;
		}

		/// <summary>
		/// Adds a producto and its Item row. A producto ID of 0 asks for a generated ID; any other
		/// ID is kept as given and then checked against the Item table that productos, servicios
		/// and bonos share. Constraint failures come back as PrimaryKeyConstraintException or
		/// DuplicateMainNameConstraintException, and anything else is rethrown.
		/// </summary>
		public void AddProducto(ProductoRow producto, out ProductoRowKey productoKey)
		{
			productoKey = new ProductoRowKey();
			// productoIDAnt is both the input and the out argument of GetMaxCode, so the routine
			// receives its starting 0.
			long productoIDAnt = 0;
			long productoIDNuevo = 0;
			//No se ha asignado ningun ID al producto?
			if (producto.ProductoID == 0)
			{
				//Se calcula el siguiente disponible
				SPs.GetMaxCode(productoIDAnt, false, out productoIDAnt);
				// productoIDNuevo only carries the value fetched just above into
				// Utilities.SiguienteNumero, which derives the new ID from it; AddServicio makes
				// the same GetMaxCode call with true instead of false.
				productoIDNuevo = productoIDAnt;
				producto.ProductoID = Utilities.SiguienteNumero(productoIDNuevo);
			}
			// The Item check and both inserts sit in one try, so a constraint error from either
			// insert is mapped the same way.
			try
			{
				ItemRow item = new ItemRow();
				ItemRowKey itemKey = new ItemRowKey();
				// The Item row is looked up under the producto's own ID, because an item ID is the
				// same number as the producto, servicio or bono it stands for.
				itemKey.ItemID = producto.ProductoID;

				//Comprueba si existe algún servicio o bono con el numero generado para el nuevo producto
				try
				{
					// An existing Item row blocks the producto insert when it already belongs to a
					// bono or a servicio; if it belongs to neither, the producto row is still
					// inserted.
					ItemRowDAL.Get(itemKey, item);

					//No existe un bono con ese id
					if (!item.BonoID.HasValue)
					{
						if (!item.ServicioID.HasValue)
						{
							ProductoRowDAL.Insert(producto);
						}
					}
				}
				catch (System.ArgumentException)
				{
					// An ArgumentException from the lookup is taken to mean no Item row exists
					// under that ID, so the producto is inserted directly.
					ProductoRowDAL.Insert(producto);
				}

				// The key is set and the Item insert runs on every path, including the one that
				// skipped the producto insert because the ID was taken; if that Item insert
				// violates the item primary key, the catch below turns it into
				// PrimaryKeyConstraintException.
				productoKey.ProductoID = producto.ProductoID;
				// The Item row links only to the producto, with ServicioID and BonoID null; those
				// are the fields AddServicio and AddBono read to see which kind owns an ID.
				var itemProducto = new ItemRow()
				{
					ItemID = producto.ProductoID,
					ProductoID = producto.ProductoID,
					ServicioID = null,
					BonoID = null
				};
				ItemRowDAL.Insert(itemProducto);
			}
			catch (SqlCeException ex)
			{
				// Only native error 25016 is inspected; any other SqlCeException is rethrown with
				// its stack intact.
				if (ex.NativeError == 25016)
				{
					// The constraint is recognised by substring in the message text, so a message
					// that names no known constraint falls through to the plain rethrow.
					if (ex.Message.Contains("Constraint name = PK_productoID")
						|| ex.Message.Contains("Constraint name = PK_itemID"))
					{
						throw new PrimaryKeyConstraintException();
					}

					// The second test matches only a constraint whose name starts with _Nombre,
					// because the "Constraint name = " prefix is part of the searched text.
					if (ex.Message.Contains("Constraint name = UQ_Producto_Nombre")
						|| ex.Message.Contains("Constraint name = _Nombre"))
					{
						throw new DuplicateMainNameConstraintException();
					}

					// Error 25016 with no recognised constraint name is rethrown unchanged.
					throw;
				}
				else
				{
					throw;
				}
			}

		}
		
		/// <summary>
		/// Returns a single Servicio object based on a ServicioKey object.
		/// </summary>
		/// <remarks>Returns a single Servicio object based on a ServicioKey object.</remarks>
		public ServicioRow GetServicio(ServicioRowKey servicioKey)
		{
			var servicio = new ServicioRow();
			ServicioRowDAL.Get(servicioKey, servicio);
			return servicio;
		}

        /// <summary>
		/// Returns a single Servicio object based on its name.
		/// </summary>
		/// <remarks>Returns null when no Servicio has the given name.</remarks>
		public ServicioRow GetServicioByName(string name)
        {
            ServicioRow servicio = null;
            var servicioKey = new ServicioRowKey()
            {
                ServicioID = SPs.SearchServicioByName(name)
            };

            if (servicioKey.ServicioID != 0)
            {
                servicio = new ServicioRow();
                ServicioRowDAL.Get(servicioKey, servicio);
            }
			
			return servicio;
		}

		/// <summary>
		/// Mirrors AddProducto for servicios: generate an ID when it is 0, check the shared Item
		/// table, insert the servicio, then insert its Item row, mapping the same kinds of
		/// constraint failure to domain exceptions.
		/// </summary>
		public void AddServicio(ServicioRow servicio, out ServicioRowKey servicioKey)
		{
			servicioKey = new ServicioRowKey();
			long servicioIDAnt = 0;
			long servicioIDNuevo = 0;
			//No se ha asignado ningun ID al servicio?
			if (servicio.ServicioID == 0)
			{
				//Se calcula el siguiente disponible
				SPs.GetMaxCode(servicioIDAnt, true, out servicioIDAnt);
				// GetMaxCode is called with true here where AddProducto passes false, and the
				// result feeds Utilities.SiguienteNumero the same way.
				servicioIDNuevo = servicioIDAnt;
				servicio.ServicioID = Utilities.SiguienteNumero(servicioIDNuevo);
			}

			try
			{
				ItemRow item = new ItemRow();
				ItemRowKey itemKey = new ItemRowKey();
				itemKey.ItemID = servicio.ServicioID;

				//Comprueba si existe algún producto o bono con el numero generado para el nuevo servicio
				try
				{
					// Here a bono or producto already holding the ID stops the servicio insert; an
					// Item row owned by neither lets it go ahead.
					ItemRowDAL.Get(itemKey, item);
					//No existe un bono con ese id
					if (!item.BonoID.HasValue)
					{
						if (!item.ProductoID.HasValue)
						{
							ServicioRowDAL.Insert(servicio);
						}
					}
				}
				catch (System.ArgumentException)
				{
					// An ArgumentException from the lookup again means the ID is free.
					ServicioRowDAL.Insert(servicio);
				}

				servicioKey.ServicioID = servicio.ServicioID;
				// The Item row names only the servicio, and the other two links stay null.
				var itemServicio = new ItemRow()
				{
					ItemID = servicio.ServicioID,
					ServicioID = servicio.ServicioID,
					ProductoID = null,
					BonoID = null,
				};
				ItemRowDAL.Insert(itemServicio);
			}
			catch (SqlCeException ex)
			{
				// Same error mapping as AddProducto, using the servicio primary key and name
				// constraint names.
				if (ex.NativeError == 25016)
				{
					if (ex.Message.Contains("Constraint name = PK_servicioID")
						|| ex.Message.Contains("Constraint name = PK_itemID"))
					{
						throw new PrimaryKeyConstraintException();
					}

					if (ex.Message.Contains("Constraint name = UQ_Servicio_Nombre")
						|| ex.Message.Contains("Constraint name = _Nombre"))
					{
						throw new DuplicateMainNameConstraintException();
					}

					throw;
				}
				else
				{
					throw;
				}
			}

		}

        /// <summary>
        /// Gets Producto or Servicio or Bono with an id
        /// </summary>
        public void GetProductoOrServicioOrBono(long identificador, out ProductoRow producto, out ServicioRow servicio, out BonoRow bono)
        {
            // One identifier is tried as a producto, a servicio and a bono in turn, because the
            // three share one number space. Each out value starts as an empty row and is set to
            // null when its own lookup or price step throws.
            var productoKey = new ProductoRowKey();
            producto = new ProductoRow();
            var servicioKey = new ServicioRowKey();
            servicio = new ServicioRow();
            var bonoKey = new BonoRowKey();
            bono = new BonoRow();

            productoKey.ProductoID = identificador;
            servicioKey.ServicioID = identificador;
            bonoKey.BonoID = identificador;

            // The price-list switch and the fixed list ID are read once and reused for all three
            // lookups.
            var parametroSistemaTarifaActivaRow = new ParametroSistemaRow();
            var parametroSistemaTarifaRow = new ParametroSistemaRow();
            
            ParametroSistemaRowKey parametroSistemaKey = new ParametroSistemaRowKey();
            parametroSistemaKey.ParametroSistemaID = 15; // id del parámetro sistema Tarifa activa
            ParametroSistemaRowDAL.Get(parametroSistemaKey, parametroSistemaTarifaActivaRow);
            // Only the exact string "1" enables price lists; any other value leaves the stored pvp
            // on every row. A null Valor throws NullReferenceException here, before any item is
            // read.
            bool tarifaActiva = parametroSistemaTarifaActivaRow.Valor.Equals("1") ? true : false;
            
            // 0 means no fixed list, so the price then comes from the weekday and time periods.
            int tarifaAplicable = 0;
            // Si la tarifa activa está activada se obtiene la tarifa
            if (tarifaActiva)
            {
                parametroSistemaKey.ParametroSistemaID = 16; // id del parámetro sistema Tarifa
                ParametroSistemaRowDAL.Get(parametroSistemaKey, parametroSistemaTarifaRow);

                // A value that is not an integer falls back to 0 and switches to period pricing
                // rather than failing: "3" selects list 3, while "abc" leads to the period search.
                if (!int.TryParse(parametroSistemaTarifaRow.Valor, out tarifaAplicable))
                {
                    tarifaAplicable = 0;
                }
            }

            // Any exception inside this block, whether from the row read or from the price steps,
            // sets producto to null.
            try
            {
                ProductoRowDAL.Get(productoKey, producto);
                // Si la tarifa activa está activada, se obtiene el pvp de la tarifa
                if (tarifaActiva)
                {
                    // The item key reuses the producto's ID, matching how AddProducto creates the
                    // Item row.
                    ItemRowKey itemKeyProducto = new ItemRowKey()
                    {
                        ItemID = producto.ProductoID
                    };

                    // ¿El pvp es de una tarifa prefijada?
                    if (tarifaAplicable != 0)
                    {
                        TarifaRowKey tarifaKey = new TarifaRowKey()
                        {
                            TarifaID = tarifaAplicable
                        };
                        // A fixed list replaces pvp only when the item has a price on it; with no
                        // ItemTarifa row the stored pvp stays.
                        var itemTarifa = GetTarifaByItemAndTarifa(itemKeyProducto, tarifaKey);
                        if (itemTarifa != null)
                        {
                            producto.Pvp = itemTarifa.Pvp;
                        }
                    }
                    // El pvp se basa en el horario y no en una tarifa prefijada
                    else
                    {
                        // Si el producto no tiene definido un pvp para ese horario
                        // se toma el pvp original
                        foreach (TarifaPeriodoRow tarifaPeriodo in GetPeriodosTarifas())
                        {
                            // Periods are scanned in DAL order, and the first one matching today
                            // and the current time decides; later periods are never examined.
                            int day = tarifaPeriodo.Dia;
                            // Dia is compared with DayOfWeek cast to int, where Sunday is 0 and
                            // Saturday is 6, so a Monday period must store 1.
                            if (day.Equals((int)DateTime.Today.DayOfWeek))
                            {
                                // HoraInicial and HoraFinal are text parsed as TimeSpan, so
                                // "09:30" becomes 9 h 30 min; a string that does not parse throws
                                // and sends control to the catch.
                                TimeSpan horaInicio = TimeSpan.Parse(tarifaPeriodo.HoraInicial);
                                TimeSpan horaFin = TimeSpan.Parse(tarifaPeriodo.HoraFinal);
                                DateTime now = DateTime.Now;
                                // Seconds are dropped so the test works at minute precision. At
                                // 14:00:45 the value is 14:00, which still lies inside a period
                                // ending at "14:00" because both bounds are inclusive.
                                TimeSpan timeNow = new TimeSpan(now.Hour, now.Minute, 0);

                                if (horaInicio <= timeNow && timeNow <= horaFin)
                                {
                                    TarifaRowKey tarifaKeyPeriodo = new TarifaRowKey()
                                    {
                                        TarifaID = tarifaPeriodo.TarifaID
                                    };

                                    // Se obtiene la tarifa y se comprueba si está activada. 
                                    TarifaRow tarifa = new TarifaRow();
                                    // The period only names a list, so the list's own Activa flag
                                    // is read to decide whether it may be used.
                                    TarifaRowDAL.Get(tarifaKeyPeriodo, tarifa);
                                    // An inactive list ends the scan with the original pvp, even
                                    // when a later period would also match.
                                    if (!tarifa.Activa)
                                    {
                                        break; // Se toma el pvp original
                                    }

                                    // With an active list, pvp is replaced only when this item has
                                    // a price on it.
                                    var itemTarifaPeriodo = GetTarifaByItemAndTarifa(itemKeyProducto, tarifaKeyPeriodo);
                                    if (itemTarifaPeriodo != null)
                                    {
                                        producto.Pvp = itemTarifaPeriodo.Pvp;
                                    }
                                    // The first matching period ends the scan whether or not it
                                    // changed the price.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                producto = null;
            }

            try
            {
                // The servicio pass repeats the producto price steps with the servicio's ID, and a
                // failure here nulls only servicio.
                ServicioRowDAL.Get(servicioKey, servicio);
                // Si la tarifa activa está activada, se obtiene el pvp de la tarifa
                if (tarifaActiva)
                {
                    ItemRowKey itemKeyServicio = new ItemRowKey()
                    {
                        ItemID = servicio.ServicioID
                    };
                
                    // ¿El pvp es de una tarifa prefijada?
                    if (tarifaAplicable != 0)
                    {
                        TarifaRowKey tarifaKey = new TarifaRowKey()
                        {
                            TarifaID = tarifaAplicable
                        };
                        var itemTarifa = GetTarifaByItemAndTarifa(itemKeyServicio, tarifaKey);
                        if (itemTarifa != null)
                        {
                            servicio.Pvp = itemTarifa.Pvp;
                        }
                    }
                    // El pvp se basa en el horario y no en una tarifa prefijada
                    else
                    {
                        // Si el servicio no tiene definido un pvp para ese horario
                        // se toma el pvp original
                        foreach (TarifaPeriodoRow tarifaPeriodo in GetPeriodosTarifas())
                        {
                            int day = tarifaPeriodo.Dia;
                            if (day.Equals((int)DateTime.Today.DayOfWeek))
                            {
                                TimeSpan horaInicio = TimeSpan.Parse(tarifaPeriodo.HoraInicial);
                                TimeSpan horaFin = TimeSpan.Parse(tarifaPeriodo.HoraFinal);
                                DateTime now = DateTime.Now;
                                TimeSpan timeNow = new TimeSpan(now.Hour, now.Minute, 0);

                                if (horaInicio <= timeNow && timeNow <= horaFin)
                                {
                                    TarifaRowKey tarifaKeyPeriodo = new TarifaRowKey()
                                    {
                                        TarifaID = tarifaPeriodo.TarifaID
                                    };

                                    // Se obtiene la tarifa y se comprueba si está activada. 
                                    TarifaRow tarifa = new TarifaRow();
                                    TarifaRowDAL.Get(tarifaKeyPeriodo, tarifa);
                                    if (!tarifa.Activa)
                                    {
                                        break; // Se toma el pvp original
                                    }

                                    var itemTarifaPeriodo = GetTarifaByItemAndTarifa(itemKeyServicio, tarifaKeyPeriodo);
                                    if (itemTarifaPeriodo != null)
                                    {
                                        servicio.Pvp = itemTarifaPeriodo.Pvp;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                servicio = null;
            }

            try
            {
                // The same steps for bonos, and a failure here nulls only bono.
                BonoRowDAL.Get(bonoKey, bono);
                // Si la tarifa activa está activada, se obtiene el pvp de la tarifa
                if (tarifaActiva)
                {
                    ItemRowKey itemKeyBono = new ItemRowKey()
                    {
                        ItemID = bono.BonoID
                    };

                    // ¿El pvp es de una tarifa prefijada?
                    if (tarifaAplicable != 0)
                    {
                        TarifaRowKey tarifaKey = new TarifaRowKey()
                        {
                            TarifaID = tarifaAplicable
                        };
                        var itemTarifa = GetTarifaByItemAndTarifa(itemKeyBono, tarifaKey);
                        if (itemTarifa != null)
                        {
                            bono.Pvp = itemTarifa.Pvp;
                        }
                    }
                    // El pvp se basa en el horario y no en una tarifa prefijada
                    else
                    {
                        // Si el bono no tiene definido un pvp para ese horario
                        // se toma el pvp original
                        foreach (TarifaPeriodoRow tarifaPeriodo in GetPeriodosTarifas())
                        {
                            int day = tarifaPeriodo.Dia;
                            if (day.Equals((int)DateTime.Today.DayOfWeek))
                            {
                                TimeSpan horaInicio = TimeSpan.Parse(tarifaPeriodo.HoraInicial);
                                TimeSpan horaFin = TimeSpan.Parse(tarifaPeriodo.HoraFinal);
                                DateTime now = DateTime.Now;
                                TimeSpan timeNow = new TimeSpan(now.Hour, now.Minute, 0);

                                if (horaInicio <= timeNow && timeNow <= horaFin)
                                {
                                    TarifaRowKey tarifaKeyPeriodo = new TarifaRowKey()
                                    {
                                        TarifaID = tarifaPeriodo.TarifaID
                                    };

                                    // Se obtiene la tarifa y se comprueba si está activada. 
                                    TarifaRow tarifa = new TarifaRow();
                                    TarifaRowDAL.Get(tarifaKeyPeriodo, tarifa);
                                    if (!tarifa.Activa)
                                    {
                                        break; // Se toma el pvp original
                                    }

                                    var itemTarifaPeriodo = GetTarifaByItemAndTarifa(itemKeyBono, tarifaKeyPeriodo);
                                    if (itemTarifaPeriodo != null)
                                    {
                                        bono.Pvp = itemTarifaPeriodo.Pvp;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                bono = null;
            }

        }

        /// <summary>
        /// Gets Producto search.
        /// </summary>
        /// <param name="nombre">Nombre filter.</param>
        /// <param name="departamento">Departamento filter.</param>
        /// <param name="categoria">Categoria filter.</param>
        /// <param name="clase">Clase filter.</param>
        /// <param name="precioMin">Precio min filter.</param>
        /// <param name="precioMax">Precio max filter.</param>
        /// <returns>Producto List.</returns>
        public List<ProductoSearchResult> SearchProducto(long? productoID, string marca, string nombre, string departamento, string categoria, string clase, Guid? proveedorID, double? precioMin, double? precioMax)
        {
            // Each text filter gets a trailing % so it becomes a prefix pattern, and a null filter
            // becomes "%" alone; for example nombre "Cha" becomes "Cha%". The ID, supplier and
            // price filters pass through untouched.
            nombre = string.Format("{0}%", nombre);
            marca = string.Format("{0}%", marca);
            departamento = string.Format("{0}%", departamento);
            categoria = string.Format("{0}%", categoria);
            clase = string.Format("{0}%", clase);
            
            return SPs.SearchProducto(productoID, marca, nombre, departamento, categoria, clase, proveedorID, precioMin, precioMax);
        }

		/// <summary>
		/// Gets Producto search.
		/// </summary>
		/// <param name="nombre">Nombre filter.</param>
		/// <param name="departamentoKey">Departamento filter.</param>
		/// <param name="categoriaKey">Categoria filter.</param>
		/// <param name="claseKey">Clase filter.</param>
		/// <returns>Producto List.</returns>
		public List<ProductoSearchResult> SearchProducto(long? productoID, string marca, string nombre, DepartamentoRowKey departamentoKey, CategoriaRowKey categoriaKey, ClaseRowKey claseKey)
		{
			// This overload filters the classification by key IDs instead of names, so only marca
			// and nombre get the % suffix.
			nombre = string.Format("{0}%", nombre);
			marca = string.Format("{0}%", marca);
			// Each null key becomes a null int? filter value.
			int? departamento = departamentoKey == null ? null : (int?)departamentoKey.DepartamentoID;
			int? categoria = categoriaKey == null ? null : (int?)categoriaKey.CategoriaID;
			int? clase = claseKey == null ? null : (int?)claseKey.ClaseID;

			return SPs.SearchProducto(productoID, marca, nombre, departamento, categoria, clase);
		}

		/// <summary>
		/// Gets Producto search.
		/// </summary>
		/// <param name="departamento">Departamento filter.</param>
		/// <param name="categoria">Categoria filter.</param>
		/// <param name="clase">Clase filter.</param>
		/// <returns>Producto List.</returns>
		public List<ProductoOrBonoFotoSearchResult> SearchProductoFotoByProveedor(long? productoID, string departamento, string categoria, string clase, Guid? proveedorID)
		{
			// Only the classification names become prefix patterns here; productoID and
			// proveedorID go through as given.
			departamento = string.Format("{0}%", departamento);
			categoria = string.Format("{0}%", categoria);
			clase = string.Format("{0}%", clase);

			return SPs.SearchProductoFotoByProveedor(productoID, departamento, categoria, clase, proveedorID);
		}

        /// <summary>
        /// Gets Servicio search.
        /// </summary>
        /// <param name="nombre">Nombre filter.</param>
        /// <param name="departamento">Departamento filter.</param>
        /// <param name="categoria">Categoria filter.</param>
        /// <param name="clase">Clase filter.</param>
        /// <param name="precioMin">Precio min filter.</param>
        /// <param name="precioMax">Precio max filter.</param>
        /// <returns>Servicio List.</returns>
        public List<ServicioSearchResult> SearchServicio(long? servicioID, string nombre, string departamento, string categoria, string clase, double? precioMin, double? precioMax)
        {
            // Servicio search applies the same prefix rule, without a marca filter.
            nombre = string.Format("{0}%", nombre);
            departamento = string.Format("{0}%", departamento);
            categoria = string.Format("{0}%", categoria);
            clase = string.Format("{0}%", clase);
            
            return SPs.SearchServicio(servicioID, nombre, departamento, categoria, clase, precioMin, precioMax);
        }
		
		/// <summary>
		/// Gets clases from departamento parameters.
		/// </summary>
		/// <param name="departamentoKey">Departamento filter.</param>
		/// <returns>clases list filtered.</returns>
		public ClaseRow[] GetSearchClaseByDepartamento(DepartamentoRowKey departamentoKey)
		{
			// departamentoKey must not be null. The query's order is kept, unlike
			// GetSearchClaseByCategoria, which sorts by Nombre.
			return SPs.GetSearchClaseByDepartamento(departamentoKey.DepartamentoID).ToArray();
		}
		
		/// <summary>
		/// Gets categorias from departamento and clase parameters.
		/// </summary>
		/// <param name="departamentoKey">Departamento filter.</param>
		/// <param name="claseKey">Clase filter.</param>
		/// <returns>categorias list filtered.</returns>
		public CategoriaRow[] GetSearchCategoriaInProductoByDepartamentoAndClase(DepartamentoRowKey departamentoKey, ClaseRowKey claseKey, bool? usoInterno)
		{
            // Both keys are read directly, so neither may be null; usoInterno is forwarded as
            // given.
            return SPs.GetSearchCategoriaInProductoByDepartamentoAndClase(departamentoKey.DepartamentoID, claseKey.ClaseID, usoInterno).ToArray();
		}

        /// <summary>
        /// Gets servicio categorias from departamento and clase parameters.
        /// </summary>
        /// <param name="departamentoKey">Departamento filter.</param>
        /// <param name="claseKey">Clase filter.</param>
        /// <returns>categorias list filtered.</returns>
        public CategoriaRow[] GetSearchCategoriaInServicioByDepartamentoAndClase(DepartamentoRowKey departamentoKey, ClaseRowKey claseKey)
        {
            // Servicio counterpart of the call above without usoInterno; both keys are required.
            return SPs.GetSearchCategoriaInServicioByDepartamentoAndClase(departamentoKey.DepartamentoID, claseKey.ClaseID).ToArray();
        }

        /// <summary>
        /// Gets productos by Categoria and Departamento.
        /// </summary>
        /// <param name="depKey">Departamento filter.</param>
        /// <param name="catKey">Categoria filter.</param>
        /// <param name="claseKey">Clase filter.</param>
        /// <returns>Productos List.</returns>
        public ProductoRow[] GetSearchProductoByClasificacion(DepartamentoRowKey depKey, CategoriaRowKey catKey, ClaseRowKey claseKey)
        {
            // Each null key becomes a null filter value for the SPs call.
            int? departamentoID = depKey == null ? null : (int?)depKey.DepartamentoID;
            int? categoriaID = catKey == null ? null : (int?)catKey.CategoriaID;
            int? claseID = claseKey == null ? null : (int?)claseKey.ClaseID;
            return SPs.GetSearchProductoByClasificacion(departamentoID, categoriaID, claseID).ToArray();
        }

        /// <summary>
        /// Servicio counterpart of the producto classification search, with the same null-key
        /// handling.
        /// </summary>
        public ServicioRow[] GetSearchServicioByClasificacion(DepartamentoRowKey depKey, CategoriaRowKey catKey, ClaseRowKey claseKey)
        {
            int? departamentoID = depKey == null ? null : (int?)depKey.DepartamentoID;
            int? categoriaID = catKey == null ? null : (int?)catKey.CategoriaID;
            int? claseID = claseKey == null ? null : (int?)claseKey.ClaseID;
            return SPs.GetSearchServicioByClasificacion(departamentoID, categoriaID, claseID).ToArray();
        }
		
		#endregion

		#region ProveedorProducto Methods

		/// <summary>
		/// Add a ProveedorProducto to ProveedorProducto database.
		/// </summary>
		/// <param name="proveedorProducto">ProveedorProducto data.</param>
		/// <param name="proveedorProductoRowKey">Key ProveedorProducto output data.</param>
		public void AddProveedorProducto(ProveedorProductoRow proveedorProducto, out ProveedorProductoRowKey proveedorProductoRowKey)
		{
			// The new key is read from the row after the insert, as in the other Add methods.
			proveedorProductoRowKey = new ProveedorProductoRowKey();
			ProveedorProductoRowDAL.Insert(proveedorProducto);
			proveedorProductoRowKey.ProveedorProductoID = proveedorProducto.ProveedorProductoID;
		}

		/// <summary>
		/// Delete a ProveedorProducto from ProveedorProducto database.
		/// </summary>
		/// <param name="proveedorProductoKey">Key ProveedorProducto data.</param>
		public void DeleteProveedorProducto(ProveedorProductoRowKey proveedorProductoKey)
		{
			// Deletes the link row outright. Unlike producto or servicio deletion there is no
			// eliminado fallback, so a failure reaches the caller.
			ProveedorProductoRowDAL.Delete(proveedorProductoKey);
		}

        /// <summary>
        /// Delete ProveedorProductos by Proveedor.
        /// </summary>
        /// <param name="proveedorRowKey">Proveedor data.</param>
        public void DeleteProveedorProductoByProveedor(ProveedorRowKey proveedorRowKey)
        {
            // Removes every producto link of one supplier in a single SPs call; proveedorRowKey
            // must not be null.
            SPs.DeleteProveedorProductoByProveedor(proveedorRowKey.ProveedorID);
        }

		/// <summary>
		/// Returns all Productos of a Proveedor.
		/// </summary>
		/// <remarks>Returns the ProveedorProducto objects that match a given Proveedor parameter.</remarks>
		public List<ProveedorProducto> GetProductosByProveedor(ProveedorRowKey provKey)
		{
			// provKey must not be null.
			return SPs.GetProductoByProveedor(provKey.ProveedorID);
		}

        /// <summary>
        /// Returns all ProveedorProducto of a Proveedor.
        /// </summary>
        /// <remarks>Returns a ProveedorProducto objects that match a given Proveedor and ProductoIDKey parameter.</remarks>
        public List<ProveedorProducto> GetProveedorProductoByProductoID(ProveedorRowKey provKey, ProductoRowKey prodKey)
        {
            // A null producto key becomes a null producto filter, while the supplier key is always
            // required.
            if (prodKey == null)
            {
                return SPs.GetProveedorProductoByProductoID(provKey.ProveedorID, null);
            }
            else
            {
                return SPs.GetProveedorProductoByProductoID(provKey.ProveedorID, prodKey.ProductoID);
            }
        }

		/// <summary>
		/// Returns all Proveedores of a Producto.
		/// </summary>
		/// <remarks>Returns the Proveedor objects that match a given ProductoKey parameter.</remarks>
		public List<ProveedorRow> GetProveedoresByProducto(ProductoRowKey prodKey)
		{
			// The SPs call returns supplier rows with ProveedorID set, and each one is then filled
			// in place from the Proveedor table.
			var list = SPs.GetProveedorByProducto(prodKey.ProductoID);

			// One key object is reused across the loop with only its ProveedorID changed, so each
			// DAL call sees the current row's ID; this costs one extra read per supplier.
			var proveedorKey = new ProveedorRowKey();
			foreach (var item in list)
			{
				proveedorKey.ProveedorID = item.ProveedorID;
				ProveedorRowDAL.Get(proveedorKey, item);
			}

			return list;
		}

        /// <summary>
        /// Gets Servicio with foto search.
        /// </summary>
        /// <param name="nombre">Nombre filter.</param>
        /// <param name="departamento">Departamento filter.</param>
        /// <param name="categoria">Categoria filter.</param>
        /// <param name="clase">Clase filter.</param>
        /// <returns>Servicio List.</returns>
        public List<ServicioFotoSearchResult> SearchServicioFoto(long? servicioID, string nombre, string departamento, string categoria, string clase)
        {
            // Prefix patterns as in SearchServicio, without price limits.
            nombre = string.Format("{0}%", nombre);
            departamento = string.Format("{0}%", departamento);
            categoria = string.Format("{0}%", categoria);
            clase = string.Format("{0}%", clase);

            return SPs.SearchServicioFoto(servicioID, nombre, departamento, categoria, clase);
        }

        /// <summary>
        /// Gets Servicio with foto and tarifa search.
        /// </summary>
        /// <param name="nombre">Nombre filter.</param>
        /// <param name="departamento">Departamento filter.</param>
        /// <param name="categoria">Categoria filter.</param>
        /// <param name="clase">Clase filter.</param>
        /// <param name="tarifa">Tarifa ID filter.</param>
        /// <returns>Servicio List.</returns>
        public List<ServicioFotoSearchResult> SearchServicioFotoTarifa(long? servicioID, string nombre, string departamento, string categoria, string clase, long? tarifa)
        {
            // The tarifa ID is forwarded untouched alongside the prefix-pattern filters.
            nombre = string.Format("{0}%", nombre);
            departamento = string.Format("{0}%", departamento);
            categoria = string.Format("{0}%", categoria);
            clase = string.Format("{0}%", clase);
            
            return SPs.SearchServicioFotoTarifa(servicioID, nombre, departamento, categoria, clase, tarifa);
        }

		#endregion

		#region ProductosServicio Methods

		/// <summary>
		/// Gets Servicios of a Producto.
		/// </summary>
		/// <remarks>Returns a ProductoServicios objects that match a given Producto parameter.</remarks>
		public List<ProductoServicios> GetServiciosByProducto(ProductoRowKey prodKey)
		{
			// prodKey must not be null.
			return SPs.GetServiciosByProducto(prodKey.ProductoID);
		}

		/// <summary>
		/// Gets Productos/Servicios of a Servicio.
		/// </summary>
		/// <remarks>Returns an empty list.</remarks>
		public List<ServicioProductos> GetProductosByServicio(ServicioRowKey servKey)
		{
			return new List<ServicioProductos>();
		}

		/// <summary>
		/// Add a Producto to Producto servicio database.
		/// </summary>
		/// <param name="productosServicio">ProductosServicio data.</param>
		/// <param name="productosServicioRowKey">Key ProductosServicio output data.</param>
		public void AddProductosServicio(ProductosServicioRow productosServicio, out ProductosServicioRowKey productosServicioRowKey)
		{
			// The key is read back after the insert, as elsewhere.
			productosServicioRowKey = new ProductosServicioRowKey();
			ProductosServicioRowDAL.Insert(productosServicio);
			productosServicioRowKey.ProductosServicioID = productosServicio.ProductosServicioID;
		}

		/// <summary>
		/// Delete a Producto from Producto Servicio database.
		/// </summary>
		/// <param name="productosServicioRowKey">Key ProductosServicio data.</param>
		public void DeleteProductosServicio(ProductosServicioRowKey productosServicioRowKey)
		{
			// Physical delete with no eliminado fallback.
			ProductosServicioRowDAL.Delete(productosServicioRowKey);
		}

		#endregion

		#region BonoLinea Methods
		
		/// <summary>
		/// Add a Servicio to Bono database.
		/// </summary>
		/// <param name="bonoLinea">BonoLinea data.</param>
		/// <param name="bonoLineaRowKey">Key BonoLinea output data.</param>
        public void AddServiciosBono(BonoLineaRow bonoLinea, out BonoLineaRowKey bonoLineaRowKey)
		{
			// The key is read back after the insert; bonoLinea is inserted as given, with no check
			// on the bono or servicio it names.
			bonoLineaRowKey = new BonoLineaRowKey();
			BonoLineaRowDAL.Insert(bonoLinea);
			bonoLineaRowKey.BonoLineaID = bonoLinea.BonoLineaID;
		}

		/// <summary>
		/// Delete a Servicio from Bono database.
		/// </summary>
		/// <param name="bonoLineaRowKey">Key BonoLinea data.</param>
        public void DeleteServiciosBono(BonoLineaRowKey bonoLineaRowKey)
		{
			// Physical delete with no eliminado fallback.
			BonoLineaRowDAL.Delete(bonoLineaRowKey);
		}

        /// <summary>
        /// Returns all Servicios of a Bono.
        /// </summary>
        /// <remarks>Returns a BonoServicios objects that match a given Bono parameter.</remarks>
        public List<BonoServicios> GetServiciosByBono(BonoRowKey bonoKey)
        {
            // Gets one entry per bono line, and the prices are changed in place before the list is
            // returned.
            var bonos = SPs.GetServiciosByBono(bonoKey.BonoID);
            // Each line's PvpServicio1 is multiplied by Cantidad1 through double and back to
            // decimal, so a line at 12.50 with quantity 3 becomes 37.50. The returned entries no
            // longer carry the unit price.
            foreach (var bono in bonos)
            {
                //Los bonos van por cantidad, el pvp de cada linea será pvp x cantidad
                bono.PvpServicio1 = Convert.ToDecimal((Convert.ToDouble(bono.PvpServicio1) * bono.Cantidad1));
            }

            return bonos;
        }

        #endregion

		#region Bono Methods

        /// <summary>
        /// Returns all Bono objects corresponding to a filter.
        /// </summary>
        public List<BonoSearchResult> SearchBono(long? bonoID, string nombre, string departamento, string categoria, string clase, double? precioMin, double? precioMax)
        {
            // Same prefix rule as the producto and servicio searches.
            nombre = string.Format("{0}%", nombre);
            departamento = string.Format("{0}%", departamento);
            categoria = string.Format("{0}%", categoria);
            clase = string.Format("{0}%", clase);
            
            return SPs.SearchBono(bonoID, nombre, departamento, categoria, clase, precioMin, precioMax);
        }

		/// <summary>
		/// Returns a single Bono object based on a BonoKey object.
		/// </summary>
		/// <remarks>Returns a single Bono object based on a BonoKey object.</remarks>
		public BonoRow GetBono(BonoRowKey bonoKey)
		{
			var bono = new BonoRow();
			BonoRowDAL.Get(bonoKey, bono);
			return bono;
		}

        /// <summary>
		/// Returns a single Bono object based on its name.
		/// </summary>
		/// <remarks>Returns null when no Bono has the given name.</remarks>
		public BonoRow GetBonoByName(string name)
        {
            // Stays null unless the name search yields a non-zero ID, as in GetProductoByName.
            BonoRow bono = null;
            
            var bonoKey = new BonoRowKey()
            {
                BonoID = SPs.SearchBonoByName(name)
            };

            if (bonoKey.BonoID != 0)
            {
                bono = new BonoRow();
                BonoRowDAL.Get(bonoKey, bono);
            }
			
			return bono;
		}
		
		/// <summary>
		/// Add a bono to Bono database.
		/// </summary>
		/// <param name="bono">Bono data.</param>
		/// <param name="bonoKey">Key Bono output data.</param>
		public void AddBono(BonoRow bono, out BonoRowKey bonoKey)
		{
			// Bono IDs come from their own generator, GetMaxCodeBono with
			// Utilities.SiguienteNumeroBono, but they must still be free in the shared Item table.
			bonoKey = new BonoRowKey();

			// bonoIDAnt is passed as both the input and the out argument of GetMaxCodeBono.
			long bonoIDAnt = 0;
			long bonoIDNuevo = 0;
			//No se ha asignado ningun ID al bono?
			if (bono.BonoID == 0)
			{
				//Se calcula el siguiente disponible
				SPs.GetMaxCodeBono(bonoIDAnt, out bonoIDAnt);
				bonoIDNuevo = bonoIDAnt;
				bono.BonoID = Utilities.SiguienteNumeroBono(bonoIDNuevo);
			}
            try
            {
                ItemRow item = new ItemRow();
                ItemRowKey itemKey = new ItemRowKey();
                itemKey.ItemID = bono.BonoID;

                //Comprueba si existe algún servicio o producto con el numero generado para el nuevo bono
                try
                {
                    // A servicio or producto already holding the ID stops the bono insert; an Item
                    // row owned by neither lets it go ahead.
                    ItemRowDAL.Get(itemKey, item);


                    //No existe un producto o servicio con ese id
                    if (!item.ServicioID.HasValue)
                    {
                        if (!item.ProductoID.HasValue)
                        {
                            BonoRowDAL.Insert(bono);
                        }
                    }
                }
                catch (ArgumentException)
                {
                    // As in the other Add methods, an ArgumentException from the lookup means the
                    // ID is free.
                    BonoRowDAL.Insert(bono);
                }
                // The Item row is inserted on every path and names only the bono.
                bonoKey.BonoID = bono.BonoID;
                var itemBono = new ItemRow()
                {
                    ItemID = bono.BonoID,
                    ProductoID = null,
                    ServicioID = null,
                    BonoID = bono.BonoID
                };
                ItemRowDAL.Insert(itemBono);
            }
            catch (SqlCeException ex)
            {
                // The error mapping mirrors AddProducto, using the bono primary key and name
                // constraint names.
                if (ex.NativeError == 25016)
                {
                    if (ex.Message.Contains("Constraint name = PK_bonoID") || ex.Message.Contains("Constraint name = PK_itemID"))
                    {
                        throw new PrimaryKeyConstraintException();
                    }

                    if (ex.Message.Contains("Constraint name = UQ_Bono_Nombre") || ex.Message.Contains("Constraint name = _Nombre"))
                    {
                        throw new DuplicateMainNameConstraintException();
                    }

                    throw;
                }
                else
                {
                    throw;
                }
            }
		}

		/// <summary>
		/// Returns productos first and then bonos in one list, with no re-sorting.
		/// </summary>
		public List<ProductoOrBonoFotoSearchResult> SearchProductoOrBonoFoto(long? productoOrBonoID, string marca,
			string nombre, string departamento, string categoria, string clase)
		{
			// marca filters only the producto half, because the bono search takes no marca.
			nombre = string.Format("{0}%", nombre);
			marca = string.Format("{0}%", marca);
			departamento = string.Format("{0}%", departamento);
			categoria = string.Format("{0}%", categoria);
			clase = string.Format("{0}%", clase);

			var result = SPs.SearchProductoFoto(productoOrBonoID, marca, nombre, departamento, categoria, clase);
			// The bono rows are appended to the list the producto search returned, and that same
			// list is the result.
			result.AddRange(SPs.SearchBonoFoto(productoOrBonoID, nombre, departamento, categoria, clase));
			return result;
		}

		/// <summary>
		/// Same as SearchProductoOrBonoFoto, but the producto half is searched against the given
		/// tarifa.
		/// </summary>
		public List<ProductoOrBonoFotoSearchResult> SearchProductoOrBonoFotoTarifa(long? productoOrBonoID, string marca,
			string nombre, string departamento, string categoria, string clase, long? tarifa)
		{
			nombre = string.Format("{0}%", nombre);
			marca = string.Format("{0}%", marca);
			departamento = string.Format("{0}%", departamento);
			categoria = string.Format("{0}%", categoria);
			clase = string.Format("{0}%", clase);

			var result = SPs.SearchProductoFotoTarifa(productoOrBonoID, marca, nombre, departamento, categoria, clase,
				tarifa);
			// The bono half ignores tarifa, so bono rows keep the prices the bono search returns.
			result.AddRange(SPs.SearchBonoFoto(productoOrBonoID, nombre, departamento, categoria, clase));
			return result;
		}


		#endregion

        #region Tarifas

        /// <summary>
        /// Returns every period row in DAL order; the price lookups depend on that order because
        /// the first matching period wins.
        /// </summary>
        public List<TarifaPeriodoRow> GetPeriodosTarifas()
        {
            var list = new List<TarifaPeriodoRow>();			
			TarifaPeriodoRowDAL.GetList(list);
			return list;
        }

        /// <summary>
        /// itemKey must not be null.
        /// </summary>
        public List<ItemTarifaRow> GetTarifasByItem(ItemRowKey itemKey)
        {
            return SPs.GetItemTarifaByItem(itemKey.ItemID);
        }

        public ItemTarifaRow GetTarifaByItemAndTarifa(ItemRowKey itemKey, TarifaRowKey tarifaKey)
        {
            var result = SPs.GetItemTarifaByItemAndTarifa(itemKey.ItemID, tarifaKey.TarifaID);
            // No match gives null, and when several rows come back only the first is used.
            if (result.Count <= 0) return null; 
            return result[0];
        }

        /// <summary>
        /// Inserts a price for one item on one price list through the DAL.
        /// </summary>
        public void AddItemTarifa(ItemTarifaRow itemTarifa, ItemTarifaRowKey itemTarifaKey)
        {
            itemTarifaKey = itemTarifaKey ?? new ItemTarifaRowKey();

            //Insert data
            ItemTarifaRowDAL.Insert(itemTarifa);

            //Out key
            itemTarifaKey.ItemTarifaID = itemTarifa.ItemTarifaID;
        }

        public void DeleteItemTarifa(ItemTarifaRowKey itemTarifaKey)
        {
            ItemTarifaRowDAL.Delete(itemTarifaKey);
        }

        /// <summary>
        /// Inserts one weekday and time window of a price list.
        /// </summary>
        public void AddTarifaPeriodo(TarifaPeriodoRow tarifaPeriodo, TarifaPeriodoRowKey tarifaPeriodoKey)
        {
            tarifaPeriodoKey = tarifaPeriodoKey ?? new TarifaPeriodoRowKey();

            //Insert data
            TarifaPeriodoRowDAL.Insert(tarifaPeriodo);

            //Out key
            tarifaPeriodoKey.TarifaPeriodoID = tarifaPeriodo.TarifaPeriodoID;
        }

        /// <summary>
        /// Removes a period outright, with no eliminado fallback.
        /// </summary>
        public void DeleteTarifaPeriodo(TarifaPeriodoRowKey tarifaPeriodoKey)
        {
            TarifaPeriodoRowDAL.Delete(tarifaPeriodoKey);
        }
        #endregion

        #region Clasificacion U

        public List<CategoriaRow> GetSearchCategoriaInProductoByDepartamentoAndProveedor(DepartamentoRowKey departamentoKey, bool? usoInterno, ProveedorRowKey proveedorKey)
        {
            // All three keys are read directly, so none may be null; usoInterno may be null.
            return SPs.GetSearchCategoriaInProductoByDepartamentoAndProveedor(departamentoKey.DepartamentoID, usoInterno, proveedorKey.ProveedorID);
        }

        public List<ClaseRow> GetSearchClaseInProductoByDepartamentoAndCategoriaAndProveedor(DepartamentoRowKey departamentoKey, CategoriaRowKey categoriaKey, bool? usoInterno, ProveedorRowKey proveedorKey)
        {
            // Same as above with a required categoria key added.
            return SPs.GetSearchClaseInProductoByDepartamentoAndCategoriaAndProveedor(departamentoKey.DepartamentoID, categoriaKey.CategoriaID, usoInterno, proveedorKey.ProveedorID);
        }
        #endregion

        #region Deletions
        /// <summary>
        /// Delete a producto from Producto database.
        /// </summary>
        /// <param name="productoKey">Key Producto data.</param>
        public void DeleteProducto(ProductoRowKey productoKey)
        {
            // Any exception from the physical delete, whatever its cause, leads instead to setting
            // the producto's eliminado column to TipoEliminado.DeleteBD through Update, which is
            // given table, column, value, key column and key value.
            try
            {
                ProductoRowDAL.Delete(productoKey);
            }
			catch
			{
				// If this update also fails, its exception reaches the caller.
				Update("Producto", "eliminado", (int)Utilities.TipoEliminado.DeleteBD, "productoID", productoKey.ProductoID);
			}
        }

        /// <summary>
        /// Delete a caja from Caja database.
        /// </summary>
        /// <param name="cajaKey">Key Caja data.</param>
        public void DeleteCaja(CajaRowKey cajaKey)
        {
            // Cajas follow the same delete-or-flag rule as productos.
            try
            {
                CajaRowDAL.Delete(cajaKey);
            }
			catch
			{
				Update("Caja", "eliminado", (int)Utilities.TipoEliminado.DeleteBD, "cajaID", cajaKey.CajaID);
			}
        }

        /// <summary>
        /// Delete a servicio from Servicio database.
        /// </summary>
        /// <param name="servicioKey">Key Servicio data.</param>
        public void DeleteServicio(ServicioRowKey servicioKey)
        {
            // Servicios follow the same delete-or-flag rule, keyed on servicioID.
            try
            {
                ServicioRowDAL.Delete(servicioKey);
            }
			catch
			{
				Update("Servicio", "eliminado", (int)Utilities.TipoEliminado.DeleteBD, "servicioID", servicioKey.ServicioID);
			}
        }

        /// <summary>
        /// Delete a bono from Bono database.
        /// </summary>
        /// <param name="bonoKey">Key Bono data.</param>
        public void DeleteBono(BonoRowKey bonoKey)
        {
            // Bonos follow the same delete-or-flag rule, keyed on bonoID.
            try
            {
                BonoRowDAL.Delete(bonoKey);
            }
			catch
			{
				Update("Bono", "eliminado", (int)Utilities.TipoEliminado.DeleteBD, "bonoID", bonoKey.BonoID);
			}
        }

        /// <summary>
        /// Gets all bonos
        /// </summary>
        public List<BonoRow> GetAllBonos()
        {
            // Fill-in-place read of the whole bono table.
            var list = new List<BonoRow>();
            BonoRowDAL.GetList(list);
            return list;
        }

        /// <summary>
        /// Checks if bono has outstanding balance
        /// </summary>
        public bool HasBondOutstandingService(BonoRowKey key)
        {
            // The answer comes entirely from the SPs call for this bono ID; key must not be null.
            return SPs.HasBonosOutstandingService(key.BonoID);
        }

        public void DeleteImpuesto(ImpuestoRowKey impuestoKey)
        {
            // Taxes are only deleted physically, so a failure reaches the caller.
            ImpuestoRowDAL.Delete(impuestoKey);
        }

        #endregion
		#region Search
		/// <summary>
		/// Search items (Producto, Servicio, Bono)
		/// </summary>
		public List<ItemSearchResult> SearchItem(string nombre, DepartamentoRowKey depKey, CategoriaRowKey catKey, ClaseRowKey claseKey, ProveedorRowKey dealerKey,
			bool useRate, bool useProduct, bool useService, bool useBonus, bool? useProfessional)
		{
			// Stays null when the search throws, so callers get null instead of an exception.
			List<ItemSearchResult> result = null;

			// Only the name becomes a prefix pattern here, because the classification filters are
			// IDs.
			nombre = string.Format("{0}%", nombre);

			// The price list is resolved once per search, before any query, and passed to the SPs
			// call; 0 means no list applies.
			int tarifaAplicable = ObtieneTarifaAplicable();
			int? departamentoID = depKey == null ? null : (int?)depKey.DepartamentoID;
			int? categoriaID = catKey == null ? null : (int?)catKey.CategoriaID;
			int? claseID = claseKey == null ? null : (int?)claseKey.ClaseID;
			try
			{
				// A supplier key holding Guid.Empty counts as no supplier and selects the overload
				// without a supplier filter.
				if (dealerKey != null && dealerKey.ProveedorID != Guid.Empty)
				{
					result = SPs.SearchItem(nombre, departamentoID, categoriaID, claseID, dealerKey.ProveedorID,
						tarifaAplicable, useProduct, useService, useBonus, useProfessional);
				}
				else
				{
					result = SPs.SearchItem(nombre, departamentoID, categoriaID, claseID, tarifaAplicable, useProduct,
						useService, useBonus, useProfessional);
				}
			}
			catch (Exception e) { string error = e.Message; }

			// Results are sorted by Nombre in memory.
			if (result != null)
				return result.OrderBy(x => x.Nombre).ToList();

			// Only reached when result is null.
			return result; 
		}

		/// <summary>
		/// Obtiene la tarifa aplicable
		/// </summary>
		private int ObtieneTarifaAplicable()
		{
			// Resolves the price-list ID for SearchItem by the same rules
			// GetProductoOrServicioOrBono applies per item, but returns the list ID instead of a
			// price: the fixed list from parameter 16, else the first period matching now, else 0.
			var parametroSistemaTarifaActivaRow = GetParametroSistema(15); // id del parámetro sistema Tarifa activa

			// Only the exact string "1" enables price lists.
			bool tarifaActiva = parametroSistemaTarifaActivaRow.Valor.Equals("1") ? true : false;

			int tarifaAplicable = 0;
			// Si la tarifa activa está activada se obtiene la tarifa
			if (tarifaActiva)
			{
				var parametroSistemaTarifaRow = GetParametroSistema(16); // id del parámetro sistema Tarifa

				// A non-integer value falls back to 0, which triggers the period search below.
				if (!int.TryParse(parametroSistemaTarifaRow.Valor, out tarifaAplicable))
				{
					tarifaAplicable = 0;
				}

				// Si tarifa es 0, se comprueba si toca aplicar tarifa por periodo
				if (tarifaAplicable == 0)
				{
					// El pvp se basa en el horario y no en una tarifa prefijada
					// Se toma el primer pvp disponible o el original
					foreach (TarifaPeriodoRow tarifaPeriodo in GetPeriodosTarifas())
					{
						// The first period whose Dia equals today's DayOfWeek (Sunday is 0) and
						// whose inclusive start and end times contain the current minute decides.
						int day = tarifaPeriodo.Dia;
						if (day.Equals((int)DateTime.Today.DayOfWeek))
						{
							TimeSpan horaInicio = TimeSpan.Parse(tarifaPeriodo.HoraInicial);
							TimeSpan horaFin = TimeSpan.Parse(tarifaPeriodo.HoraFinal);
							DateTime now = DateTime.Now;
							TimeSpan timeNow = new TimeSpan(now.Hour, now.Minute, 0);

							if (horaInicio <= timeNow && timeNow <= horaFin)
							{
								TarifaRowKey tarifaKeyPeriodo = new TarifaRowKey()
								{
									TarifaID = tarifaPeriodo.TarifaID
								};

								// Se obtiene la tarifa y se comprueba si está activada. 
								TarifaRow tarifa = new TarifaRow();
								TarifaRowDAL.Get(tarifaKeyPeriodo, tarifa);
								// An inactive list ends the search with 0, so the stored prices
								// apply.
								if (!tarifa.Activa)
								{
									break; // Se toma el pvp original
								}

								// An active list's ID becomes the result.
								tarifaAplicable = tarifa.TarifaID;
								break;
							}
						}
					}
				}
			}

			// Returns 0 when price lists are off, when parameter 16 is 0 or not a number and no
			// period matches, or when the matching period's list is inactive.
			return tarifaAplicable;
		}

		/// <summary>
		/// Obtiene el parámetro sistema
		/// </summary>
		private ParametroSistemaRow GetParametroSistema(int parametroSistemaID)
		{
			// Loads one system parameter by ID into a new row; used here for parameters 15 and 16.
			var paramRow = new ParametroSistemaRow();
			var paramKey = new ParametroSistemaRowKey() { ParametroSistemaID = parametroSistemaID };

			ParametroSistemaRowDAL.Get(paramKey, paramRow);

			return paramRow;
		}
		#endregion
		
		#region Ficha Técnica
		public void AddFichaTecnicoConcepto(FichaTecnicoConceptoRow ficha, out FichaTecnicoConceptoRowKey fichaKey)
		{
			// The key is read back from the row after the insert, as in the other Add methods.
			fichaKey = new FichaTecnicoConceptoRowKey();
			FichaTecnicoConceptoRowDAL.Insert(ficha);
			fichaKey.FichaTecnicoConceptoID = ficha.FichaTecnicoConceptoID;
		} 
		#endregion
	}
}
