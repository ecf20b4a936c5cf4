/*
 * Holds an image as raw bytes together with a title.
 */
namespace Pridabex.Windows
{
    public class GoogleImage
    {
        public string Title { get; set; }
        public byte[] Foto { get; set; }
    }
}
