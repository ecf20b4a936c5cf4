<?xml version="1.0" encoding="utf-8"?>
<!-- Correo de bienvenida con el que se prueba la configuración del correo electrónico. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>

  <xsl:template match="/">
    <html>
      <head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"/></head>
      <body style="font-family: Arial, sans-serif; font-size: 14px;">
        <h2>Bienvenido</h2>
        <p>La cuenta de correo electrónico ha quedado configurada. Desde ahora los correos del programa se enviarán desde esta cuenta.</p>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
