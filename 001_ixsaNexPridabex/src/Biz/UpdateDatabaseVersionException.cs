/*
 * Keeps the version an update started from in VersionFrom, which only the constructors set,
 * alongside a message and an optional inner exception.
 */
namespace ixsaNex.Pridabex.Biz
{
	using System;

	[Serializable]
	public class UpdateDatabaseVersionException : Exception
	{
		public Version VersionFrom { get; private set; }

		public UpdateDatabaseVersionException(Version from, string message) : base(message) { VersionFrom = from; }
		public UpdateDatabaseVersionException(Version from, string message, Exception innerException) : base(message, innerException) { VersionFrom = from; }
	}
}
