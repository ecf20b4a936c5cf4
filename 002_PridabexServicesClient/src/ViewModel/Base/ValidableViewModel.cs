namespace Pridabex.Services.Client.ViewModel.Base
{
    /// <summary>
    /// A view model with a form; Validate runs the checks of OnValidate.
    /// </summary>
    internal class ValidableViewModel : ViewModelBase
    {
        public bool Validate()
        {
            return OnValidate();
        }

        protected virtual bool OnValidate()
        {
            return true;
        }
    }
}
