/*
 * Finds the 1-based position of a path whose Kind, cast to int, equals the given value, or returns
 * -1. Two methods scan forward, one over the active document and one over a passed document, and a
 * third scans backward from the last path.
 */
using System.Windows;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        public static int FirstPathIndexOf(int pathKind) {
            dynamic paths = App.ActiveDocument.PathItems;

            // The collection is indexed from 1, so the loop runs from 1 up to and including Count.
            for (int i = 1; i <= paths.Count; i++) {
                if ((int) paths[i].Kind == pathKind)
                    return i;
            }
            // -1 means no path matched, which includes an empty collection.
            return -1;
        }

        public static int FirstPathIndexOf(int pathKind, dynamic document)
        {
            dynamic paths = document.PathItems;

            for (int i = 1; i <= paths.Count; i++)
            {
                if ((int)paths[i].Kind == pathKind)
                    return i;
            }
            return -1;
        }
        public static int LastPathIndexOf(int pathKind) {
            dynamic paths = App.ActiveDocument.PathItems;

            // Starting at Count means the match with the highest index is returned.
            for (int i = paths.Count; i >= 1; i--) {
                if ((int)paths[i].Kind == pathKind)
                    return i;
            }
            return -1;
        }
    }
}
