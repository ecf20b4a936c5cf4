using System;
using Pridabex.Services.Client;
using System.Text;
using System.Security.Cryptography;
using System.Windows.Input;

namespace Pridabex.Windows.Source
{
  using ixsaNex.Pridabex.Data.Entities;

  /// <summary>
  /// Managing the security part
  /// </summary>
  public static class Security
  {
    private static readonly byte[] entropy = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

    private static Empleado _current;

    /// <summary>
    /// Return if empleado is logged in the system
    /// </summary>
    public static bool IsEmpleadoLogged
    {
      get { return _current != null; }
    }

    /// <summary>
    /// Return local user profile
    /// </summary>
    public static SecurityProfile CurrentProfile
    {
      get
      {
        // Callers must check IsEmpleadoLogged first; with no one logged in this throws.
        if(!IsEmpleadoLogged)
          throw new ApplicationException();

        return (SecurityProfile)_current.PerfilSeguridadID;
      }
    }

    public static Empleado Current
    {
      get { return _current; }
    }

    public static void ShowChangePassword()
    {
      new CambioClave().CustomShowDialog();
    }

    /// <summary>Change the status of user to logout</summary>
    public static void Logout()
    {
      // Logging out twice is a no-op and raises SwitchEmpleado only once.
      if(_current == null)
        return;

      _current = null;

      if(SwitchEmpleado != null)
        SwitchEmpleado(null, EventArgs.Empty);
    }

    /// <summary>
    /// Login to system
    /// </summary>
    /// <param name="key">Empleado key</param>
    /// <param name="password">Plain text password</param>
    /// <returns>True if logged ok</returns>
    public static bool DoLogin(EmpleadoRowKey key, string password)
    {
      bool result = Service.Security.Login(key, password);

      // A failed login leaves the previous user logged in and raises no event.
      if(result)
      {
        _current = Service.Centro.GetEmpleado(key);

        if(SwitchEmpleado != null)
          SwitchEmpleado(null, EventArgs.Empty);
      }

      return result;
    }

    /// <summary>
    /// Fired when a new user logins in the system
    /// </summary>
    public static event EventHandler SwitchEmpleado;

    /// <summary>
    /// Login to system
    /// </summary>
    /// <param name="key">Empleado key</param>
    /// <param name="password">Plain text password</param>
    /// <returns>True if logged ok</returns>
    public static bool DoLoginVentas(EmpleadoRowKey key, string password)
    {
      // Only checks the credentials; Current is not changed and SwitchEmpleado is not raised.
      return Service.Security.Login(key, password);
    }

    /// <summary>
    /// Return if user has permission to access some see.
    /// </summary>
    public static bool IsUserAllowTo(SecurityPermission permission)
    {
      return IsUserAllowTo(_current, permission);
    }

    public static bool IsUserAllowTo(EmpleadoRowKey emplKey, SecurityPermission permission)
    {
      // Throws if no one is logged in, because _current is dereferenced; for the logged-in
      // employee the held entity is reused instead of calling the service.
      return IsUserAllowTo(emplKey.EmpleadoID == _current.EmpleadoID ? _current : Service.Centro.GetEmpleado(emplKey), permission);
    }

    private static bool IsUserAllowTo(Empleado empleado, SecurityPermission permission)
    {
      // An unknown employee or an unlisted profile is denied everything.
      if(empleado == null)
        return false;

      switch((SecurityProfile)empleado.PerfilSeguridadID)
      {
        case SecurityProfile.Alumno:
          return IsAlumnosAllowTo(permission);
        case SecurityProfile.Empleado:
          return IsEmpleadoAllowTo(permission);
        case SecurityProfile.EmpleadoControlCaja:
          return IsEmpleadoControlCajaAllowTo(permission);
        case SecurityProfile.Encargado:
          return IsEncargadoAllowTo(permission);
        case SecurityProfile.Gerente:
          return IsGerenteAllowTo(permission);
      }
      return false;
    }

    private static bool IsEmpleadoAllowTo(SecurityPermission permission)
    {
      switch(permission)
      {
        case SecurityPermission.Venta:
        case SecurityPermission.Cliente:
        case SecurityPermission.Consumo:
        case SecurityPermission.Agenda:
        case SecurityPermission.Presupuesto:
          return true;
        case SecurityPermission.Descuentos:
          // Discount and price or ticket rights depend on the Parameters settings, read again on
          // every check.
          return Parameters.Default.SeguridadEmpleadoDescuento;
        case SecurityPermission.EstablecerPrecio:
        case SecurityPermission.ModificarEmpleado:
          return Parameters.Default.SeguridadEmpleadoModificarTicket;
        default:
          return false;
      }
    }

    private static bool IsEmpleadoControlCajaAllowTo(SecurityPermission permission)
    {
      switch(permission)
      {
        case SecurityPermission.Venta:
        case SecurityPermission.Cliente:
        case SecurityPermission.Consumo:
        case SecurityPermission.Caja:
        case SecurityPermission.Agenda:
        case SecurityPermission.Presupuesto:
          return true;
        case SecurityPermission.Descuentos:
          return Parameters.Default.SeguridadEmpleadoCajaDescuento;
        case SecurityPermission.EstablecerPrecio:
        case SecurityPermission.ModificarEmpleado:
          return Parameters.Default.SeguridadEmpleadoModificarTicket;
        case SecurityPermission.Facturacion:
          return Parameters.Default.FacturacionActivada;
        default:
          return false;
      }
    }

    private static bool IsAlumnosAllowTo(SecurityPermission permission)
    {
      switch(permission)
      {
        case SecurityPermission.Venta:
        case SecurityPermission.Cliente:
        case SecurityPermission.Consumo:
        case SecurityPermission.Agenda:
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// Denies only Empresa and Informes; any other permission, including one not listed here, is
    /// allowed.
    /// </summary>
    private static bool IsEncargadoAllowTo(SecurityPermission permission)
    {
      switch(permission)
      {
        case SecurityPermission.Empresa:
        case SecurityPermission.Informes:
          return false;
        case SecurityPermission.Facturacion:
          return Parameters.Default.FacturacionActivada;
        default:
          return true;
      }
    }

    private static bool IsGerenteAllowTo(SecurityPermission permission)
    {
      // Every permission is granted, with Facturacion only while invoicing is enabled.
      return (permission != SecurityPermission.Facturacion || Parameters.Default.FacturacionActivada);
    }

    #region STATIC ENCRYPT AND DECRYPT FUNCTIONS

    /// <summary>
    /// Function to Encrypt a PlainText
    /// </summary>
    /// <param name="data">String</param>
    /// <returns>Encrypt String</returns>
    public static string Encrypt(string data)
    {
      // UTF-8 encoding keeps non-ASCII characters, so they survive a round trip.
      // LocalMachine scope lets any account on this machine decrypt, but no other machine.
      return ByteArrayToStr(ProtectedData.Protect(StrToByteArray(data), entropy, DataProtectionScope.LocalMachine));
    }

    /// <summary>
    /// Function to Decrypt an encrypt text
    /// </summary>
    /// <param name="data">Encrypt String</param>
    /// <returns>PlainText</returns>
    public static string Decrypt(string data)
    {
      try
      {
        // Empty input, text that is not Base64, or data protected on another machine comes back
        // unchanged, so a caller cannot tell a failed decrypt from plain text.
        if(data.Length > 0)
        {
          byte[] unprotectedData = ProtectedData.Unprotect(StrToByteArrayBase64(data), entropy, DataProtectionScope.LocalMachine);
          return new UTF8Encoding().GetString(unprotectedData);
        }
        return data;
      }
      catch
      {
        return data;
      }
    }

    /// <summary>
    /// StrToByteArray
    /// </summary>
    /// <param name="str">string</param>
    /// <returns>byte[ ]</returns>
    public static byte[] StrToByteArray(string str)
    {
      return new UTF8Encoding().GetBytes(str);
    }

    /// <summary>
    /// StrToByteArrayBase64
    /// </summary>
    /// <param name="str">string</param>
    /// <returns>byte[ ]</returns>
    public static byte[] StrToByteArrayBase64(string str)
    {
      return Convert.FromBase64String(str);
    }

    /// <summary>
    /// ByteArrayToStr
    /// </summary>
    /// <param name="byteArray">byte[]</param>
    /// <returns>string</returns>
    public static string ByteArrayToStr(byte[] byteArray)
    {
      return Convert.ToBase64String(byteArray);
    }

    public static bool IsKeyValidForPassword(Key key)
    {
      // Accepts digits and letters, keypad digits and operators, and the OEM punctuation keys;
      // control, navigation and function keys are rejected.
      if ((key >= Key.D0 && key <= Key.Z) || (key >= Key.NumPad0 && key <= Key.Divide) ||
          (key >= Key.OemSemicolon && key <= Key.OemBackslash))
      {
        return true;
      }
      return false;
    }
    #endregion
  }
}
