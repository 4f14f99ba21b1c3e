/*
 * Builds the document page's visual tree in code. A toolbar row sits on top. Below it is a
 * three-column area: an attachments list, a PDF viewer with a loading overlay, and a details list,
 * with action bars under the viewer and the details. Column widths, row heights, visibility and
 * texts are bound by path to properties of the page's binding context, so size and visibility
 * changes come from that context, not from this code. Controls the rest of the class uses are kept
 * in fields and registered by name in the page's name scope. Small static helpers build the
 * repeated pieces and place views into grid cells.
 */
using System;
using System.Collections.Generic;

using Acr.UserDialogs;

using Xamarin.Forms;
using Xamarin.Essentials;

using Common.EUSignStandard;

using MR.Gestures;
using DM.Tools;
using DM.View.Cell;
using Plugin.FilePicker.Abstractions;

using ActivityIndicator = Xamarin.Forms.ActivityIndicator;
using BoxView = Xamarin.Forms.BoxView;
using Grid = Xamarin.Forms.Grid;
using Image = Xamarin.Forms.Image;
using Label = Xamarin.Forms.Label;
using ListView = Xamarin.Forms.ListView;
using RelativeLayout = Xamarin.Forms.RelativeLayout;
using StackLayout = Xamarin.Forms.StackLayout;

namespace DM.View {
    public partial class DocViewPage : DocViewPageXaml {

        /// <summary>
        /// Resources are assigned to the page before any child is built, so the template selector
        /// is ready when the details list takes it. Each template loader gets its chain of parent
        /// elements, innermost first and ending with the page.
        /// </summary>
        private void InitializeComponent() {
            var nameScope = Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);

            var pageResources = new ResourceDictionary();
            var resolutionDataTemplate = new DataTemplate();
            var resolutionTemplateLoader = new ResolutionTemplateLoader();
            resolutionTemplateLoader.parentValues = new object[] { resolutionDataTemplate, pageResources, this };
            resolutionTemplateLoader.root = this;
            ((Xamarin.Forms.Internals.IDataTemplate)resolutionDataTemplate).LoadTemplate = resolutionTemplateLoader.LoadDataTemplate;
            pageResources.Add("resolutionDataTemplate", resolutionDataTemplate);
            var cellTemplateSelector = new DetailTemplateSelector { ResolutionDataTemplate = resolutionDataTemplate };
            pageResources.Add("CellTemplateSelector", cellTemplateSelector);
            this.Resources = pageResources;

            Title = DM.Properties.Resources.Document;
            SetDynamicResource(VisualElement.BackgroundColorProperty, "MainColor");
            Padding = ForPlatforms(new Thickness(0), new Thickness(0, 20, 0, 0));

            var inverseBool = new Common.CoreStandard.Converters.InverseBoolConverter();
            var rootGrid = new Grid {
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                Padding = ForPlatforms(new Thickness(0), new Thickness(0, 20, 0, 0)),
                Resources = new ResourceDictionary { { "InverseBool", inverseBool } },
            };
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // toolbar
            var toolbarGrid = new Grid {
                ColumnSpacing = 3,
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.Fill,
            };
            toolbarGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "MainColor");
            toolbarGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 36 });
            toolbarGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 36 });
            toolbarGrid.ColumnDefinitions.Add(CreateBoundColumn("FullScrButtonLength"));
            toolbarGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            toolbarGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 36 });
            toolbarGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 36 });
            toolbarGrid.ColumnDefinitions.Add(CreateBoundColumn("FullScrButtonLength"));
            toolbarGrid.RowDefinitions.Add(new RowDefinition { Height = 50 });

            AddToGrid(toolbarGrid, CreateToolbarImage("left_white.png", onBackClicked), 0, 0);

            titleGrid = new Grid {
                ColumnSpacing = 0,
                RowSpacing = 0,
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
            };
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            titleGrid.ColumnDefinitions.Add(CreateBoundColumn("TitleIndentLength"));
            titleGrid.ColumnDefinitions.Add(CreateBoundColumn("TitleDateLength"));
            titleGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            nameTitle = new Label {
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = new OnIdiom<double> { Phone = 15, Tablet = 18 },
            };
            nameTitle.SetBinding(Label.TextProperty, "Caption");
            AddToGrid(titleGrid, nameTitle, 0, 0);

            dateTitleGrid = new Grid {
                ColumnSpacing = 0,
                RowSpacing = 0,
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
            };
            dateTitleGrid.SetBinding(VisualElement.IsVisibleProperty, "HasDate");
            dateTitleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            dateTitleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            dateTitleGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var dateLabel = new Label {
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
                FontSize = new OnIdiom<double> { Phone = 15, Tablet = 18 },
            };
            dateLabel.SetBinding(Label.TextProperty, "Date");
            AddToGrid(dateTitleGrid, dateLabel, 0, 0);

            var calendarImage = new Image {
                Source = "calendar_white.png",
                HeightRequest = 17,
                WidthRequest = 17,
                Margin = new Thickness(3, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
            };
            AddToGrid(dateTitleGrid, calendarImage, 0, 1);

            AddToGrid(titleGrid, dateTitleGrid, 0, 2);
            AddToGrid(toolbarGrid, titleGrid, 0, 3);

            AddToGrid(toolbarGrid, CreateToolbarImage("up_white_padding.png", onPrevDocTapped), 0, 4);
            AddToGrid(toolbarGrid, CreateToolbarImage("down_white_padding.png", onNextDocTapped), 0, 5);
            fullScreenImage = CreateToolbarImage("switch_to_full_screen.png", onToggleFullScreenTapped);
            AddToGrid(toolbarGrid, fullScreenImage, 0, 6);

            AddToGrid(rootGrid, toolbarGrid, 0, 0);

            // document area
            documentGrid = new Grid {
                ColumnSpacing = 0,
                RowSpacing = 0,
                Padding = new Thickness(0),
            };
            documentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            documentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 20 });
            documentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 350 });
            documentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var contentGrid = new Grid {
                ColumnSpacing = 0,
                Padding = new Thickness(0),
            };
            attachmentsColumn = new ColumnDefinition { Width = 100 };
            attachmentsToggleColumn = new ColumnDefinition { Width = 20 };
            contentGrid.ColumnDefinitions.Add(attachmentsColumn);
            contentGrid.ColumnDefinitions.Add(attachmentsToggleColumn);
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var attachmentsBackground = Color.FromRgb(246, 247, 248);
            var attachmentsLayout = new StackLayout {
                Padding = new Thickness(0),
                Spacing = 0,
                BackgroundColor = attachmentsBackground,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Vertical,
            };

            attachmentsListView = new MR.Gestures.ListView {
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                SeparatorVisibility = SeparatorVisibility.None,
            };
            attachmentsListView.SetBinding(ItemsView<Xamarin.Forms.Cell>.ItemsSourceProperty, "Attachments");
            attachmentsListView.SetValue(ListView.RowHeightProperty, _attachmentsLength);

            var attachmentsHeader = new StackLayout {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0, 0, 0, 2),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
            };
            var addAttachmentLabel = new Label {
                Text = "+",
                FontSize = 30,
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = attachmentsBackground,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            addAttachmentLabel.SetDynamicResource(Label.TextColorProperty, "MainColor");
            AddTap(addAttachmentLabel, onAddAttachmentTapped);
            attachmentsHeader.Children.Add(addAttachmentLabel);
            attachmentsListView.Header = attachmentsHeader;

            var attachmentTemplate = new DataTemplate();
            var attachmentTemplateLoader = new AttachmentTemplateLoader();
            attachmentTemplateLoader.parentValues = new object[] { attachmentTemplate, attachmentsListView, attachmentsLayout, contentGrid, documentGrid, rootGrid, this };
            attachmentTemplateLoader.root = this;
            ((Xamarin.Forms.Internals.IDataTemplate)attachmentTemplate).LoadTemplate = attachmentTemplateLoader.LoadDataTemplate;
            attachmentsListView.ItemTemplate = attachmentTemplate;

            attachmentsLayout.Children.Add(attachmentsListView);
            AddToGrid(contentGrid, attachmentsLayout, 0, 0);

            toggleAttachmentsImage = CreateToggleImage();
            toggleAttachments = CreateToggleLayout(toggleAttachmentsImage);
            AddToGrid(contentGrid, toggleAttachments, 0, 1);

            var documentViewGrid = new Grid {
                RowSpacing = 0,
                Padding = new Thickness(0),
            };
            documentViewGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            documentViewGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            documentViewGrid.RowDefinitions.Add(CreateBoundRow("DocumentActionsLength"));

            pdfView = new Common.CoreStandard.Controls.PdfView {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            AddToGrid(documentViewGrid, pdfView, 0, 0);

            var frameLengthValues = ForPlatforms(80d, 50d);
            var frameXConstantValues = ForPlatforms(-40d, -25d);
            var frameYConstantValues = ForPlatforms(-15d, 0d);
            var indicatorLengthValues = ForPlatforms(30d, 30d);
            var loadingLayout = new RelativeLayout {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Resources = new ResourceDictionary {
                    { "FrameLength", frameLengthValues },
                    { "FrameXConstant", frameXConstantValues },
                    { "FrameYConstant", frameYConstantValues },
                    { "IndicatorLength", indicatorLengthValues },
                },
                BackgroundColor = ForPlatforms(Color.FromHex("#80000000"), Color.FromHex("#AA000000")),
            };
            loadingLayout.SetBinding(VisualElement.IsVisibleProperty, "AttachmentLoadingRunning");

            double frameLength = frameLengthValues;
            double frameXConstant = frameXConstantValues;
            double frameYConstant = frameYConstantValues;
            double indicatorLength = indicatorLengthValues;

            var loadingIndicator = new ActivityIndicator {
                Margin = new Thickness(0),
                HeightRequest = indicatorLength,
                WidthRequest = indicatorLength,
            };
            loadingIndicator.SetDynamicResource(ActivityIndicator.ColorProperty, "MainColor");
            loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "AttachmentLoadingRunning");

            var loadingFrame = new Common.CoreStandard.Controls.ExtendedFrame {
                HasShadow = false,
                BackgroundColor = ForPlatforms(Color.FromHex("#80000000"), Color.White),
                Content = loadingIndicator,
            };
            loadingLayout.Children.Add(loadingFrame,
                Constraint.RelativeToParent(parent => parent.Width * 0.5 + frameXConstant),
                Constraint.RelativeToParent(parent => parent.Height * 0.5 + frameYConstant),
                Constraint.Constant(frameLength),
                Constraint.Constant(frameLength));
            AddToGrid(documentViewGrid, loadingLayout, 0, 0);

            AddToGrid(documentViewGrid, CreateActionsGrid(), 1, 0);

            AddToGrid(contentGrid, documentViewGrid, 0, 2);
            AddToGrid(documentGrid, contentGrid, 0, 0);

            toggleDetailsImage = CreateToggleImage();
            toggleDetails = CreateToggleLayout(toggleDetailsImage);
            AddToGrid(documentGrid, toggleDetails, 0, 1);

            // details
            detailsView = new Grid {
                RowSpacing = 0,
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            detailsView.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFullScreen", converter: inverseBool));
            detailsView.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            detailsView.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            detailsView.RowDefinitions.Add(CreateBoundRow("DetailActionsLength"));

            var detailsLayout = new StackLayout {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0),
            };
            var detailsListLayout = new StackLayout {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
            };

            detailsListView = new ListView {
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsGroupingEnabled = true,
                GroupDisplayBinding = new Binding("Name"),
                HasUnevenRows = true,
                ItemTemplate = cellTemplateSelector,
                BackgroundColor = Color.White,
                SeparatorColor = Color.White,
            };
            detailsListView.SetBinding(ItemsView<Xamarin.Forms.Cell>.ItemsSourceProperty, "GroupedDetails");
            detailsListView.ItemDisappearing += onItemDisappeared;
            detailsListView.ItemSelected += onDetailsSelected;
            detailsListView.SetBinding(ListView.HeaderProperty, "DocumentContent");

            var detailsHeaderTemplate = new DataTemplate();
            var detailsHeaderTemplateLoader = new DetailsHeaderTemplateLoader();
            detailsHeaderTemplateLoader.parentValues = new object[] { detailsHeaderTemplate, detailsListView, detailsListLayout, detailsLayout, detailsView, documentGrid, rootGrid, this };
            detailsHeaderTemplateLoader.root = this;
            ((Xamarin.Forms.Internals.IDataTemplate)detailsHeaderTemplate).LoadTemplate = detailsHeaderTemplateLoader.LoadDataTemplate;
            detailsListView.HeaderTemplate = detailsHeaderTemplate;

            var groupHeaderTemplate = new DataTemplate();
            var groupHeaderTemplateLoader = new GroupHeaderTemplateLoader();
            groupHeaderTemplateLoader.parentValues = new object[] { groupHeaderTemplate, detailsListView, detailsListLayout, detailsLayout, detailsView, documentGrid, rootGrid, this };
            groupHeaderTemplateLoader.root = this;
            ((Xamarin.Forms.Internals.IDataTemplate)groupHeaderTemplate).LoadTemplate = groupHeaderTemplateLoader.LoadDataTemplate;
            detailsListView.GroupHeaderTemplate = groupHeaderTemplate;

            detailsListLayout.Children.Add(detailsListView);
            detailsLayout.Children.Add(detailsListLayout);
            AddToGrid(detailsView, detailsLayout, 0, 0);

            AddToGrid(detailsView, CreateActionsGrid(), 1, 0);

            AddToGrid(documentGrid, detailsView, 0, 2);
            AddToGrid(rootGrid, documentGrid, 1, 0);

            Content = rootGrid;

            RegisterElementName(nameScope, "titleGrid", titleGrid);
            RegisterElementName(nameScope, "nameTitle", nameTitle);
            RegisterElementName(nameScope, "dateTitleGrid", dateTitleGrid);
            RegisterElementName(nameScope, "fullScreenImage", fullScreenImage);
            RegisterElementName(nameScope, "documentGrid", documentGrid);
            RegisterElementName(nameScope, "attachmentsColumn", attachmentsColumn);
            RegisterElementName(nameScope, "attachmentsToggleColumn", attachmentsToggleColumn);
            RegisterElementName(nameScope, "attachmentsListView", attachmentsListView);
            RegisterElementName(nameScope, "toggleAttachments", toggleAttachments);
            RegisterElementName(nameScope, "toggleAttachmentsImage", toggleAttachmentsImage);
            RegisterElementName(nameScope, "pdfView", pdfView);
            RegisterElementName(nameScope, "toggleDetails", toggleDetails);
            RegisterElementName(nameScope, "toggleDetailsImage", toggleDetailsImage);
            RegisterElementName(nameScope, "detailsView", detailsView);
            RegisterElementName(nameScope, "detailsListView", detailsListView);
        }

        /// <summary>
        /// Called twice, once under the PDF view and once under the details list. Each call creates
        /// separate buttons that bind to the same context properties.
        /// </summary>
        private Grid CreateActionsGrid() {
            var actionsGrid = new Grid {
                RowSpacing = 0,
                ColumnSpacing = 3,
                BackgroundColor = Color.White,
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.Center,
            };
            // Fixed 5-unit margins at both ends. Three Auto button columns are separated by two
            // Star columns that split the leftover width, which puts the buttons at the left, the
            // centre and the right.
            actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 5 });
            actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 5 });
            // Row 0, one unit high, holds the separator line. Row 1, 48 high, fits the 48x48
            // buttons.
            actionsGrid.RowDefinitions.Add(new RowDefinition { Height = 1 });
            actionsGrid.RowDefinitions.Add(new RowDefinition { Height = 48 });

            var separator = new BoxView {
                BackgroundColor = Color.Gray,
                Margin = new Thickness(0),
                HeightRequest = 0.5,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End,
            };
            // Spans all seven columns so the line crosses the full bar.
            Grid.SetColumnSpan(separator, 7);
            AddToGrid(actionsGrid, separator, 0, 0);

            var rejectImage = new Image {
                Source = "error.png",
                Margin = new Thickness(8),
                HeightRequest = 32,
                WidthRequest = 32,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            var rejectButton = CreateActionButton(rejectImage, onRejectTapped);
            // Only reject and approve-with-comment can be hidden by the context. The approve
            // button has no visibility binding.
            rejectButton.SetBinding(VisualElement.IsVisibleProperty, "IsRejectVisible");
            AddToGrid(actionsGrid, rejectButton, 1, 1);

            var approveWithCommentButton = CreateActionButton(CreateBadgeIcon("offline_pin.png"), onApproveWithCommentTapped);
            approveWithCommentButton.SetBinding(VisualElement.IsVisibleProperty, "IsApproveWithCommentVisible");
            AddToGrid(actionsGrid, approveWithCommentButton, 1, 3);

            var approveButton = CreateActionButton(CreateBadgeIcon("ok_green.png"), onApproveTapped);
            AddToGrid(actionsGrid, approveButton, 1, 5);

            return actionsGrid;
        }

        /// <summary>
        /// The fixed 48x48 layout is the tap target around the icon. A 32x32 icon with an 8 margin
        /// on each side fills it exactly: 32 + 8 + 8 = 48.
        /// </summary>
        private static StackLayout CreateActionButton(Xamarin.Forms.View icon, EventHandler tapped) {
            var button = new StackLayout {
                HeightRequest = 48,
                WidthRequest = 48,
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            AddTap(button, tapped);
            button.Children.Add(icon);
            return button;
        }

        private static Common.CoreStandard.Controls.IconView CreateBadgeIcon(string source) {
            var icon = new Common.CoreStandard.Controls.IconView {
                Margin = new Thickness(8),
                HeightRequest = 32,
                WidthRequest = 32,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            icon.SetValue(Common.CoreStandard.Controls.IconView.SourceProperty, source);
            // A dynamic resource, so a later change to "BadgeSelectedColor" in the resources
            // recolours the icon.
            icon.SetDynamicResource(Common.CoreStandard.Controls.IconView.ForegroundProperty, "BadgeSelectedColor");
            return icon;
        }

        /// <summary>
        /// Most toolbar columns are 36 wide, matching this 36x36 image. The full-screen image sits
        /// in a column whose width is bound instead.
        /// </summary>
        private static Image CreateToolbarImage(string source, EventHandler tapped) {
            var image = new Image {
                Source = source,
                HeightRequest = 36,
                WidthRequest = 36,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            AddTap(image, tapped);
            return image;
        }

        /// <summary>
        /// Starts as the same left-pointing arrow that the back button uses.
        /// </summary>
        private static Image CreateToggleImage() {
            return new Image {
                Source = "left_white.png",
                HeightRequest = 24,
                WidthRequest = 24,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
            };
        }

        private static StackLayout CreateToggleLayout(Image image) {
            var toggle = new StackLayout {
                BackgroundColor = Color.Gray,
                Padding = new Thickness(0),
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
            };
            toggle.Children.Add(image);
            return toggle;
        }

        /// <summary>
        /// The path resolves against the inherited binding context. Its value sets the column
        /// width, for example "FullScrButtonLength" for the full-screen column.
        /// </summary>
        private static ColumnDefinition CreateBoundColumn(string path) {
            var column = new ColumnDefinition();
            column.SetBinding(ColumnDefinition.WidthProperty, path);
            return column;
        }

        private static RowDefinition CreateBoundRow(string path) {
            var row = new RowDefinition();
            row.SetBinding(RowDefinition.HeightProperty, path);
            return row;
        }

        /// <summary>
        /// Converting the result implicitly to T picks the value for the running platform. For
        /// example, ForPlatforms(80d, 50d) gives 80 on Android or Windows and 50 on iOS.
        /// </summary>
        private static OnPlatform<T> ForPlatforms<T>(T androidAndWindows, T iOS) {
            var values = new OnPlatform<T>();
            values.Platforms.Add(new On { Platform = new List<string> { "Android", "Windows" }, Value = androidAndWindows });
            values.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = iOS });
            return values;
        }

        /// <summary>
        /// Sets the attached row and column before adding the view. The arguments are row first,
        /// then column.
        /// </summary>
        private static void AddToGrid(Grid grid, Xamarin.Forms.View view, int row, int column) {
            Grid.SetRow(view, row);
            Grid.SetColumn(view, column);
            grid.Children.Add(view);
        }

        /// <summary>
        /// Each call attaches a new recognizer, so calling it twice on one view runs the handler
        /// twice per tap.
        /// </summary>
        private static void AddTap(Xamarin.Forms.View view, EventHandler tapped) {
            var tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            view.GestureRecognizers.Add(tap);
        }

        /// <summary>
        /// Makes the element findable by name in the page's scope. StyleId is filled with the name
        /// only when it is still null, so a StyleId set earlier is kept.
        /// </summary>
        private static void RegisterElementName(Xamarin.Forms.Internals.INameScope nameScope, string name, object element) {
            nameScope.RegisterName(name, element);
            if (element is Element namedElement && namedElement.StyleId == null) {
                namedElement.StyleId = name;
            }
        }
    }
}
