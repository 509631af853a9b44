/*
 * Starts Free Transform on the target layer by building a "transform" action descriptor with zero
 * offset and zero angle and running it through App. It returns true if the call succeeds, or false
 * if it throws a COMException.
 */
using System.Runtime.InteropServices;

namespace EllaLor
{
	public partial class PhotoshopCustomFunctions
		{
			public static bool FreeTransform()
				{
				   dynamic descriptor = EvvezoPSWrapper.GetActionDescriptor();
				   dynamic reference = EvvezoPSWrapper.GetActionReference();
				   // The reference picks the target layer by ordinal, so the transform applies to
				   // whatever layer is active.
				   reference.PutEnumerated((int)App.StringIDToTypeID("layer"), (int)App.StringIDToTypeID("ordinal"), (int)App.StringIDToTypeID("targetEnum"));
				   descriptor.PutReference((int)App.StringIDToTypeID("null"), reference);
				   descriptor.PutEnumerated((int)App.StringIDToTypeID("freeTransformCenterState"), (int)App.StringIDToTypeID("quadCenterState"), (int)App.StringIDToTypeID("QCSAverage"));
				   dynamic offsetDescriptor = EvvezoPSWrapper.GetActionDescriptor();
				   // Both offsets and the angle are zero, so the layer doesn't move before the
				   // user acts.
				   offsetDescriptor.PutUnitDouble((int)App.StringIDToTypeID("horizontal"), (int)App.StringIDToTypeID("pixelsUnit"), 0);
				   offsetDescriptor.PutUnitDouble((int)App.CharIDToTypeID("Vrtc"), (int)App.CharIDToTypeID("#Pxl"), 0);
				   descriptor.PutObject((int)App.StringIDToTypeID("offset"), (int)App.StringIDToTypeID("offset"), offsetDescriptor);
				   descriptor.PutUnitDouble((int)App.StringIDToTypeID("angle"), (int)App.StringIDToTypeID("angleUnit"), 0);
				   try
				   {
					   // Mode 1 shows all dialogs, so the user drives the transform that this starts.
					   App.ExecuteAction((int)App.StringIDToTypeID("transform"), descriptor, 1);
					   return true;
				   }
				   catch (COMException)
				   {
					// Only a COMException becomes false; any other exception type still propagates
					// to the caller.
					return false;
				   }
				}
		}
}
