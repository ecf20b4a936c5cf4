/*
 * Extends the WPF Button with three string dependency properties, Title, Body and ImageSource,
 * that styles and templates can bind to.
 */
using System.Windows;
using System.Windows.Controls;

namespace Pridabex.Services.Client.Controls
{
	internal class ButtonInfo : Button
	{
		/// <summary>
		/// No default value is given, so each property starts as null, and BindsTwoWayByDefault
		/// makes a binding without an explicit Mode two-way.
		/// </summary>
		public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(ButtonInfo), new FrameworkPropertyMetadata { BindsTwoWayByDefault = true });

		public static readonly DependencyProperty BodyContentProperty = DependencyProperty.Register("Body", typeof(string), typeof(ButtonInfo), new FrameworkPropertyMetadata { BindsTwoWayByDefault = true });

		public static readonly DependencyProperty ImageSourceContentProperty = DependencyProperty.Register("ImageSource", typeof(string), typeof(ButtonInfo), new FrameworkPropertyMetadata { BindsTwoWayByDefault = true });

		/// <summary>
		/// WPF bindings and XAML set the value through SetValue directly, so logic added to these
		/// wrappers would be skipped.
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
