/*
 * Draws red detection markers onto an image in place and hands back that same image. AddRectangle
 * and AddCaption each return the frame, so calls can be chained. AddCaption places its label
 * relative to the last rectangle added, so call AddRectangle first.
 */
using Rallano.IDS.Models;
using System.Drawing;

namespace Rallano.IDS.AlarmManagement
{
    class DetectionFrame
    {
        private Image _image;
        /// <summary>
        /// Last rectangle given to AddRectangle. If no rectangle was added, it stays empty at
        /// (0,0), so a caption lands in the top-left corner.
        /// </summary>
        private Rectangle _prevRect;

        public DetectionFrame(Image image)
        {
            _image = image;
        }

        public DetectionFrame AddRectangle(Rectangle rect)
        {
            _prevRect = rect;
            // Draws on _image itself with a 3-pixel red pen, so the caller's Image object is
            // changed.
            using (Graphics graphics = Graphics.FromImage(_image))
            {
                Color color = Color.FromArgb(255, Color.Red);
                using (SolidBrush solidBrush = new SolidBrush(color))
                using (Pen pen = new Pen(solidBrush, 3))
                    graphics.DrawRectangle(pen, rect);
            }

            return this;
        }

        public DetectionFrame AddCaption(string caption)
        {
            using (Graphics graphics = Graphics.FromImage(_image))
            {
                int captionHeight = 65;
                // Width is estimated at 30 px per character, so a 10-character caption gets a 300
                // px box whatever the real text width.
                int captionWidth = caption.Length * 30;
                int captionX = _prevRect.X;
                // The 65 px box sits 4 px above the rectangle when it fits. At Y=100 it starts at
                // 100-65-4=31. At Y=50 the result would be -19, so it starts at 50 and covers the
                // rectangle's top edge.
                int captionY = _prevRect.Y - captionHeight - 4 > 0 ? _prevRect.Y - captionHeight - 4 : _prevRect.Y;
                Rectangle captionRect = new Rectangle(captionX, captionY, captionWidth, captionHeight);
                using (SolidBrush solidBrush = new SolidBrush(Color.FromArgb(255, Color.Red)))
                using (Font font = new Font("Tahoma", 25))
                {
                    graphics.FillRectangles(solidBrush, new RectangleF[] { captionRect });
                    graphics.DrawString(caption, font, Brushes.Black, captionRect);
                }
            }

            return this;
        }

        public Image GetImage()
        {
            return _image;
        }

        public void SaveImage(string path)
        {
            _image.Save(path);
        }
    }
}
