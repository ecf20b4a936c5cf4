namespace Pridabex.Windows.Localization {
    /// <summary>
    ///   Culture of the view texts; Startup sets it to the thread's culture.
    /// </summary>
    internal class ViewResources {
        
        internal static global::System.Globalization.CultureInfo Culture { get; set; }
    }
}
