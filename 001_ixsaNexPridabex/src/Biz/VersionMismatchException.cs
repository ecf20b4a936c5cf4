/*
 * Parameterless and serializable, it carries no message or extra data beyond its type.
 */
namespace ixsaNex.Pridabex.Biz
{
	using System;

	[Serializable]
	public class VersionMismatchException : Exception
	{
		public VersionMismatchException() { }
	}
}
