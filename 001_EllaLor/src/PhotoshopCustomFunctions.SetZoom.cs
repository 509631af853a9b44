/*
 * Sets the view zoom by temporarily changing the active document's resolution without resampling
 * and then running a Photoshop action. The original resolution is restored whether the action
 * succeeds or throws a COM error, and the return value says which happened.
 */
namespace EllaLor
{
	public partial class PhotoshopCustomFunctions
	{
		//THIS MUST BE CALLED FIRST BEFORE ASKING FOR FOCUS
		public static bool SetZoom(double zoom)
		{
            // Saved here so that both exit paths can restore it.
            dynamic resolution = App.ActiveDocument.Resolution;

            // For example, with a screen resolution of 72 and a zoom of 200, the new resolution is
            // 72 / 2 = 36. Pixel dimensions stay the same because no resampling is done.
            App.ActiveDocument.ResizeImage(
                null,
                null,
                GetScreenResolution() / (zoom / 100.0),
                EPsResampleMethod.psNoResampling);

            dynamic descriptor = EvvezoPSWrapper.GetActionDescriptor();
            dynamic reference = EvvezoPSWrapper.GetActionReference();

            reference.PutEnumerated((int)App.CharIDToTypeID("Mn  "), (int)App.CharIDToTypeID("MnIt"), (int)App.CharIDToTypeID("PrnS"));
            descriptor.PutReference((int)App.CharIDToTypeID("null"), reference);
            try
            {
                // If this throws a COMException, the catch block below still restores the saved
                // resolution and then returns false.
                App.ExecuteAction((int)App.CharIDToTypeID("slct"), descriptor, 3);
                App.ActiveDocument.ResizeImage(null, null, resolution, EPsResampleMethod.psNoResampling);
				return true;
            }
			catch (System.Runtime.InteropServices.COMException)
			{
				App.ActiveDocument.ResizeImage(null, null, resolution, EPsResampleMethod.psNoResampling);
				return false;
			}
		}
	}
}
