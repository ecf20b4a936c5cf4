/*
 * Describes a selector with an identifier, a display text, a raw text and a list of parameters.
 * Each parameter holds a name, a visible description, a type string and a value. The constructor
 * fixes a parameter's name, description and type, and only Valor can change afterwards. A
 * Selector's identifier and texts are read from XML and, as data members, from the cloud's JSON;
 * [XmlIgnore] keeps the parameter list out of XML.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Definición de parámetros necesarios para aplicar en selector.
    /// </summary>
    public class SelectorParametro
    {
        private string _nombre;
        private string _visualDescription;
        private string _tipo;
        /// <summary>
        /// Valor is typed object, so the string in Tipo is the only hint of what it holds. The
        /// class does not check that the two agree.
        /// </summary>
        private object _valor;

        public string Nombre
        {
            get
            {
                return _nombre;
            }
        }

        public string VisualDescription
        {
            get
            {
                return _visualDescription;
            }
        }

        public string Tipo
        {
            get
            {
                return _tipo;
            }
        }

        public object Valor
        {
            get
            {
                return _valor;
            }
            set
            {
                _valor = value;
            }
        }

        public SelectorParametro(string nombre, string visualDescription, string tipo, object valor)
        {
            _nombre = nombre;
            _visualDescription = visualDescription;
            _tipo = tipo;
            _valor = valor;
        }
    }

    [DataContract]
    public class Selector
    {
        private int _selectorID;
        /// <summary>
        /// Both texts start as empty strings, so readers get string.Empty rather than null.
        /// </summary>
        private string _texto = string.Empty;
        private string _textoRAW = string.Empty;
        private List<SelectorParametro> _listaParametros;

        [XmlElement("SelectorID")]
        [DataMember]
        public int SelectorID
        {
            get
            {
                return _selectorID;
            }
            set
            {
                _selectorID = value;
            }
        }

        [XmlElement("Texto")]
        [DataMember]
        public string Texto
        {
            get
            {
                return _texto;
            }
            set
            {
                _texto = value;
            }
        }

        [XmlElement("TextoRAW")]
        [DataMember]
        public string TextoRAW
        {
            get
            {
                return _textoRAW;
            }
            set
            {
                _textoRAW = value;
            }
        }
        [XmlIgnore]
        public List<SelectorParametro> ListaParametros
        {
            get
            {
                return _listaParametros;
            }
            set
            {
                _listaParametros = value;
            }
        }
    }
}
