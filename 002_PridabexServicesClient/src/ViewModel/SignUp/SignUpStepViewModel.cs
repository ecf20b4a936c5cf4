/*
 * Base for sign-up steps: Complete reports success by default and derived steps override it, while
 * only derived classes set EnableControls, which notifies through Set.
 */
using System.Threading.Tasks;
using Pridabex.Services.Client.ViewModel.Base;

namespace Pridabex.Services.Client.ViewModel.SignUp
{
    class SignUpStepViewModel : ValidableViewModel
    {
        private bool _enableControls;

        public virtual Task<bool> Complete()
        {
            return Task.FromResult(true);
        }

        public bool EnableControls
        {
            get
            {
                return _enableControls;
            }
            protected set
            {
                Set(ref _enableControls, value);
            }
        }
    }
}
