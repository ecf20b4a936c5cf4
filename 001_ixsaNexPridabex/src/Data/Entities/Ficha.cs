/*
 * Holds one concept-and-value pair of a customer's technical card: an optional link key, an
 * optional customer Guid, the concept's key and text, and the value text, all behind private
 * fields.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    public class Ficha
    {
        public Ficha()
        {
        }

        /// <summary>
        /// The link key and the customer are nullable, so a row can carry a concept and a value
        /// with neither key set. FichaTecnicoConceptoID is a plain int, so it always has a value, 0
        /// if unset.
        /// </summary>
        private int? _clienteFichaTecnicoID;
        private Guid? _clienteID;
        private int _fichaTecnicoConceptoID;
        private string _concepto;
        private string _valor;

        public int? ClienteFichaTecnicoID
        {
            get { return this._clienteFichaTecnicoID; }
            set { this._clienteFichaTecnicoID = value; }
        }
        public Guid? ClienteID
        {
            get { return this._clienteID; }
            set { this._clienteID = value; }
        }
        public int FichaTecnicoConceptoID
        {
            get { return this._fichaTecnicoConceptoID; }
            set { this._fichaTecnicoConceptoID = value; }
        }
        public string Concepto
        {
            get { return this._concepto; }
            set { this._concepto = value; }
        }
        public string Valor
        {
            get { return this._valor; }
            set { this._valor = value; }
        }
    }
}
