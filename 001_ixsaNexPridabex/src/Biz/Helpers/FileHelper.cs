/*
 * File-system helpers for the files the program shares between the users of the machine.
 */
namespace ixsaNex.Pridabex.Biz.Helpers
{
	using System;
	using System.IO;
	using System.Security.AccessControl;
	using System.Security.Principal;

	public static class FileHelper
	{
		/// <summary>
		/// Grants every user of the machine the given rights on the file, so that a database or
		/// backup made by one Windows user can be used by the others. Other systems keep their own
		/// file modes, so nothing is changed there.
		/// </summary>
		public static void AddPrivilegesToAllUsers(string path, FileSystemRights rights)
		{
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
				return;

			var todos = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
			FileSecurity seguridad = File.GetAccessControl(path);
			seguridad.AddAccessRule(new FileSystemAccessRule(todos, rights, AccessControlType.Allow));
			File.SetAccessControl(path, seguridad);
		}
	}
}
