/*
 * Builds the list-cell templates for the document page. One template makes a new
 * DocumentContentView for each item, while the other builds a 30-unit header row whose labels bind
 * to Name, Date and HasDate on the cell's binding context. The date label and calendar icon show
 * only when HasDate is true. Header text size is chosen per platform. DocViewPageXaml ties the
 * page to DocumentDetailsViewModel through BaseContentPage.
 */
using System.Collections.Generic;
using Common.CoreStandard.Controls;
using Common.CoreStandard.ViewModel;
using DM.Properties;
using DM.Tools;
using DM.View.Cell;
using DM.ViewModel;
using MR.Gestures;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace DM.View
{
 [XamlCompilation (XamlCompilationOptions.Compile)]
 public partial class DocViewPage : DocViewPageXaml
 {
  private DataTemplate CreateDocumentContentTemplate ()
  {
   // The factory runs for each cell the list creates, so every cell gets its own view instance.
   return new DataTemplate (() => new DocumentContentView ());
  }

  private DataTemplate CreateGroupHeaderTemplate ()
  {
   return new DataTemplate (() =>
   {
    // The star column lets the name take the remaining width, and the two auto columns keep the
    // date and icon packed at the right edge.
    var grid = new Xamarin.Forms.Grid
    {
     ColumnSpacing = 2,
     Padding = new Thickness (15, 0, 15, 0),
     ColumnDefinitions =
     {
      new ColumnDefinition { Width = GridLength.Star },
      new ColumnDefinition { Width = GridLength.Auto },
      new ColumnDefinition { Width = GridLength.Auto }
     },
     RowDefinitions =
     {
      new RowDefinition { Height = new GridLength (30) }
     }
    };
    // A dynamic resource lets the header background follow "MainColor" if that resource is
    // replaced while the app runs.
    grid.SetDynamicResource (VisualElement.BackgroundColorProperty, "MainColor");

    var nameLabel = new Xamarin.Forms.Label
    {
     TextColor = Color.White,
     FontAttributes = FontAttributes.Bold,
     VerticalTextAlignment = TextAlignment.Center,
     VerticalOptions = LayoutOptions.Center,
     HorizontalOptions = LayoutOptions.Start,
     FontSize = HeaderFontSize ()
    };
    nameLabel.SetBinding (Xamarin.Forms.Label.TextProperty, "Name");
    grid.Children.Add (nameLabel, 0, 0);

    var dateLabel = new Xamarin.Forms.Label
    {
     TextColor = Color.White,
     FontAttributes = FontAttributes.Bold,
     VerticalTextAlignment = TextAlignment.Center,
     VerticalOptions = LayoutOptions.Center,
     HorizontalOptions = LayoutOptions.End,
     FontSize = HeaderFontSize ()
    };
    dateLabel.SetBinding (VisualElement.IsVisibleProperty, "HasDate");
    dateLabel.SetBinding (Xamarin.Forms.Label.TextProperty, "Date");
    grid.Children.Add (dateLabel, 1, 0);

    var calendarImage = new Xamarin.Forms.Image
    {
     Source = "calendar_white.png",
     HeightRequest = 17,
     WidthRequest = 17,
     Margin = new Thickness (3, 0, 0, 0),
     VerticalOptions = LayoutOptions.Center,
     HorizontalOptions = LayoutOptions.End
    };
    calendarImage.SetBinding (VisualElement.IsVisibleProperty, "HasDate");
    grid.Children.Add (calendarImage, 2, 0);

    return new Xamarin.Forms.ViewCell
    {
     Height = 30,
     View = grid
    };
   });
  }

  /// <summary>
  /// The implicit conversion of OnPlatform&lt;double&gt; resolves against the running platform: 14
  /// on iOS and Windows, 15 on Android, and the type's default of 0 on any other platform.
  /// </summary>
  private static double HeaderFontSize ()
  {
   var fontSize = new OnPlatform<double> ();
   fontSize.Platforms.Add (new On { Platform = new List<string> { "iOS", "Windows" }, Value = 14d });
   fontSize.Platforms.Add (new On { Platform = new List<string> { "Android" }, Value = 15d });
   return fontSize;
  }
 }
 public class DocViewPageXaml:BaseContentPage<DocumentDetailsViewModel>
 {
 }
}
