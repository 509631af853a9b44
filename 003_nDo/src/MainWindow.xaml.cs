using System;
using System.Runtime.InteropServices;

using EllaLor;

namespace nDo
{
    internal class CWindowFunctions
    {
        public static MainWindow mainWindow;

        /// <summary>
        /// Checks run in order (selection, then path, then plain document); a COMException in
        /// either step falls through to the next check.
        /// </summary>
        public static ERootType GetAbstractRootType(object _document)
        {
            try
            {
                dynamic dbounds = ((dynamic)_document).Selection.Bounds;
                if (EllaLor.PhotoshopCustomFunctions.GetBoundsStringID(dbounds as Array) == "matches")
                    return ERootType.PHOTOSHOP_ROOT;
                return ERootType.PHOTOSHOP_SELECTION_ROOT;
            }
            catch (COMException) {}

            try
            {
                int selindex = EllaLor.PhotoshopCustomFunctions.FirstPathIndexOf(3, (dynamic)_document);
                // -1 means no path matched, so the plain document result is used.
                if (selindex != -1)
                {
                    // The subpath at index 1 decides: open gives the lasso root, closed gives the
                    // free root.
                    if (!((dynamic)_document).PathItems[selindex].SubPathItems[1].Closed)
                        return ERootType.PHOTOSHOP_LASSO_ROOT;
                    else
                        return ERootType.PHOTOSHOP_FREE_ROOT;
                }
            }
            catch (COMException) {}

            return ERootType.DEFAULT_FILE_ROOT;
        }
    }
}
