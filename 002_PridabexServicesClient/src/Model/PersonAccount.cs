/*
 * Holds the signed-in person's name and email, copied once from the Person DTO; a null person
 * leaves all three null.
 */
using Pridabex.API.Common.Account.DTO;

namespace Pridabex.Services.Client.Model
{
    /// <summary>
    /// The signed-in person, as loaded after login.
    /// </summary>
    public class PersonAccount
    {
        public PersonAccount(Person person)
        {
            FirstName = person?.FirstName;
            LastName = person?.LastName;
            Email = person?.Email;
        }

        public string FirstName { get; }
        public string LastName { get; }
        public string Email { get; }
    }
}
