using System;
using System.Drawing;
using System.Windows.Forms;

namespace PictureViewer
{
    /// <summary>
    /// Shows one image, either at full size with scroll bars when it is larger than the control
    /// (Scrollable), or fitted to the control keeping its aspect ratio (RatioStretch).
    /// </summary>
    public class Viewer : ScrollableControl
    {
        private Image image = null;
        private SizeMode sizeMode = SizeMode.Scrollable;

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

        public SizeMode ImageSizeMode
        {
            get { return sizeMode; }
            set
            {
                sizeMode = value;
                UpdateScrollSize();
                Invalidate();
            }
        }

        private void UpdateScrollSize()
        {
            // The scroll bars appear exactly when the image at full size is larger than the
            // client area.
            AutoScrollMinSize = (image != null && sizeMode == SizeMode.Scrollable) ? image.Size : Size.Empty;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (image == null)
                return;

            if (sizeMode == SizeMode.Scrollable)
            {
                e.Graphics.DrawImage(image, AutoScrollPosition.X, AutoScrollPosition.Y, image.Width, image.Height);
            }
            else
            {
                Rectangle area = ClientRectangle;
                float scale = Math.Min((float)area.Width / image.Width, (float)area.Height / image.Height);
                int w = (int)(image.Width * scale);
                int h = (int)(image.Height * scale);
                e.Graphics.DrawImage(image, area.Left + (area.Width - w) / 2, area.Top + (area.Height - h) / 2, w, h);
            }
        }
    }
}
