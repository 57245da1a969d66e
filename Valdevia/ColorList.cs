using System.Drawing;

namespace Valdevia
{
    /// <summary>
    /// Hands out plot colours in a fixed order, starting again after the last; every new list
    /// gives the same sequence.
    /// </summary>
    public class ColorList
    {
        private static readonly Color[] colors = {
            Color.Blue, Color.Red, Color.Green, Color.DarkOrange, Color.Purple, Color.Brown,
            Color.Magenta, Color.Teal, Color.Olive, Color.Navy, Color.DeepPink, Color.DarkCyan,
            Color.Maroon, Color.DarkGoldenrod, Color.SlateBlue, Color.Black };

        private int next = 0;

        public Color GetNextColor()
        {
            Color c = colors[next];
            next = (next + 1) % colors.Length;
            return c;
        }
    }
}
