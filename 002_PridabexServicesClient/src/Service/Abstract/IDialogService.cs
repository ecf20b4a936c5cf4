/*
 * Shows message and error dialogs over a MahApps window, which InitUI hands over through
 * SetMetroWindow before the window is shown.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System.Threading.Tasks;

namespace Pridabex.Services.Client.Service.Abstract
{
    internal interface IDialogService
    {
        void SetMetroWindow(MetroWindow main);
        Task ShowErrorAsync(string title, string message);
        Task<MessageDialogResult> ShowMessageAsync(string title, string message, MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null);
    }
}
