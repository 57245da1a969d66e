using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Drawing.Text;

namespace ObdaLin
{
    /// <summary>
    /// Lays out Letter-size report pages as 2550 × 3300 pixel metafiles and keeps one drawing
    /// cursor, Y, which only moves down the body. StartReport must be called before any Add method,
    /// because they all draw through gfx, and EndReport must be called last.
    /// </summary>
    public class ReportMaker
    {
        /// <summary>
        /// Paper size in a single page of our report. Currently supporting only 8.5" × 11" (Letter size) paper
        /// </summary>
        private Rectangle Paper = new Rectangle(0, 0, 2550, 3300);

        /// <summary>
        /// our drawable page is <c>Paper</c> less the margins
        /// <para>Width        = <c>Paper.Width - MARGIN_LEFT - MARGIN_RIGHT</c></para>
        /// <para>Height       = <c>Paper.Height - MARGIN_TOP - MARGIN_BOTTOM</c></para>
        /// </summary>
        private Rectangle Page = new Rectangle(MARGIN_LEFT, MARGIN_TOP, 0, 0);


        /// <summary>
        /// Our usable page has a header, body, and footer
        /// </summary>
        private Rectangle Header = new Rectangle(MARGIN_LEFT,MARGIN_TOP,0,0);
        
        
        /// <summary>
        /// Our usable page has a header, body, and footer
        /// </summary>
        private Rectangle Body = new Rectangle(MARGIN_LEFT,0,0,0);
        
        
        /// <summary>
        /// Our usable page has a header, body, and footer
        /// </summary>
        private Rectangle Footer = new Rectangle(MARGIN_LEFT,0,0,0);
        
        
        /// <summary>
        /// The list of pages in our report
        /// </summary>
        private List<Metafile> _pages = new List<Metafile>();
        private Metafile currentpage = null;
        private Control gchdc = null;
        /// <summary>
        /// Draws on the newest page only. It is replaced on every page break and disposed by
        /// EndReport.
        /// </summary>
        private Graphics gfx = null;
        /// <summary>
        /// The body's write position in page pixels. It starts at Body.Top (225) and must stay
        /// below Body.Bottom (3075) or a new page is started.
        /// </summary>
        private float Y = 0;
        public string header1 = "";
        public string header2 = "";


        /// <summary>
        /// The four 75-pixel margins are a quarter inch at the 300 per inch that the Paper size
        /// implies.
        /// </summary>
        private const int MARGIN_LEFT = 75;
        private const int MARGIN_RIGHT = 75;
        private const int MARGIN_TOP = 75;
        private const int MARGIN_BOTTOM = 75;

        /// <summary>
        /// These bit flags can be combined. BORDER_ALL is the OR of the four edges and the grid.
        /// </summary>
        public const uint BORDER_TOP    = 0x0001;
        public const uint BORDER_BOTTOM = 0x0002;
        public const uint BORDER_LEFT   = 0x0004;
        public const uint BORDER_RIGHT  = 0x0008;
        public const uint BORDER_GRID   = 0x0010;
        public const uint BORDER_ALL    = 0x001f;

        public ReportMaker(Control ct)
        {
            gchdc = ct;
            // Page is 2400 × 3150 at (75, 75). The header covers Y 75 to 225, the footer Y 3075 to
            // 3225, and the body 225 to 3075, which is 2850 high.
            Page.Width = Paper.Width - MARGIN_LEFT - MARGIN_RIGHT;
            Page.Height = Paper.Height - MARGIN_TOP - MARGIN_BOTTOM;
            Header.Y = Page.Top;
            Header.Height = 150; // set the Header dimensions
            Header.Width = Page.Width;
            Footer.Height = 150; // set the Footer dimensions
            Footer.Width = Page.Width;
            Footer.Y = Page.Bottom - Footer.Height;
            Body.Y = Header.Bottom;
            Body.Height = Footer.Top - Header.Bottom;
            Body.Width = Page.Width;
        }

        private Metafile NewPage()
        {
           // create an emf file with MetafileFrameUnit.Pixel units
           // this way we can specify the dimensions of our emf in pixel units
           Metafile mf;
           // The control's screen DC only serves as the reference device for the metafile. It is
           // released at once, so the metafile keeps the Paper frame in pixels.
           Graphics gfx = gchdc.CreateGraphics();
           IntPtr hdc = gfx.GetHdc();
           mf = new Metafile(hdc, Paper, MetafileFrameUnit.Pixel);
           gfx.ReleaseHdc(hdc);
           gfx.Dispose();
           return mf;
        }

        /* Start a new blank page and put it in drawing mode */
        private void AddNewPage()
        {
            // Disposing the previous Graphics ends recording of the previous page, so nothing else
            // can be drawn on it.
            if (gfx != null) gfx.Dispose();
            currentpage = NewPage();
            Y = Body.Top;
            _pages.Add(currentpage);
            gfx = Graphics.FromImage(currentpage);
            gfx.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // The header is drawn on every page as soon as the page exists, and the header strings
            // are read at that moment. Changing header1 or header2 affects later pages only.
            DrawHeader();
        }
        /* Start a new report */
        public void StartReport()
        {
            // Pages left from an earlier report that was not ended are disposed, after the drawing
            // on its last page is closed.
            if (gfx != null) gfx.Dispose();
            foreach (Metafile mf in _pages) mf.Dispose();
            _pages.Clear();
            AddNewPage();
        }

        /* Take the report pages and add the footer to each page */
        public List<Metafile> EndReport(DateTime dt)
        {
            // The footer needs the total page count, so it can only be drawn here. Each recorded
            // page is replayed into a fresh metafile with the footer added on top. After the loop,
            // _pages is empty and every source page is disposed. The caller owns and disposes the
            // returned list.
            List<Metafile> epages = new List<Metafile>();
            int cnt = _pages.Count;
            // This closes recording of the last page before it is replayed.
            if (gfx != null) gfx.Dispose();
            Graphics gchgfx = gchdc.CreateGraphics();
            IntPtr hdc = gchgfx.GetHdc();
            for (int n = 0; n < cnt; ++n)
            {
                Metafile rpage = new Metafile(hdc, Paper, MetafileFrameUnit.Pixel);
                epages.Add(rpage);
                // Pages are taken from the front so they keep their order. For example, with 3
                // pages the footers read "Page 1 of 3" up to "Page 3 of 3".
                currentpage = _pages[0];
                _pages.RemoveAt(0);
                gfx = Graphics.FromImage(rpage);
                gfx.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                gfx.DrawImage(currentpage,0,0);
                DrawFooter(n+1, cnt, dt);
                currentpage.Dispose();
                gfx.Dispose();
            }
            gchgfx.ReleaseHdc(hdc);
            gchgfx.Dispose();
            return epages;
        }
        /* Start a new page, clean slate */
        public void AddPageBreak()
        {
            AddNewPage();
        }

        /* draw a line of one string, centered, width of body */
        /* The report body shrinks by the requested height */
        public void AddTextCenter(string text, Font font, Brush brush)
        {
            /* Measure the requeste text string */
            SizeF size = gfx.MeasureString(text, font, new SizeF(Body.Width,font.Height), new StringFormat(StringFormatFlags.NoWrap));
            /* construct a RecTangle to set the size and location of the string */
            RectangleF rtangle = new RectangleF(Body.Left, Y, size.Width, size.Height);
            // A line that would cross the body bottom moves to a new page.
            if (rtangle.Bottom > Body.Bottom)
            {
                AddNewPage();
                rtangle.Y = Y;
            }
            
            /* if the string is smaller than the body, center it horizontally */
            if (size.Width < Body.Width) { rtangle.X += (Body.Width - size.Width) / 2; }
            /* draw the line */
            gfx.DrawString(text, font, brush, rtangle, new StringFormat(StringFormatFlags.NoWrap));
            /* advance Y to the next */
            Y += size.Height;
        }

        /// <summary>
        /// Draws a key column and a wrapped value column side by side at X from the body's left
        /// edge. The block is kept whole: if its taller column would reach Body.Bottom, a new page
        /// is started and both columns are measured again against the new room. A block taller
        /// than the body is drawn from the top of a page and cut off at Body.Bottom.
        /// </summary>
        public void AddText(string textkey, string textvalue, Font font, Brush brush, Pen pen, float X, float Wkey, float Wvalue)
        {
            RectangleF rtangleK, rtangleV;
            float maxY = 0;
            for (;;)
            {
                // The height limit is the space left on the page, so text taller than that is cut
                // off by the measurement.
                SizeF sizeK = gfx.MeasureString(textkey, font, new SizeF(Wkey, Body.Bottom - Y), new StringFormat(0));
                rtangleK = new RectangleF(X + Body.Left, Y, sizeK.Width, sizeK.Height);
                SizeF sizeV = gfx.MeasureString(textvalue, font, new SizeF(Wvalue, Body.Bottom - Y), new StringFormat(0));
                rtangleV = new RectangleF(rtangleK.Left + Wkey, Y, sizeV.Width, sizeV.Height);
                // Y advances by the taller of the two columns, so the next line starts below both.
                maxY = Math.Max(rtangleK.Height, rtangleV.Height);
                if (maxY + Y >= Body.Bottom && Y > Body.Top) AddNewPage();
                else break;
            }
            gfx.DrawString(textkey, font, brush, rtangleK, new StringFormat(0));
            gfx.DrawString(textvalue, font, brush, rtangleV, new StringFormat(0));
            Y += maxY;
        }

        /* draw a line of one string, width of body */
        /* The report body shrinks by the requested height */
        public void AddText(string text, Font font, Brush brush, float X, float W)
        {
            /* Measure the requeste text string */
            SizeF size = gfx.MeasureString(text, font, (int)Math.Ceiling(W), new StringFormat(0));
            /* construct a RecTangle to set the size and location of the string */
            RectangleF rtangle = new RectangleF(X + Body.Left, Y, size.Width, size.Height);
            // Text that would cross the body bottom moves to a new page, and the same measured
            // size is reused there.
            if (rtangle.Bottom > Body.Bottom)
            {
                AddNewPage();
                rtangle.Y = Y;
            }

            /* draw the line */
            gfx.DrawString(text, font, brush, rtangle, new StringFormat(0));
            /* advance Y to the next */
            Y += size.Height;
        }

        public void AddSpace(float height)
        {
            // A gap that reaches the body bottom starts a new page and is not carried over, so Y
            // restarts at Body.Top.
            Y += height;
            if (Y >= Body.Bottom) AddNewPage();
        }
        public void AddLine(float X, float length, Pen pen)
        {
            gfx.DrawLine(pen, X, Y, X + length, Y);
            // Y moves down by the pen width, so a 3-pixel rule takes 3 pixels of body height.
            Y += pen.Width;
            if (Y >= Body.Bottom) AddNewPage();
        }

        /// <summary>
        /// Lays out a document's CSV lines, as both summary reports do: a line without a comma is
        /// a section title over a rule, any other line a key and its values, joined by
        /// join(section) (sections count from 1).
        /// </summary>
        public void AddSections(string csv, Font titleFont, Font textFont, Pen linePen, Func<int, string> join)
        {
            int section = 0;
            foreach (string line in csv.Split('\n'))
            {
                if (line == "")
                    continue;
                string[] fields = line.Split(',');
                if (fields.Length == 1)
                {
                    if (section++ > 0)
                        AddSpace(60);
                    AddText(line, titleFont, Brushes.Black, 0, 2400);
                    AddLine(MARGIN_LEFT, 2400, linePen);
                    AddSpace(20);
                    continue;
                }
                AddText(fields[0], string.Join(join(section), fields, 1, fields.Length - 1), textFont, Brushes.Black, null, 50, 750, 1600);
            }
        }
        
        /// <summary>
        /// data is read row by row, cols.Length cells per row, with column widths taken in order.
        /// For example, 3 columns and 7 strings give rows of 3, 3 and 1. The heading row in cols
        /// and every data row are kept whole on one page, cut to the body if taller. When a row does
        /// not fit, the frame drawn so far is closed and the row is drawn again on a new page.
        /// </summary>
        public void AddTable(string[] cols, float[] colwidth, Font font, Pen pen, Brush brush, int[] justify, string[] data, float linespace, uint borders)
        {
            RectangleF[] rects = new RectangleF[colwidth.Length];
            int n;
            RectangleF tablerect = new RectangleF(Body.Left, Y, 0, 0);
            float rheight = 0;
            // Columns that have no justify entry are centred. The array is resized locally, so the
            // caller's array is not changed.
            if (colwidth.Length > justify.Length)
            {
                n = justify.Length;
                Array.Resize<int>(ref justify, colwidth.Length);
                for (; n < justify.Length; ++n) justify[n] = TXT_JUSTIFY_CENTER;
            }

            /* setup the table with rectangles based on the supplied goemetry & height constraints */
            rects[0].X = Body.Left;
            for (n = 0; n < colwidth.Length; ++n)
            {
                if (n > 0) rects[n].X = rects[n - 1].X + rects[n - 1].Width;
                rects[n].Y = Y;
                rects[n].Width = colwidth[n];
                rects[n].Height = font.Height;
                tablerect.Width += colwidth[n];
            }
            /* draw the table heading, start a new page if necessary */
            if (cols.Length > 0)
            {
                do
                {
                    // A negative return means nothing was drawn because the row does not fit. The
                    // rows are positioned again at the new page's Y and drawing is retried.
                    rheight = DrawTextTangleRow(font, brush, rects, justify, cols, Body.Bottom - Y);
                    if (rheight < 0)  /* not enough room on this page */
                    {
                        AddNewPage();
                        tablerect.Height = 0;
                        tablerect.Y = Y;
                        for (n = 0; n < colwidth.Length; ++n) rects[n].Y = Y;
                    }
                } while (rheight < 0);
                for (n = 0; n < colwidth.Length; ++n) rects[n].Offset(0, rheight + linespace);
                Y += rheight + linespace;
                tablerect.Height += (rheight + linespace);
            }
            /* draw the data */
            rheight = 0;
            string[] rowstr = new string[rects.Length];
            for (int m, i = 0; i < data.Length; )
            {
                // The final short row copies only the strings that remain, and DrawTextTangleRow
                // draws just that many cells.
                if (data.Length - i < rects.Length) Array.Resize(ref rowstr, data.Length - i);
                for (m = 0; m < rowstr.Length; ++m) rowstr[m] = data[i + m];
                rheight = DrawTextTangleRow(font, brush, rects, justify, rowstr, Body.Bottom - Y);
                if (rheight < 0)  /* not enough room on this page */
                {
                    // Before a page break, the outer frame and column dividers are drawn for the
                    // part of the table already on this page.
                    if (pen != null)
                    {
                        DrawRectangleF(pen, tablerect);
                        for (n = 1; n < colwidth.Length; ++n) gfx.DrawLine(pen, rects[n].Left, tablerect.Top, rects[n].Left, tablerect.Bottom);
                    }
                    AddNewPage();
                    tablerect.Height = 0;
                    tablerect.Y = Y;
                    for (n = 0; n < colwidth.Length; ++n) rects[n].Y = Body.Top;
                }
                else
                {
                    for (n = 0; n < colwidth.Length; ++n) rects[n].Offset(0, rheight + linespace);
                    // A horizontal rule separates this row from the next one.
                    if (pen != null) gfx.DrawLine(pen, tablerect.Left, Y, tablerect.Right, Y);
                    Y += (rheight + linespace);
                    tablerect.Height += (rheight + linespace);
                    i += rects.Length;
                }
            }
            if (pen != null)
            {
                DrawRectangleF(pen, tablerect);
                for (n = 1; n < colwidth.Length; ++n) gfx.DrawLine(pen, rects[n].Left, tablerect.Top, rects[n].Left, tablerect.Bottom);
            }
        }
        const int TXT_JUSTIFY_LEFT = -1;
        const int TXT_JUSTIFY_CENTER = 0;
        const int TXT_JUSTIFY_RIGHT = 1;

        /// <summary>
        /// Measures text wrapped to rect.Width and returns the height used. Centring moves the text
        /// within rect in both directions.
        /// </summary>
        private float DrawTextTangle(Pen pen,Font font, Brush brush, RectangleF rect, int justify, string text)
        {
            SizeF size = gfx.MeasureString(text, font, (int)rect.Width, new StringFormat(0));
            RectangleF strRect = new RectangleF(rect.Location, size);
            switch (justify)
            {
                case TXT_JUSTIFY_LEFT:
                    break;
                case TXT_JUSTIFY_CENTER:
                    if (size.Width < rect.Width) strRect.X += (rect.Width - size.Width) / 2;
                    if (size.Height < rect.Height) strRect.Y += (rect.Height - size.Height) / 2;
                    break;
                case TXT_JUSTIFY_RIGHT:
                    if (size.Width < rect.Width) strRect.X += rect.Width - size.Width;
                    break;
            }
            gfx.DrawString(text, font, brush, strRect, new StringFormat(0));
            return strRect.Height;
        }
        /// <summary>
        /// Returns the height of the tallest cell, or minus that height without drawing anything if
        /// it exceeds maxhgt. Cells are measured first so that every cell of a row is centred
        /// against the same row height. A cell taller than the body is cut to the body's height, so
        /// it fits on a new page.
        /// </summary>
        private float DrawTextTangleRow(Font font, Brush brush, RectangleF[] rect, int[] justify, string[] text, float maxhgt)
        {
            // Only as many cells as there are texts are drawn, so a short row leaves its trailing
            // columns empty.
            SizeF[] size = new SizeF[Math.Min(rect.Length, text.Length)];
            int n;
            float rowhgt=0;
            for (n = 0; n < Math.Min(rect.Length, text.Length); ++n)
            {
                size[n] = gfx.MeasureString(text[n], font, (int)rect[n].Width, new StringFormat(0));
                if (size[n].Height > Body.Height) size[n].Height = Body.Height;
                if (size[n].Height > rowhgt) rowhgt = size[n].Height;
            }
            if (rowhgt > maxhgt) return -rowhgt;
            for (n = 0; n < size.Length; ++n)
			{
                RectangleF strRect = new RectangleF(rect[n].Location, size[n]);
                switch (justify[n])
                {
                    case TXT_JUSTIFY_LEFT:
                        break;
                    case TXT_JUSTIFY_CENTER:
                        if (size[n].Width < rect[n].Width) strRect.X += (rect[n].Width - size[n].Width) / 2;
                        if (size[n].Height < rowhgt) strRect.Y += (rowhgt - size[n].Height) / 2;
                        break;
                    case TXT_JUSTIFY_RIGHT:
                        if (size[n].Width < rect[n].Width) strRect.X += rect[n].Width - size[n].Width;
                        break;
                }
                gfx.DrawString(text[n], font, brush, strRect, new StringFormat(0));
            }
            return rowhgt;
        }

        /* Add an Image to the report body shrinks by the requested height */
        #region TESTING OVERLOADED METHODS
        /* use the native width & height of the image 
         * clips images that are too big for the report body
         * starts a new page if necessary */
        public void AddImage(Image img)
        { AddImage(img, img.Width, img.Height); }
        public void AddImage(Image img, float width, float height)
        {
            Rectangle pdest = new Rectangle();
            pdest.Height = (int)height;
            // An image larger than the body is clipped rather than scaled, down to at most 2400 ×
            // 2850.
            if (height > Body.Height) { pdest.Height = Body.Height; }   // add some clipping height for sanity
            pdest.Width = (int)width;
            if (width > Body.Width) { pdest.Width = Body.Width; }        // add some clipping width for sanity
            // The page-break test uses the height requested, not the clipped height, so an image
            // taller than the body always starts a new page.
            if ((Y + height) > Body.Bottom) { AddNewPage(); }
            pdest.Y = (int)Y;
            pdest.X = Body.Left + ((Body.Width - pdest.Width) / 2);
            gfx.DrawImageUnscaledAndClipped(img, pdest);
            Y += pdest.Height;                               // Y is now under the bottom of the image
        }
        #endregion
        /* Constructs a header on each page */
        private void DrawHeader()
        {
            // Both header lines use a 50-pixel font. They are centred across the header's width
            // and, as a pair, centred within its 150-pixel height.
            Font h1Font = new Font("Times", 50, FontStyle.Regular, GraphicsUnit.Pixel);
            // The first line does not wrap. The second can wrap to the header's width.
            SizeF s1 = gfx.MeasureString(header1, h1Font, Header.Size, new StringFormat(StringFormatFlags.NoWrap));
            RectangleF r1 = new RectangleF(Header.Location, s1);
            if (s1.Width < Header.Width) { r1.X += ((Header.Width - s1.Width) / 2); }
            SizeF s2 = gfx.MeasureString(header2, h1Font, Header.Size, new StringFormat(0));
            RectangleF r2 = new RectangleF(Header.Location, s2);
            if (s2.Width < Header.Width) { r2.X += ((Header.Width - s2.Width) / 2); }
            // Free space left after both lines. For example, two 57-pixel lines leave 36, so the
            // first line starts 18 pixels below Header.Top.
            float dy = Header.Height - (s1.Height + s2.Height);
            if (dy > 0) { r1.Y = Header.Top + (dy/2); }
            else { r1.Y = Header.Top; r2.Height = Header.Height - s1.Height; }
            r2.Y = r1.Bottom;
            gfx.DrawString(header1, h1Font, Brushes.Black, r1, new StringFormat(StringFormatFlags.NoWrap));
            gfx.DrawString(header2, h1Font, Brushes.Black, r2, new StringFormat(0));
            h1Font.Dispose();
        }

        /* Constructs a footer on each page */
        private void DrawFooter(int pagenumber, int pagetotal, DateTime dt)
        {
            PrivateFontCollection pfonts = new PrivateFontCollection();
            // The brand typeface is loaded from a font file in the application folder on every
            // footer. AddFontFile throws if that file is not present.
            string filepath = Application.StartupPath + "/7days.ttf";
            pfonts.AddFontFile(filepath);
            FontFamily f7days = new FontFamily("7 days", pfonts);
            Font pageFont = new Font("Palatino Linotype", 44, FontStyle.Regular, GraphicsUnit.Pixel);
            Font dormeliaFont = new Font(f7days, 32, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.Pixel);
            Font urlFont = new Font("Palatino Linotype", 28, FontStyle.Regular, GraphicsUnit.Pixel);
            Font quoteFont = new Font("Palatino Linotype", 44, FontStyle.Regular, GraphicsUnit.Pixel);
            Font timestampFont = new Font("Palatino Linotype", 44, FontStyle.Regular, GraphicsUnit.Pixel);
            string pgtxt = string.Format("Page {0} of {1}",pagenumber,pagetotal);
            string sensrtxt = "CONTOSO";
            string urltxt = "www.contoso.example";
            string quotetxt = "Instruments that make sense";
            // The date is printed exactly as given with "UTC" appended, so the caller must pass a
            // UTC time.
            string timestamp = dt.ToString("MM/dd/yyyy  HH:mm:ss UTC");
            SizeF s1 = gfx.MeasureString(pgtxt, pageFont, Footer.Width, new StringFormat(StringFormatFlags.NoWrap));
            SizeF s2 = gfx.MeasureString(quotetxt, quoteFont, Footer.Width, new StringFormat(StringFormatFlags.NoWrap));
            SizeF s3 = gfx.MeasureString(urltxt, urlFont, Footer.Width, new StringFormat(StringFormatFlags.NoWrap));
            SizeF s4 = gfx.MeasureString(sensrtxt, dormeliaFont, Footer.Width, new StringFormat(StringFormatFlags.NoWrap));
            SizeF s5 = gfx.MeasureString(timestamp, timestampFont, Footer.Width, new StringFormat(StringFormatFlags.NoWrap));
            RectangleF r2 = new RectangleF(Footer.Location, s2);
            // The quote is centred in the footer. The brand line sits one brand-font height above
            // it and the address one quote-font height below it.
            r2.X = Footer.Left + (Footer.Width - s2.Width) / 2;
            r2.Y = Footer.Top + (Footer.Height - s2.Height) / 2;
            RectangleF r4 = new RectangleF(Footer.Location, s4);
            r4.X = Footer.Left + (Footer.Width - s4.Width) / 2;
            // s4.Height: Mono cannot take the Height of a font from a file (FontFamilyNotFound), so no report was made.
            r4.Y = r2.Top - s4.Height;
            RectangleF r3 = new RectangleF(Footer.Location, s3);
            r3.X = Footer.Left + (Footer.Width - s3.Width) / 2;
            r3.Y = r2.Top + quoteFont.Height;
            RectangleF r5 = new RectangleF(Footer.Location, s5);
            // The timestamp is aligned to the left edge and the page count to the right edge, and
            // both are centred vertically in the footer.
            r5.X = Footer.Left;
            r5.Y = Footer.Top + (Footer.Height - s5.Height) / 2;
            RectangleF r1 = new RectangleF(Footer.Location, s1);
            r1.X = Footer.Right - s1.Width;
            r1.Y = Footer.Top + (Footer.Height - s1.Height) / 2;
            gfx.DrawString(pgtxt, pageFont, Brushes.Black, r1, new StringFormat(StringFormatFlags.NoWrap));
            gfx.DrawString(sensrtxt, dormeliaFont, Brushes.Black, r4, new StringFormat(StringFormatFlags.NoWrap));
            gfx.DrawString(urltxt, urlFont, Brushes.Black, r3, new StringFormat(StringFormatFlags.NoWrap));
            gfx.DrawString(quotetxt, quoteFont, Brushes.Black, r2, new StringFormat(StringFormatFlags.NoWrap));
            gfx.DrawString(timestamp, timestampFont, Brushes.Black, r5, new StringFormat(StringFormatFlags.NoWrap));
            pageFont.Dispose();
            dormeliaFont.Dispose();
            urlFont.Dispose();
            quoteFont.Dispose();
            timestampFont.Dispose();
            f7days.Dispose();
            pfonts.Dispose();
        }
        private void DrawRectangleF(Pen pen, System.Drawing.RectangleF rect)
        {
            gfx.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
        }
    }
}
