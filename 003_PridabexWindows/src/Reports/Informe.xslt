<?xml version="1.0" encoding="utf-8"?>
<!-- Informe genérico: convierte Documento (Cabecera + Datos) en un FlowDocument.
     Cada grupo de elementos con atributos y sin hijos sale como una tabla, los elementos
     con texto como líneas "nombre: valor" y los que tienen Segmento como gráfica. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation">
  <xsl:output method="xml" indent="yes" encoding="utf-8"/>

  <xsl:template match="/">
    <FlowDocument FontFamily="Segoe UI" FontSize="12" PagePadding="40" ColumnWidth="2000">
      <xsl:apply-templates select="*/Cabecera"/>
      <xsl:apply-templates select="*/Datos/*" mode="bloque"/>
    </FlowDocument>
  </xsl:template>

  <xsl:template match="Cabecera">
    <Paragraph FontSize="18" FontWeight="Bold"><xsl:value-of select="@Titulo"/></Paragraph>
    <Paragraph>
      <xsl:for-each select="Empresa/*[normalize-space(.)]">
        <Run><xsl:value-of select="."/></Run><LineBreak/>
      </xsl:for-each>
      <Run FontSize="10"><xsl:value-of select="concat(@Fecha, ' ', @Hora, '  ', @Usuario)"/></Run>
    </Paragraph>
  </xsl:template>

  <!-- Parámetros del informe: una línea por parámetro. -->
  <xsl:template match="Parametros" mode="bloque" priority="1">
    <Paragraph FontStyle="Italic">
      <xsl:for-each select="*">
        <Run><xsl:value-of select="."/></Run><LineBreak/>
      </xsl:for-each>
    </Paragraph>
  </xsl:template>

  <!-- Elemento con solo texto. -->
  <xsl:template match="*[not(*) and not(@*)]" mode="bloque">
    <xsl:if test="normalize-space(.)">
      <Paragraph Margin="0"><xsl:value-of select="concat(name(), ': ', .)"/></Paragraph>
    </xsl:if>
  </xsl:template>

  <!-- Fila suelta (sin hermanos contenedores): la trata su padre como tabla. -->
  <xsl:template match="*[not(*) and @*]" mode="bloque">
    <xsl:variable name="n" select="name()"/>
    <xsl:if test="not(preceding-sibling::*[not(*) and @*][name() = $n])">
      <xsl:call-template name="tabla">
        <xsl:with-param name="filas" select="../*[not(*) and @*][name() = $n]"/>
      </xsl:call-template>
    </xsl:if>
  </xsl:template>

  <!-- Contenedor: sus atributos como título y sus hijos en orden. -->
  <xsl:template match="*[*]" mode="bloque">
    <Section Margin="0,8,0,0">
      <Paragraph FontWeight="Bold" Margin="0">
        <xsl:value-of select="name()"/>
        <xsl:for-each select="@*">
          <xsl:value-of select="concat('   ', name(), ': ', .)"/>
        </xsl:for-each>
      </Paragraph>
      <xsl:choose>
        <xsl:when test="Segmento">
          <xsl:call-template name="grafica"/>
        </xsl:when>
        <xsl:otherwise>
          <xsl:apply-templates select="*" mode="bloque"/>
        </xsl:otherwise>
      </xsl:choose>
    </Section>
  </xsl:template>

  <xsl:template name="tabla">
    <xsl:param name="filas"/>
    <Table CellSpacing="0" BorderBrush="Gray" BorderThickness="0,0,0,1">
      <TableRowGroup>
        <TableRow FontWeight="Bold" Background="LightGray">
          <xsl:for-each select="$filas[1]/@*">
            <TableCell><Paragraph><xsl:value-of select="name()"/></Paragraph></TableCell>
          </xsl:for-each>
        </TableRow>
        <xsl:for-each select="$filas">
          <TableRow>
            <xsl:for-each select="@*">
              <TableCell><Paragraph><xsl:value-of select="."/></Paragraph></TableCell>
            </xsl:for-each>
          </TableRow>
        </xsl:for-each>
      </TableRowGroup>
    </Table>
  </xsl:template>

  <!-- Gráfica de sectores: cada Segmento es un polígono desde el centro (135, 60) por los puntos
       del borde que calcula el informe. -->
  <xsl:template name="grafica">
    <BlockUIContainer>
      <Canvas Width="280" Height="120" HorizontalAlignment="Left">
        <xsl:for-each select="Segmento">
          <Polygon Stroke="White" StrokeThickness="1">
            <xsl:attribute name="Fill">
              <xsl:choose>
                <xsl:when test="@Color"><xsl:value-of select="@Color"/></xsl:when>
                <xsl:otherwise>SteelBlue</xsl:otherwise>
              </xsl:choose>
            </xsl:attribute>
            <xsl:attribute name="Points">
              <xsl:text>135, 60 </xsl:text>
              <xsl:for-each select=".//Punto"><xsl:value-of select="concat(., ' ')"/></xsl:for-each>
            </xsl:attribute>
          </Polygon>
        </xsl:for-each>
      </Canvas>
    </BlockUIContainer>
  </xsl:template>
</xsl:stylesheet>
