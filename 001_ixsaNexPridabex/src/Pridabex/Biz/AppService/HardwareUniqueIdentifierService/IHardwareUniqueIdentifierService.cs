/*
 * Contract returning a unique identifier string, by default or for a given drive.
 */
namespace Pridabex.Biz.AppService.HardwareUniqueIdentifierService
{
    public interface IHardwareUniqueIdentifierService
    {
        string GetUniqueIdentifier();
        string GetUniqueIdentifier(string drive);
    }
}
