/*
 * Deletes the mask channel of the targeted layer through an action descriptor, returning true on
 * success and false when the call raises a COM error.
 */
namespace EllaLor
{
	public partial class PhotoshopCustomFunctions
	{
		public static bool DeleteLayerMask()
		{
			// Passed as the dialog mode so the delete runs without prompting the user.
			const int noDialogs = 3;
			var descriptor = EvvezoPSWrapper.GetActionDescriptor();
			var maskRef = EvvezoPSWrapper.GetActionReference();
			maskRef.PutEnumerated(
				(int)App.StringIDToTypeID("channel"),
				(int)App.StringIDToTypeID("channel"),
				(int)App.StringIDToTypeID("mask"));
			descriptor.PutReference((int)App.StringIDToTypeID("null"), maskRef);
			try
			{
				App.ExecuteAction((int)App.StringIDToTypeID("delete"), descriptor, noDialogs);
				return true;
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				// Only COM errors become false; other exception types still propagate to the
				// caller.
				return false;
			}
		}
	}
}
