/*
 * Maps invoice headers between the Factura table and FacturaRow objects, with one static method
 * for each operation: read by key, list all, insert, update and delete. Get and GetList share one
 * column list and hand each record to Read, which depends on that column order. Insert writes the
 * row and then reads back the identifier in a second statement. Update and Delete both require
 * exactly one affected row and throw DBConcurrencyException otherwise. Each method builds its own
 * command from DatabaseObj.Current and disposes it before returning, so calls need no set order
 * and the class keeps no state between them.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.Transactions;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.Biz.Data;

namespace ixsaNex.Pridabex.DalCompact
{
	/// <summary>
	/// The class has no fields; every call stands alone and passes data only through its arguments.
	/// </summary>
	internal class FacturaRowDAL
	{


		/// <summary>
		/// Create a <see cref="FacturaRow" /> object given a valid DataRecord
		/// </summary>
		public static void Read(FacturaRow obj, IDataRecord dr)
		{
			// The ordinals follow the column order of the SELECT in Get and GetList, so adding or
			// reordering a column there means changing these indexes too.
			obj.FacturaID = dr.GetInt32(0);
			obj.FacturaCode = dr.GetString(1);
			// Every column is read with a non-nullable getter, so a NULL in any of these thirteen
			// columns makes the read fail; the COALESCE defaults in Insert and Update keep the
			// columns filled.
			obj.ClienteID = dr.GetGuid(2);
			obj.ClienteNombreApellidos = dr.GetString(3);
			obj.ClienteNif = dr.GetString(4);
			obj.ClienteDomicilio = dr.GetString(5);
			obj.ClienteCP = dr.GetString(6);
			obj.ClienteProvincia = dr.GetString(7);
			obj.ClientePoblacion = dr.GetString(8);
			obj.EmpleadoID = dr.GetGuid(9);
			obj.FechaHora = dr.GetDateTime(10);
			obj.ImporteImpuesto = dr.GetDecimal(11);
			obj.Total = dr.GetDecimal(12);
		}


		/// <summary>
		/// Load a <see cref="FacturaRow" /> object from the database using a valid <see cref="FacturaRowKey" />
		/// </summary>
		public static void Get(FacturaRowKey objKey,  FacturaRow obj)
		{
			// facturaID is the key, so this matches at most one row.
			const string commandStr = "SELECT facturaID, facturaCode, clienteID, clienteNombreApellidos, clienteNif, clienteDomicilio, clienteCP, clienteProvincia, clientePoblacion, empleadoID, fechaHora, importeImpuesto, total FROM Factura WHERE facturaID = @facturaid";
			
			using(var cmd = DatabaseObj.Current.GetSqlStringCommand(commandStr))
			{
				DatabaseObj.Current.AddInParameter(cmd, "@facturaid", DbType.Int32, objKey.FacturaID);
				using(IDataReader dr = DatabaseObj.Current.ExecuteReader(cmd))
				{
					// Read is called once only, because the key filters to a single row.
					if (dr.Read())
					{
						Read(obj, dr);
					}
					else
					{
						// A key with no matching row gives an ArgumentException, and obj keeps the
						// values it had before the call.
						throw new ArgumentException();
					}
				}
			}
		}

		/// <summary>
		/// Load a collection of <see cref="FacturaRow" /> objects
		/// </summary>
		public static void GetList(IList collection)
		{
			// Without a WHERE or ORDER BY, every invoice is returned in whatever order the
			// database yields.
			const string commandStr = "SELECT facturaID, facturaCode, clienteID, clienteNombreApellidos, clienteNif, clienteDomicilio, clienteCP, clienteProvincia, clientePoblacion, empleadoID, fechaHora, importeImpuesto, total FROM Factura";
			
			using(var cmd = DatabaseObj.Current.GetSqlStringCommand(commandStr))
			{
				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(cmd))
				{
					// Rows are appended to the caller's list, which is never cleared, so items
					// already in it stay; an empty table leaves it unchanged.
					while (dr.Read())
					{
						var obj = new FacturaRow();
						Read(obj, dr);
						collection.Add(obj);
					}
				}
			}
		}


		/// <summary>
		/// Insert a <see cref="FacturaRow" /> into the database 
		/// </summary>
		public static void Insert(FacturaRow obj)
		{
			// After the insert, this reads back the key the database gave the row, since facturaID
			// is not among the inserted columns.
			const string commandStrId = "SELECT @@IDENTITY";
			// Each COALESCE replaces a null parameter with a default, '' for text and '0' for the
			// two amounts, so no inserted column is NULL.
			const string commandStr = "INSERT INTO Factura (facturaCode, clienteID, clienteNombreApellidos, clienteNif, clienteDomicilio, clienteCP, clienteProvincia, clientePoblacion, empleadoID, fechaHora, importeImpuesto, total) VALUES (COALESCE(@facturacode, ''), COALESCE(@clienteid, ''), COALESCE(@clienteNombreApellidos, ''), COALESCE(@clientenif, ''), COALESCE(@clientedomicilio, ''), COALESCE(@clientecp, ''), COALESCE(@clienteprovincia, ''), COALESCE(@clientepoblacion, ''), COALESCE(@empleadoid, ''), COALESCE(@fechahora, ''), COALESCE(@importeimpuesto, '0'), COALESCE(@total, '0'))";
			
			using(var cmd = DatabaseObj.Current.GetSqlStringCommand(commandStr))
			{
				// The size argument (15, 200, 20, 100, 10) sets the length for each string
				// parameter, and the nullable flag is true for every parameter.
				DatabaseObj.Current.AddParameter(cmd, "@facturacode", DbType.String, 15,ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current,obj.FacturaCode);
				DatabaseObj.Current.AddParameter(cmd, "@clienteid", DbType.Guid, 0,ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current,obj.ClienteID);
				DatabaseObj.Current.AddParameter(cmd, "@clienteNombreApellidos", DbType.String, 200,ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current,obj.ClienteNombreApellidos);
				DatabaseObj.Current.AddParameter(cmd, "@clientenif", DbType.String, 20,ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current,obj.ClienteNif);
				DatabaseObj.Current.AddParameter(cmd, "@clientedomicilio", DbType.String, 100,ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current,obj.ClienteDomicilio);
				DatabaseObj.Current.AddParameter(cmd, "@clientecp", DbType.String, 10,ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current,obj.ClienteCP);
				DatabaseObj.Current.AddParameter(cmd, "@clienteprovincia", DbType.String, 100,ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current,obj.ClienteProvincia);
				DatabaseObj.Current.AddParameter(cmd, "@clientepoblacion", DbType.String, 100,ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current,obj.ClientePoblacion);
				DatabaseObj.Current.AddParameter(cmd, "@empleadoid", DbType.Guid, 0,ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current,obj.EmpleadoID);
				DatabaseObj.Current.AddParameter(cmd, "@fechahora", DbType.DateTime, 0,ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current,obj.FechaHora);
				// Amounts are sent as Currency with precision 19 and scale 4, so a tax of 21.5
				// goes as 21.5000.
				DatabaseObj.Current.AddParameter(cmd, "@importeimpuesto", DbType.Currency, 0,ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current,obj.ImporteImpuesto);
				DatabaseObj.Current.AddParameter(cmd, "@total", DbType.Currency, 0,ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current,obj.Total);
				
				int _ret;
				// Both commands share the scope's connection, so @@IDENTITY is this insert's key.
				using (TransactionScope scope = new TransactionScope())
				{
					// execute the query and set the new identifier returned
					_ret = DatabaseObj.Current.ExecuteNonQuery(cmd);
					_ret = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(CommandType.Text, commandStrId));
					scope.Complete();
				}
				obj.FacturaID = _ret;
			}
		}


		/// <summary>
		/// Update a <see cref="FacturaRow" /> into the database 
		/// </summary>
		public static void Update(FacturaRow obj)
		{
			// A null parameter is replaced by the literal given in its COALESCE, so no updated
			// column is set to NULL.
			const string commandStr = "UPDATE Factura SET facturacode = COALESCE(@facturacode,''), clienteid = COALESCE(@clienteid,'0'), clienteNombreApellidos = COALESCE(@clienteNombreApellidos, ''), clienteNif = COALESCE(@clientenif,''), clienteDomicilio = COALESCE(@clientedomicilio,''), clienteCP = COALESCE(@clientecp,''), clienteProvincia = COALESCE(@clienteprovincia,''), clientePoblacion = COALESCE(@clientepoblacion,''), empleadoid = COALESCE(@empleadoid,''), fechahora = COALESCE(@fechahora,''), importeimpuesto = COALESCE(@importeimpuesto,''), total = COALESCE(@total,'0')  WHERE facturaid = @facturaid";
			
			using(var cmd = DatabaseObj.Current.GetSqlStringCommand(commandStr))
			{
				DatabaseObj.Current.AddParameter(cmd, "@facturacode", DbType.String, 15,ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current,obj.FacturaCode);
				// The parameters are matched by name, so facturaid, used only in the WHERE clause,
				// can be added in any position.
				DatabaseObj.Current.AddParameter(cmd, "@facturaid", DbType.Int32, 0,ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current,obj.FacturaID);
				DatabaseObj.Current.AddParameter(cmd, "@clienteid", DbType.Guid, 0,ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current,obj.ClienteID);
				DatabaseObj.Current.AddParameter(cmd, "@clienteNombreApellidos", DbType.String, 200,ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current,obj.ClienteNombreApellidos);
				DatabaseObj.Current.AddParameter(cmd, "@clientenif", DbType.String, 20,ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current,obj.ClienteNif);
				DatabaseObj.Current.AddParameter(cmd, "@clientedomicilio", DbType.String, 100,ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current,obj.ClienteDomicilio);
				DatabaseObj.Current.AddParameter(cmd, "@clientecp", DbType.String, 10,ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current,obj.ClienteCP);
				DatabaseObj.Current.AddParameter(cmd, "@clienteprovincia", DbType.String, 100,ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current,obj.ClienteProvincia);
				DatabaseObj.Current.AddParameter(cmd, "@clientepoblacion", DbType.String, 100,ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current,obj.ClientePoblacion);
				DatabaseObj.Current.AddParameter(cmd, "@empleadoid", DbType.Guid, 0,ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current,obj.EmpleadoID);
				DatabaseObj.Current.AddParameter(cmd, "@fechahora", DbType.DateTime, 0,ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current,obj.FechaHora);
				DatabaseObj.Current.AddParameter(cmd, "@importeimpuesto", DbType.Currency, 0,ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current,obj.ImporteImpuesto);
				DatabaseObj.Current.AddParameter(cmd, "@total", DbType.Currency, 0,ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current,obj.Total);
				
				// execute the query and make sure it succeeded
				if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1)
				{
					throw new DBConcurrencyException();
				}
			}
		}


		/// <summary>
		/// Removes the invoice header whose facturaID is in the key and throws
		/// DBConcurrencyException when no row has that ID, since the count is then 0 instead of 1.
		/// </summary>
		public static void Delete(FacturaRowKey objKey)
		{
			const string commandStr = "DELETE FROM Factura WHERE facturaid = @facturaid";
			
			using(var cmd = DatabaseObj.Current.GetSqlStringCommand(commandStr))
			{
				DatabaseObj.Current.AddInParameter(cmd, "@facturaid", DbType.Int32, objKey.FacturaID);
				if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1)
				{
					throw new DBConcurrencyException();
				}
			}
		}
	}
}
