/*
 * Email editor window that uses the same SendEmailViewModel as SendEmailView, built from address,
 * subject and message.
 */
using System.Windows;
using Pridabex.Windows.ViewModel;

namespace Pridabex.Windows
{
	/// <summary>
	/// Editor del email
	/// </summary>
	public partial class SendPreviewEmailView : Window
	{
		/// <summary>
		/// Subject and message are null here.
		/// </summary>
		public SendPreviewEmailView(string email) : this(email, null, null)
		{ }

		public SendPreviewEmailView(string email, string subject, string message)
		{
			InitializeComponent();

			var oModel = new SendEmailViewModel(email, subject, message);

			DataContext = oModel;
		}
	}
}
