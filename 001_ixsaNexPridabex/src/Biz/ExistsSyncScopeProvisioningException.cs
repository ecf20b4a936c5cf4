/*
 * Carries no message or data, and unlike the others here it is not marked Serializable.
 */
namespace ixsaNex.Pridabex.Biz
{
	using System;

	public class ExistsSyncScopeProvisioningException : Exception
	{
		public ExistsSyncScopeProvisioningException() { }
	}
}
