// Stand-in for Android.Net.Uri (Mono.Android).
namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string _uri;

        Uri(string uri) { _uri = uri; }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public string Scheme => _uri.Contains(":") ? _uri.Substring(0, _uri.IndexOf(':')) : null;

        /// <summary>
        /// A trailing slash gives empty text here; Android skips it.
        /// </summary>
        public string LastPathSegment => System.Uri.UnescapeDataString(_uri.Substring(_uri.LastIndexOf('/') + 1));

        public override string ToString() => _uri;
    }
}
