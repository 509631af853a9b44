/*
 * Adds a layer mask built from the current selection by running Photoshop's "make" action over
 * COM, returning whether it succeeded.
 */
using System.Runtime.InteropServices;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool MaskFromSelection()
        {
            dynamic action = EvvezoPSWrapper.GetActionDescriptor();
            action.PutClass((int)App.StringIDToTypeID("new"), (int)App.StringIDToTypeID("channel"));
            dynamic channelRef = EvvezoPSWrapper.GetActionReference();
            // This reference names the mask channel, and it becomes the "at" target of the new
            // channel.
            channelRef.PutEnumerated((int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("channel"),
                (int)App.StringIDToTypeID("mask"));
            action.PutReference((int)App.StringIDToTypeID("at"), channelRef);
            // The revealSelection value asks for a mask that shows the selected area.
            action.PutEnumerated((int)App.StringIDToTypeID("using"), (int)App.StringIDToTypeID("userMaskEnabled"),
                (int)App.StringIDToTypeID("revealSelection"));
            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("make"), action, 3);
                return true;
            }
            catch (COMException)
            {
                // A COMException from ExecuteAction becomes false, so callers never see it.
                return false;
            }
        }
    }
}
