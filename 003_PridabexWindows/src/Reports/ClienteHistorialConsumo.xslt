<?xml version="1.0" encoding="utf-8"?>
<!-- Historial de consumo del cliente: la lista de HistorialImpresion serializada. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation">
  <xsl:output method="xml" indent="yes" encoding="utf-8"/>

  <xsl:template match="/">
    <FlowDocument FontFamily="Segoe UI" FontSize="12" PagePadding="40" ColumnWidth="2000">
      <Table CellSpacing="0" BorderBrush="Gray" BorderThickness="0,0,0,1">
        <TableRowGroup>
          <TableRow FontWeight="Bold" Background="LightGray">
            <TableCell><Paragraph>Fecha</Paragraph></TableCell>
            <TableCell><Paragraph>Producto</Paragraph></TableCell>
            <TableCell><Paragraph>Empleado</Paragraph></TableCell>
            <TableCell><Paragraph>Importe</Paragraph></TableCell>
          </TableRow>
          <xsl:for-each select="/*/*">
            <TableRow>
              <TableCell><Paragraph><xsl:value-of select="NombreMes"/></Paragraph></TableCell>
              <TableCell><Paragraph><xsl:value-of select="Nombre"/></Paragraph></TableCell>
              <TableCell><Paragraph><xsl:value-of select="Empleado"/></Paragraph></TableCell>
              <TableCell><Paragraph><xsl:value-of select="Total"/></Paragraph></TableCell>
            </TableRow>
          </xsl:for-each>
        </TableRowGroup>
      </Table>
    </FlowDocument>
  </xsl:template>
</xsl:stylesheet>
