/*
 * A parameterless exception whose type alone is the signal, since it adds no message or data.
 */
namespace ixsaNex.Pridabex.Biz
{
	using System;

	[Serializable]
	public class MinGerenteConstraintException : Exception
	{
		public MinGerenteConstraintException() { }
	}
}
