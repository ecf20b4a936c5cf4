namespace Pridabex.API.Common.Account.DTO
{
    /// <summary>
    /// Editable part of a person's account; the server fills Person with the same fields.
    /// </summary>
    public class PersonBase
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string Culture { get; set; }
        public string TimeZone { get; set; }
    }

    public class Person : PersonBase
    {
    }

    public class ChangePassword
    {
        public string Password { get; set; }
        public string NewPassword { get; set; }
    }

    public class ResetPassword
    {
    }

    public class RegisterPerson : PersonBase
    {
        public string Password { get; set; }
    }
}
