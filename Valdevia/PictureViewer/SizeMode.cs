/*
 * Declares SizeMode, an enum with two values: Scrollable and RatioStretch.
 */
using System.Resources;
using System.Windows.Forms;

namespace PictureViewer
{   
    public enum SizeMode { Scrollable, RatioStretch };
}
