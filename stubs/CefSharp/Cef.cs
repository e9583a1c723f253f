// Stand-in for the CefSharp browser library (an embedded Chromium engine), which no reachable
// registry serves; written from the app's calls. There is no browser engine behind it: it starts,
// takes the app's settings, schemes and handlers, and never loads or shows a page.
using System.IO;
using System.Web;
using CefSharp.Wpf;

namespace CefSharp
{
    public static class Cef
    {
        /// <summary>
        /// With no engine to start, this always succeeds.
        /// </summary>
        public static bool Initialize(CefSettings settings, bool performDependencyCheck) => true;

        public static void EnableHighDPISupport()
        {
        }
    }

    /// <summary>
    /// A URL scheme whose requests are answered by SchemeHandlerFactory.
    /// </summary>
    public class CefCustomScheme
    {
        public string SchemeName { get; set; }

        public ISchemeHandlerFactory SchemeHandlerFactory { get; set; }

        public bool IsSecure { get; set; }
    }

    /// <summary>
    /// The answer to a request: a stream with its MIME type.
    /// </summary>
    public class ResourceHandler : IResourceHandler
    {
        private ResourceHandler(Stream stream, string mimeType, bool autoDisposeStream)
        {
            Stream = stream;
            MimeType = mimeType;
            AutoDisposeStream = autoDisposeStream;
        }

        public Stream Stream { get; }

        public string MimeType { get; }

        public bool AutoDisposeStream { get; }

        /// <summary>
        /// Opens the file at once, so a missing or locked file throws here; the MIME type comes
        /// from its extension.
        /// </summary>
        public static ResourceHandler FromFilePath(string fileName) =>
            new ResourceHandler(new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read),
                MimeMapping.GetMimeMapping(fileName), true);

        public static ResourceHandler FromStream(Stream stream, string mimeType, bool autoDisposeStream) =>
            new ResourceHandler(stream, mimeType, autoDisposeStream);

        /// <summary>
        /// The MIME type of a file extension such as ".css".
        /// </summary>
        public static string GetMimeType(string extension) => MimeMapping.GetMimeMapping(extension);

        public void Dispose()
        {
            if (AutoDisposeStream)
            {
                Stream?.Dispose();
            }
        }
    }
}
