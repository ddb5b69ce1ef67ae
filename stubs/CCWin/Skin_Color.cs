// Stand-in for the CCWin WinForms skin library, which no package registry serves. It keeps the
// members the tool's designers and code use on top of the plain WinForms form; the skin drawing
// itself is reduced to a caption band in the two caption colours along the top of the form.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace CCWin
{
    public class Skin_Color : Form
    {
        private Color captionBackColorTop = Color.RoyalBlue;
        private Color captionBackColorBottom = Color.Cyan;

        public Color CaptionBackColorTop
        {
            get { return captionBackColorTop; }
            set { captionBackColorTop = value; Invalidate(); }
        }

        public Color CaptionBackColorBottom
        {
            get { return captionBackColorBottom; }
            set { captionBackColorBottom = value; Invalidate(); }
        }

        /// <summary>
        /// False keeps the user from resizing the form.
        /// </summary>
        public bool CanResize { get; set; } = true;

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle band = new Rectangle(0, 0, ClientSize.Width, 8);
            if (band.Width > 0)
            {
                using (LinearGradientBrush brush = new LinearGradientBrush(band, captionBackColorTop, captionBackColorBottom, LinearGradientMode.Vertical))
                {
                    e.Graphics.FillRectangle(brush, band);
                }
            }
        }
    }
}
