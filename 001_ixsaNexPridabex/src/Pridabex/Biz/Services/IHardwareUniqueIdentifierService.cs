/*
 * Contract returning a unique identifier string, by default or for a given drive.
 */
namespace Pridabex.Biz.Services
{
    public interface IHardwareUniqueIdentifierService
    {
        string GetUniqueIdentifier();
        string GetUniqueIdentifier(string drive);
    }
}
