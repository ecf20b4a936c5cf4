/*
 * Holds one row of ProveedorMarca, which links a supplier Guid to a brand Guid with optional
 * Descuento, Rappel and Contrato values. The key class carries both Guids, so a row is addressed
 * by the pair and not by either ID alone. Descuento and Rappel are double?, while Contrato is
 * decimal?, so combining them needs explicit casts.
 */
using System;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.Data.Entities
{
	/// <summary>
	///  Row entity class for table 'ProveedorMarca'.
	/// </summary>
	[Serializable]
	public class ProveedorMarcaRow
	{
		/// <summary>
		/// ProveedorID and MarcaID together form the key, as the key class below repeats both.
		/// </summary>
		private Guid _proveedorID;
		/// <summary>
		///  Entity property from database table column 'ProveedorID'.
		/// </summary>
		public Guid ProveedorID
		{
			get { return _proveedorID; }
			set { _proveedorID = value; }
		}

		private Guid _marcaID;
		/// <summary>
		///  Entity property from database table column 'MarcaID'.
		/// </summary>
		public Guid MarcaID
		{
			get { return _marcaID; }
			set { _marcaID = value; }
		}

		/// <summary>
		/// Nullable, so a missing discount stays distinct from 0, and arithmetic with null yields
		/// null.
		/// </summary>
		private double? _descuento;
		/// <summary>
		///  Entity property from database table column 'Descuento'.
		/// </summary>
		public double? Descuento
		{
			get { return _descuento; }
			set { _descuento = value; }
		}

		private double? _rappel;
		/// <summary>
		///  Entity property from database table column 'Rappel'.
		/// </summary>
		public double? Rappel
		{
			get { return _rappel; }
			set { _rappel = value; }
		}

		/// <summary>
		/// Declared decimal?, unlike the two double? members above, so mixing them needs an
		/// explicit conversion.
		/// </summary>
		private decimal? _contrato;
		/// <summary>
		///  Entity property from database table column 'Contrato'.
		/// </summary>
		public decimal? Contrato
		{
			get { return _contrato; }
			set { _contrato = value; }
		}
		/// <summary>
		///  Entity constructor for row 'ProveedorMarca'..
		/// </summary>
		public ProveedorMarcaRow()
		{
		}
	}

	/// <summary>
	///  Row entity key class for table 'ProveedorMarca'.
	/// </summary>
	[Serializable]
	public class ProveedorMarcaRowKey
	{
		/// <summary>
		/// First half of the composite key, and it must be paired with MarcaID to address a row.
		/// </summary>
		private Guid _proveedorID;
		/// <summary>
		///  Entity property from database table column 'ProveedorID'.
		/// </summary>
		public Guid ProveedorID
		{
			get { return _proveedorID; }
			set { _proveedorID = value; }
		}

		/// <summary>
		/// Second half of the composite key, and it is matched together with ProveedorID.
		/// </summary>
		private Guid _marcaID;
		/// <summary>
		///  Entity property from database table column 'MarcaID'.
		/// </summary>
		public Guid MarcaID
		{
			get { return _marcaID; }
			set { _marcaID = value; }
		}
	}

}
