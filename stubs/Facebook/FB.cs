// Stand-in for the Facebook Unity SDK (not available here): a share always succeeds as posted, calling back at once.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);

    public interface IShareResult
    {
        IDictionary<string, object> ResultDictionary { get; }
    }

    class ShareResult : IShareResult
    {
        public IDictionary<string, object> ResultDictionary { get; set; }
    }

    public static class FB
    {
        static int posts;
        public static readonly List<Uri> Shared = new List<Uri>();

        /// <summary>
        /// Unlike the Facebook SDK, this needs no FB.Init beforehand and shows no share dialog.
        /// </summary>
        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            Shared.Add(contentURL);
            string id = "post_" + (++posts);
            Console.Error.WriteLine("[FB] ShareLink " + contentURL + " posted as " + id);
            if (callback != null)
                callback(new ShareResult { ResultDictionary = new Dictionary<string, object> { { "posted", true }, { "id", id } } });
        }
    }
}
