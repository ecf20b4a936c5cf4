using System;
using System.IO;
using System.Net;
using System.Reactive.Linq;

namespace Pridabex.Windows.ViewModel
{
    /// <summary>
    /// Web requests as observables: nothing is requested until a subscriber comes, the response
    /// arrives off the UI thread, and disposing the subscription drops it.
    /// </summary>
    public static class ObservableWebRequest
    {
        public static IObservable<WebResponse> CreateDeferred(string uri)
        {
            return CreateDeferred(new Uri(uri));
        }

        public static IObservable<WebResponse> CreateDeferred(Uri uri)
        {
            return Observable.Defer(() => Observable.FromAsync(() => WebRequest.Create(uri).GetResponseAsync()));
        }

        /// <summary>
        /// The whole body of the response, which is then closed.
        /// </summary>
        public static MemoryStream ReadResponseToMemoryStream(this WebResponse response)
        {
            using (response)
            using (Stream stream = response.GetResponseStream())
            {
                var memory = new MemoryStream();
                stream.CopyTo(memory);
                memory.Position = 0;
                return memory;
            }
        }
    }
}
