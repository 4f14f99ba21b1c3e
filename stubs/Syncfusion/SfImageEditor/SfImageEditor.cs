// Stand-in for the Syncfusion.Xamarin.SfImageEditor package (not served here): an editor that shows its source and hands the image back on save.
using System;
using System.IO;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Syncfusion.SfImageEditor.XForms
{
    public static class ImageEditorResourceManager
    {
        /// <summary>
        /// Where the editor's labels come from.
        /// </summary>
        public static ResourceManager Manager { get; set; }
    }

    public class ImageSavingEventArgs : EventArgs
    {
        public ImageSavingEventArgs(Stream stream)
        {
            Stream = stream;
        }

        public Stream Stream { get; }
    }

    public class SfImageEditor : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(
            nameof(Source), typeof(ImageSource), typeof(SfImageEditor));

        public event EventHandler<ImageSavingEventArgs> ImageSaving;

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        /// <summary>
        /// The save button of the editor: the console host calls this. The image is handed over
        /// as it was loaded (this editor has no tools).
        /// </summary>
        public async Task Save()
        {
            Stream stream = null;
            switch (Source)
            {
                case FileImageSource file:
                    stream = File.OpenRead(file.File);
                    break;
                case StreamImageSource streamSource:
                    stream = await streamSource.Stream(CancellationToken.None);
                    break;
            }
            if (stream == null)
            {
                return;
            }
            // The copy stays open: handlers may read it after their first await.
            var ms = new MemoryStream();
            using (stream)
            {
                await stream.CopyToAsync(ms);
            }
            ms.Position = 0;
            ImageSaving?.Invoke(this, new ImageSavingEventArgs(ms));
        }
    }
}
