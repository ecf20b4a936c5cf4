/*
 * Declares the account operations as tasks: reading a Person, updating from a PersonBase, changing
 * the password, resending the e-mail, registering a RegisterPerson and requesting a password reset
 * by e-mail address.
 */
using Pridabex.API.Common.Account.DTO;
using System.Threading.Tasks;

namespace Pridabex.API.Common.Account.Services
{
    public interface IAccount
    {
        Task<Person> GetMeAsync();
        Task UpdateAsync(PersonBase data);
        Task ChangePasswordAsync(ChangePassword model);
        Task ResendEmailAsync();
    }

    public interface IRegister
    {
        Task RegisterAsync(RegisterPerson data);
    }

    public interface IForgotPassword
    {
        Task RequestAsync(string email);
    }
}
