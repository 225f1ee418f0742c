// Stand-in for Android.Provider (Mono.Android): the media store's names and the documents contract.
namespace Android.Provider
{
    public class MediaStore : Java.Lang.Object
    {
        public class MediaColumns
        {
            public const string Data = "_data";
        }

        public class Images
        {
            public class ImageColumns
            {
                public const string Id = "_id";
                public const string Data = "_data";
            }

            public class Media
            {
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/images/media");
                public static Android.Net.Uri InternalContentUri { get; } = Android.Net.Uri.Parse("content://media/internal/images/media");
            }
        }
    }

    public static class DocumentsContract
    {
        /// <summary>The document id is the last path segment of a document URI, e.g. "image:42".</summary>
        public static string GetDocumentId(Android.Net.Uri documentUri) => documentUri.LastPathSegment;
    }
}
