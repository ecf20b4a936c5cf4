<?xml version="1.0" encoding="utf-8"?>
<!-- Texto (SMS) del cierre de caja. Los valores llegan como parámetros con el nombre de cada clave. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text" encoding="utf-8"/>
  <xsl:param name="fechaInicio"/>
  <xsl:param name="fechaCierre"/>
  <xsl:param name="totalCaja"/>
  <xsl:param name="efectivoVentas"/>
  <xsl:param name="entregaCuenta"/>
  <xsl:param name="movCaja"/>
  <xsl:param name="totalVentas"/>
  <xsl:param name="efectivo"/>
  <xsl:param name="tarjeta"/>
  <xsl:param name="aCredito"/>
  <xsl:param name="invitaciones"/>
  <xsl:param name="puntos"/>
  <xsl:param name="numTickets"/>
  <xsl:param name="numTicketsC"/>
  <xsl:param name="vProd"/>
  <xsl:param name="vServ"/>
  <xsl:param name="vBono"/>

  <xsl:template match="/">
    <xsl:value-of select="concat('Cierre de caja ', $fechaInicio, ' - ', $fechaCierre, '&#10;')"/>
    <xsl:value-of select="concat('Total caja: ', $totalCaja, ' (efectivo ventas ', $efectivoVentas, ', entregas a cuenta ', $entregaCuenta, ', movimientos ', $movCaja, ')&#10;')"/>
    <xsl:value-of select="concat('Total ventas: ', $totalVentas, '&#10;')"/>
    <xsl:value-of select="concat('Efectivo: ', $efectivo, ' Tarjeta: ', $tarjeta, ' A crédito: ', $aCredito, '&#10;')"/>
    <xsl:value-of select="concat('Invitaciones: ', $invitaciones, ' Puntos: ', $puntos, '&#10;')"/>
    <xsl:value-of select="concat('Tickets: ', $numTickets, ' Cancelados: ', $numTicketsC, '&#10;')"/>
    <xsl:value-of select="concat('Productos: ', $vProd, ' Servicios: ', $vServ, ' Bonos: ', $vBono)"/>
  </xsl:template>
</xsl:stylesheet>
