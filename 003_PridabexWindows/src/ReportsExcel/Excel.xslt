<?xml version="1.0" encoding="utf-8"?>
<!-- Exportación a Excel (hoja XML de Excel) de cualquier informe Documento (Cabecera + Datos):
     cada grupo de elementos con atributos sale como filas con su cabecera de columnas y cada
     elemento con texto como una fila "nombre | valor". -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns="urn:schemas-microsoft-com:office:spreadsheet"
                xmlns:ss="urn:schemas-microsoft-com:office:spreadsheet">
  <xsl:output method="xml" indent="yes" encoding="utf-8"/>
  <xsl:param name="current_date"/>

  <xsl:template match="/">
    <xsl:processing-instruction name="mso-application">progid="Excel.Sheet"</xsl:processing-instruction>
    <Workbook>
      <Styles>
        <Style ss:ID="t"><Font ss:Bold="1" ss:Size="14"/></Style>
        <Style ss:ID="c"><Font ss:Bold="1"/><Interior ss:Color="#D3D3D3" ss:Pattern="Solid"/></Style>
      </Styles>
      <Worksheet ss:Name="Informe">
        <Table>
          <Row>
            <Cell ss:StyleID="t"><Data ss:Type="String"><xsl:value-of select="*/Cabecera/@Titulo"/></Data></Cell>
          </Row>
          <Row>
            <Cell><Data ss:Type="String"><xsl:value-of select="*/Cabecera/Empresa/Nombre"/></Data></Cell>
            <Cell><Data ss:Type="String"><xsl:value-of select="$current_date"/></Data></Cell>
          </Row>
          <xsl:apply-templates select="*/Datos//*" mode="fila"/>
        </Table>
      </Worksheet>
    </Workbook>
  </xsl:template>

  <!-- Elemento con texto: nombre y valor. -->
  <xsl:template match="*[not(*) and not(@*)]" mode="fila">
    <xsl:if test="normalize-space(.)">
      <Row>
        <Cell><Data ss:Type="String"><xsl:value-of select="name()"/></Data></Cell>
        <Cell><Data ss:Type="String"><xsl:value-of select="."/></Data></Cell>
      </Row>
    </xsl:if>
  </xsl:template>

  <!-- Elemento con atributos: la primera vez que aparece entre sus hermanos, cabecera de columnas. -->
  <xsl:template match="*[@*]" mode="fila">
    <xsl:variable name="n" select="name()"/>
    <xsl:if test="not(preceding-sibling::*[name() = $n])">
      <Row>
        <xsl:for-each select="@*">
          <Cell ss:StyleID="c"><Data ss:Type="String"><xsl:value-of select="name()"/></Data></Cell>
        </xsl:for-each>
      </Row>
    </xsl:if>
    <Row>
      <xsl:for-each select="@*">
        <Cell><Data ss:Type="String"><xsl:value-of select="."/></Data></Cell>
      </xsl:for-each>
    </Row>
  </xsl:template>

  <!-- Los puntos de las gráficas no se exportan. -->
  <xsl:template match="Segmento | Segmento//*" mode="fila" priority="2"/>

  <!-- Contenedores sin atributos: solo sus hijos (ya recorridos por //*). -->
  <xsl:template match="*" mode="fila"/>
</xsl:stylesheet>
