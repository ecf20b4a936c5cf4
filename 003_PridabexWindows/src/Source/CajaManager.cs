/*
 * Keeps one shared instance that loads the current caja row from Service.Venta on first access and
 * exposes its ID, key and name. Loading happens once in Init, under a lock, and the row is never
 * refreshed afterward.
 */
using System;
using ixsaNex.Pridabex.Data.Entities;

namespace Pridabex.Windows.Source
{
    internal class CajaManager
    {
        private static CajaManager _current;
        private object _lockObject = new object();
        private CajaRowKey _key;

        private CajaRow _data;

        public static CajaManager Current
        {
            get
            {
                if (_current == null)
                {
                    var manager = new CajaManager();
                    manager.Init();
                    _current = manager;
                }
                return _current;
            }
        }

        public CajaRowKey Key
        {
            get
            {
                // Builds a new key on each call from the loaded row's CajaID rather than returning
                // the stored _key.
                return new CajaRowKey() { CajaID = InnerCaja.CajaID };
            }
        }

        public int CajaID
        {
            get
            {
                return InnerCaja.CajaID;
            }
        }

        public String Name
        {
            get
            {
                return this.InnerCaja.Nombre;
            }
        }
                  
        private CajaRow InnerCaja
        {
            get
            {
                // Once the row is loaded, reads skip the lock; if GetCaja returned null, this
                // returns null and CajaID and Name throw.
                if (_data != null)
                    return _data;

                lock (_lockObject)
                    return _data;
            }
        }

        private void Init()
        {
            lock (_lockObject)
            {
                // The key is fetched first because GetCaja needs it to find the row.
                _key = Service.Venta.GetCajaActual(string.Empty);
                _data = Service.Venta.GetCaja(_key);
            }
        }
    }
}
