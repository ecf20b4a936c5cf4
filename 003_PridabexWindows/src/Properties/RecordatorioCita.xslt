<?xml version="1.0" encoding="utf-8"?>
<!-- Correo de recordatorio de cita. Quien lo usa cambia el xsl:text vacío por el mensaje elegido, que
     puede leer los parámetros $nombreCliente, $fecha, $hora, $servicio y $estimado. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:param name="nombreCliente"/>
  <xsl:param name="fecha"/>
  <xsl:param name="hora"/>
  <xsl:param name="servicio"/>
  <xsl:param name="estimado"/>

  <xsl:template match="/">
    <html>
      <head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"/></head>
      <body style="font-family: Arial, sans-serif; font-size: 14px;">
        <p><xsl:text/></p>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
