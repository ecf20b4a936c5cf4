/*
 * Gives the WPF RadioButton the same Title, Body and ImageSource string dependency properties as
 * ButtonInfo, while it keeps the checked-state and group behaviour it inherits from RadioButton.
 */
using System.Windows;
using System.Windows.Controls;

namespace Pridabex.Services.Client.Controls
{
	internal class RadioButtonInfo : RadioButton
	{
		/// <summary>
		/// Two-way by default: binding Title to a view-model property with no Mode lets a value set
		/// on the control flow back to the source.
		/// </summary>
		public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(RadioButtonInfo), new FrameworkPropertyMetadata { BindsTwoWayByDefault = true });

		public static readonly DependencyProperty BodyContentProperty = DependencyProperty.Register("Body", typeof(string), typeof(RadioButtonInfo), new FrameworkPropertyMetadata { BindsTwoWayByDefault = true });

		public static readonly DependencyProperty ImageSourceContentProperty = DependencyProperty.Register("ImageSource", typeof(string), typeof(RadioButtonInfo), new FrameworkPropertyMetadata { BindsTwoWayByDefault = true });

		/// <summary>
		/// These wrappers only forward to GetValue and SetValue, because bindings bypass them and
		/// anything added here would not run.
		/// </summary>
		public string Title
		{
			get { return (string)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}

		public string Body
		{
			get { return (string)GetValue(BodyContentProperty); }
			set { SetValue(BodyContentProperty, value); }
		}

		public string ImageSource
		{
			get { return (string)GetValue(ImageSourceContentProperty); }
			set { SetValue(ImageSourceContentProperty, value); }
		}
	}
}
