/*
 * Holds one row of a bono search: a Codigo and BonoID, the name, department, category and class
 * names, a BonoPeriodoID, a price and four further rates. Values are kept in public fields behind
 * properties and are not checked or derived, so the row shows whatever the filling code put in.
 * The grouping members are names only, unlike StockProducto, which also carries their IDs.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Summary description for BonoSearchResult.
    /// </summary>
    public class BonoSearchResult
    {
        #region Private properties
        #endregion

        #region public properties
        /// <summary>
        /// Codigo and BonoID are two separate non-nullable longs. This class does not tie one to
        /// the other, so use whichever one the receiving code expects as its key.
        /// </summary>
        public long _codigo;

        public long Codigo
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _codigo; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _codigo = value; }
        }

        public long _bonoID;

        public long BonoID
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _bonoID; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _bonoID = value; }
        }

        public String _nombre;

        public String Nombre
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _nombre; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _nombre = value; }
        }

        /// <summary>
        /// Departamento, Categoria and Clase are plain strings with no IDs here, so matching them
        /// to other rows can only go by text.
        /// </summary>
        public String _departamento;

        public String Departamento
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _departamento; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _departamento = value; }
        }

        public String _categoria;

        public String Categoria
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _categoria; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _categoria = value; }
        }

        public String _clase;

        public String Clase
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _clase; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _clase = value; }
        }

        /// <summary>
        /// BonoPeriodoID is a non-nullable int, so an unset row reports 0.
        /// </summary>
        public int _bonoPeriodoID;

        public int BonoPeriodoID
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _bonoPeriodoID; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _bonoPeriodoID = value; }
        }

        /// <summary>
        /// Pvp is a non-nullable decimal while Tarifa1 to Tarifa4 are decimal?, so Pvp always has a
        /// value and each tariff may be missing.
        /// </summary>
        public decimal _pvp;

        public decimal Pvp
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _pvp; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _pvp = value; }
        }

        /// <summary>
        /// A null Tarifa value stays null when read. A fallback such as Tarifa1 ?? Pvp gives Pvp
        /// when Tarifa1 is null; for example, null ?? 20 gives 20.
        /// </summary>
        public decimal? _tarifa1;

        public decimal? Tarifa1
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _tarifa1; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _tarifa1 = value; }
        }

        public decimal? _tarifa2;

        public decimal? Tarifa2
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _tarifa2; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _tarifa2 = value; }
        }

        public decimal? _tarifa3;

        public decimal? Tarifa3
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _tarifa3; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _tarifa3 = value; }
        }

        /// <summary>
        /// Tarifa4 is the last of the four tariff slots, and nothing here orders or limits the
        /// tariffs.
        /// </summary>
        public decimal? _tarifa4;

        public decimal? Tarifa4
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _tarifa4; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _tarifa4 = value; }
        }

        #endregion
    }
}
