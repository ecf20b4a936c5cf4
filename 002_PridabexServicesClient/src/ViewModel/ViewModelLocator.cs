/*
 * Points the global ServiceLocator at MvvmLight's SimpleIoc.Default container when this type is
 * first used.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;

namespace Pridabex.Services.Client.ViewModel {
    public class ViewModelLocator {

        static ViewModelLocator() {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
        }
    }
}
