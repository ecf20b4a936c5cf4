/*
 * Gives each view its view model by finding the view type from the InitializeComponent frame on
 * the call stack and deriving the view model's type name from it. One instance per view type is
 * cached in a static dictionary that all locators share.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Pridabex.Windows
{
    public class ViewModelLocator
    {
        static Dictionary<Type, object> viewModels;

        static ViewModelLocator()
        {
            viewModels = new Dictionary<Type, object>();
        }

        public object ViewModel => GetViewModel();


        private object GetViewModel()
        {
            var viewType = GetViewType();
            object view = null;
            if (!viewModels.TryGetValue(viewType, out view))
            {
                // Every "View" in the full name is replaced, so Pridabex.Windows.Views.MainView
                // becomes Pridabex.Windows.ViewModels.MainViewModel.
                view = Activator.CreateInstance(Type.GetType(viewType.FullName.Replace("View", "ViewModel")));
                viewModels[viewType] = view;
            }

            return view;
        }

        private Type GetViewType()
        {
            // The nearest InitializeComponent frame is taken as the view that is being built.
            var viewType = new StackTrace()
                .GetFrames()
                .Select(f => f.GetMethod())
                .Where(m => m.Name == "InitializeComponent")
                .Select(m => m.DeclaringType)
                .FirstOrDefault();
            return viewType;

        }
    }
}
