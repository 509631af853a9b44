namespace EllaLor
{
    using System.Runtime.InteropServices;
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// Builds and runs a Photoshop "set" action on the application's unitsPrefs. Both codes go
        /// through CharIDToTypeID, so each must be a four-character ID; the outer catch reports a
        /// bad code as false.
        /// </summary>
        public static bool SetAppUnits(string rulerUnits, string typeUnits)
        {
            try
            {
                dynamic desc13 = EvvezoPSWrapper.GetActionDescriptor();
                dynamic desc18 = EvvezoPSWrapper.GetActionReference();
                desc18.PutProperty(App.StringIDToTypeID("property"), App.StringIDToTypeID("unitsPrefs"));
                desc18.PutEnumerated(App.StringIDToTypeID("application"), App.StringIDToTypeID("ordinal"), App.StringIDToTypeID("targetEnum"));
                desc13.PutReference(App.StringIDToTypeID("null"), desc18);
                dynamic desc14 = EvvezoPSWrapper.GetActionDescriptor();
                desc14.PutEnumerated(App.StringIDToTypeID("rulerUnits"), App.StringIDToTypeID("rulerUnits"), App.CharIDToTypeID(rulerUnits));
                // typeUnits is stored with the rulerUnits enum type, so both arguments draw from
                // the same unit codes.
                desc14.PutEnumerated(App.StringIDToTypeID("typeUnits"), App.StringIDToTypeID("rulerUnits"), App.CharIDToTypeID(typeUnits));
                desc13.PutObject(App.StringIDToTypeID("to"), App.StringIDToTypeID("unitsPrefs"), desc14);
                try 
                {
                    // Mode 3 runs without dialogs; a rejected change surfaces as a COMException.
                    App.ExecuteAction(App.StringIDToTypeID("set"), desc13, 3);
                    return true;
                }
                catch (COMException)
                {
                    return false;
                }
            }
            catch (COMException)
            {
                return false;
            }
        }
    }
}
