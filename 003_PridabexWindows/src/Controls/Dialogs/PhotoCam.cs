// Stand-in for the webcam preview of the photo control: no camera is driven here, so a preview
// never starts and PreviewVideo reports false. Photos come from files or the image search.
using System.Drawing;
using System.Windows.Controls;

namespace Pridabex.Windows.Controls.Dialogs
{
    public class PhotoCam : Control
    {
        public bool PreviewVideo()
        {
            return false;
        }

        public void StopPreviewWindow()
        {
        }

        public Bitmap CaptureImage()
        {
            return null;
        }
    }
}
