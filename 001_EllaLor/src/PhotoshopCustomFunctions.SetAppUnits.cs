/*
 * Sets Photoshop's application-wide ruler and type unit preferences. It builds an action
 * descriptor that targets the application's unitsPrefs property and runs a set action, and COM
 * failures become a false result.
 */
namespace EllaLor
{
    using System.Runtime.InteropServices;
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// rulerUnits and typeUnits are four-character IDs passed to CharIDToTypeID. Returns true
        /// only when the set action completes; exceptions other than COMException propagate.
        /// </summary>
        public static bool SetAppUnits(string rulerUnits, string typeUnits)
        {
            try
            {
                dynamic descriptor = EvvezoPSWrapper.GetActionDescriptor();
                dynamic reference = EvvezoPSWrapper.GetActionReference();
                reference.PutProperty(App.StringIDToTypeID("property"), App.StringIDToTypeID("unitsPrefs"));
                reference.PutEnumerated(App.StringIDToTypeID("application"), App.StringIDToTypeID("ordinal"), App.StringIDToTypeID("targetEnum"));
                // The reference under the null key names the current application's unitsPrefs as
                // the target of the set.
                descriptor.PutReference(App.StringIDToTypeID("null"), reference);
                dynamic unitsDescriptor = EvvezoPSWrapper.GetActionDescriptor();
                unitsDescriptor.PutEnumerated(App.StringIDToTypeID("rulerUnits"), App.StringIDToTypeID("rulerUnits"), App.CharIDToTypeID(rulerUnits));
                unitsDescriptor.PutEnumerated(App.StringIDToTypeID("typeUnits"), App.StringIDToTypeID("rulerUnits"), App.CharIDToTypeID(typeUnits));
                descriptor.PutObject(App.StringIDToTypeID("to"), App.StringIDToTypeID("unitsPrefs"), unitsDescriptor);
                // This inner catch handles failures while executing. The outer catch handles
                // failures while building the descriptors.
                try 
                {
                    App.ExecuteAction(App.StringIDToTypeID("set"), descriptor, 3);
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
