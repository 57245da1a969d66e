/*
 * Renders status information into a bitmap and shows it in the docked viewer, replacing whatever
 * image it held. Each UpdateStatus overload hands its input to the matching CreateBMP overload:
 * sectioned name/value items, per-line formatted items, or a single centered message. The two list
 * renderers work in two passes. They first measure every string through a throwaway 1x1 bitmap to
 * find column widths and total height, then allocate a bitmap of exactly that size and draw. Width
 * follows the viewer's client area, adjusted for the vertical scrollbar the new height will add or
 * remove, and grows past it when the content is wider.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;

namespace Valdevia
{
    public partial class StatusList : UserControl
    {
        public StatusList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// One measured row for the sectioned renderer: either a section header, whose Value stays
        /// empty, or a name/value pair. The font fields are never set here; drawing chooses the
        /// font from IsSectionHeader.
        /// </summary>
        private class TextItemPairs
        {
            public string Item = "";
            public string Value = "";
            public SizeF ItemSize = new SizeF(0, 0);
            public SizeF ValueSize = new SizeF(0, 0);
            public bool IsSectionHeader = true;
            public Font ItemFont = null;
            public Font ValueFont = null;
        }

        /// <summary>
        /// Input row for the sectioned overload. Items with equal section strings share one header,
        /// so an empty section string still produces its own blank header.
        /// </summary>
        public class infoitem
        {
            public string name = "";
            public string value = "";
            public string section = "";
        }

        public void Clear()
        {
            viewer1.Image = null;
        }

        /// <summary>
        /// The list is only read. The returned bitmap becomes the viewer's image.
        /// </summary>
        public void UpdateStatus(List<infoitem> dprop)
        {
            viewer1.Image = CreateBMP(dprop);
        }

        // Build a bitmap out of section headers, infoitem names, and
        // infoitem values. This is the NEW method of drawing with
        // sections, as opposed to the older, line method.
        private Bitmap CreateBMP(List<infoitem> dprop)
        {
            // Rows in drawing order, filled while measuring and replayed while drawing, so each
            // string is measured once.
            List<TextItemPairs> Txts = new List<TextItemPairs>();

            // Prep the temporary objects to use in the function.
            Font RegFont = new Font("Microsoft Sans Serif", 16, FontStyle.Bold,
                GraphicsUnit.Pixel);
            Font SmallFont = new Font("Microsoft Sans Serif", 16, FontStyle.Regular,
                GraphicsUnit.Pixel);
            // This bitmap exists only to obtain a Graphics for MeasureString. It is disposed
            // before the real bitmap is sized.
            Bitmap TempBMP = new Bitmap(1, 1);
            Graphics TempG = Graphics.FromImage(TempBMP);

            // Chunk the passed-in infoitems by section.
            Dictionary<string, List<infoitem>> Sections = new Dictionary<string, List<infoitem>>();
            if (dprop.Count > 0)
            {
                // Organize the incoming info items into sections.
                for (int i = 0; i < dprop.Count; i++)
                {
                    // Groups items by exact section string; items keep their input order within a
                    // section.
                    if (!Sections.ContainsKey(dprop[i].section))
                    {
                        Sections.Add(dprop[i].section, new List<infoitem>());
                    }
                    Sections[dprop[i].section].Add(dprop[i]);
                }
            }

            // Go through the sections, getting the size of the composite
            // parts.
            int MaxHeight = 0;
            int NameWid = 0;
            int VarWid = 0;
            foreach (KeyValuePair<string, List<infoitem>> SectionData in Sections)
            {
                // Add the section header.
                MaxHeight += RegFont.Height + 11;
                // A header row adds RegFont.Height + 11. That is 10 pixels of gap above the header
                // plus 1 for its separator line, matching the drawing pass.
                TextItemPairs tip = new TextItemPairs();
                tip.Item = SectionData.Key;
                tip.ItemSize = TempG.MeasureString(tip.Item, RegFont,
                    new PointF(0, 0), new StringFormat());
                // NameWid tracks the widest header or name, truncated to int, so the value column
                // starts to the right of every one of them.
                if (tip.ItemSize.Width > NameWid)
                    NameWid = (int)tip.ItemSize.Width;
                tip.Value = "";
                tip.ValueSize = new SizeF(0, 0);
                tip.IsSectionHeader = true;
                Txts.Add(tip);
                // Add the actual data.
                foreach (infoitem line in SectionData.Value)
                {
                    // A data row adds SmallFont.Height + 1, the extra pixel again being the
                    // separator line.
                    MaxHeight += SmallFont.Height + 1;
                    tip = new TextItemPairs();
                    tip.Item = line.name;
                    // Names are measured in the bold font even though they are drawn in the
                    // regular one, so the value column sits at least as far right as the bold
                    // width.
                    tip.ItemSize = TempG.MeasureString(tip.Item, RegFont,
                        new PointF(0, 0), new StringFormat());
                    if (tip.ItemSize.Width > NameWid)
                        NameWid = (int)tip.ItemSize.Width;
                    tip.Value = line.value;
                    tip.ValueSize = TempG.MeasureString(tip.Value, SmallFont,
                        new PointF(0, 0), new StringFormat());
                    if (tip.ValueSize.Width > VarWid)
                        VarWid = (int)tip.ValueSize.Width;
                    tip.IsSectionHeader = false;
                    Txts.Add(tip);
                }
            }

            TempG.Dispose();
            TempBMP.Dispose();

            // Determine the overall width of the image. Match the
            // viewport size if possible; scroll horizontally if worse comes
            // worse.
            int MaxWidth = viewer1.ClientRectangle.Width;
            // Scrollbars necessitate some special treatment..
            if (viewer1.VerticalScroll.Visible)
            {
                // If a bar is showing but the new content fits, the bar will vanish and its width
                // is reclaimed. If no bar is showing but the content is taller, room is left for
                // the bar that will appear. For example, with a client width of 400, a bar width
                // of 17, taller content and no bar yet, MaxWidth becomes 383.
                if (MaxHeight < viewer1.ClientRectangle.Height)
                    MaxWidth += SystemInformation.VerticalScrollBarWidth;
            }
            else
            {
                if (MaxHeight > viewer1.ClientRectangle.Height)
                    MaxWidth -= SystemInformation.VerticalScrollBarWidth;
            }
            // The image is never narrower than both columns together. For example, NameWid 150
            // plus VarWid 300 against MaxWidth 383 gives 450, and the viewer scrolls horizontally.
            int MaxWid = Math.Max(NameWid + VarWid, MaxWidth);

            TempBMP = new Bitmap(MaxWid, MaxHeight);
            TempG = Graphics.FromImage(TempBMP);
            TempG.Clear(Color.White);

            // Now, go through the text-item pairs and draw the stuff.
            float CurYPos = 0f;
            foreach (TextItemPairs ItemData in Txts)
            {
                if (ItemData.IsSectionHeader)
                {

                    // Matches the 10-pixel gap counted for headers during measuring.
                    CurYPos += 10;
                    // A section header is drawn en toto.
                    TempG.DrawString(ItemData.Item, RegFont, Brushes.Black, 0, CurYPos);
                    CurYPos += RegFont.Height;
                }
                else
                {
                    // We have a var-set item.
                    TempG.DrawString(ItemData.Item, SmallFont, Brushes.Black, 0, CurYPos);
                    TempG.DrawString(ItemData.Value, SmallFont, Brushes.Black, NameWid, CurYPos);
                    CurYPos += SmallFont.Height;
                }

                // Draw a faint line between items.
                CurYPos += 1;
                // After every row, a full-width separator is drawn on the pixel just below the
                // text.
                TempG.DrawLine(SystemPens.Control, 0, CurYPos, TempBMP.Width - 1, CurYPos);
            }

            // Done drawing. Draw the line between the name/value columns.
            TempG.DrawLine(SystemPens.Control, NameWid, 0, NameWid, TempBMP.Height - 1);

            // The fonts were created here and are disposed. The bitmap is returned undisposed
            // because the viewer displays it.
            TempG.Dispose();
            RegFont.Dispose();
            SmallFont.Dispose();
            return TempBMP;
        }

        /// <summary>
        /// Input row for the per-line overload. LinePrepad adds that many pixels above the row, and
        /// NoCols draws the value right after its own name instead of in the shared value column.
        /// line_font must be set, because its Height is read; the parameterless constructor leaves
        /// it null.
        /// </summary>
        public class lineitem
        {
            public int LinePrepad = 0;
            public Font line_font = null;
            public string name = "";
            public Brush name_brush = Brushes.Black;
            public string value = "";
            public Brush value_brush = Brushes.Black;
            public bool NoCols = false;

            public lineitem()
            {
            }

            /// <summary>
            /// Leaves NoCols false, so the row aligns its value in the shared column.
            /// </summary>
            public lineitem(int LinePrepad, Font line_font, string name, Brush name_brush,
                string value, Brush value_brush)
            {
                this.LinePrepad = LinePrepad;
                this.line_font = line_font;
                this.name = name;
                this.name_brush = name_brush;
                this.value = value;
                this.value_brush = value_brush;
                this.NoCols = false;
            }

            public lineitem(int LinePrepad, Font line_font, string name, Brush name_brush,
                string value, Brush value_brush, bool NoCols)
            {
                this.LinePrepad = LinePrepad;
                this.line_font = line_font;
                this.name = name;
                this.name_brush = name_brush;
                this.value = value;
                this.value_brush = value_brush;
                this.NoCols = NoCols;
            }
        }

        public void UpdateStatus(List<lineitem> dprop)
        {
            viewer1.Image = CreateBMP(dprop);
        }

        /// <summary>
        /// Pairs an input line with its measured name and value sizes for the drawing pass.
        /// </summary>
        private class LineItemPairs
        {
            public lineitem li = null;
            public SizeF NameSize = new SizeF(0, 0);
            public SizeF ValueSize = new SizeF(0, 0);
        }

        // Build a bitmap out of the incoming strings...
        // This is the older version. Essentially, it assumes no sectioning,
        // but lets one do per-line formating.
        private Bitmap CreateBMP(List<lineitem> dprop)
        {
            List<LineItemPairs> MeasuredLines = new List<LineItemPairs>();
            Bitmap TempBMP = new Bitmap(1, 1);
            Graphics TempG = Graphics.FromImage(TempBMP);
            int TotalHgt = 0;
            float MaxColWidth = 0;	// the maximum width of all COMBINED columns.
            float MaxNameWidth = 0;	// max width of the 'name' section.
            float MaxValWidth = 0;	// max width of the 'value' section.
            SizeF NameSize, ValueSize;

            foreach (lineitem li in dprop)
            {
                LineItemPairs lip = new LineItemPairs();
                lip.li = li;

                NameSize = TempG.MeasureString(li.name, li.line_font, new PointF(0, 0), new StringFormat());
                ValueSize = TempG.MeasureString(li.value, li.line_font, new PointF(0, 0), new StringFormat());

                // A row's height is its font height plus its prepad. For example, a font whose
                // Height is 18 with a prepad of 4 adds 22.
                TotalHgt += li.line_font.Height;
                TotalHgt += li.LinePrepad;

                // Is this the longest string we've got?
                if (NameSize.Width + ValueSize.Width > MaxColWidth)
                    MaxColWidth = NameSize.Width + ValueSize.Width;

                // If we want a separated set of columns, do this for the widths
                if (!li.NoCols)
                {
                    // Max widths for the column entries.
                    if (NameSize.Width > MaxNameWidth)
                        MaxNameWidth = NameSize.Width;
                    // NoCols rows still count toward MaxColWidth but not toward these column
                    // maxima, so a long joined line does not push the value column right.
                    if (ValueSize.Width > MaxValWidth)
                        MaxValWidth = ValueSize.Width;
                }

                lip.NameSize = NameSize;
                lip.ValueSize = ValueSize;
                MeasuredLines.Add(lip);
            }
            // Same scrollbar adjustment as the sectioned renderer, based on TotalHgt.
            int OldMaxWidth;
            OldMaxWidth = viewer1.ClientRectangle.Width;
            // Scrollbars necessitate some special treatment..
            if (viewer1.VerticalScroll.Visible)
            {
                if (TotalHgt < viewer1.ClientRectangle.Height)
                    OldMaxWidth += SystemInformation.VerticalScrollBarWidth;
            }
            else
            {
                if (TotalHgt > viewer1.ClientRectangle.Height)
                    OldMaxWidth -= SystemInformation.VerticalScrollBarWidth;
            }
            TempG.Dispose();
            TempBMP.Dispose();

            // The width is the larger of MaxValWidth + MaxColWidth and the viewport width, then at
            // least MaxColWidth, rounded up to whole pixels. For example, MaxValWidth 120,
            // MaxColWidth 300 and a viewport of 383 give 420.
            float MaxWid = Math.Max(MaxValWidth + MaxColWidth, (float)OldMaxWidth);
            MaxWid = Math.Max(MaxWid, MaxColWidth);

            TempBMP = new Bitmap((int)Math.Ceiling(MaxWid), TotalHgt);
            TempG = Graphics.FromImage(TempBMP);
            TempG.Clear(Color.White);
            float CurLineTop = 0f;
            foreach (LineItemPairs line in MeasuredLines)
            {
                // The prepad is applied before drawing, matching where it was counted in the
                // height.
                CurLineTop += line.li.LinePrepad;
                // No columns pretty much just mean a left-aligned joining
                // of the columns.
                if (line.li.NoCols)
                {
                    TempG.DrawString(line.li.name, line.li.line_font, line.li.name_brush,
                        0, CurLineTop);
                    // A NoCols value follows directly after its own name's measured width.
                    TempG.DrawString(line.li.value, line.li.line_font, line.li.value_brush,
                        line.NameSize.Width, CurLineTop);
                }
                else
                {
                    TempG.DrawString(line.li.name, line.li.line_font, line.li.name_brush,
                        0, CurLineTop);
                    // A columned value starts at MaxNameWidth, which is shared by all columned
                    // rows.
                    TempG.DrawString(line.li.value, line.li.line_font, line.li.value_brush,
                        MaxNameWidth, CurLineTop);
                }
                CurLineTop += line.li.line_font.Height;
            }

            // Unlike in the sectioned overload, the fonts belong to the caller's lineitems and are
            // not disposed here.
            TempG.Dispose();
            return TempBMP;
        }

        public void UpdateStatus(string Message, Font MsgFont, Brush MsgBrush)
        {
            viewer1.Image = CreateBMP(Message, MsgFont, MsgBrush);
        }

        private Bitmap CreateBMP(string Message, Font MsgFont, Brush MsgBrush)
        {
            // The bitmap is exactly the viewer's client size, so this image never scrolls, and any
            // text beyond it is cut off.
            Bitmap TempBMP = new Bitmap(viewer1.ClientRectangle.Width,
                viewer1.ClientRectangle.Height);
            Graphics TempG = Graphics.FromImage(TempBMP);
            TempG.Clear(Color.White);

            SizeF MsgSize = TempG.MeasureString(Message, MsgFont, new PointF(0, 0),
                new StringFormat());
            RectangleF RecToPrint = new RectangleF(0, 0, MsgSize.Width, MsgSize.Height);
            // Centers only along an axis where the message fits. For example, a client width of
            // 400 and a message width of 100 give X = 150. A wider message keeps X at 0 and starts
            // at the left edge.
            if (MsgSize.Width < viewer1.ClientRectangle.Width)
            {
                RecToPrint.X += (viewer1.ClientRectangle.Width - MsgSize.Width) / 2f;
            }
            if (MsgSize.Height < viewer1.ClientRectangle.Height)
            {
                RecToPrint.Y += (viewer1.ClientRectangle.Height - MsgSize.Height) / 2f;
            }

            // NoWrap keeps the message on one line inside the measured rectangle.
            TempG.DrawString(Message, MsgFont, MsgBrush, RecToPrint, new StringFormat(StringFormatFlags.NoWrap));
            TempG.Dispose();
            return TempBMP;
        }
    }
}
