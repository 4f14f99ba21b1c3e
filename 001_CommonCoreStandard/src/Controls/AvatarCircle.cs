/*
 * Circular avatar that shows either a loaded image or the person's initials over a tinted circle.
 * A Grid stacks a CachedImage under a Label. Every bindable property callback except the size and
 * tap ones feeds into chooseView, which picks image or initials mode from ImageCode, the current
 * label text and AvatarColor. Because chooseView reads _label.Text, the name callback updates the
 * label before calling it. If the image fails to load, the initials label is shown instead.
 */
namespace Common.CoreStandard.Controls
{
	using System;
	using System.Linq;
	using System.Windows.Input;

	using FFImageLoading.Forms;

	using FFImageLoading.Transformations;

	using FFImageLoading.Work;

	using global::Common.CoreStandard.Tools;

	using Xamarin.Forms;

	using CachedImageEvents = FFImageLoading.Forms.CachedImageEvents;


	public class AvatarCircle : ContentView
	{
		/// <summary>
		/// Its callback ignores null names, so clearing the name keeps the previous initials.
		/// </summary>
		public static readonly BindableProperty AvatarNameProperty = BindableProperty.Create(propertyName: nameof(AvatarName),
		 returnType: typeof(string),
		 declaringType: typeof(AvatarCircle), defaultValue:
		 null, defaultBindingMode: BindingMode.TwoWay, validateValue: null, propertyChanged: AvatarNameChanged, propertyChanging: null);

		public static readonly BindableProperty AvatarSizeProperty = BindableProperty.Create(propertyName: nameof(AvatarSize),
			returnType: typeof(string),
			declaringType: typeof(AvatarCircle),
			defaultValue: null, defaultBindingMode: BindingMode.TwoWay, validateValue: null, propertyChanged: AvatarSizeChanged, propertyChanging: null);

		public static readonly BindableProperty TapCommandProperty = BindableProperty.Create(propertyName: nameof(TapCommand),
			returnType: typeof(ICommand),
			declaringType: typeof(AvatarCircle),
			defaultValue: null, defaultBindingMode: BindingMode.TwoWay, validateValue: null, propertyChanged: TapCommandChanged, propertyChanging: null);

		public static readonly BindableProperty AvatarColorProperty = BindableProperty.Create(propertyName: nameof(AvatarColor),
			returnType: typeof(string),
			declaringType: typeof(AvatarCircle),
			defaultValue: "#007AFF", defaultBindingMode: BindingMode.TwoWay, validateValue: null, propertyChanged: AvatarColorChanged, propertyChanging: null);
		/// <summary>
		/// The value "profile.png" selects initials mode rather than a real image; any other
		/// non-blank value is loaded as the image source.
		/// </summary>
		public static readonly BindableProperty ImageCodeProperty = BindableProperty.Create(propertyName: nameof(ImageCode),
	returnType: typeof(string),
	declaringType: typeof(AvatarCircle),
	defaultValue: null, defaultBindingMode: BindingMode.TwoWay, validateValue: null, propertyChanged: ImageCodeChanged, propertyChanging: null);


		private Label _label;

		private Grid _controlGrid;

		private CachedImage _catchedImage;


		public AvatarCircle()
		{
			_controlGrid = new Grid()
			{
				HeightRequest = 40,
				VerticalOptions = LayoutOptions.Center
			};
			_label = new Label()
			{
				Text = convertToLabel(AvatarName),
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = 16,
				FontAttributes = FontAttributes.Bold,
				TextColor = Color.White
			};
			_catchedImage = new CachedImage()
			{
				IsVisible = true,
				Source = "profile.png",
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				WidthRequest = 40,
				HeightRequest = 40,
				Aspect = Aspect.AspectFit,
				LoadingPlaceholder = "profile.png",
				ErrorPlaceholder = "profile.png",
				CacheDuration = TimeSpan.FromDays(30)
			};
			// When the image fails to load, the initials label is shown so the avatar still
			// displays something.
			_catchedImage.Error += onImageLoadingError;
			_catchedImage.Transformations.Add(new CircleTransformation());
			_controlGrid.Children.Add(_catchedImage);
			_controlGrid.Children.Add(_label);
			Content = _controlGrid;
		}


		public string AvatarSize
		{
			get => (string)GetValue(AvatarSizeProperty);
			set => SetValue(AvatarSizeProperty, value);
		}

		public ICommand TapCommand
		{
			get => (ICommand)GetValue(TapCommandProperty);
			set => SetValue(TapCommandProperty, value);
		}

		public string AvatarName
		{
			get => (string)GetValue(AvatarNameProperty);
			set => SetValue(AvatarNameProperty, value);
		}

		public string AvatarColor
		{
			get => (string)GetValue(AvatarColorProperty);
			set => SetValue(AvatarColorProperty, value);
		}

		public string ImageCode
		{
			get => (string)GetValue(ImageCodeProperty);
			set => SetValue(ImageCodeProperty, value);
		}

		private static void AvatarNameChanged(BindableObject obj, object oldValue, object newValue)
		{
			if (obj is AvatarCircle control && oldValue != newValue && newValue != null)
			{
				// The label text is set before chooseView runs because chooseView enters initials
				// mode only when _label.Text is non-blank; a name made only of dots gives an empty
				// label.
				string text = convertToLabel((string)newValue);
				control._label.Text = !string.IsNullOrWhiteSpace(text) ? text : "";
				control.chooseView(control.ImageCode, control.AvatarColor);
			}
		}

		private static void TapCommandChanged(BindableObject obj, object oldValue, object newValue)
		{
			if (obj is AvatarCircle control && oldValue != newValue && newValue != null)
			{
				var catchedImageTapGesture = control._catchedImage.GestureRecognizers;
				// Recognizers are cleared first so each new command replaces the old one instead
				// of adding another; both the image and the label on top of it get one, since
				// either can receive the tap.
				catchedImageTapGesture.Clear();
				catchedImageTapGesture.Add(new TapGestureRecognizer { Command = (ICommand)newValue });
				var labelTapGesture = control._label.GestureRecognizers;
				labelTapGesture.Clear();
				labelTapGesture.Add(new TapGestureRecognizer { Command = (ICommand)newValue });
			}
		}

		private static void AvatarSizeChanged(BindableObject obj, object oldValue, object newValue)
		{
			if (obj is AvatarCircle control && oldValue != newValue && newValue != null)
			{
				// For example, "120" sets the grid and image to 120 and the font to 32, and "30"
				// sets the font to 14; sizes above 30 and up to 99 keep the current font size,
				// which starts at 16.
				double containerSizes = Convert.ToDouble(newValue);
				control._controlGrid.HeightRequest = containerSizes;
				control._catchedImage.HeightRequest = containerSizes;
				control._catchedImage.WidthRequest = containerSizes;

				if (containerSizes > 99)
				{
					control._label.FontSize = 32;
				}

				if (containerSizes <= 30)
				{
					control._label.FontSize = 14;
				}
			}
		}

		private static void ImageCodeChanged(BindableObject obj, object oldValue, object newValue)
		{
			if (obj is AvatarCircle control)
			{
				// A new non-null code is applied directly. A null code is acted on only when the
				// old one was also null and a name exists; in that case initials mode is forced.
				if (oldValue != newValue && newValue != null)
				{
					control.chooseView((string)newValue, control.AvatarColor);
				}
				else
				if (newValue == null && oldValue == null && !string.IsNullOrWhiteSpace(control.AvatarName))
				{
					control.chooseView("profile.png", control.AvatarColor);
				}
			}
		}

		private static void AvatarColorChanged(BindableObject obj, object oldValue, object newValue)
		{
			// Colour changes are ignored on UWP; a null colour is passed on, and chooseView then
			// falls back to #326DA8.
			if (obj is AvatarCircle control && oldValue != newValue && !Device.RuntimePlatform.Equals(Device.UWP))
			{
				string placeholderColor = (string)newValue;
				control.chooseView(control.ImageCode, placeholderColor);
			}
		}

		private void chooseView(string imageCode, string placeholderColor)
		{
			// Initials mode needs the "profile.png" code, a platform other than UWP and non-blank
			// initials; otherwise the image branch below runs.
			if (string.Equals(imageCode, "profile.png") && !Device.RuntimePlatform.Equals(Device.UWP) && !string.IsNullOrWhiteSpace(_label.Text))
			{
				_label.IsVisible = true;
				if (string.IsNullOrEmpty(placeholderColor))
				{
					placeholderColor = "#326DA8";
				}
				var existingTransformations = _catchedImage.Transformations;
				// Transformations are looked up by exact type, so repeated calls reuse a single
				// circle entry and a single tint entry instead of adding more.
				ITransformation circle = existingTransformations.Find(transformation => transformation.GetType() == typeof(CircleTransformation));
				if (circle == null)
				{
					existingTransformations.Add(new CircleTransformation());
				}


				var existingTintTransformation = existingTransformations.Find(transformation =>
					transformation.GetType() == typeof(TintTransformation)) as TintTransformation;

				if (existingTintTransformation == null)
				{
					existingTransformations.Add(new TintTransformation(placeholderColor) { EnableSolidColor = true });
				}
				else
				{
					existingTintTransformation.HexColor = placeholderColor;
				}

				_catchedImage.Source = "profile_background";
			}
			else
			{
				// Image mode removes every transformation, including the tint, and hides the
				// initials; a blank code leaves the previous source in place without the circle
				// transformation.
				_catchedImage.Transformations.Clear();
				_label.IsVisible = false;

				if (!string.IsNullOrWhiteSpace(imageCode))
				{
					_catchedImage.Transformations.Add(new CircleTransformation());
					_catchedImage.Source = imageCode;
				}
			}
		}

		private static string convertToLabel(string name)
		{
			if (string.IsNullOrWhiteSpace(name))
			{
				return null;
			}
			// Dots are replaced with nothing and extra spaces are removed through the Text helpers
			// before the name is split on whitespace. For example, "Ann Lee" gives "AL", "ann"
			// gives "A", and "Ann Marie Lee" gives "AM" because only the first two words count.
			name = Text.RemoveExtraSpaces(Text.Replace(name, ".", "", true)).Trim();

			if (string.IsNullOrWhiteSpace(name))
			{
				return name;
			}

			string result = string.Empty;
			string[] names = name.Split();
			if (names.Count() == 1)
			{
				return result + name.ToUpper()[0];
			}

			if (names.Count() > 1)
			{
				return names[0].ToUpper()[0] + names[1].ToUpper()[0].ToString();
			}

			return result;
		}

		private void onImageLoadingError(object sender, CachedImageEvents.ErrorEventArgs errorEventArgs)
		{
			_label.IsVisible = true;
		}
	}
}
