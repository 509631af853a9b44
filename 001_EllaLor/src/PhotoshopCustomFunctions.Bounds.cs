/*
 * Compares the bounds of the active document's active layer, or a given bounds array, with the
 * document's width and height. Bounds are read in left, top, right, bottom order at indices 0 to
 * 3. Each method reads the document itself, so no call order is needed. A COMException returns a
 * default instead: false, "within", or all-false flags.
 */
using System;
using Microsoft.Win32;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool IsSizeOfDocument()
        {
            try
            {
                Array boundsPreview = App.ActiveDocument.ActiveLayer.Bounds as System.Array;
                var docWidth = (double)App.ActiveDocument.Width;
                var docHeight = (double)App.ActiveDocument.Height;
                // Compares the text forms of the values, so the layer counts as full-size only
                // when left and top print as "0" and right and bottom print the same as the
                // document width and height.
                if (boundsPreview.GetValue(0).ToString() != "0" || boundsPreview.GetValue(1).ToString() != "0" || boundsPreview.GetValue(2).ToString() != docWidth.ToString() || boundsPreview.GetValue(3).ToString() != docHeight.ToString())
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return false;
            }
        }

        public static string GetBoundsStringID(Array bounds)
        {
            try
            {
                var docWidth = (double)App.ActiveDocument.Width;
                var docHeight = (double)App.ActiveDocument.Height;
                var left = (double)bounds.GetValue(0);
                var top = (double)bounds.GetValue(1);
                var right = (double)bounds.GetValue(2);
                var bottom = (double)bounds.GetValue(3);
                // Overflow is checked before edge contact, so with left -10 and right equal to the
                // width the result is "exceeds", not "matches". "exceedsAll" needs all four edges
                // outside.
                if (left < 0 || top < 0 || right > docWidth || bottom > docHeight)
                {
                    if (left < 0 && top < 0 && right > docWidth && bottom > docHeight)
                    {
                        return "exceedsAll";
                    }
                    else
                    {
                        return "exceeds";
                    }
                }
                else if (left == 0 || top == 0 || right == docWidth || bottom == docHeight)
                {
                    if (left == 0 && top == 0 && right == docWidth && bottom == docHeight)
                    {
                        return "matchesAll";
                    }
                    else
                    {
                        return "matches";
                    }
                }
                else
                {
                    return "within";
                }
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // A COM failure is reported the same as bounds fully inside the document.
                return "within";
            }
        }

        public static bool[] GetBoundsType()
        {
            // The flags start false, so after a COM error no edge is reported as past the
            // document. Index 0 is left, 1 top, 2 right, 3 bottom.
            bool[] isBoundsType = new bool[4];
            try
            {
                Array bound = App.ActiveDocument.ActiveLayer.Bounds as System.Array;
                double docWidth = App.ActiveDocument.Width;
                double docHeight = App.ActiveDocument.Height;
                var l = (double)bound.GetValue(0);
                var t = (double)bound.GetValue(1);
                var r = (double)bound.GetValue(2);
                var b = (double)bound.GetValue(3);
                isBoundsType[0] = l < 0;
                isBoundsType[1] = t < 0;
                isBoundsType[2] = r > docWidth;
                isBoundsType[3] = b > docHeight;
            }
            catch (System.Runtime.InteropServices.COMException) { }
            return isBoundsType;
        }
    }

}
