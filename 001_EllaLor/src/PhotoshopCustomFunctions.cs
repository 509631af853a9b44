/*
 * Reads Photoshop's screen resolution preference through an action reference and returns it as a
 * multiple of 72 ppi.
 */
using System;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        private static dynamic m_App;

        /// <summary>
        /// Returns the current Screen Resolution relative to 72 ppi
        /// </summary>
        public static double GetScreenResolution()
        {
            var reference = EvvezoPSWrapper.GetActionReference();
            // Points the reference at the target application, so the get below returns application
            // settings.
            reference.PutEnumerated((int)App.CharIDToTypeID("capp"), (int)App.CharIDToTypeID("Ordn"), (int)App.CharIDToTypeID("Trgt"));
            // Dividing by 72 gives a scale factor; for example, a 144 ppi preset returns 2.0.
            return App.ExecuteActionGet(reference).GetObjectValue((int)App.StringIDToTypeID("unitsPrefs")).GetUnitDoubleValue((int)App.StringIDToTypeID("newDocPresetScreenResolution")) / 72;
        }
    }
}
