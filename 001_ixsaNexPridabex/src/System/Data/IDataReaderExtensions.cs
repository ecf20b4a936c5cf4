using System.Data;

namespace System.Data
{
    public static class IDataReaderExtensions
    {
        /// <summary>
        /// Method to get a value of a given column, receiving the value type and the value can be converted to other type.
        /// </summary>
        /// <typeparam name="T">Type of the returned value</typeparam>
        /// <param name="dr">Object which contains a data</param>
        /// <param name="columnName">Column name name</param>
        /// <returns>The value of the given column.</returns>
        public static T GetValue<T>(this IDataReader dr, String columnName)
            where T : IConvertible
        {
            if (dr == null)
                throw new ArgumentNullException("IDataReader cannot be null");

            T result = default(T);
            try
            {
                object aux = dr.GetValue(dr.GetOrdinal(columnName));
                if (aux != null)
                    result = (T)Convert.ChangeType(aux, typeof(T));
            }
            catch (System.Exception)
            { }
            return result;
        }

        /// <summary>
        /// Method to get a value of a given column, receiving the value type and the value can be converted to other type.
        /// </summary>
        /// <typeparam name="T">Type of the returned value</typeparam>
        /// <param name="dr">Object which contains a data</param>
        /// <param name="columnName">Column name name</param>
        /// <returns>The value of the given column.</returns>
        public static T GetValueOrThrow<T>(this IDataReader dr, String columnName)
            where T : IConvertible
        {
            if (dr == null)
                throw new ArgumentNullException("IDataReader cannot be null");

            T result;
            object aux = dr.GetValue(dr.GetOrdinal(columnName));
            if (aux != null && !DBNull.Value.Equals(aux))
                result = (T)Convert.ChangeType(aux, typeof(T));
            else
                result = default(T);
            return result;
        }

        /// <summary>
        /// Generic method to return data into IDataRecord.
        /// </summary>
        /// <param name="dr">Object which contains a data</param>
        /// <returns>Array of Objects</returns>
        public static System.Collections.Generic.IEnumerable<object[]> DataRecords(this IDataReader dr)
        {
            if (dr == null)
                throw new ArgumentNullException("IDataReader cannot be null");
            while (dr.Read())
            {
                var entity = new object[dr.FieldCount];
                dr.GetValues(entity);
                yield return entity;
            }
        }

    }

    [Serializable]
    public class DuplicateCodeException : DataException
    {
        public DuplicateCodeException()
        { }
    }

    [Serializable]
    public class DuplicateMainNameConstraintException : DataException
    {
        public DuplicateMainNameConstraintException()
        { }
    }

    [Serializable]
    public class PrimaryKeyConstraintException : DataException
    {
        public PrimaryKeyConstraintException()
        { }
    }
}
