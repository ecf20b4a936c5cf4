/*
 * Contract that reports whether an update is needed and returns a Version.
 */
using System;

namespace ixsaNex.Pridabex.Biz
{
    public interface IActualizacion
    {
        bool NecesitaActualizacion();
        Version GetVersion();
    }
}
