/*
 * Owner-drawn flat button that shows a 16x16 bitmap centred on a fill that changes with the mouse.
 * The mouse handlers set btnState and repaint at once, and OnPaint picks one of four looks:
 * disabled draws the icon as a grey silhouette, idle draws it plain on the tool background,
 * pressed adds a stronger highlight fill and an outline, and hover draws a shadow silhouette with
 * the icon raised one pixel up and left. Brushes and colours are built once for the type from
 * system colours.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ComponentModel.Design;

namespace TormeVia.Tools
{	
	/// <summary>
	/// This button has a flat ufo-like style and a bitmap image instead of a text.
	/// </summary>
	/// <remarks>
	/// This button has a flat ufo-like style and a bitmap image to display on the surface.
	/// The style has NO system style as a fallback.
	/// </remarks>
	[ComVisible(false)]
	public class FlatIcoButton : System.Windows.Forms.Control
	{
        /// <summary>
        /// Shared drawing tools, built once in the static constructor from the system colours
        /// current at that time.
        /// </summary>
        static private Brush brToolBack;
        static private Brush brTopSelBack;
        static private Brush brSelBack;
        static private Pen pnBtnOutline;
        static private Color clrIconShadow;

        /// <summary>
        /// Current look: None, MouseOver or MouseDown, changed only by the mouse handlers.
        /// </summary>
        private ButtonState btnState;
        /// <summary>
        /// Icon drawn at 16x16; when null only the background and outline are drawn.
        /// </summary>
        private System.Drawing.Bitmap imgBitmap;

        static FlatIcoButton()
        {
            // The hover fill is Highlight moved 70% toward white, the icon shadow is that colour
            // moved 75% toward black, and the pressed fill uses only 40% white, so it stays closer
            // to Highlight.
            clrIconShadow = MixColors(Color.Black, MixColors(SystemColors.Highlight, Color.White, 70), 75);
            brSelBack = new SolidBrush(MixColors(SystemColors.Highlight, Color.White, 70));
            brTopSelBack = new SolidBrush(MixColors(SystemColors.Highlight, Color.White, 40));
            brToolBack = new SolidBrush(MixColors(SystemColors.Control, Color.White, 15));
            pnBtnOutline = new Pen(SystemColors.Highlight);
        }

        /// <summary>
        /// Moves each channel of cl1 toward cl2 by fOpacity percent and truncates, e.g. R 0 toward
        /// 255 at 70 gives 0 + 255 / 100 * 70 = 178.5, so 178; alpha is always 255.
        /// </summary>
        internal static Color MixColors(Color cl1, Color cl2, float fOpacity)
        {
            return Color.FromArgb
                ((int)(cl1.R + (cl2.R - cl1.R) / 100.0 * fOpacity),
                (int)(cl1.G + (cl2.G - cl1.G) / 100.0 * fOpacity),
                (int)(cl1.B + (cl2.B - cl1.B) / 100.0 * fOpacity));
        }

        public FlatIcoButton()
        {
            TabStop = false;
            // ResizeRedraw repaints the whole control on resize so the centred icon follows the
            // new size, and double clicks do not raise DoubleClick.
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.StandardClick, true);
            SetStyle(ControlStyles.StandardDoubleClick, false);
            btnState = ButtonState.None;
            imgBitmap = null;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (!Enabled)
            {
                e.Graphics.FillRectangle(brToolBack, 0, 0, Width, Height);
                if (imgBitmap != null)
                {
                    Bitmap bmp = new Bitmap(imgBitmap);
                    // Every non-transparent pixel of a copy is recoloured, leaving only the icon's
                    // shape; the loops read the top-left 16x16 pixels, so the bitmap must be at
                    // least that big.
                    for (int i = 0; i < 16; i++)
                    {
                        for (int j = 0; j < 16; j++)
                        {
                            if (bmp.GetPixel(i, j).A != 0)
                                bmp.SetPixel(i, j, SystemColors.ControlDark);
                        }
                    }
                    // The icon is centred by integer halving, e.g. a width of 23 gives (23 - 16) /
                    // 2 = 3.
                    e.Graphics.DrawImage(bmp, (Width - 16) / 2, (Height - 16) / 2, 16, 16);
                    bmp.Dispose();
                }
            }
            else if (btnState == ButtonState.None)
            {
                e.Graphics.FillRectangle(brToolBack, 0, 0, Width, Height);
                if (imgBitmap != null)
                    e.Graphics.DrawImage(imgBitmap, (Width - 16) / 2, (Height - 16) / 2, 16, 16);
            }
            else
            {
                if (btnState == ButtonState.MouseDown) 
                {
                    e.Graphics.FillRectangle(brTopSelBack, 0, 0, Width, Height);
                    if (imgBitmap != null)
                        e.Graphics.DrawImage(imgBitmap, (Width - 16) / 2, (Height - 16) / 2, 16, 16);
                    // The outline ends at Width - 1 and Height - 1 so its right and bottom edges
                    // fall inside the control.
                    e.Graphics.DrawRectangle(pnBtnOutline, 0, 0, Width - 1, Height - 1);
                }
                else
                {
                    e.Graphics.FillRectangle(brSelBack, 0, 0, Width, Height);
                    if (imgBitmap != null)
                    {
                        Bitmap bmp = new Bitmap(imgBitmap);
                        for (int i = 0; i < 16; i++)
                        {
                            for (int j = 0; j < 16; j++)
                            {
                                if (bmp.GetPixel(i, j).A != 0)
                                    bmp.SetPixel(i, j, clrIconShadow);
                            }
                        }
                        // The shadow sits at the centre and the real icon one pixel up and left
                        // over it, which gives the raised look.
                        e.Graphics.DrawImage(bmp, (Width - 16) / 2, (Height - 16) / 2, 16, 16);
                        e.Graphics.DrawImage(imgBitmap, (Width - 16) / 2 - 1, (Height - 16) / 2 - 1, 16, 16);
                        bmp.Dispose();
                    }
                    e.Graphics.DrawRectangle(pnBtnOutline, 0, 0, Width - 1, Height - 1);
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // btnState changes before the repaint because OnPaint reads it.
            btnState = ButtonState.MouseDown;
            // Repaints right away on a new Graphics, released afterwards, instead of waiting for a
            // paint message. OnPaint only uses e.Graphics, so the empty rectangle does not matter.
            using (Graphics g = CreateGraphics())
                OnPaint(new PaintEventArgs(g, new Rectangle(0, 0, 0, 0)));
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            btnState = ButtonState.MouseOver;
            using (Graphics g = CreateGraphics())
                OnPaint(new PaintEventArgs(g, new Rectangle(0, 0, 0, 0)));
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            btnState = ButtonState.None;
            using (Graphics g = CreateGraphics())
                OnPaint(new PaintEventArgs(g, new Rectangle(0, 0, 0, 0)));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // A release only counts if the press started on this button. A release outside the
            // bounds keeps the pressed look until MouseLeave resets it.
            base.OnMouseUp(e);
            if (btnState != ButtonState.MouseDown) return; 
            if (e.X >= 0 && e.Y >= 0 && e.X < Width && e.Y < Height)
            {
                btnState = ButtonState.MouseOver;
                using (Graphics g = CreateGraphics())
                    OnPaint(new PaintEventArgs(g, new Rectangle(0, 0, 0, 0)));
            }
        }

        /// <summary>
        /// Setting the image repaints the control at once through CreateGraphics.
        /// </summary>
        public System.Drawing.Bitmap Image
        {
            get
            {
                return imgBitmap;
            }
            set
            {
                imgBitmap = value;
                using (Graphics g = CreateGraphics())
                    OnPaint(new PaintEventArgs(g, new Rectangle(0, 0, 0, 0)));
            }
        }
	}
}
