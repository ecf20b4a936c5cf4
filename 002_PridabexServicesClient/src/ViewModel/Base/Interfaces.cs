using System.Threading.Tasks;

namespace Pridabex.Services.Client.ViewModel.Base
{
    /// <summary>
    /// A screen whose title the main window shows.
    /// </summary>
    internal interface ITitle
    {
        string Title { get; }
    }

    /// <summary>
    /// A screen that is asked before it is left and then cancelled.
    /// </summary>
    internal interface ICancellable
    {
        bool IsCancelable { get; }
        Task<bool> QueryToCancel();
        void Cancel();
    }

    /// <summary>
    /// A screen that handles going back itself.
    /// </summary>
    internal interface IOverWriteGoBack
    {
        Task NavigateBackAsync();
    }

    internal enum DeviceRegisterState
    {
        RequestingActivationCode,
        WatingForActivation,
        ShowErrorMessage
    }
}
