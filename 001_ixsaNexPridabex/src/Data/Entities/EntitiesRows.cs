/*
 * Row and key classes of the tables CajaHistorico to ClienteSaldoMovimiento and TipoHorario: plain
 * [Serializable] holders of one table row each, paired with a key class that holds only the row's
 * identifier. Nothing here validates or links values.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// One opening-to-closing session of a till; the totals stay null until the till is closed.
    /// </summary>
    [Serializable]
    public partial class CajaHistoricoRow
    {
        public int CajaHistoricoID { get; set; }
        public int CajaID { get; set; }
        public Guid EmpleadoInicioID { get; set; }
        public DateTime FechaInicio { get; set; }
        public decimal FondoCajaInicio { get; set; }
        public DateTime? FechaCierre { get; set; }
        public Guid? EmpleadoCierreID { get; set; }
        public decimal? TotalVentas { get; set; }
        public decimal? TotalTarjeta { get; set; }
        public decimal? TotalEfectivo { get; set; }
        public decimal? TotalSaldos { get; set; }
        public decimal? TotalCaja { get; set; }
        public decimal? FondoCajaCierre { get; set; }
        public decimal? TotalInvitaciones { get; set; }
        public decimal? TotalPuntos { get; set; }
    }

    [Serializable]
    public partial class CajaHistoricoRowKey
    {
        public int CajaHistoricoID { get; set; }
    }

    /// <summary>
    /// Cash put into or taken out of a till outside a ticket; CajaMovimientoConceptoID names the reason.
    /// </summary>
    [Serializable]
    public partial class CajaMovimientoRow
    {
        public int CajaMovimientoID { get; set; }
        public int CajaID { get; set; }
        public int CajaMovimientoConceptoID { get; set; }
        public string Concepto { get; set; }
        public decimal Importe { get; set; }
        public DateTime Fecha { get; set; }
        public Guid EmpleadoID { get; set; }
        public decimal? FactorConversion { get; set; }
    }

    [Serializable]
    public partial class CajaMovimientoRowKey
    {
        public int CajaMovimientoID { get; set; }
    }

    /// <summary>
    /// Reason for a till movement; Ingreso tells money in from money out.
    /// </summary>
    [Serializable]
    public partial class CajaMovimientoConceptoRow
    {
        public int CajaMovimientoConceptoID { get; set; }
        public string Nombre { get; set; }
        public bool Ingreso { get; set; }
    }

    [Serializable]
    public partial class CajaMovimientoConceptoRowKey
    {
        public int CajaMovimientoConceptoID { get; set; }
    }

    /// <summary>
    /// One day of the calendar with the kind of opening hours it follows. The key is the date itself.
    /// </summary>
    [Serializable]
    public partial class CalendarioRow
    {
        public DateTime Fecha { get; set; }
        public int TipoHorarioID { get; set; }
        public string Descripcion { get; set; }
        public bool Automatico { get; set; }
    }

    [Serializable]
    public partial class CalendarioRowKey
    {
        public DateTime Fecha { get; set; }
    }

    /// <summary>
    /// Marketing campaign. The Fecha* names keep the lower-case letters of their columns.
    /// </summary>
    [Serializable]
    public partial class CampaignRow
    {
        public int CampaignID { get; set; }
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
        public short? MedioID { get; set; }
        public int? PlantillaID { get; set; }
        public string PlantillaXML { get; set; }
        public short? CampaignEstadoID { get; set; }
        public DateTime Fechacreacion { get; set; }
        public DateTime? Fechaejecucion { get; set; }
        public DateTime? Fechafinalizacion { get; set; }
        public string MachineID { get; set; }
    }

    [Serializable]
    public partial class CampaignRowKey
    {
        public int CampaignID { get; set; }
    }

    /// <summary>
    /// Client a campaign is sent to, with the contact data copied when the campaign was built. The key is CampaignClienteId, with a lower-case d.
    /// </summary>
    [Serializable]
    public partial class CampaignClienteRow
    {
        public int CampaignClienteId { get; set; }
        public int CampaignID { get; set; }
        public Guid ClienteID { get; set; }
        public string ClienteNombre { get; set; }
        public string ClienteApellidos { get; set; }
        public string ClienteEmail { get; set; }
        public string ClienteMovil { get; set; }
        public DateTime? FechaEjecucion { get; set; }
        public bool? HuboError { get; set; }
        public string TextoError { get; set; }
        public string ClienteFacebookID { get; set; }
        public string ClienteTwitterID { get; set; }
    }

    [Serializable]
    public partial class CampaignClienteRowKey
    {
        public int CampaignClienteId { get; set; }
    }

    /// <summary>
    /// Catalogue category, the level under Departamento.
    /// </summary>
    [Serializable]
    public partial class CategoriaRow
    {
        public int CategoriaID { get; set; }
        public int? DepartamentoID { get; set; }
        public string Nombre { get; set; }
        public byte[] Foto { get; set; }
    }

    [Serializable]
    public partial class CategoriaRowKey
    {
        public int CategoriaID { get; set; }
    }

    /// <summary>
    /// Catalogue class, the level under Categoria.
    /// </summary>
    [Serializable]
    public partial class ClaseRow
    {
        public int ClaseID { get; set; }
        public int? CategoriaID { get; set; }
        public string Nombre { get; set; }
        public byte[] Foto { get; set; }
    }

    [Serializable]
    public partial class ClaseRowKey
    {
        public int ClaseID { get; set; }
    }

    /// <summary>
    /// Client of the salon. Saldo is the prepaid balance and Puntos the loyalty points.
    /// </summary>
    [Serializable]
    public partial class ClienteRow
    {
        public Guid ClienteID { get; set; }
        public string Nombre { get; set; }
        public string Apellidos { get; set; }
        public string Nif { get; set; }
        public DateTime? FechaNacimiento { get; set; }
        public string TelefonoFijo { get; set; }
        public string TelefonoMovil { get; set; }
        public string Email { get; set; }
        public string Domicilio { get; set; }
        public string Poblacion { get; set; }
        public string Cp { get; set; }
        public string Provincia { get; set; }
        public decimal? Saldo { get; set; }
        public bool? DeseaComunicacion { get; set; }
        public string Observaciones { get; set; }
        public bool? AccesoWeb { get; set; }
        public double? PorcDescuentoProducto { get; set; }
        public double? PorcDescuentoServicio { get; set; }
        public double? Puntos { get; set; }
        public string Codigo { get; set; }
        public bool Activo { get; set; }
        public bool Eliminado { get; set; }
        public bool Sexo { get; set; }
        public string FacebookID { get; set; }
        public bool? FacebookLinked { get; set; }
        public DateTime? FacebookInvitation { get; set; }
        public string TwitterID { get; set; }
        public bool? TwitterLinked { get; set; }
        public DateTime? TwitterInvitation { get; set; }
        public float? LimiteCredito { get; set; }
        public DateTime FechaCreacion { get; set; }
        public int? Puntuacion { get; set; }
        public int? ClienteGrupoID { get; set; }
        public bool? EnviarEmail { get; set; }
        public bool? EnviarSMS { get; set; }
        public int? ClienteProcedenciaID { get; set; }
        public DateTime? FechaActualizacionPuntos { get; set; }
        public Guid? RecomendadoPor { get; set; }
    }

    [Serializable]
    public partial class ClienteRowKey
    {
        public Guid ClienteID { get; set; }
    }

    /// <summary>
    /// One line of a client's technical sheet: a concept and its value.
    /// </summary>
    [Serializable]
    public partial class ClienteFichaTecnicoRow
    {
        public int ClienteFichaTecnicoID { get; set; }
        public Guid ClienteID { get; set; }
        public int? FichaTecnicoConceptoID { get; set; }
        public string Concepto { get; set; }
        public string Valor { get; set; }
    }

    [Serializable]
    public partial class ClienteFichaTecnicoRowKey
    {
        public int ClienteFichaTecnicoID { get; set; }
    }

    /// <summary>
    /// Photo of a client taken on a date.
    /// </summary>
    [Serializable]
    public partial class ClienteFotoRow
    {
        public int ClienteFotoID { get; set; }
        public Guid ClienteID { get; set; }
        public DateTime Fecha { get; set; }
        public byte[] Foto { get; set; }
    }

    [Serializable]
    public partial class ClienteFotoRowKey
    {
        public int ClienteFotoID { get; set; }
    }

    /// <summary>
    /// How a client came to the salon.
    /// </summary>
    [Serializable]
    public partial class ClienteProcedenciaRow
    {
        public int ClienteProcedenciaID { get; set; }
        public string Nombre { get; set; }
    }

    [Serializable]
    public partial class ClienteProcedenciaRowKey
    {
        public int ClienteProcedenciaID { get; set; }
    }

    /// <summary>
    /// Loyalty points a client earned or spent, optionally through a ticket.
    /// </summary>
    [Serializable]
    public partial class ClientePuntosMovimientoRow
    {
        public int ClientePuntosMovimientoID { get; set; }
        public Guid ClienteID { get; set; }
        public DateTime FechaHora { get; set; }
        public double Puntos { get; set; }
        public int? TicketID { get; set; }
        public bool IsPuntosCaducados { get; set; }
        public DateTime? FechaCaducado { get; set; }
    }

    [Serializable]
    public partial class ClientePuntosMovimientoRowKey
    {
        public int ClientePuntosMovimientoID { get; set; }
    }

    /// <summary>
    /// Change of a client's prepaid balance, optionally through a ticket.
    /// </summary>
    [Serializable]
    public partial class ClienteSaldoMovimientoRow
    {
        public int ClienteSaldoMovimientoID { get; set; }
        public Guid ClienteID { get; set; }
        public DateTime FechaHora { get; set; }
        public decimal Importe { get; set; }
        public string Concepto { get; set; }
        public int? TicketID { get; set; }
    }

    [Serializable]
    public partial class ClienteSaldoMovimientoRowKey
    {
        public int ClienteSaldoMovimientoID { get; set; }
    }

    /// <summary>
    /// Kind of opening hours: up to two spans, each as "HH:mm" text.
    /// </summary>
    [Serializable]
    public partial class TipoHorarioRow
    {
        public int TipoHorarioID { get; set; }
        public string Descripcion { get; set; }
        public string HoraInicio1 { get; set; }
        public string HoraFin1 { get; set; }
        public string HoraInicio2 { get; set; }
        public string HoraFin2 { get; set; }
        public bool Predeterminado { get; set; }
    }

    [Serializable]
    public partial class TipoHorarioRowKey
    {
        public int TipoHorarioID { get; set; }
    }
}
