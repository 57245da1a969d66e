using System;
using System.Drawing;
using System.Windows.Forms;

namespace PictureViewer
{
    /// <summary>
    /// Shows one image at full size, with scroll bars when it is larger than the control
    /// (Scrollable, the mode its caller selects).
    /// </summary>
    public class Viewer : ScrollableControl
    {
        private Image image = null;

        public Viewer()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        public Image Image
        {
            get { return image; }
            set
            {
                image = value;
                UpdateScrollSize();
                Invalidate();
            }
        }

        public SizeMode ImageSizeMode { get; set; }

        private void UpdateScrollSize()
        {
            // The scroll bars appear exactly when the image at full size is larger than the
            // client area.
            AutoScrollMinSize = image != null ? image.Size : Size.Empty;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (image == null)
                return;
            e.Graphics.DrawImage(image, AutoScrollPosition.X, AutoScrollPosition.Y, image.Width, image.Height);
        }
    }
}
