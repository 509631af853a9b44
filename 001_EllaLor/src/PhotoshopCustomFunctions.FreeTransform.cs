using System.Runtime.InteropServices;

namespace EllaLor
{
	public partial class PhotoshopCustomFunctions
		{
			/// <summary>
			/// Applies a free transform to the target layer with zero offset and zero angle;
			/// returns true when the editor runs the action, false when it rejects it with a
			/// COMException.
			/// </summary>
			public static bool FreeTransform()
				{
				   dynamic descriptor2 = EvvezoPSWrapper.GetActionDescriptor();
				   dynamic ref5 = EvvezoPSWrapper.GetActionReference();
				   int tEnum = (int)App.StringIDToTypeID("layer");
				   int ordinal = (int)App.StringIDToTypeID("ordinal");
				   int locnull = (int)App.StringIDToTypeID("targetEnum");
				   // The ordinal/targetEnum pair selects the currently targeted layer rather than
				   // one named by index or ID.
				   ref5.PutEnumerated(tEnum, ordinal, locnull);
				   descriptor2.PutReference((int)App.StringIDToTypeID("null"), ref5);
				   int csin = (int)App.StringIDToTypeID("freeTransformCenterState");
				   int crin = (int)App.StringIDToTypeID("quadCenterState");
				   int QCSAverage1 = (int)App.StringIDToTypeID("QCSAverage");
				   descriptor2.PutEnumerated(csin, crin, QCSAverage1);
				   dynamic descriptor3 = EvvezoPSWrapper.GetActionDescriptor();
				   int horizontal = (int)App.StringIDToTypeID("horizontal");
				   int u1 = (int)App.StringIDToTypeID("pixelsUnit");
				   descriptor3.PutUnitDouble(horizontal, u1, 0);
				   // Vrtc and #Pxl are the four-character forms of vertical and pixels, pairing
				   // with the horizontal entry above.
				   int u2 = (int)App.CharIDToTypeID("Vrtc");
				   int u3 = (int)App.CharIDToTypeID("#Pxl");
				   descriptor3.PutUnitDouble(u2, u3, 0);
				   int o = (int)App.StringIDToTypeID("offset");
				   int o2 = (int)App.StringIDToTypeID("offset");
				   descriptor2.PutObject(o, o2, descriptor3);
				   int angle = (int)App.StringIDToTypeID("angle");
				   int angleUnit = (int)App.StringIDToTypeID("angleUnit");
				   descriptor2.PutUnitDouble(angle, angleUnit, 0);
				   try
				   {
					   int transform = (int)App.StringIDToTypeID("transform");
					   // Mode 1 shows all dialogs, so the user drives the transform that this starts.
					   App.ExecuteAction(transform, descriptor2, 1);
					   return true;
				   }
				   catch (COMException)
				   {
					return false;
				   }
				}
		}
}
