<?xml version="1.0" encoding="utf-8"?>
<!-- Pedido al proveedor en HTML, a partir del Pedido serializado (datos de la empresa, del
     proveedor, Lineas/LineaObjeto y totales). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>

  <xsl:template match="/*">
    <html>
      <head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"/></head>
      <body style="font-family: Arial, sans-serif; font-size: 13px;">
        <table width="100%">
          <tr>
            <td valign="top">
              <b><xsl:value-of select="Nombre"/></b><br/>
              <xsl:value-of select="concat('CIF: ', Cif)"/><br/>
              <xsl:value-of select="Direccion"/><br/>
              <xsl:value-of select="Cp"/><br/>
              <xsl:value-of select="Telefono"/>
            </td>
            <td valign="top">
              <b><xsl:value-of select="NombreProveedor"/></b><br/>
              <xsl:value-of select="concat('CIF: ', CifProveedor)"/><br/>
              <xsl:value-of select="ContactoProveedor"/><br/>
              <xsl:value-of select="DireccionProveedor"/><br/>
              <xsl:value-of select="TelefonoProveedor"/><br/>
              <xsl:value-of select="MailProveedor"/>
            </td>
          </tr>
        </table>
        <h3><xsl:value-of select="concat('Pedido del ', FechaPedido)"/></h3>
        <table width="100%" border="1" cellspacing="0" cellpadding="3">
          <tr><th align="left">Producto</th><th align="right">Cantidad</th><th align="right">Coste</th><th align="right">Subtotal</th></tr>
          <xsl:for-each select="Lineas/*">
            <tr>
              <td><xsl:value-of select="Nombre"/></td>
              <td align="right"><xsl:value-of select="Cantidad"/></td>
              <td align="right"><xsl:value-of select="Coste"/></td>
              <td align="right"><xsl:value-of select="Subtotal"/></td>
            </tr>
          </xsl:for-each>
        </table>
        <p align="right">
          <xsl:value-of select="concat('Base imponible: ', BaseImponible)"/><br/>
          <xsl:value-of select="concat('Impuestos: ', ImpuestoRE)"/><br/>
          <b><xsl:value-of select="concat('Total: ', Total)"/></b>
        </p>
        <xsl:if test="normalize-space(Comentario)">
          <p><xsl:value-of select="Comentario"/></p>
        </xsl:if>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
