/*
 * Stores the device's access token, refresh token and expiry time, plus its corporation and device
 * records, in two files under a config folder. Each record is turned into JSON with UTC date
 * handling, passed through the Protect extension with LocalMachine scope, and written as a whole
 * file; reading reverses these steps. The public getters load both files on first access and then
 * return cached fields. The two Save methods write the file first and then update the cache.
 * Saving an empty token deletes both files and empties the cache.
 */
using Newtonsoft.Json;
using Pridabex.API.Common.Organization.DTO;
using Pridabex.Services.Client.Extensions;
using Pridabex.Services.Client.Service.Abstract;
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Pridabex.Services.Client.Service
{
    class DeviceInfoIsolatedStorage : IDeviceInfoStorage
    {
        private const string STORAGE_TOKEN_KEY = "devicetoken";
        private const string STORAGE_INFO_KEY = "infoData";

        /// <summary>
        /// Shared by every read and write, so DateTime values are written as UTC and read back with
        /// UTC kind in both files.
        /// </summary>
        private readonly JsonSerializerSettings _serializerSettings;
        /// <summary>
        /// Stays false until LoadAll, a Save or the empty-token clear runs. After that the getters
        /// return the cached fields and this instance does not read the files again.
        /// </summary>
        private bool _loaded;
        private string _token;
        private string _refreshToken;
        /// <summary>
        /// DateTime.MinValue when no token is stored or the token file could not be decoded.
        /// </summary>
        private DateTime _expireIn;
        private Corporation _corpInfo;
        private Device _devInfo;

        public DeviceInfoIsolatedStorage()
        {
            _serializerSettings = new JsonSerializerSettings() { DateTimeZoneHandling = DateTimeZoneHandling.Utc };         
            _loaded = false;
        }

        /// <summary>
        /// Each getter calls LoadAll on first use, so the first read of any of these properties
        /// reads and decodes both files.
        /// </summary>
        public string Token
        {
            get { if (!_loaded) LoadAll(); return _token; }
        }

        public DateTime ExpireIn
        {
            get { if (!_loaded) LoadAll(); return _expireIn; }
        }

        public string RefreshToken
        {
            get { if (!_loaded) LoadAll(); return _refreshToken; }
        }

        public Corporation Corporation
        {
            get { if (!_loaded) LoadAll(); return _corpInfo; }
        }

        public Device Device
        {
            get { if (!_loaded) LoadAll(); return _devInfo; }
        }

        /// <summary>
        /// A null or empty token clears all stored data. Any other token overwrites the token file
        /// and then the cached token fields.
        /// </summary>
        public async Task SaveTokenInfo(string token, string refreshToken, DateTime expireIn)
        {
            if(String.IsNullOrEmpty(token))
            {
                try
                {
                    // File.Delete does not throw for a missing file in an existing folder; a
                    // missing folder throws DirectoryNotFoundException, which is ignored so
                    // clearing works before anything was ever written.
                    File.Delete(DEVICETOKEN_CONFIG_APP_DATA);
                }
                catch (DirectoryNotFoundException) { }

                try
                {
                    // The company file goes too, so clearing the token also drops the stored
                    // corporation and device.
                    File.Delete(COMPANY_CONFIG_APP_DATA);
                }
                catch (DirectoryNotFoundException) { }

                _token = _refreshToken = null;
                _expireIn = DateTime.MinValue;
                _corpInfo = null;
                _devInfo = null;
                _loaded = true;

                return;
            }

            // Loads first so the corporation and device fields come from disk before _loaded is
            // set to true below; otherwise they would stay null for the life of this instance.
            if (!_loaded)
                LoadAll();

            var data = new TokenData()
            {
                Token = token,
                RefreshToken = refreshToken,
                ExpireIn = expireIn
            };

            var cad = JsonConvert.SerializeObject(data, _serializerSettings);
            // LoadToken must undo this with the same LocalMachine scope.
            cad = cad.Protect(null, DataProtectionScope.LocalMachine);

            // FileMode.Create truncates an existing file, so each save replaces the whole record.
            using (var swWriter = ConfigFileForWriting(DEVICETOKEN_CONFIG_APP_DATA))
            {
                await swWriter.WriteAsync(cad).ConfigureAwait(false);
                await swWriter.FlushAsync().ConfigureAwait(false);

                swWriter.Close();
            }

            // The cache changes only after the write returns, so a failed write leaves the old
            // values in memory.
            _token = token;
            _refreshToken = refreshToken;
            _expireIn = expireIn;
            _loaded = true;            
        }

        /// <summary>
        /// Uses the same write path as SaveTokenInfo for the corporation and device pair. The
        /// values are cached exactly as given, because CheckCorporationInfo runs only when loading
        /// from disk.
        /// </summary>
        public async Task SaveInfo(Corporation corp, Device dev)
        {
            if (!_loaded)
                LoadAll();

            var data = new Info()
            {
                Corporation = corp,
                Device = dev
            };

            var cad = JsonConvert.SerializeObject(data, _serializerSettings);
            cad = cad.Protect(null, DataProtectionScope.LocalMachine);

            using (var swWriter = ConfigFileForWriting(COMPANY_CONFIG_APP_DATA))
            {
                await swWriter.WriteAsync(cad).ConfigureAwait(false);
                await swWriter.FlushAsync().ConfigureAwait(false);

                swWriter.Close();
            }

            _corpInfo = corp;
            _devInfo = dev;
            _loaded = true;          
        }

        /// <summary>
        /// Each loader resets its own fields to empty when its file is missing or cannot be
        /// decoded, so after this every cached field reflects the disk.
        /// </summary>
        private void LoadAll()
        {
            LoadToken();
            LoadInfo();
            _loaded = true;
        }

        private void LoadInfo()
        {
            var data = default(Info);

            // ConfigFileForReading returns null for a missing file; a using block accepts null, so
            // reading is simply skipped.
            using (var tr = ConfigFileForReading(COMPANY_CONFIG_APP_DATA))
            {
                if (tr != null)
                {
                    var info = tr.ReadToEnd();

                    // Only FormatException, CryptographicException and JsonReaderException are
                    // swallowed and leave data null; any other exception reaches the property
                    // getter that triggered the load.
                    try
                    {
                        info = info.Unprotect(null, DataProtectionScope.LocalMachine);

                        try
                        {
                            data = JsonConvert.DeserializeObject<Info>(info, _serializerSettings);
                        }
                        catch (JsonReaderException) { }
                    }
                    catch (FormatException) { }
                    catch (CryptographicException) { }
                }
            }

            // A file that decodes to JSON null also ends up here as null data and clears both
            // fields.
            if(data != null)
            {
                _corpInfo = data.Corporation;
                _devInfo = data.Device;
                CheckCorporationInfo();
            }
            else
            {
                _corpInfo = null;
                _devInfo = null;
            }

            _loaded = true;
        }

        /// <summary>
        /// Gives each company that has no workplaces a one-item list holding a workplace with an
        /// empty Guid id, built from the company's own name, address and contact fields. Example: a
        /// company with WorkPlaces null or empty ends with exactly one such workplace. Companies
        /// that already have workplaces are left unchanged.
        /// </summary>
        private void CheckCorporationInfo()
        {
            if (_corpInfo == null || _corpInfo.Companies == null || _corpInfo.Companies.Count == 0)
                return;

            foreach (var comp in _corpInfo.Companies)
                if(comp.WorkPlaces == null || comp.WorkPlaces.Count <= 0)
                {
                    comp.WorkPlaces = new System.Collections.Generic.List<WorkPlace>();
                    comp.WorkPlaces.Add(new WorkPlace()
                    {
                        WorkPlaceId = Guid.Empty,
                        Name = comp.Name,
                        City = comp.City,
                        StateOrProvince = comp.StateOrProvince,
                        Street = comp.Street,
                        PostalCode = comp.PostalCode,
                        Email = comp.Email,
                        WebUrl = comp.WebUrl,
                        Phone = comp.Phone                        
                    });
                }
        }

        private void LoadToken()
        {
            var data = default(TokenData);

            // Same decode chain as LoadInfo, applied to the token file.
            using (var tr = ConfigFileForReading(DEVICETOKEN_CONFIG_APP_DATA))
            {
                if (tr != null)
                {
                    var info = tr.ReadToEnd();

                    try
                    {
                        info = info.Unprotect(null, DataProtectionScope.LocalMachine);

                        try
                        {
                            data = JsonConvert.DeserializeObject<TokenData>(info, _serializerSettings);
                        }
                        catch (JsonReaderException) { }
                    }
                    catch (FormatException) { }
                    catch (CryptographicException) { }
                }
            }

            if (data != null)
            {
                _token = data.Token;
                _refreshToken = data.RefreshToken;
                _expireIn = data.ExpireIn;
            }
            else
            {
                _token = _refreshToken = null;
                _expireIn = DateTime.MinValue;
            }

            _loaded = true;
        }

        /// <summary>
        /// Creates the folder even when only reading. It returns null instead of throwing when the
        /// file does not exist, and callers treat that as no stored data.
        /// </summary>
        private TextReader ConfigFileForReading(string path)
        {
            var fi = new FileInfo(path);

            if (!Directory.Exists(fi.DirectoryName))
                Directory.CreateDirectory(fi.DirectoryName);

            if (File.Exists(path))
                return new StreamReader(File.OpenRead(path));

            return null;
        }

        /// <summary>
        /// The caller disposes the returned writer, which also closes the underlying file stream.
        /// </summary>
        private TextWriter ConfigFileForWriting(string path)
        {
            var fi = new FileInfo(path);

            if (!Directory.Exists(fi.DirectoryName))
                Directory.CreateDirectory(fi.DirectoryName);

            return new StreamWriter(File.Open(path, FileMode.Create));
        }

        /// <summary>
        /// If the assembly runs from anywhere under Program Files, the path is shared for all users
        /// under CommonApplicationData, e.g. C:\ProgramData\ixsaNex\PridaBex\. Otherwise it is
        /// per-user under ApplicationData. The Contains test already covers the Equals test.
        /// </summary>
        private static string COMMON_APP_DATA_FOLDER
        {
            get
            {
                // CodeBase is a file URI. After GetDirectoryName, the remaining file:\ prefix is
                // removed so the result can be compared with ordinary folder paths.
                var directoryName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase).Replace("file:\\", string.Empty);

                if (directoryName.Equals(string.Format(@"{0}\ixsaNex\PridaBex", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles))) || directoryName.Contains(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)))
                    return string.Format(@"{0}\ixsaNex\PridaBex\", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
                else
                    return string.Format(@"{0}\ixsaNex\PridaBex\", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            }
        }

        /// <summary>
        /// Static initializers run in textual order, so this must stay above the two paths built
        /// from it, or they would be formatted with an empty prefix. The folder is resolved once,
        /// when the type initializes.
        /// </summary>
        private static string COMMON_CONFIG_APP_DATA = string.Format(@"{0}Config\", COMMON_APP_DATA_FOLDER);
        private static string DEVICETOKEN_CONFIG_APP_DATA = string.Format(@"{0}devicetoken.dat", COMMON_CONFIG_APP_DATA);
        private static string COMPANY_CONFIG_APP_DATA = string.Format(@"{0}company.dat", COMMON_CONFIG_APP_DATA);

        /// <summary>
        /// The JSON shape of the token file.
        /// </summary>
        private class TokenData
        {
            public String Token { get; set; }
            public String RefreshToken { get; set; }
            public DateTime ExpireIn { get; set; }
        }

        /// <summary>
        /// The JSON shape of the company file.
        /// </summary>
        private class Info
        {
            public Corporation Corporation { get; set; }
            public Device Device { get; set; }
        }
    }
}
