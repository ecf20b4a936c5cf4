using System;
using System.Windows;
using Pridabex.Windows.ViewModel;
using ixsaNex.Pridabex.Data.Entities;

namespace Pridabex.Windows
{
    /// <summary>
    /// Form that manages this view.
    /// </summary>
    public partial class PrevisionInforme
    {
        #region Constructors
        /// <summary>
        /// Initialize class.
        /// </summary>
        /// <param name="fechaInicial">Initial date.</param>
        /// <param name="fechaFinal">End date.</param>
        /// <param name="pr">Current Sales prevision click in calendar.</param>
        internal PrevisionInforme(DateTime fechaInicial, DateTime fechaFinal, PrevisionRow pr)
        {
            InitializeComponent();
            // The report's data and logic live in the view model. This window only binds to it
            // through DataContext.
            PrevisionInformeViewModel ims = new PrevisionInformeViewModel(fechaInicial, fechaFinal, pr);
            DataContext = ims;
        }
        #endregion
    }
}
