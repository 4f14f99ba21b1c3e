using Xamarin.Forms;

namespace DM.View
{
    public partial class DocViewPage : DocViewPageXaml
    {
        // The named elements that InitializeComponent (.3) creates and registers.
        private Grid titleGrid;
        private Label nameTitle;
        private Grid dateTitleGrid;
        private Image fullScreenImage;
        private Grid documentGrid;
        private ColumnDefinition attachmentsColumn;
        private ColumnDefinition attachmentsToggleColumn;
        private MR.Gestures.ListView attachmentsListView;
        private StackLayout toggleAttachments;
        private Image toggleAttachmentsImage;
        private Common.CoreStandard.Controls.PdfView pdfView;
        private StackLayout toggleDetails;
        private Image toggleDetailsImage;
        private Grid detailsView;
        private ListView detailsListView;

        /// <summary>
        /// Base of the template loaders of InitializeComponent: each builds one new cell or view
        /// every time its template is loaded.
        /// </summary>
        private class TemplateLoader
        {
            public object[] parentValues;
            public object root;

            protected DocViewPage Page => (DocViewPage)root;
        }

        private class ResolutionTemplateLoader : TemplateLoader
        {
            public object LoadDataTemplate()
            {
                return new DM.View.Cell.ResolutionViewCell();
            }
        }

        private class AttachmentTemplateLoader : TemplateLoader
        {
            public object LoadDataTemplate()
            {
                return Page.LoadDataTemplate().CreateContent();
            }
        }

        private class DetailsHeaderTemplateLoader : TemplateLoader
        {
            public object LoadDataTemplate()
            {
                return Page.CreateDocumentContentTemplate().CreateContent();
            }
        }

        private class GroupHeaderTemplateLoader : TemplateLoader
        {
            public object LoadDataTemplate()
            {
                return Page.CreateGroupHeaderTemplate().CreateContent();
            }
        }

        /// <summary>
        /// File name under an attachment icon: at most two lines, cut at the end.
        /// </summary>
        private class TwoLineLabel : Label
        {
            public TwoLineLabel()
            {
                MaxLines = 2;
                LineBreakMode = LineBreakMode.TailTruncation;
            }
        }
    }
}
