<?xml version="1.0" encoding="utf-8"?>
<!-- Factura (Ticket/Documento que arma PrintFlow.Factura) en página completa. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation">
  <xsl:output method="xml" indent="yes" encoding="utf-8"/>

  <xsl:template match="/">
    <FlowDocument FontFamily="Arial" FontSize="12" PagePadding="50" ColumnWidth="2000">
      <xsl:apply-templates select="Ticket/Documento"/>
    </FlowDocument>
  </xsl:template>

  <xsl:template match="Documento">
    <xsl:variable name="d" select="Datos"/>
    <Table CellSpacing="0">
      <TableRowGroup>
        <TableRow>
          <TableCell>
            <Paragraph>
              <xsl:for-each select="Cabecera/Empresa/*[normalize-space(.)]">
                <Run><xsl:value-of select="."/></Run><LineBreak/>
              </xsl:for-each>
            </Paragraph>
          </TableCell>
          <TableCell>
            <Paragraph>
              <Run FontWeight="Bold"><xsl:value-of select="$d/@Cliente"/></Run><LineBreak/>
              <Run><xsl:value-of select="concat('NIF: ', $d/@Nif)"/></Run><LineBreak/>
              <Run><xsl:value-of select="$d/@Domicilio"/></Run><LineBreak/>
              <Run><xsl:value-of select="concat($d/@CodigoPostal, ' ', $d/@Poblacion)"/></Run><LineBreak/>
              <Run><xsl:value-of select="$d/@Provincia"/></Run>
            </Paragraph>
          </TableCell>
        </TableRow>
      </TableRowGroup>
    </Table>
    <Paragraph FontSize="16" FontWeight="Bold"><xsl:value-of select="concat($d/@DefinicionDocumentoVenta, $d/@NumTicket)"/></Paragraph>
    <Paragraph><xsl:value-of select="concat('Fecha: ', $d/@Fecha)"/></Paragraph>

    <Table CellSpacing="0" BorderBrush="Gray" BorderThickness="0,0,0,1">
      <Table.Columns><TableColumn Width="4*"/><TableColumn Width="*"/><TableColumn Width="*"/><TableColumn Width="*"/></Table.Columns>
      <TableRowGroup>
        <TableRow FontWeight="Bold" Background="LightGray">
          <TableCell><Paragraph>Concepto</Paragraph></TableCell>
          <TableCell><Paragraph TextAlignment="Right">Precio</Paragraph></TableCell>
          <TableCell><Paragraph TextAlignment="Right">Cantidad</Paragraph></TableCell>
          <TableCell><Paragraph TextAlignment="Right">Importe</Paragraph></TableCell>
        </TableRow>
        <xsl:for-each select="$d/FacturaLines/FacturaLine">
          <TableRow>
            <TableCell><Paragraph><xsl:value-of select="@Articulo"/></Paragraph></TableCell>
            <TableCell><Paragraph TextAlignment="Right"><xsl:value-of select="@PU"/></Paragraph></TableCell>
            <TableCell><Paragraph TextAlignment="Right"><xsl:value-of select="@Cantidad"/></Paragraph></TableCell>
            <TableCell><Paragraph TextAlignment="Right"><xsl:value-of select="@Subtotal"/></Paragraph></TableCell>
          </TableRow>
        </xsl:for-each>
      </TableRowGroup>
    </Table>

    <Table CellSpacing="0" Margin="0,10,0,0">
      <Table.Columns><TableColumn Width="4*"/><TableColumn Width="2*"/></Table.Columns>
      <TableRowGroup>
        <xsl:for-each select="$d/TaxesLines/TaxLine">
          <TableRow>
            <TableCell><Paragraph TextAlignment="Right"><xsl:value-of select="concat('IVA ', @IVA)"/></Paragraph></TableCell>
            <TableCell><Paragraph TextAlignment="Right"><xsl:value-of select="@Importe"/></Paragraph></TableCell>
          </TableRow>
        </xsl:for-each>
        <TableRow>
          <TableCell><Paragraph TextAlignment="Right">Base imponible</Paragraph></TableCell>
          <TableCell><Paragraph TextAlignment="Right"><xsl:value-of select="$d/@SubTotal"/></Paragraph></TableCell>
        </TableRow>
        <TableRow FontWeight="Bold">
          <TableCell><Paragraph TextAlignment="Right">Total</Paragraph></TableCell>
          <TableCell><Paragraph TextAlignment="Right"><xsl:value-of select="$d/@Total"/></Paragraph></TableCell>
        </TableRow>
      </TableRowGroup>
    </Table>
    <xsl:if test="normalize-space(Pie/@User)">
      <Paragraph FontSize="10"><xsl:value-of select="concat('Le atendió: ', Pie/@User)"/></Paragraph>
    </xsl:if>
  </xsl:template>
</xsl:stylesheet>
