/*
 * Carries database creation and connection failures with a message and an optional inner
 * exception.
 */
namespace ixsaNex.Pridabex.Biz
{
	using System;

	[Serializable]
	public class DatabaseException : Exception
	{
		public DatabaseException(string message) : base(message) { }
		public DatabaseException(string message, Exception innerException) : base(message, innerException) { }

	}
}
