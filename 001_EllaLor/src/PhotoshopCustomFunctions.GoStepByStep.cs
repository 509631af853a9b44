using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        public static void GoStepByStep()
        {
            dynamic desc7 = EvvezoPSWrapper.GetActionDescriptor();
            dynamic ref5 = EvvezoPSWrapper.GetActionReference();
            // The reference targets the playback options property of the current application,
            // which is what "setd" then changes.
            ref5.PutProperty(App.CharIDToTypeID("Prpr"), App.CharIDToTypeID("PbkO"));
            dynamic target = ref5;
            target.PutEnumerated(App.CharIDToTypeID("capp"), App.CharIDToTypeID("Ordn"), App.CharIDToTypeID("Trgt"));
            desc7.PutReference(App.CharIDToTypeID("null"), ref5);
            dynamic desc8 = EvvezoPSWrapper.GetActionDescriptor();
            // Only the performance field is set, so step-by-step is the one playback option this
            // sends.
            desc8.PutEnumerated(App.StringIDToTypeID("performance"), App.StringIDToTypeID("performance"), App.StringIDToTypeID("stepByStep"));
            desc7.PutObject(App.CharIDToTypeID("T   "), App.CharIDToTypeID("PbkO"), desc8);
            try
            {
                // Errors the editor reports surface as COMException and are swallowed, so this
                // call never fails the caller; the 3 passed as the dialog mode argument is not
                // explained here.
                App.ExecuteAction(App.CharIDToTypeID("setd"), desc7, 3);
            }
            catch (COMException)
            {
            }
        }
    }
}
