/*
 * Holds the legacy license and the device-id callback passed to Init. Init must run first: before
 * it, HasLegacyLicense is false and DatabaseDeviceID fails on a null delegate. After Init, every
 * read of DatabaseDeviceID invokes the callback again.
 */
using Pridabex.Services.Client.Model;
using Pridabex.Services.Client.Service.Abstract;
using System;

namespace Pridabex.Services.Client.Service
{
    class InitConfigurationService : IInitConfigurationService
    {
        private LegacyLicense _license;
        private Func<Guid> _queryDeviceId;

        public void Init(LegacyLicense legacy, Func<Guid> queryDeviceID)
        {
            _license = legacy;
            _queryDeviceId = queryDeviceID;
        }

        public LegacyLicense Legacy
        {
            get { return _license; }
        }

        public bool HasLegacyLicense
        {
            get { return _license != null; }
        }

        public Guid DatabaseDeviceID
        {
            get { return _queryDeviceId.Invoke(); }
        }
    }
}
