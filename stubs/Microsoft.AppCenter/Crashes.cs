// Stand-in for Microsoft.AppCenter.Crashes (the App Center crash-reporting service). The service
// is not rebuilt: a tracked error is written to the trace listeners of this process only.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            if (exception == null) return;
            string props = properties == null ? string.Empty : string.Join(", ", properties.Select(p => p.Key + "=" + p.Value));
            Trace.TraceError("{0} {1}", exception, props);
        }
    }
}
