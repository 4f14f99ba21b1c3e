/*
 * Declares a view that carries a foreground colour and a string source as one-way bindable
 * properties; it holds no drawing logic of its own.
 */
using Xamarin.Forms;

namespace Common.CoreStandard.Controls
{
	public class IconView : Xamarin.Forms.View
	{

		#region properties

		public Color Foreground
		{
			get { return (Color)GetValue(ForegroundProperty); }
			set { SetValue(ForegroundProperty, value); }
		}

		public string Source
		{
			get { return (string)GetValue(SourceProperty); }
			set { SetValue(SourceProperty, value); }
		}


		#endregion

		#region bindable properties

		/// <summary>
		/// Uses default(Color) as its default value rather than Color.Default.
		/// </summary>
		public static readonly BindableProperty ForegroundProperty = BindableProperty.Create(
			propertyName: nameof(Foreground),
			returnType: typeof(Color),
			declaringType: typeof(IconView),
			defaultValue: default(Color),
			defaultBindingMode: BindingMode.OneWay);

		/// <summary>
		/// Null until set.
		/// </summary>
		public static readonly BindableProperty SourceProperty = BindableProperty.Create(
			propertyName: nameof(Source),
			returnType: typeof(string),
			declaringType: typeof(IconView),
			defaultValue: default(string),
			defaultBindingMode: BindingMode.OneWay);

		#endregion
	}
}
