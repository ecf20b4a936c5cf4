<?xml version="1.0" encoding="utf-8"?>
<!-- Listado de citas: la lista de citas serializada (Cliente, Empleado, Fecha, Servicios, Comentario). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation">
  <xsl:output method="xml" indent="yes" encoding="utf-8"/>

  <xsl:template match="/">
    <FlowDocument FontFamily="Segoe UI" FontSize="12" PagePadding="40" ColumnWidth="2000">
      <Table CellSpacing="0" BorderBrush="Gray" BorderThickness="0,0,0,1">
        <Table.Columns><TableColumn Width="1.5*"/><TableColumn Width="2*"/><TableColumn Width="1.5*"/><TableColumn Width="2*"/><TableColumn Width="2*"/></Table.Columns>
        <TableRowGroup>
          <TableRow FontWeight="Bold" Background="LightGray">
            <TableCell><Paragraph>Fecha</Paragraph></TableCell>
            <TableCell><Paragraph>Cliente</Paragraph></TableCell>
            <TableCell><Paragraph>Empleado</Paragraph></TableCell>
            <TableCell><Paragraph>Servicios</Paragraph></TableCell>
            <TableCell><Paragraph>Comentario</Paragraph></TableCell>
          </TableRow>
          <xsl:for-each select="/*/*">
            <TableRow>
              <TableCell><Paragraph><xsl:value-of select="Fecha"/></Paragraph></TableCell>
              <TableCell><Paragraph><xsl:value-of select="Cliente"/></Paragraph></TableCell>
              <TableCell><Paragraph><xsl:value-of select="Empleado"/></Paragraph></TableCell>
              <TableCell>
                <Paragraph>
                  <xsl:for-each select="Servicios/*">
                    <Run><xsl:value-of select="Nombre"/></Run><LineBreak/>
                  </xsl:for-each>
                </Paragraph>
              </TableCell>
              <TableCell><Paragraph><xsl:value-of select="Comentario"/></Paragraph></TableCell>
            </TableRow>
          </xsl:for-each>
        </TableRowGroup>
      </Table>
    </FlowDocument>
  </xsl:template>
</xsl:stylesheet>
