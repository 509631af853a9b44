using System.Runtime.InteropServices;
using EllaLor;

namespace nDo.Normal
{
    /// <summary>
    /// Steps shared by the normal classes.
    /// </summary>
    class CNormalCommon
    {
        private static string m_NormalGroupName = "NORMAL";
        private static dynamic m_App = null;

        /// <summary>
        /// Duplicates the active layer four times, named "3" down to "0" followed by the GUID: the
        /// direction layers of a normal.
        /// </summary>
        public static void DuplicateNormalElements(ShortGuid _GUID)
        {
            for (int i = 3; i >= 0; i--)
            {
                PhotoshopCustomFunctions.Duplicate(i + (string)_GUID, 2);
            }
        }

        /// <summary>
        /// True when the active layer is the normal group or lies somewhere inside it.
        /// </summary>
        public static bool IsContainedWithinNormalGroup()
        {
            try
            {
                dynamic layer = App.ActiveDocument.ActiveLayer;
                while ((string)layer.Typename != "Document")
                {
                    if ((string)layer.Typename == "LayerSet" && (string)layer.Name == m_NormalGroupName)
                    {
                        return true;
                    }
                    layer = layer.Parent;
                }
            }
            catch (COMException)
            {
            }
            return false;
        }

        /// <summary>
        /// Makes the shipped standard contour the one Photoshop offers for new layer styles.
        /// </summary>
        public static void SetDefaultContourFile()
        {
            dynamic reference = EvvezoPSWrapper.GetActionReference();
            reference.PutProperty((int)App.StringIDToTypeID("property"), (int)App.StringIDToTypeID("shapeCurveType"));
            reference.PutEnumerated((int)App.StringIDToTypeID("application"), (int)App.StringIDToTypeID("ordinal"), (int)App.StringIDToTypeID("targetEnum"));
            dynamic descriptor = EvvezoPSWrapper.GetActionDescriptor();
            descriptor.PutReference((int)App.StringIDToTypeID("null"), reference);
            descriptor.PutPath((int)App.StringIDToTypeID("to"), Data.CnDoSettings.DataWritePath + "\\Contours\\standard.shc");

            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("set"), descriptor, 3);
            }
            catch (COMException)
            {
            }
        }

        static dynamic App
        {
            get
            {
                if (m_App == null)
                {
                    m_App = EvvezoPSWrapper.App;
                }
                return m_App;
            }
        }
    }
}
