/*
 * Checks, stores and clears a licence key kept in system parameter row 5, validating it against
 * the Cif of the first company row through CDKeyManager. The key and the company are cached in
 * static fields shared by all instances. IsValid fills them lazily through Init. Register and
 * UpgradeCode write the parameter, then reload both through Update so later checks see the change.
 */
using System;
using System.Collections.Generic;
using ixsaNex.Licensing;
using ixsaNex.Pridabex.DalCompact;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.Biz
{
	public class LicensingService : CommonService, ILicensing
	{
		private static CDKey _cdKey;
		private static EmpresaRow _empresa;

		public bool IsValid()
		{
			Init();
			// Returns false when no key is stored, because Init leaves _cdKey null for an empty
			// value.
			return _cdKey != null && _empresa != null && CDKeyManager.Validate(_cdKey, _empresa.Cif);
		}

		public bool Register(EmpresaRow data, string key)
		{
			if (!string.IsNullOrEmpty(key))
			{
				CDKey cdKey = new CDKey(key);
				if (CDKeyManager.Validate(cdKey, data.Cif))
				{
					// Company data is saved only after the key validates against that data's own
					// Cif.
					EmpresaRowDAL.Update(data);
					Update("ParametroSistema", "valor", cdKey.ToString(), "parametroSistemaID", 5);
					Update();
					return true;
				}
			}
			return false;
		}

		public bool UpgradeCode(string seed, string code)
		{
			string _seed = string.Empty;
			string _date = string.Empty;
			string clearText = ValidationCode.Decrypt(seed, true);
			int splitIdx = clearText.IndexOf(" ");
			_seed = clearText.Substring(0, splitIdx);
			// Clear text is read as the seed, one space, then a date with day, month and two-digit
			// year at offsets 0, 3 and 6. Text without a space makes Substring throw.
			_date = clearText.Substring(splitIdx + 1, clearText.Length - (_seed.Length + 1));
			int day = Convert.ToInt32(_date.Substring(0, 2));
			int month = Convert.ToInt32(_date.Substring(3, 2));
			int year = Convert.ToInt32("20" + _date.Substring(6, 2));
			DateTime date = new DateTime(year, month, day);

			if (seed.Equals(_seed))
			{
                DateTime myDate = date.AddDays(7);

                // Accepted only while today is earlier than the date plus 7 days; for 01/03/24
                // this holds up to 07/03/24.
                if (DateTime.Compare(myDate.Date, DateTime.Now.Date) == 1)
				{
					if (!GetParametroSistema(5).Valor.Equals(string.Empty))
					{
						Update("ParametroSistema", "valor", string.Empty, "parametroSistemaID", 5);
					}
					Update();
					return true;
				}
			}
			return false;
		}

		private static void Init()
		{
			if (_cdKey == null)
			{
				string cdKey = GetParametroSistema(5).Valor;
				if (!string.IsNullOrEmpty(cdKey))
				{
					_cdKey = new CDKey(cdKey);
				}
			}
			if (_empresa == null)
			{
				List<EmpresaRow> empresas = new List<EmpresaRow>();
				EmpresaRowDAL.GetList(empresas);
				// Throws if there are no company rows.
				_empresa = empresas[0];
			}
		}

		private static void Update()
		{
			// Unlike Init, it always builds a new CDKey, even when the stored value was just
			// cleared.
			_cdKey = new CDKey(GetParametroSistema(5).Valor);
			List<EmpresaRow> empresas = new List<EmpresaRow>();
			EmpresaRowDAL.GetList(empresas);
			_empresa = empresas[0];
		}

		private static ParametroSistemaRow GetParametroSistema(int parametroSistemaID)
		{
			ParametroSistemaRow row = new ParametroSistemaRow();
			ParametroSistemaRowDAL.Get(new ParametroSistemaRowKey { ParametroSistemaID = parametroSistemaID }, row);
			return row;
		}
	}
}
