using System.Windows;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        public static int FirstPathIndexOf(int pathKind) {
            dynamic paths = App.ActiveDocument.PathItems;

            // Path collections are indexed from 1, so the loop runs up to Count inclusive.
            for (int i = 1; i <= paths.Count; i++) {
                if ((int) paths[i].Kind == pathKind)
                    return i;
            }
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

            for (int i = 1; i <= paths.Count; i++) {
                // Stops at the first path of another kind and returns the one before it, so a
                // document whose first path differs gives 0.
                if ((int)paths[i].Kind != pathKind)
                    return i - 1;
            }
            // Reached when every path matches or there are no paths; both cases give -1, not the
            // count.
            return -1;
        }
    }
}
