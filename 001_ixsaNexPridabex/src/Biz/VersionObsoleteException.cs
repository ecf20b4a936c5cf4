namespace ixsaNex.Pridabex.Biz
{
	using System;

	/// <summary>
	/// Holds the offending Version, which only the constructor sets, while the message stays the
	/// base default.
	/// </summary>
	[Serializable]
	public class VersionObsoleteException : Exception
	{
		public Version Version { get; private set; }

		public VersionObsoleteException(Version version) {
			this.Version = version;
		}
	}
}
