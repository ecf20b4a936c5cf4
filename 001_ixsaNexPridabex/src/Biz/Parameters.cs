/*
 * Ids of the ParametroSistema rows read through ParameterManager. Ids the code reads by number
 * (4 backup path, 5 licence key, 6 language, 15/16 tariffs, 35 SMS on closing, 62 zip backup,
 * 64/65 ticket prefix and series, 73 points validity, 95 e-mail on closing) are left to those
 * readers; 105 is the quote prefix that GetNextPresupuestoCode reads.
 */
namespace ixsaNex.Pridabex.Biz
{
    public enum Parameters
    {
        SeriePresupuesto = 105,
        SerieFactura = 106,
        UserMail = 107,
        ComisionarIva = 108,
        ComisionarDescInviPagopuntos = 109,
        FactorConversion = 110,
        ConversionMonedas = 111,
        ConversionPuntosProdPelu = 112,
        ConversionPuntosProdEstet = 113,
        ConversionPuntosServPelu = 114,
        ConversionPuntosServEstet = 115,
        ConversionPuntosBonoPelu = 116,
        ConversionPuntosBonoEstet = 117,
        PuntosModo = 118,
        PuntosPermiteDecimales = 119,
        PuntosPorcentajeProdPeluN1 = 120,
        PuntosPorcentajeProdPeluN2 = 121,
        PuntosPorcentajeProdPeluN3 = 122,
        PuntosPorcentajeProdEsteN1 = 123,
        PuntosPorcentajeProdEsteN2 = 124,
        PuntosPorcentajeProdEsteN3 = 125,
        PuntosPorcentajeServPeluN1 = 126,
        PuntosPorcentajeServPeluN2 = 127,
        PuntosPorcentajeServPeluN3 = 128,
        PuntosPorcentajeServEsteN1 = 129,
        PuntosPorcentajeServEsteN2 = 130,
        PuntosPorcentajeServEsteN3 = 131,
        PuntosPorcentajeBonoPeluN1 = 132,
        PuntosPorcentajeBonoPeluN2 = 133,
        PuntosPorcentajeBonoPeluN3 = 134,
        PuntosPorcentajeBonoEsteN1 = 135,
        PuntosPorcentajeBonoEsteN2 = 136,
        PuntosPorcentajeBonoEsteN3 = 137,
        DeviceId = 138,
        ReceiptSyncAt = 139,
        UserMail2 = 140,
        ServidorSMTP = 141,
        PuertoSMTP = 142,
        PasswordSMTP = 143,
        ActivarSsl = 144,
    }

    /// <summary>
    /// Value of Parameters.PuntosModo; 0 means points are off (ConfigPuntosViewModel).
    /// </summary>
    public enum PuntosModo
    {
        ConversionDineroPuntos = 1,
        Porcentaje = 2,
    }
}
