using Pridabex.Services.Client.Model;
using System;

namespace Pridabex.Services.Client
{
    /// <summary>
    /// What the main program hands to the cloud window: what to do when it closes, the legacy
    /// licence if there is one, its log, and how to read the device id kept in its database.
    /// </summary>
    public class InitConfiguration
    {
        public InitConfiguration(Action onClose, LegacyLicense legacy, NLog.Logger log, Func<Guid> queryDeviceId)
        {
            OnClose = onClose;
            Legacy = legacy;
            Log = log;
            QueryDeviceId = queryDeviceId;
        }

        public Action OnClose { get; }
        public LegacyLicense Legacy { get; }
        public NLog.Logger Log { get; }
        public Func<Guid> QueryDeviceId { get; }
    }
}
