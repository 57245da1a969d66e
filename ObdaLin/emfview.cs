/*
 * Shows a list of metafile pages stacked top to bottom, scaled to the panel's width, and scrolls
 * them with a vertical bar whose value counts unscaled document units. Paint and resize both call
 * SetScroll to recompute the scale and scroll range before anything uses them. Keys, the mouse
 * wheel and the bar all move the view through SetScrollBar, which clamps the value, and then
 * repaint the panel. DrawPage finds the pages in view from the scroll value and draws each with an
 * outline and a shadow, and PrintView sends the same list out one page per sheet.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Printing;

namespace ObdaLin
{
    public partial class emfview : UserControl
    {
        /// <summary>
        /// The bar cannot take focus, so arrow and page keys stay with the control and reach
        /// ProcessDialogKey.
        /// </summary>
        class VScrollBarNoKey : VScrollBar
        {
            public VScrollBarNoKey()
            {
                SetStyle(ControlStyles.Selectable, false);
            }
        }


        class ScrollPannel : UserControl
        {
            public ScrollPannel()
            {
                // The panel must be selectable so that MouseEnter can focus it and it receives
                // keys and wheel events.
                SetStyle(ControlStyles.Selectable, true);
                SetStyle(ControlStyles.UserPaint, true);
                SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                SetStyle(ControlStyles.ResizeRedraw, true);
            }

            /// <summary>
            /// Left empty because DrawPage clears to white itself, so no separate background pass
            /// flickers under the double buffer.
            /// </summary>
            protected override void OnPaintBackground(PaintEventArgs e)
            {
            }
        }


        public emfview()
        {
            InitializeComponent();
            pnlDoc.MouseWheel += pnlDoc_MouseWheel;
            // Pages are still empty here, so this only disables the bar.
            SetScroll();
        }


        /// <summary>
        /// Clamps the value into Minimum to Maximum minus LargeChange. For example, with Maximum
        /// 5000 and LargeChange 1200, a request for 4500 becomes 3800.
        /// </summary>
        private void SetScrollBar(int ns)
        {
            int topValue;

            if (ns < vScroll.Minimum)
                vScroll.Value = vScroll.Minimum;
            else
            {
                if (ns > (vScroll.Maximum - vScroll.LargeChange))
                {
                    topValue = vScroll.Maximum - vScroll.LargeChange;

                    if (topValue < vScroll.Minimum)
                        topValue = vScroll.Minimum;
                    vScroll.Value = topValue;
                }
                else
                    vScroll.Value = ns;
            }
        }
        private void pnlDoc_MouseWheel(object sender, MouseEventArgs e)
        {
            int NewValue = vScroll.Value;
            // Integer division makes one 120-unit notch move one SmallChange, and a positive delta
            // scrolls up. A partial delta under 120 moves nothing.
            NewValue -=  e.Delta/120 * vScroll.SmallChange;
            if (vScroll.Enabled == true)
            {
                SetScrollBar(NewValue);
                pnlDoc.Invalidate();
            }
        }

        private void vScroll_Scroll(object sender, ScrollEventArgs e)
        {
            pnlDoc.Invalidate();
        }

        private void emfview_Resize(object sender, EventArgs e)
        {
            SetScroll();
            // Re-clamps the current value, because the resize may have shrunk the range.
            SetScrollBar(vScroll.Value);
        }


        private void pnlDoc_Paint(object sender, PaintEventArgs e)
        {
            SetScroll();
            DrawPage(e.Graphics);
        }

        private void SetScroll()
        {
            // Pixels per document unit, with 8 pixels kept for the outline and shadow. For
            // example, a panel 858 wide gives 850/2550, about 0.333.
            ScaleRatio = ((float)(pnlDoc.Width - 8) / (float)DocWidth);

            if (pages.Count > 0)
            {
                // The stack's height in document units minus the panel's height in document units,
                // where each page takes DocHeight plus a 10-pixel gap (10/ScaleRatio units). At
                // ratio 0.333 with two pages: (3300+30)*2*0.333 is about 2220 px, and
                // (302-2220)/-0.333 is about 5754.
                int MaxV = (int)(((pnlDoc.Height - (int)((DocHeight + (10d / ScaleRatio)) * pages.Count * ScaleRatio)) / -ScaleRatio));

                // A negative result means every page fits, so the bar is disabled and the view
                // returns to the top.
                if (MaxV >= 0)
                {
                    vScroll.Enabled = true;

                    vScroll.Minimum = 0;
                    vScroll.LargeChange = (int)(pnlDoc.Height / ScaleRatio);
                    vScroll.SmallChange = DocHeight / 50;
                    // Adding LargeChange makes SetScrollBar's top limit come out at exactly MaxV.
                    vScroll.Maximum = MaxV + vScroll.LargeChange;
                }
                else
                {
                    vScroll.Enabled = false;
                    vScroll.Value = 0;
                }
            }
            else
            {
                // With no pages the bar is disabled, but its Value is left unchanged.
                vScroll.Enabled = false;
            }
            
        }

        public void DrawPage(Graphics gfx)
        {
            Rectangle SourceRectangle = new Rectangle();
            Rectangle DestinationRectangle = new Rectangle();

            if (pages.Count == 0)
                return;

            // Each page occupies a slot of DocHeight plus the gap. The first page is the slot
            // holding the scroll value, and the last is the slot under the panel's bottom edge,
            // capped at the final page.
            int FirstPage = (int)Math.Floor(vScroll.Value / ((float)DocHeight + (10f / ScaleRatio)));
            int LastPage = (int)Math.Floor((vScroll.Value + pnlDoc.Height / ScaleRatio) / ((float)DocHeight + (10f / ScaleRatio)));
            LastPage = Math.Min(LastPage, (pages.Count - 1));
            int PagesOnScreen = LastPage - FirstPage + 1;

            Pen ShadowPen = new Pen(Color.DimGray, 2);
            Point[] OutlineLocation = new Point[5];
            Point[] ShadowLocation = new Point[3];

            int StartY = 0;

            gfx.Clear(Color.White);

            int CurPage = FirstPage;

            while (CurPage < (FirstPage + PagesOnScreen))
            {
                gfx.ResetTransform();

                OutlineLocation[0].X = 0;
                // The first visible page starts above the panel by how far the scroll value
                // reaches into its slot. Later pages add StartY to that.
                OutlineLocation[0].Y = (int)Math.Round(-(vScroll.Value % (DocHeight + (int)Math.Round(10.0F / ScaleRatio))) * ScaleRatio) + StartY;

                OutlineLocation[1].X = (int)Math.Round((DocWidth * ScaleRatio));
                OutlineLocation[1].Y = OutlineLocation[0].Y;

                OutlineLocation[2].X = OutlineLocation[1].X;
                OutlineLocation[2].Y = (OutlineLocation[0].Y + (int)Math.Round((DocHeight * ScaleRatio)));

                OutlineLocation[3].X = 0;
                OutlineLocation[3].Y = OutlineLocation[2].Y;

                // The fifth point repeats the first to close the outline.
                OutlineLocation[4].X = 0;
                OutlineLocation[4].Y = OutlineLocation[0].Y;

                gfx.DrawLines(Pens.Black, OutlineLocation);

                // Draws a shadow offset 2 pixels along the right and bottom edges.
                ShadowLocation[0].X = OutlineLocation[1].X + 2;
                ShadowLocation[0].Y = OutlineLocation[1].Y + 2;

                ShadowLocation[1].X = OutlineLocation[2].X + 2;
                ShadowLocation[1].Y = OutlineLocation[2].Y + 2;

                ShadowLocation[2].X = OutlineLocation[3].X + 2;
                ShadowLocation[2].Y = OutlineLocation[3].Y + 2;

                gfx.DrawLines(ShadowPen, ShadowLocation);

                gfx.ScaleTransform(ScaleRatio, ScaleRatio);

                SourceRectangle.X = 0;
                SourceRectangle.Y = 0;
                SourceRectangle.Width = DocWidth;
                SourceRectangle.Height = DocHeight;

                DestinationRectangle.X = 0;
                // After the scale transform, coordinates are in document units, so the pixel Y is
                // divided back by the ratio.
                DestinationRectangle.Y = (int)Math.Round(OutlineLocation[0].Y / ScaleRatio);
                DestinationRectangle.Width = SourceRectangle.Width;
                DestinationRectangle.Height = SourceRectangle.Height;

                // Without the source rectangle: Mono cannot draw part of a Metafile (NotImplemented), so the Summary tab failed to paint.
                gfx.DrawImage(pages[CurPage], DestinationRectangle);


                // Move the start position down to the next page
                StartY += (int)(DocHeight * ScaleRatio) + 10;
                CurPage++;
            }
            ShadowPen.Dispose();
        }

        /// <summary>
        /// Prints the pages on the default printer, or shows them in a print preview; each page is
        /// a whole sheet with its own margins. Returns false when there is nothing to print or the
        /// printing fails (after a message).
        /// </summary>
        public bool PrintView(bool preview)
        {
            if (pages.Count == 0)
                return false;

            PrintDocument pd = new PrintDocument();
            int page = 0;
            // Resetting the counter here lets each new print run start again at the first page.
            pd.BeginPrint += delegate { page = 0; };
            pd.PrintPage += delegate(object sender, PrintPageEventArgs e)
            {
                // The graphics origin sits at the printer's hard margin.
                Rectangle r = e.PageBounds;
                r.Offset(-(int)e.PageSettings.HardMarginX, -(int)e.PageSettings.HardMarginY);
                e.Graphics.DrawImage(pages[page], r);
                page++;
                // Stops after the last metafile in pages.
                e.HasMorePages = page < pages.Count;
            };
            try
            {
                if (preview)
                {
                    using (PrintPreviewDialog dlg = new PrintPreviewDialog())
                    {
                        dlg.Document = pd;
                        dlg.ShowDialog(FindForm());
                    }
                }
                else
                    pd.Print();
            }
            catch (Exception ex)
            {
                MessagePopup.Show(null, string.Format("Could not print the report: {0}", ex.Message));
                return false;
            }
            finally
            {
                // Runs on every path, including the failed print that returns false.
                pd.Dispose();
            }
            return true;
        }

        private void pnlDoc_MouseEnter(object sender, EventArgs e)
        {
            // Focusing on hover lets the wheel and keys scroll the view without a click first.
            pnlDoc.Focus();
        }
    }
}
