/*
 * Round badge that shows short text, hides itself when the text is empty and grows wider as the
 * text gets longer. A CircleCorner background and a Label both fill the whole AbsoluteLayout, and
 * their colour, text and font size are bound to this view's own properties.
 */
using Xamarin.Forms;

namespace Common.CoreStandard.Controls
{
	public class BadgeView : AbsoluteLayout
	{

		protected CircleCorner Box;
		protected Label Label;

		public static readonly BindableProperty TextProperty = BindableProperty.Create(
			propertyName: nameof(Text),
			returnType: typeof(string),
			declaringType: typeof(BadgeView),
			defaultValue: string.Empty);

		public string Text
		{
			get => (string)GetValue(TextProperty);
			set => SetValue(TextProperty, value);
		}


		public static readonly BindableProperty BadgeColorProperty = BindableProperty.Create(
			propertyName: nameof(BadgeColor),
			returnType: typeof(Color),
			declaringType: typeof(BadgeView),
			defaultValue: Xamarin.Forms.Color.Red);

		public Color BadgeColor
		{
			get => (Color)GetValue(BadgeColorProperty);
			set => SetValue(BadgeColorProperty, value);
		}

		#region BadgeSize
		
		public static BindableProperty BadgeSizeProperty = BindableProperty.Create(nameof(BadgeSize), typeof(float), typeof(BadgeView), 16.0f);
		public float BadgeSize
		{
			get
			{
				return (float)GetValue(BadgeSizeProperty);
			}
			set
			{
				SetValue(BadgeSizeProperty, value);
			}
		}
		#endregion

		#region FontSizeProperty
		public static BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(float), typeof(BadgeView), 10.0f);

		public float FontSize
		{
			get
			{
				return (float)GetValue(FontSizeProperty);
			}
			set
			{
				SetValue(FontSizeProperty, value);
			}
		}
		#endregion
		public BadgeView()
		{
			// BadgeSize is read only here, while it still holds its default of 16, so later
			// BadgeSize changes do not resize the badge.
			HeightRequest = BadgeSize;
			WidthRequest = HeightRequest;
			Box = new CircleCorner { CornerRadius = HeightRequest };
			Box.SetBinding(BackgroundColorProperty, new Binding(nameof(BadgeColor), source: this));
			// The proportional rectangle 0,0,1,1 with AbsoluteLayoutFlags.All makes the child fill
			// the whole layout.
			Children.Add(Box, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
			Label = new Label
			{
				TextColor = Xamarin.Forms.Color.White,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center
			};
			Label.SetBinding(Xamarin.Forms.Label.TextProperty, new Binding(nameof(Text), source: this));
			Label.SetBinding(Xamarin.Forms.Label.FontSizeProperty, new Binding(nameof(FontSize), source: this));

			Children.Add(Label, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
			// The width follows the text length through BadgeWidthConverter, using the 16 computed
			// above as the base; the height stays at 16, while "99" gives a width of about 21.3.
			this.SetBinding(WidthRequestProperty, new Binding(nameof(Text), converter: new BadgeWidthConverter(WidthRequest), source: this));
			this.SetBinding(IsVisibleProperty, new Binding(nameof(Text), converter: new BadgeVisibleValueConverter(), source: this));
		}
	}
}
