using System;
using System.Text.RegularExpressions;

namespace ixsaNex.Licensing
{
    public class CDKey
    {
        public static string VALID_CHAR = "0123456789ABCDEFGHJKLMNPQRTUVWXY";
        #region Members
        private string[] _parts;
        #endregion

        #region Constructor
        /// <summary>
        /// Crea un CDKey a partir de una cadena
        /// </summary>
        public CDKey(string cdkey)
        {
            var argumentName = "cdkey";
            if (cdkey == null)
                throw new ArgumentNullException(argumentName);
            if (cdkey == string.Empty)
                throw new ArgumentException(argumentName);
            if (cdkey.Length != 25 && cdkey.Length != 29)
                throw new ArgumentException(argumentName);
            _parts = null;
            if (cdkey.Length == 25)
            {
                _parts = new string[5];
                for (int i = 0; i < 5; i++)
                {
                    _parts[i] = cdkey.Substring(i * 5, 5);
                }
            }
            if (cdkey.Length == 29)
            {
                _parts = cdkey.Split('-');
            }
            if (_parts.Length != 5)
                throw new ArgumentException(argumentName);
            ValidatePart(_parts[0], argumentName);
            ValidatePart(_parts[1], argumentName);
            ValidatePart(_parts[2], argumentName);
            ValidatePart(_parts[3], argumentName);
            ValidatePart(_parts[4], argumentName);
        }

        /// <summary>
        /// Crea un nuevo CDKey
        /// </summary>
        public CDKey(string part1, string part2, string part3, string part4, string part5)
        {
            this.ValidatePart(part1, "part1");
            this.ValidatePart(part2, "part2");
            this.ValidatePart(part3, "part3");
            this.ValidatePart(part4, "part4");
            this.ValidatePart(part5, "part5");
            _parts = new string[5];
            _parts[0] = part1;
            _parts[1] = part2;
            _parts[2] = part3;
            _parts[3] = part4;
            _parts[4] = part5;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Obtiene la primera parte de la clave de producto
        /// </summary>
        public string Part1 { get { return _parts[0]; } }
        /// <summary>
        /// Obtiene la segunda parte de la clave de producto
        /// </summary>
        public string Part2 { get { return _parts[1]; } }
        /// <summary>
        /// Obtiene la tercera parte de la clave de producto
        /// </summary>
        public string Part3 { get { return _parts[2]; } }
        /// <summary>
        /// Obtiene la cuarta parte de la clave de producto
        /// </summary>
        public string Part4 { get { return _parts[3]; } }
        /// <summary>
        /// Obtiene la quinta parte de la clave de producto
        /// </summary>
        public string Part5 { get { return _parts[4]; } }
        #endregion

        #region Methods
        /// <summary>
        /// Devuelve el valor de este objeto
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("{0}-{1}-{2}-{3}-{4}",
                this.Part1, this.Part2, this.Part3, this.Part4, this.Part5);
        }

        public static CDKey Empty
        {
            get { return new CDKey("00000-00000-00000-00000-00000"); }
        }

        private void ValidatePart(string part, string partName)
        {
            if (part == null)
                throw new ArgumentNullException(partName);
            if (part == string.Empty)
                throw new ArgumentException(partName);
            if (part.Length != 5)
                throw new ArgumentException(partName);
            if (!Regex.IsMatch(part, string.Format("^[{0}]", VALID_CHAR)))
                throw new ArgumentOutOfRangeException(partName);
        }
        #endregion
    }
}
