// Stand-in for Android.Print and Android.Webkit (Mono.Android): a web view holds its HTML and
// printing writes that document into the host's print folder (LANDABEX_HOST_PRINT).
using System;
using System.IO;
using Android.Content;

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public bool AllowContentAccess { get; set; } = true;
        public bool AllowFileAccess { get; set; } = true;
    }

    public class WebView : Android.Views.ViewGroup
    {
        public WebView(Context context) : base(context) { }

        public WebSettings Settings { get; } = new WebSettings();
        /// <summary>The document shown (HTML).</summary>
        public string Html { get; internal set; }

        /// <summary>What the Forms renderer does with an HTML or URL source.</summary>
        internal void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) => Html = data;
        internal void LoadUrl(string url)
        {
            var path = url.StartsWith("file://") ? url.Substring(7) : url;
            Html = File.Exists(path) ? File.ReadAllText(path) : null;
        }

        public Android.Print.PrintDocumentAdapter CreatePrintDocumentAdapter() => new Android.Print.PrintDocumentAdapter(this);
    }
}

namespace Android.Print
{
    public class PrintDocumentAdapter : Java.Lang.Object
    {
        internal PrintDocumentAdapter(Android.Webkit.WebView source) { Source = source; }
        internal Android.Webkit.WebView Source { get; }
    }

    public class PrintJob : Java.Lang.Object
    {
        internal PrintJob(string path) { OutputPath = path; }
        /// <summary>Where the printed document was written (null when there was nothing to print).</summary>
        internal string OutputPath { get; }
    }

    public class PrintAttributes : Java.Lang.Object
    {

        public class MediaSize : Java.Lang.Object
        {
            MediaSize(string id) { Id = id; }
            public string Id { get; }
            public static MediaSize IsoA4 { get; } = new MediaSize("ISO_A4");
        }

        public class Margins : Java.Lang.Object
        {
            Margins() { }
            public static Margins NoMargins { get; } = new Margins();
        }

        public class Builder : Java.Lang.Object
        {
            readonly PrintAttributes attributes = new PrintAttributes();
            /// <summary>
            /// Both setters ignore their argument, unlike Android's builder.
            /// </summary>
            public Builder SetMediaSize(MediaSize mediaSize) => this;
            public Builder SetMinMargins(Margins margins) => this;
            public PrintAttributes Build() => attributes;
        }
    }

    public class PrintManager : Java.Lang.Object
    {
        /// <summary>Prints the adapter's document into the host's print folder as an HTML file.</summary>
        public PrintJob Print(string printJobName, PrintDocumentAdapter documentAdapter, PrintAttributes attributes)
        {
            // Unlike Android, which shows the system print dialog, this ignores the attributes and
            // writes the web view's HTML straight to a timestamped file.
            var html = documentAdapter?.Source?.Html;
            if (html == null) {
                StandIns.HostScreen.Write("print: " + printJobName + " has nothing to print");
                return new PrintJob(null);
            }
            Directory.CreateDirectory(StandIns.HostSettings.PrintFolder);
            var path = Path.Combine(StandIns.HostSettings.PrintFolder, printJobName + "-" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".html");
            File.WriteAllText(path, html);
            StandIns.HostScreen.Toast("Printed " + printJobName + " to " + path, 4);
            return new PrintJob(path);
        }
    }
}
