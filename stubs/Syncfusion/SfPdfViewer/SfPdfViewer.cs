// Stand-in for the Syncfusion.Xamarin.SfPdfViewer package (not served here): a viewer that keeps the loaded document and hands it back on save.
using System;
using System.IO;
using Xamarin.Forms;

namespace Syncfusion.SfPdfViewer.XForms
{
    public class DocumentSaveInitiatedEventArgs : EventArgs
    {
        public DocumentSaveInitiatedEventArgs(Stream saveStream)
        {
            SaveStream = saveStream;
        }

        public Stream SaveStream { get; }
    }

    public class SfPdfViewer : View
    {
        private byte[] _document;

        public event EventHandler<DocumentSaveInitiatedEventArgs> DocumentSaveInitiated;

        public void LoadDocument(Stream stream)
        {
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                _document = ms.ToArray();
            }
        }

        /// <summary>
        /// The save button of the viewer: the console host calls this. The document is handed
        /// over as loaded (this viewer has no editing).
        /// </summary>
        public void SaveDocument()
        {
            if (_document == null)
            {
                return;
            }
            DocumentSaveInitiated?.Invoke(this, new DocumentSaveInitiatedEventArgs(new MemoryStream(_document)));
        }
    }
}
