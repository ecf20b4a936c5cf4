/*
 * Stages of the sign-up flow, numbered 0 to 3 in declared order.
 */
namespace Pridabex.Services.Client.ViewModel.SignUp
{
    internal enum Steps
    {
        Info,
        RegisterPerson,
        RegisterCompany,
        FinalStep
    }
}
