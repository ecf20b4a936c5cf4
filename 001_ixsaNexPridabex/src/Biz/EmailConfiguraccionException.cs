/*
 * A parameterless exception with no message or data, so its type alone carries the meaning.
 */
namespace ixsaNex.Pridabex.Biz
{
	using System;

	[Serializable]
	public class EmailConfiguraccionException : Exception
	{
		public EmailConfiguraccionException() { }
	}
	
}
