/*
 * Maps rows of the EmpleadoSaldoMovimientoConcepto catalogue, each an integer ID and a name, to
 * EmpleadoSaldoMovimientoConceptoRow objects over DatabaseObj.Current. Get and GetList share Read,
 * which relies on the SELECT returning the ID first and the name second. Insert copies the
 * database-assigned ID back onto the object. Update and Delete report a conflict unless exactly
 * one row is affected.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Transactions;
using ixsaNex.Pridabex.Biz.Data;
using ixsaNex.Pridabex.Biz;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.DalCompact
{
	internal class EmpleadoSaldoMovimientoConceptoRowDAL
	{
		#region Methods

		/// <summary>
		/// The name is read without a null check, so a NULL nombre would make GetString throw.
		/// </summary>
		public static void Read(EmpleadoSaldoMovimientoConceptoRow obj, IDataRecord dr)
		{	
			obj.EmpleadoSaldoMovimientoConceptoID = dr.GetInt32(0);
			obj.Nombre = dr.GetString(1);
		}

		/// <summary>
		/// Fills obj with the concept whose ID matches the key. When none matches, it throws
		/// ArgumentException and leaves obj unchanged.
		/// </summary>
		public static void Get(EmpleadoSaldoMovimientoConceptoRowKey objKey, EmpleadoSaldoMovimientoConceptoRow obj)
		{
			const string sql = 
				@"SELECT empleadoSaldoMovimientoConceptoID, nombre FROM EmpleadoSaldoMovimientoConcepto WHERE empleadoSaldoMovimientoConceptoID = @empleadoSaldoMovimientoConceptoID";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
				DatabaseObj.Current.AddInParameter(dbCommand, "@empleadosaldomovimientoconceptoid", DbType.Int32, objKey.EmpleadoSaldoMovimientoConceptoID);
				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))
				{
					if (dr.Read()) 
					{
						Read(obj, dr);
					}
					else
					{
						throw new ArgumentException();
					}
				}
			}
		}

		/// <summary>
		/// Adds one new object per concept to the end of collection, keeping whatever the
		/// collection already held.
		/// </summary>
		public static void GetList(IList collection)
		{
			const string sql = 
				@"SELECT empleadoSaldoMovimientoConceptoID, nombre FROM EmpleadoSaldoMovimientoConcepto";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))
				{
					while (dr.Read())
					{
						EmpleadoSaldoMovimientoConceptoRow obj = new EmpleadoSaldoMovimientoConceptoRow();
						Read(obj, dr);
						collection.Add(obj);
					}
				}
			}
		}

		/// <summary>
		/// Inserts only the name; the database generates the ID, which is then read back onto obj.
		/// </summary>
		public static void Insert(EmpleadoSaldoMovimientoConceptoRow obj)
		{
			const string sql = 
				@"INSERT INTO EmpleadoSaldoMovimientoConcepto (nombre) VALUES (COALESCE(@nombre, ''))";

			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sql))
			{

				DatabaseObj.Current.AddParameter(dbCommand, "@nombre", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, obj.Nombre);

				int result;
				// Both commands share the scope's connection, so @@IDENTITY is this insert's key.
				using (TransactionScope scope = new TransactionScope())
				{
					result = DatabaseObj.Current.ExecuteNonQuery(dbCommand);
					result = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(CommandType.Text, "SELECT @@IDENTITY"));
					scope.Complete();
				}
				obj.EmpleadoSaldoMovimientoConceptoID = result;
			}
        }

		/// <summary>
		/// Renames the concept identified by obj's ID. If that concept no longer exists, 0 rows
		/// change and a DBConcurrencyException is raised.
		/// </summary>
		public static void Update(EmpleadoSaldoMovimientoConceptoRow obj)
		{
			const string sql = 
				@"UPDATE EmpleadoSaldoMovimientoConcepto SET nombre = COALESCE(@nombre,'') WHERE empleadosaldomovimientoconceptoid = @empleadosaldomovimientoconceptoid";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
				DatabaseObj.Current.AddParameter(dbCommand, "@empleadosaldomovimientoconceptoid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, System.Data.DataRowVersion.Current, obj.EmpleadoSaldoMovimientoConceptoID);
				DatabaseObj.Current.AddParameter(dbCommand, "@nombre", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, obj.Nombre);

				if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
				{
					throw new DBConcurrencyException();
				}
			}
		}

		/// <summary>
		/// Removes the concept with the given ID, throwing DBConcurrencyException when the number
		/// of deleted rows is not exactly one.
		/// </summary>
		public static void Delete(EmpleadoSaldoMovimientoConceptoRowKey objKey)
		{
			const string sql = 
				@"DELETE FROM EmpleadoSaldoMovimientoConcepto WHERE empleadosaldomovimientoconceptoid = @empleadosaldomovimientoconceptoid";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
				DatabaseObj.Current.AddInParameter(dbCommand, "@empleadosaldomovimientoconceptoid", DbType.Int32, objKey.EmpleadoSaldoMovimientoConceptoID);

				if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
				{
					throw new DBConcurrencyException();
				}
			}
		}

		#endregion
	}
}
