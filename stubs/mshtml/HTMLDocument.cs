// Stand-in for the mshtml interop library (the Windows HTML document engine): the document
// interfaces the print preview calls. The engine itself is not rebuilt; a document of the real
// engine does not take these interfaces.
namespace mshtml
{
    public interface IHTMLDocument2
    {
        void write(params object[] psarray);

        void close();

        string defaultCharset { get; set; }

        bool execCommand(string cmdID, bool showUI, object value);
    }

    public interface HTMLDocument : IHTMLDocument2
    {
    }
}
