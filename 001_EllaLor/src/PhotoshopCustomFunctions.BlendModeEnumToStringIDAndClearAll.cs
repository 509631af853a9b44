/*
 * Maps a numeric blend mode to its string ID, and wipes the active document through the shared
 * App.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        public static string BlendModeEnumToStringID(dynamic blendMode)
        {
            try
            {
                // For example, 13 returns "softLight", while 3 matches no check and reaches the
                // else.
                if ((int)blendMode == 2) { return "normal"; }
                if ((int)blendMode == 12) { return "overlay"; }
                if ((int)blendMode == 13) { return "softLight"; }
                if ((int)blendMode == 14) { return "hardLight"; }
                if ((int)blendMode == 15) { return "vividLight"; }
                if ((int)blendMode == 16) { return "linearLight"; }
                else
                {
                    // Every number other than 2 and 12 to 16 ends up as "normal".
                    return "normal";
                }
            }
            catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
            {
                // Reached when the value cannot be cast to int, such as a string, whose own text
                // is returned.
                return blendMode.ToString();
            }
        }

        public static void ClearAll()
        {
            // Selecting all first makes the clear cover the whole canvas, and deselecting last
            // leaves no selection behind.
            PhotoshopCustomFunctions.App.ActiveDocument.Selection.SelectAll();
            PhotoshopCustomFunctions.App.ActiveDocument.Selection.Clear();
            PhotoshopCustomFunctions.App.ActiveDocument.Selection.Deselect();
        }
    }
}
