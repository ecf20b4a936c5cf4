/*
 * Holds two totals and a month name for one report row. The constructor sets all three together,
 * and the setters can change them afterwards. Both totals are decimal and are stored as given, and
 * nothing here relates Total1 to Total2 or checks the month name.
 */
namespace ixsaNex.Pridabex.Data.Entities
{
    public class VentasInformeTresCampos
    {
        private decimal _total1;
        private decimal _total2;
        private string _nombreMes;

        public VentasInformeTresCampos(decimal t1, decimal t2, string nombre)
        {
            _total1 = t1;
            _total2 = t2;
            _nombreMes = nombre;
        }

        public decimal Total1
        {
            get
            {
                return _total1;
            }
            set
            {
                _total1 = value;
            }
        }

        public decimal Total2
        {
            get
            {
                return _total2;
            }
            set
            {
                _total2 = value;
            }
        }

        public string NombreMes
        {
            get
            {
                return _nombreMes;
            }
            set
            {
                _nombreMes = value;
            }
        }
    }
}
