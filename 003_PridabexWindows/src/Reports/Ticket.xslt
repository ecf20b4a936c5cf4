<?xml version="1.0" encoding="utf-8"?>
<!-- Ticket de venta y justificante de pago (Ticket/Documento que arma PrintFlow) en papel de ticket. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation">
  <xsl:output method="xml" indent="yes" encoding="utf-8"/>

  <xsl:template match="/">
    <FlowDocument FontFamily="Arial" FontSize="11" PageWidth="280" PagePadding="5" ColumnWidth="280">
      <xsl:apply-templates select="Ticket/Documento"/>
    </FlowDocument>
  </xsl:template>

  <xsl:template match="Documento">
    <xsl:variable name="d" select="Datos"/>
    <Paragraph TextAlignment="Center">
      <xsl:for-each select="Cabecera/Empresa/*[normalize-space(.)]">
        <Run><xsl:value-of select="."/></Run><LineBreak/>
      </xsl:for-each>
    </Paragraph>
    <Paragraph FontWeight="Bold">
      <xsl:choose>
        <xsl:when test="$d/@NumTicket"><xsl:value-of select="concat($d/@DefinicionDocumentoVenta, $d/@NumTicket)"/></xsl:when>
        <xsl:otherwise>Justificante de pago</xsl:otherwise>
      </xsl:choose>
      <LineBreak/>
      <Run FontWeight="Normal"><xsl:value-of select="$d/@Fecha"/></Run>
      <xsl:if test="$d/@NumTicketOriginal">
        <LineBreak/><Run><xsl:value-of select="concat('Rectifica a: ', $d/@NumTicketOriginal)"/></Run>
      </xsl:if>
    </Paragraph>
    <Paragraph>
      <xsl:value-of select="concat('Cliente: ', $d/@Cliente)"/>
      <xsl:if test="normalize-space($d/@Nif)"><LineBreak/><Run><xsl:value-of select="concat('NIF: ', $d/@Nif)"/></Run></xsl:if>
    </Paragraph>

    <xsl:if test="$d/TicketLines">
      <Table CellSpacing="0">
        <Table.Columns><TableColumn Width="3*"/><TableColumn Width="*"/><TableColumn Width="*"/><TableColumn Width="*"/></Table.Columns>
        <TableRowGroup>
          <TableRow FontWeight="Bold">
            <TableCell><Paragraph>Artículo</Paragraph></TableCell>
            <TableCell><Paragraph TextAlignment="Right">PVP</Paragraph></TableCell>
            <TableCell><Paragraph TextAlignment="Right">Cant.</Paragraph></TableCell>
            <TableCell><Paragraph TextAlignment="Right">Subt.</Paragraph></TableCell>
          </TableRow>
          <xsl:for-each select="$d/TicketLines/TicketLine">
            <TableRow>
              <TableCell><Paragraph><xsl:value-of select="@Articulo"/></Paragraph></TableCell>
              <TableCell><Paragraph TextAlignment="Right"><xsl:value-of select="@PVP"/></Paragraph></TableCell>
              <TableCell><Paragraph TextAlignment="Right"><xsl:value-of select="@Cantidad"/></Paragraph></TableCell>
              <TableCell><Paragraph TextAlignment="Right"><xsl:value-of select="@Subtotal"/></Paragraph></TableCell>
            </TableRow>
            <xsl:for-each select="Descuento | DescuentoPorBono">
              <TableRow>
                <TableCell ColumnSpan="3">
                  <Paragraph>
                    <xsl:choose>
                      <xsl:when test="self::DescuentoPorBono">  Descuento por bono </xsl:when>
                      <xsl:otherwise>  Descuento </xsl:otherwise>
                    </xsl:choose>
                    <xsl:value-of select="@Porcentaje"/>
                  </Paragraph>
                </TableCell>
                <TableCell><Paragraph TextAlignment="Right"><xsl:value-of select="@Valor"/></Paragraph></TableCell>
              </TableRow>
            </xsl:for-each>
          </xsl:for-each>
        </TableRowGroup>
      </Table>
      <xsl:call-template name="linea">
        <xsl:with-param name="nombre" select="$d/@SubTotalName"/>
        <xsl:with-param name="valor" select="$d/@SubTotal"/>
      </xsl:call-template>
      <xsl:for-each select="$d/DescLine">
        <xsl:call-template name="linea">
          <xsl:with-param name="nombre" select="@descName"/>
          <xsl:with-param name="valor" select="@descValue"/>
        </xsl:call-template>
      </xsl:for-each>
      <xsl:if test="$d/@Total != $d/@SubTotal">
        <xsl:call-template name="linea">
          <xsl:with-param name="nombre" select="'Total'"/>
          <xsl:with-param name="valor" select="$d/@Total"/>
        </xsl:call-template>
      </xsl:if>
    </xsl:if>

    <xsl:if test="$d/TaxesLines">
      <Table CellSpacing="0" FontSize="9">
        <TableRowGroup>
          <TableRow FontWeight="Bold">
            <TableCell><Paragraph>% IVA</Paragraph></TableCell>
            <TableCell><Paragraph TextAlignment="Right">Base imp.</Paragraph></TableCell>
            <TableCell><Paragraph TextAlignment="Right">IVA</Paragraph></TableCell>
          </TableRow>
          <xsl:for-each select="$d/TaxesLines/TaxLine">
            <TableRow>
              <TableCell><Paragraph><xsl:value-of select="@IVA"/></Paragraph></TableCell>
              <TableCell><Paragraph TextAlignment="Right"><xsl:value-of select="@Base"/></Paragraph></TableCell>
              <TableCell><Paragraph TextAlignment="Right"><xsl:value-of select="@Importe"/></Paragraph></TableCell>
            </TableRow>
          </xsl:for-each>
          <TableRow FontWeight="Bold">
            <TableCell><Paragraph>Total</Paragraph></TableCell>
            <TableCell><Paragraph TextAlignment="Right"><xsl:value-of select="$d/TaxesLines/@Base"/></Paragraph></TableCell>
            <TableCell><Paragraph TextAlignment="Right"><xsl:value-of select="$d/TaxesLines/@Importe"/></Paragraph></TableCell>
          </TableRow>
        </TableRowGroup>
      </Table>
    </xsl:if>

    <xsl:for-each select="$d/PaymentLines/PaymentLine">
      <xsl:call-template name="linea">
        <xsl:with-param name="nombre" select="@TipoPago"/>
        <xsl:with-param name="valor" select="@TotalTipoPago"/>
      </xsl:call-template>
    </xsl:for-each>
    <xsl:if test="$d/@SaldoAnterior">
      <xsl:call-template name="linea">
        <xsl:with-param name="nombre" select="'Saldo anterior'"/>
        <xsl:with-param name="valor" select="$d/@SaldoAnterior"/>
      </xsl:call-template>
    </xsl:if>
    <xsl:if test="$d/@SaldoActual | $d/@Saldo">
      <xsl:call-template name="linea">
        <xsl:with-param name="nombre" select="'Saldo actual'"/>
        <xsl:with-param name="valor" select="$d/@SaldoActual | $d/@Saldo"/>
      </xsl:call-template>
    </xsl:if>
    <xsl:if test="$d/@Puntos">
      <xsl:call-template name="linea">
        <xsl:with-param name="nombre" select="'Puntos actuales'"/>
        <xsl:with-param name="valor" select="$d/@Puntos"/>
      </xsl:call-template>
    </xsl:if>
    <Paragraph TextAlignment="Center" FontSize="9">
      <xsl:if test="$d/TaxesLines">Impuestos incluidos<LineBreak/></xsl:if>
      <xsl:if test="normalize-space(Pie/@User)"><Run><xsl:value-of select="concat('Le atendió: ', Pie/@User)"/></Run></xsl:if>
    </Paragraph>
  </xsl:template>

  <!-- Una línea "nombre ..... valor". -->
  <xsl:template name="linea">
    <xsl:param name="nombre"/>
    <xsl:param name="valor"/>
    <Table CellSpacing="0" Margin="0">
      <Table.Columns><TableColumn Width="2*"/><TableColumn Width="*"/></Table.Columns>
      <TableRowGroup>
        <TableRow>
          <TableCell><Paragraph><xsl:value-of select="$nombre"/></Paragraph></TableCell>
          <TableCell><Paragraph TextAlignment="Right"><xsl:value-of select="$valor"/></Paragraph></TableCell>
        </TableRow>
      </TableRowGroup>
    </Table>
  </xsl:template>
</xsl:stylesheet>
