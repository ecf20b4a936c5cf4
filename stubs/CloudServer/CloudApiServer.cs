// Stand-in for the cloud API server of the cloud-account client (sign-in, organisation, store,
// licences, SMS and sales sync), listening on this machine only. It keeps in memory what it is
// told: the accounts it registered, their companies and workplaces, devices and their activation
// (activating with a user code approves the waiting device code), orders and synced sales. As a
// billing, licence and SMS stand-in it stays plain: an order never becomes PAID, no licence is ever
// available or applied, and the SMS credit is none. It also serves the marketing client selectors and campaign templates.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pridabex.API.Common.Account.DTO;
using Pridabex.API.Common.Marketing.DTO;
using Pridabex.API.Common.Organization.DTO;
using Pridabex.API.Common.SalesSync.DTO;
using Pridabex.API.Common.Store.DTO;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace CloudServer
{
    public class CloudApiServer : IDisposable
    {
        private const int TokenLifetime = 3600;
        private const int DeviceCodeLifetime = 300;

        private readonly HttpListener _listener = new HttpListener();
        private readonly object _sync = new object();
        private readonly Random _random = new Random();

        private readonly List<Account> _accounts = new List<Account>();
        private readonly Dictionary<string, Principal> _tokens = new Dictionary<string, Principal>();
        private readonly Dictionary<string, Principal> _refreshTokens = new Dictionary<string, Principal>();
        private readonly List<DeviceCode> _deviceCodes = new List<DeviceCode>();
        private readonly List<DeviceRecord> _devices = new List<DeviceRecord>();
        private readonly List<OrderRecord> _orders = new List<OrderRecord>();
        private readonly Dictionary<Guid, SalesSyncInfo> _syncInfo = new Dictionary<Guid, SalesSyncInfo>();
        private readonly List<Receipt> _receipts = new List<Receipt>();
        private readonly List<RegisterShift> _shifts = new List<RegisterShift>();

        public CloudApiServer(string prefix)
        {
            Prefix = prefix;
            _listener.Prefixes.Add(prefix);
        }

        public string Prefix { get; }

        public void Start()
        {
            _listener.Start();
            Task.Run(ListenAsync);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private async Task ListenAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = await _listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                _ = Task.Run(() => Handle(ctx));
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            string body;
            using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();

            Reply reply;
            try
            {
                var path = ctx.Request.Url.AbsolutePath.Trim('/').Split('/');
                lock (_sync)
                    reply = Route(ctx.Request.HttpMethod, path, body, ctx.Request.Headers["Authorization"]);
            }
            catch (JsonException ex)
            {
                reply = Error(ex.Message);
            }
            catch (Exception ex)
            {
                reply = new Reply(500, JsonConvert.SerializeObject(ex.Message));
            }

            var bytes = Encoding.UTF8.GetBytes(reply.Body ?? string.Empty);
            ctx.Response.StatusCode = reply.Status;
            ctx.Response.ContentType = reply.ContentType;
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        private Reply Route(string method, string[] path, string body, string authorization)
        {
            if (path[0] == "connect" && path.Length == 2 && method == "POST")
                return Identity(path[1], ParseForm(body));
            if (path[0] == "paypal")
                return PaymentPage();

            Principal who = null;
            if (authorization != null && authorization.StartsWith("Bearer "))
                _tokens.TryGetValue(authorization.Substring(7), out who);
            if (who == null || who.ExpiresAt < DateTime.UtcNow || path.Length < 3)
                return new Reply(401, null);

            var rest = path.Skip(3).ToArray();
            switch (path[0] + "/" + path[2])
            {
                case "acc/register": return Register(who, body);
                case "acc/forgotpassword": return who.IsClient ? Ok(null) : new Reply(401, null);
                case "acc/account": return AccountApi(method, rest, who, body);
                case "org/corporation": return Ok(CorporationOf(who));
                case "org/company": return CompanyApi(method, rest, who, body);
                case "org/country": return Ok(Countries());
                case "org/device": return DeviceApi(method, rest, who, body);
                case "org/license": return LicenseApi(method, rest);
                case "store/catalog": return Ok(Catalog());
                case "store/order": return OrderApi(method, rest, who, body);
                case "store/orderhistory": return OrderHistoryApi(rest, who);
                case "mkt/sms": return method == "GET" ? Ok(0m) : Error("SmsCredit");
                case "mkt/smstransactions": return Ok(new List<SmsTransaction>());
                case "mkt/selector": return Ok(Selectors());
                case "mkt/template": return Ok(Templates());
                case "salessync/sync": return SyncApi(method, who);
                case "salessync/registershift":
                case "salessync/bulksales": return SalesApi(rest, who, body);
            }
            return new Reply(404, null);
        }

        #region Identity

        private Reply Identity(string endpoint, Dictionary<string, string> form)
        {
            switch (endpoint)
            {
                case "token":
                    return Token(form);
                case "deviceauthorization":
                    var code = new DeviceCode
                    {
                        Code = Guid.NewGuid().ToString("N"),
                        UserCode = _random.Next(100000, 999999).ToString(CultureInfo.InvariantCulture),
                        ExpiresAt = DateTime.UtcNow.AddSeconds(DeviceCodeLifetime)
                    };
                    _deviceCodes.Add(code);
                    return Json(200, new JObject { ["device_code"] = code.Code, ["user_code"] = code.UserCode, ["verification_uri"] = Prefix, ["expires_in"] = DeviceCodeLifetime, ["interval"] = 1 });
                case "revocation":
                    if (Value(form, "token") != null)
                    {
                        _tokens.Remove(form["token"]);
                        _refreshTokens.Remove(form["token"]);
                    }
                    return new Reply(200, null);
            }
            return new Reply(404, null);
        }

        private Reply Token(Dictionary<string, string> form)
        {
            Principal who = null;
            switch (Value(form, "grant_type"))
            {
                case "password":
                    var account = FindAccount(Value(form, "username"));
                    if (account != null && account.Password == Value(form, "password"))
                        who = new Principal { Email = account.Person.Email };
                    break;
                case "refresh_token":
                    var refresh = Value(form, "refresh_token") ?? string.Empty;
                    if (_refreshTokens.TryGetValue(refresh, out who))
                        _refreshTokens.Remove(refresh);
                    break;
                // The client_credentials grant is given without checking any client id or secret,
                // whereas OAuth 2.0 requires the server to authenticate the client for this grant.
                case "client_credentials":
                    who = new Principal { IsClient = true };
                    break;
                case "urn:ietf:params:oauth:grant-type:device_code":
                    var code = _deviceCodes.FirstOrDefault(c => c.Code == Value(form, "device_code"));
                    if (code == null || code.ExpiresAt < DateTime.UtcNow)
                        return Json(400, new JObject { ["error"] = "expired_token" });
                    if (code.DeviceId == null)
                        return Json(400, new JObject { ["error"] = "authorization_pending" });
                    _deviceCodes.Remove(code);
                    who = new Principal { DeviceId = code.DeviceId };
                    break;
            }
            // A missing grant_type, or one this switch does not handle, also ends here as
            // invalid_grant, whereas OAuth 2.0 answers invalid_request or unsupported_grant_type
            // for those cases.
            if (who == null)
                return Json(400, new JObject { ["error"] = "invalid_grant" });

            var access = new Principal { Email = who.Email, DeviceId = who.DeviceId, IsClient = who.IsClient, ExpiresAt = DateTime.UtcNow.AddSeconds(TokenLifetime) };
            var accessToken = Guid.NewGuid().ToString("N");
            var refreshToken = Guid.NewGuid().ToString("N");
            _tokens[accessToken] = access;
            _refreshTokens[refreshToken] = access;
            return Json(200, new JObject { ["access_token"] = accessToken, ["token_type"] = "Bearer", ["expires_in"] = TokenLifetime, ["refresh_token"] = refreshToken });
        }

        #endregion

        #region Account

        private Reply Register(Principal who, string body)
        {
            var data = JsonConvert.DeserializeObject<RegisterPerson>(body);
            if (!who.IsClient || data?.Email == null)
                return Error("BadRequest");
            if (FindAccount(data.Email) != null)
                return Error("EmailExists");
            // The rule the client's message states: more than 6 characters and at least one digit.
            if (data.Password == null || data.Password.Length <= 6 || !data.Password.Any(char.IsDigit))
                return Error("PasswordValidator");

            _accounts.Add(new Account
            {
                Password = data.Password,
                Person = new Person { FirstName = data.FirstName, LastName = data.LastName, Email = data.Email, PhoneNumber = data.PhoneNumber, Culture = data.Culture, TimeZone = data.TimeZone }
            });
            return Ok(null);
        }

        private Reply AccountApi(string method, string[] rest, Principal who, string body)
        {
            var account = FindAccount(who.Email);
            if (account == null)
                return new Reply(401, null);

            if (rest.Length == 0 && method == "GET")
                return Ok(account.Person);
            if (rest.Length == 0 && method == "PUT")
            {
                var data = JsonConvert.DeserializeObject<PersonBase>(body);
                account.Person.FirstName = data.FirstName;
                account.Person.LastName = data.LastName;
                account.Person.PhoneNumber = data.PhoneNumber;
                return Ok(null);
            }
            if (rest.Length == 1 && rest[0] == "changepassword")
            {
                var data = JsonConvert.DeserializeObject<ChangePassword>(body);
                if (data.Password != account.Password)
                    return Error("BadRequest");
                account.Password = data.NewPassword;
                return Ok(null);
            }
            return rest.Length == 1 && rest[0] == "resendemail" ? Ok(null) : new Reply(404, null);
        }

        #endregion

        #region Organisation

        /// <summary>
        /// A person sees all the companies of the account; a device sees its company with only its
        /// own workplace.
        /// </summary>
        private Corporation CorporationOf(Principal who)
        {
            var device = DeviceOf(who);
            if (device != null)
            {
                var company = CompanyOfWorkPlace(device.WorkPlaceId);
                if (company == null)
                    return new Corporation();
                return new Corporation { Companies = new List<Company> { new Company(company) { WorkPlaces = company.WorkPlaces.Where(w => w.WorkPlaceId == device.WorkPlaceId).ToList() } } };
            }
            return new Corporation { Companies = FindAccount(who.Email)?.Companies.ToList() ?? new List<Company>() };
        }

        private Reply CompanyApi(string method, string[] rest, Principal who, string body)
        {
            var account = FindAccount(who.Email);
            if (method == "GET")
                return Ok(CorporationOf(who).Companies);
            if (account == null)
                return new Reply(401, null);
            if (rest.Length == 1 && rest[0] == "registered")
                return Error("LegacyLicense");

            var company = JsonConvert.DeserializeObject<Company>(body);
            if (company.CompanyId == Guid.Empty)
                company.CompanyId = Guid.NewGuid();
            if (company.WorkPlaces == null || company.WorkPlaces.Count == 0)
                company.WorkPlaces = new List<WorkPlace>
                {
                    new WorkPlace { WorkPlaceId = Guid.NewGuid(), Name = company.Name, City = company.City, StateOrProvince = company.StateOrProvince, Street = company.Street, PostalCode = company.PostalCode, Email = company.Email, WebUrl = company.WebUrl, Phone = company.Phone }
                };
            account.Companies.Add(company);
            return Ok(company);
        }

        private Reply DeviceApi(string method, string[] rest, Principal who, string body)
        {
            var own = DeviceOf(who);
            var visible = own != null
                ? new List<DeviceRecord> { own }
                : _devices.Where(d => FindAccount(who.Email)?.Companies.Any(c => c.WorkPlaces.Any(w => w.WorkPlaceId == d.WorkPlaceId)) == true).ToList();

            if (method == "GET" && rest.Length == 0)
                return Ok(visible.Select(d => d.Device).ToList());
            if (method == "POST" && rest.Length == 1 && rest[0] == "activate")
                return Activate(JsonConvert.DeserializeObject<DeviceActivation>(body), who, own);
            return new Reply(404, null);
        }

        /// <summary>
        /// With a person token and a user code, approves the waiting device code for a device of
        /// one of the person's workplaces. With the device's own token it records the machine.
        /// A legacy licence is refused either way.
        /// </summary>
        private Reply Activate(DeviceActivation data, Principal who, DeviceRecord own)
        {
            if (!string.IsNullOrEmpty(data.LegacyLicense))
                return Error("LegacyLicense");

            if (own != null)
            {
                own.Device.MachineName = data.MachineName;
                return Ok(null);
            }

            var code = _deviceCodes.FirstOrDefault(c => c.UserCode == data.UserCode && c.ExpiresAt >= DateTime.UtcNow);
            var account = FindAccount(who.Email);
            if (code == null || account == null || !account.Companies.Any(c => c.WorkPlaces.Any(w => w.WorkPlaceId == data.WorkPlaceId)))
                return Error("BadRequest");

            var device = _devices.FirstOrDefault(d => d.Device.Id == data.DeviceId && data.DeviceId != Guid.Empty);
            if (device == null)
            {
                device = new DeviceRecord { Device = new Device { Id = Guid.NewGuid(), FriendlyName = data.MachineName, MachineName = data.MachineName } };
                _devices.Add(device);
            }
            device.WorkPlaceId = data.WorkPlaceId;
            code.DeviceId = device.Device.Id;
            return Ok(null);
        }

        private Reply LicenseApi(string method, string[] rest)
        {
            if (method == "GET" && rest.Length == 1 && rest[0] == "hasavailable")
                return Ok(false);
            return Error("NoLicenseAvailable");
        }

        private static List<Country> Countries()
        {
            return new List<Country>
            {
                new Country { ISOCode = "ES", Name = "España" },
                new Country { ISOCode = "PT", Name = "Portugal" },
                new Country { ISOCode = "FR", Name = "Francia" }
            };
        }

        #endregion

        #region Store

        private static List<ProductTax> Catalog()
        {
            return new List<ProductTax>
            {
                new ProductTax { SKU = "LIC-WP", Name = "Licencia puesto de trabajo", Description = "Licencia de uso para un puesto de trabajo", UnitPrice = 120m, TaxPercent = 21m },
                new ProductTax { SKU = "SMS-1000", Name = "1000 SMS", Description = "Paquete de 1000 SMS", UnitPrice = 50m, TaxPercent = 21m }
            };
        }

        private Reply OrderApi(string method, string[] rest, Principal who, string body)
        {
            if (FindAccount(who.Email) == null)
                return new Reply(401, null);

            if (method == "POST" && rest.Length == 0)
            {
                var order = JsonConvert.DeserializeObject<Order>(body);
                order.OrderNumber = string.Format(CultureInfo.InvariantCulture, "PB{0:D6}", _orders.Count + 1);
                _orders.Add(new OrderRecord { Email = who.Email, Order = order, Date = DateTime.Now });
                return Ok(Info(order));
            }

            var record = _orders.FirstOrDefault(o => o.Email == who.Email && o.Order.OrderNumber == rest.LastOrDefault());
            if (record == null)
                return new Reply(404, null);
            if (method == "GET" && rest.Length == 1)
                return Ok(Info(record.Order));
            if (method == "POST" && rest.Length == 2 && rest[0] == "cancel")
            {
                _orders.Remove(record);
                return Ok(null);
            }
            return new Reply(404, null);
        }

        /// <summary>
        /// Orders stay PENDING: this stand-in takes no payment. A PayPal order gets this server's
        /// payment page, which only leads back to the client's confirm or cancel address.
        /// </summary>
        private OrderInfo Info(Order order)
        {
            return new OrderInfo
            {
                OrderNumber = order.OrderNumber,
                Status = OrderStatus.PENDING,
                PaymentGatewayUrl = order.PaymentMethod == PaymentMethod.PayPal ? Prefix + "paypal/pay/" + order.OrderNumber : null
            };
        }

        private static Reply PaymentPage()
        {
            var html = "<html><body><p>Pago no disponible: el pedido queda pendiente.</p>" +
                       "<p><a href=\"/paypal/confirmation\">Continuar</a> <a href=\"/paypal/cancel\">Cancelar</a></p></body></html>";
            return new Reply(200, html) { ContentType = "text/html; charset=utf-8" };
        }

        private Reply OrderHistoryApi(string[] rest, Principal who)
        {
            var history = _orders.Where(o => o.Email == who.Email)
                                 .OrderByDescending(o => o.Date)
                                 .Select(o => new OrderHistory { OrderNumber = o.Order.OrderNumber, Date = o.Date, Total = o.Order.Total, Status = OrderStatus.PENDING })
                                 .ToList();

            if (rest.Length == 2)
            {
                var from = DateTime.ParseExact(rest[0], "yyyyMMdd", CultureInfo.InvariantCulture);
                var to = DateTime.ParseExact(rest[1], "yyyyMMdd", CultureInfo.InvariantCulture);
                return Ok(history.Where(h => h.Date.Date >= from && h.Date.Date <= to).ToList());
            }
            return new Reply(404, null);
        }

        #endregion

        #region Marketing

        /// <summary>
        /// Client selectors: plain queries on the program's Cliente table that give clienteID
        /// first. Each {name;description;type;value} in the SQL is a parameter with its type and
        /// default value, which the program turns into a typed SQL parameter.
        /// </summary>
        private static List<object> Selectors()
        {
            return new List<object>
            {
                new { SelectorID = 1, Texto = "Clientes activos", TextoRAW = "SELECT clienteID FROM Cliente WHERE activo = 1 AND eliminado = 0" },
                new { SelectorID = 2, Texto = "Clientes de sexo @sexo (1 hombre, 0 mujer)", TextoRAW = "SELECT clienteID FROM Cliente WHERE activo = 1 AND eliminado = 0 AND sexo = {@sexo;Sexo (1 hombre, 0 mujer);int;0}" },
                new { SelectorID = 3, Texto = "Clientes que cumplen años en el mes @mes", TextoRAW = "SELECT clienteID FROM Cliente WHERE activo = 1 AND eliminado = 0 AND DATEPART(month, fechaNacimiento) = {@mes;Mes (1 a 12);int;1}" }
            };
        }

        /// <summary>
        /// Campaign templates, one per medium (1 e-mail in HTML, 2 SMS in plain text), with the
        /// {c:nombre} placeholder that the program's campaign daemon fills for each client.
        /// </summary>
        private static List<object> Templates()
        {
            return new List<object>
            {
                new { PlantillaID = 1, Nombre = "Saludo por correo", Descripcion = "Saludo al cliente por su nombre", MedioID = 1, PlantillaXML = "<p>Hola {c:nombre},</p><p>Te esperamos en el salón.</p>" },
                new { PlantillaID = 2, Nombre = "Saludo por SMS", Descripcion = "Saludo al cliente por su nombre", MedioID = 2, PlantillaXML = "Hola {c:nombre}, te esperamos en el salón." }
            };
        }

        #endregion

        #region Sales sync

        private Reply SyncApi(string method, Principal who)
        {
            var info = SyncInfoOf(who);
            if (info == null)
                return new Reply(401, null);
            if (method == "POST")
                info.LastestAt = DateTimeOffset.UtcNow;
            return Ok(info);
        }

        /// <summary>
        /// Keeps the receipts and register shifts sent, a later copy replacing an earlier one, and
        /// moves the device's sync marks forward.
        /// </summary>
        private Reply SalesApi(string[] rest, Principal who, string body)
        {
            var info = SyncInfoOf(who);
            if (info == null)
                return new Reply(401, null);

            if (rest.Length == 1 && (rest[0] == "receipts" || rest[0] == "receipt"))
            {
                var receipts = rest[0] == "receipt"
                    ? new List<Receipt> { JsonConvert.DeserializeObject<Receipt>(body) }
                    : JsonConvert.DeserializeObject<List<Receipt>>(body);
                foreach (var r in receipts)
                {
                    _receipts.RemoveAll(x => x.DeviceId == r.DeviceId && x.LocalId == r.LocalId);
                    _receipts.Add(r);
                    if (r.ClosedAt > info.ReceiptSyncAt)
                        info.ReceiptSyncAt = r.ClosedAt;
                }
                return Ok(null);
            }

            var shift = JsonConvert.DeserializeObject<RegisterShift>(body);
            _shifts.RemoveAll(x => x.DeviceId == shift.DeviceId && x.LocalId == shift.LocalId);
            _shifts.Add(shift);
            var at = shift.Close?.RecordAt ?? shift.Open?.RecordAt ?? DateTimeOffset.MinValue;
            if (at > info.RegisterShiftSyncAt)
                info.RegisterShiftSyncAt = at;
            return Ok(null);
        }

        #endregion

        #region Helpers

        private Account FindAccount(string email)
        {
            return email == null ? null : _accounts.FirstOrDefault(a => string.Equals(a.Person.Email, email, StringComparison.OrdinalIgnoreCase));
        }

        private DeviceRecord DeviceOf(Principal who)
        {
            return who.DeviceId == null ? null : _devices.FirstOrDefault(d => d.Device.Id == who.DeviceId);
        }

        private SalesSyncInfo SyncInfoOf(Principal who)
        {
            var device = DeviceOf(who);
            if (device == null)
                return null;
            if (!_syncInfo.TryGetValue(device.Device.Id, out var info))
                _syncInfo[device.Device.Id] = info = new SalesSyncInfo { Enabled = true };
            return info;
        }

        private Company CompanyOfWorkPlace(Guid workPlaceId)
        {
            return _accounts.SelectMany(a => a.Companies).FirstOrDefault(c => c.WorkPlaces.Any(w => w.WorkPlaceId == workPlaceId));
        }

        private static string Value(Dictionary<string, string> form, string key)
        {
            return form.TryGetValue(key, out var value) ? value : null;
        }

        private static Dictionary<string, string> ParseForm(string body)
        {
            return body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                       .Select(p => p.Split(new[] { '=' }, 2))
                       .GroupBy(p => WebUtility.UrlDecode(p[0]))
                       .ToDictionary(g => g.Key, g => WebUtility.UrlDecode(g.First().Length > 1 ? g.First()[1] : string.Empty));
        }

        private static Reply Ok(object value)
        {
            return new Reply(200, JsonConvert.SerializeObject(value));
        }

        /// <summary>
        /// 400 with the reason the client turns into its exception ("EmailExists", "SmsCredit", ...).
        /// </summary>
        private static Reply Error(string reason)
        {
            return Json(400, new JObject { ["Error"] = reason });
        }

        private static Reply Json(int status, JObject value)
        {
            return new Reply(status, value.ToString(Formatting.None));
        }

        private class Reply
        {
            public Reply(int status, string body)
            {
                Status = status;
                Body = body;
            }

            public int Status { get; }
            public string Body { get; }
            public string ContentType { get; set; } = "application/json; charset=utf-8";
        }

        private class Principal
        {
            public string Email;
            public Guid? DeviceId;
            public bool IsClient;
            public DateTime ExpiresAt;
        }

        private class Account
        {
            public string Password;
            public Person Person;
            public List<Company> Companies = new List<Company>();
        }

        private class DeviceCode
        {
            public string Code;
            public string UserCode;
            public DateTime ExpiresAt;
            public Guid? DeviceId;
        }

        private class DeviceRecord
        {
            public Device Device;
            public Guid WorkPlaceId;
        }

        private class OrderRecord
        {
            public string Email;
            public Order Order;
            public DateTime Date;
        }

        #endregion
    }
}
