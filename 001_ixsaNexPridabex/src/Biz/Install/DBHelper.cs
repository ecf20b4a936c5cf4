/*
 * Runs install and update scripts against a SQL Server Compact connection, and checks whether the
 * database still lacks the ListadoPropiedad row that the 2.12 hotfix adds.
 */
namespace ixsaNex.Pridabex.Biz.Install
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.Common;
	using ixsaNex.Pridabex.Biz.Data;

	public static class DBHelper
	{
		/// <summary>
		/// Splits the script into statements, at a semicolon that ends a line and at a line holding
		/// only GO, skips the "--" comment lines, and runs each statement in order. The connection is
		/// opened if needed and closed at the end. On the first failing statement it stops and
		/// returns false with the error and the statement in error.
		/// </summary>
		public static bool EjecutaScriptCompact(DbConnection conn, string script, out string error)
		{
			error = string.Empty;

			try
			{
				if (conn.State != ConnectionState.Open)
				{
					conn.Open();
				}

				foreach (string sentencia in SplitScript(script))
				{
					using (DbCommand cmd = conn.CreateCommand())
					{
						cmd.CommandType = CommandType.Text;
						cmd.CommandText = sentencia;

						try
						{
							cmd.ExecuteNonQuery();
						}
						catch (Exception ex)
						{
							error = string.Format("{0}{1}{2}", ex.Message, Environment.NewLine, sentencia);
							return false;
						}
					}
				}

				return true;
			}
			catch (Exception ex)
			{
				error = ex.Message;
				return false;
			}
			finally
			{
				conn.Close();
			}
		}

		private static IEnumerable<string> SplitScript(string script)
		{
			var sentencia = new System.Text.StringBuilder();

			foreach (string linea in (script ?? string.Empty).Split('\n'))
			{
				string texto = linea.TrimEnd('\r', ' ', '\t');

				if (texto.TrimStart().StartsWith("--"))
					continue;

				bool go = texto.Trim().Equals("GO", StringComparison.OrdinalIgnoreCase);
				bool fin = go || texto.EndsWith(";");

				if (!go)
				{
					sentencia.AppendLine(fin ? texto.Substring(0, texto.Length - 1) : texto);
				}

				if (fin && sentencia.ToString().Trim().Length > 0)
				{
					yield return sentencia.ToString();
					sentencia.Length = 0;
				}
			}

			if (sentencia.ToString().Trim().Length > 0)
			{
				yield return sentencia.ToString();
			}
		}

		/// <summary>
		/// True when ListadoPropiedad lacks row 55 (the technical sheet "valor" field of listado 1),
		/// which the 2.12 hotfix inserts.
		/// </summary>
		public static bool CheckDbForListadoPropiedadField()
		{
			DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand("SELECT COUNT(*) FROM ListadoPropiedad WHERE listadoPropiedadID = @listadoPropiedadID");
			DatabaseObj.Current.AddInParameter(cmd, "@listadoPropiedadID", DbType.Int32, 55);

			return (int)DatabaseObj.Current.ExecuteScalar(cmd) == 0;
		}
	}
}
