/*
 * Updates the database only when Actualizacion reports an update is needed; false means either no
 * update was needed or UpdateOnlyDB returned false.
 */
using ixsaNex.Pridabex.Biz;

namespace Pridabex.Windows.Source
{
    public static class CustomizeMain
    {
        public static bool DoUpdateDB()
        {
            Actualizacion actualizacion = new Actualizacion();
            if (actualizacion.NecesitaActualizacion())
            {
                return actualizacion.UpdateOnlyDB();
            }
            return false;            
        }
    }
}
