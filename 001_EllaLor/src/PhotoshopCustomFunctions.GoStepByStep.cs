/*
 * Builds a Photoshop set action whose reference names a property of the targeted application and
 * whose value object carries the performance enum stepByStep, then executes it through App.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        public static void GoStepByStep()
        {
            dynamic descriptor = EvvezoPSWrapper.GetActionDescriptor();
            dynamic reference = EvvezoPSWrapper.GetActionReference();
            reference.PutProperty(App.CharIDToTypeID("Prpr"), App.CharIDToTypeID("PbkO"));
            reference.PutEnumerated(App.CharIDToTypeID("capp"), App.CharIDToTypeID("Ordn"), App.CharIDToTypeID("Trgt"));
            descriptor.PutReference(App.CharIDToTypeID("null"), reference);
            // A separate descriptor holds the performance enum and is nested under the main
            // descriptor as the value object.
            dynamic performanceDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            performanceDescriptor.PutEnumerated(App.StringIDToTypeID("performance"), App.StringIDToTypeID("performance"), App.StringIDToTypeID("stepByStep"));
            descriptor.PutObject(App.CharIDToTypeID("T   "), App.CharIDToTypeID("PbkO"), performanceDescriptor);
            try
            {
                // A COMException from executing the action is caught and ignored, so the method
                // returns without signalling whether the setting applied.
                App.ExecuteAction(App.CharIDToTypeID("setd"), descriptor, 3);
            }
            catch (COMException)
            {
            }
        }
    }
}
