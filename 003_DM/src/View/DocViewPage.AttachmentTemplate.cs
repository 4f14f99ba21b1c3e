/*
 * Builds the item template for the attachment list: each cell stacks a centred 64-unit document
 * icon and a small 25-unit extra icon above a two-line file name, with colours, images, text and
 * font style bound to the item, and with tap and long-press routed to the page's handlers.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

using FFImageLoading.Transformations;

using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using UTTypes = Plugin.FilePicker.Abstractions.UTType;

using Rg.Plugins.Popup.Extensions;

using Common.CoreStandard.Controls;
using Common.CoreStandard.Helpers;

using DM.Tools;

namespace DM.View
{
    public partial class DocViewPage : DocViewPageXaml
    {

		/// <summary>
		/// Each call of the factory builds a new set of controls and subscribes that new cell to
		/// the page's tap and long-press handlers.
		/// </summary>
		DataTemplate LoadDataTemplate ()
		{
			return new DataTemplate (() =>
			{
				var spr_TwoLine = new StackLayout
				{
					Padding = new Thickness(0, 10, 0, 10),
					Spacing = 0,
					Orientation = StackOrientation.Vertical,
					HorizontalOptions = LayoutOptions.Fill
				};
				// The item's BackgroundColor is bound to the whole stack, so the item's own value
				// sets the cell's background.
				spr_TwoLine.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");

				var cellTVG = new MR.Gestures.ViewCell();
				cellTVG.Tapping += onAttachmentTapped;
				cellTVG.LongPressing += onAttachmentLongPressing;

				var rlt_Group = new RelativeLayout();

				var iconViewGroup = new IconView
				{
					HeightRequest = 64,
					WidthRequest = 64,
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.Center
				};
				iconViewGroup.SetDynamicResource(IconView.ForegroundProperty, "MainColor");
				iconViewGroup.SetBinding(IconView.SourceProperty, "DocImageName");

				// Subtracting 32, half the icon's 64-unit width, centres it: a parent 200 wide
				// gives x = 68, so the icon spans 68 to 132.
				rlt_Group.Children.Add(
					iconViewGroup,
					Constraint.RelativeToParent(r => r.Width * 0.5 - 32),
					Constraint.Constant(0)
				);

				var botView = new IconView
				{
					HeightRequest = 25,
					WidthRequest = 25,
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.Center
				};
				botView.SetDynamicResource(IconView.ForegroundProperty, "MainColor");
				botView.SetBinding(IconView.SourceProperty, "AdditionalImageName");

				// The small icon sits at the left edge, 5 units below the parent's Y.
				rlt_Group.Children.Add(
					botView,
					Constraint.Constant(0),
					Constraint.RelativeToParent(r => r.Y + 5)
				);

				spr_TwoLine.Children.Add(rlt_Group);

				var fileNameLabel = new TwoLineLabel();
				fileNameLabel.SetBinding(Label.TextProperty, "FileName");
				fileNameLabel.TextColor = Color.Black;
				fileNameLabel.FontSize = 10;
				// Font attributes come from each item's TextAttribute, so one item's name can be
				// styled differently from others.
				fileNameLabel.SetBinding(Label.FontAttributesProperty, "TextAttribute");
				fileNameLabel.VerticalOptions = LayoutOptions.FillAndExpand;
				fileNameLabel.HorizontalOptions = LayoutOptions.Fill;
				fileNameLabel.HorizontalTextAlignment = TextAlignment.Center;

				spr_TwoLine.Children.Add(fileNameLabel);

				cellTVG.View = spr_TwoLine;

				return cellTVG;
			});
		}

    }
}
