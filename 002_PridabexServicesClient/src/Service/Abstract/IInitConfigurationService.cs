/*
 * Keeps what InitUI passes in: the legacy licence and a function that reads the database device
 * id.
 */
using Pridabex.Services.Client.Model;
using System;

namespace Pridabex.Services.Client.Service.Abstract
{
    internal interface IInitConfigurationService
    {
        void Init(LegacyLicense legacy, Func<Guid> queryDeviceID);
        LegacyLicense Legacy { get; }
        bool HasLegacyLicense { get; }
        Guid DatabaseDeviceID { get; }
    }
}
