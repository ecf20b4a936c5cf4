namespace Pridabex.Windows.Source
{
    /// <summary>
    /// One tax rate of a printed ticket or invoice, with the net amount and the tax summed over
    /// the lines at that rate.
    /// </summary>
    public class TaxLine
    {
        public double Iva { get; set; }

        public decimal BaseImponible { get; set; }

        public decimal Importe { get; set; }
    }
}
