using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace ObdaLin
{
    /// <summary>
    /// Small helpers shared by the documents and the main window.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// The characters Windows refuses in a file name; control characters are refused as well.
        /// </summary>
        private const string InvalidFileNameChars = "<>:\"/\\|?*";

        /// <summary>
        /// Appends the text as given to the log file in the temp folder. The caller supplies the
        /// newlines. It never throws: a log that cannot be written is skipped.
        /// </summary>
        public static void LogToFile(string text)
        {
            try
            {
                File.AppendAllText(Path.Combine(Path.GetTempPath(), "Valdevia.log"), text);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A width x height image with the text drawn in its middle, for a toolbar button.
        /// </summary>
        public static Bitmap MakeNumberBitmap(Brush brush, string text, int width, int height)
        {
            Bitmap bmp = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bmp))
            using (Font font = new Font(FontFamily.GenericSansSerif, height / 2, FontStyle.Bold, GraphicsUnit.Pixel))
            using (StringFormat sf = new StringFormat())
            {
                sf.Alignment = StringAlignment.Center;
                sf.LineAlignment = StringAlignment.Center;
                g.DrawString(text, font, brush, new RectangleF(0, 0, width, height), sf);
            }
            return bmp;
        }

        /// <summary>
        /// Keeps the characters of the notes that a file name can hold, without surrounding
        /// blanks. The result may be "", and the callers then choose another name.
        /// </summary>
        public static string StripFileName(string notes)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (char c in notes)
            {
                if (c >= ' ' && InvalidFileNameChars.IndexOf(c) < 0)
                    sb.Append(c);
            }
            return sb.ToString().Trim();
        }

        /// <summary>
        /// The items joined by the separator, with none after the last; an empty list gives "".
        /// </summary>
        public static string ListString(List<string> items, string separator)
        {
            return string.Join(separator, items);
        }

        /// <summary>
        /// Copies src to dst until src's Read returns 0. Neither stream is closed or rewound.
        /// </summary>
        public static void StreamCopy(Stream src, Stream dst)
        {
            byte[] buf = new byte[4096];
            int n;
            while ((n = src.Read(buf, 0, buf.Length)) > 0)
                dst.Write(buf, 0, n);
        }

        /// <summary>
        /// True when both arrays have the same length and the same bytes.
        /// </summary>
        public static bool CompareByteArray(byte[] a, byte[] b)
        {
            if (a.Length != b.Length)
                return false;
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The vector magnitude of the three axes.
        /// </summary>
        public static double ComputeVM(double x, double y, double z)
        {
            return Math.Sqrt(x * x + y * y + z * z);
        }

        /// <summary>
        /// whenTrue or whenFalse, as the value is.
        /// </summary>
        public static string BoolString(this bool value, string whenTrue, string whenFalse)
        {
            return value ? whenTrue : whenFalse;
        }
    }
}
