namespace EllaLor
{
	public partial class PhotoshopCustomFunctions
	{
		/// <summary>
		/// Returns true only when ExecuteAction raises no COMException; any other exception type
		/// propagates to the caller.
		/// </summary>
		public static bool DeleteLayerMask()
		{
			// Passed as the dialog mode so the editor shows no dialog.
			const int noDialogs = 3;
			var code = EvvezoPSWrapper.GetActionDescriptor();
			var layer = EvvezoPSWrapper.GetActionReference();
			layer.PutEnumerated(
				(int)App.StringIDToTypeID("channel"),
				(int)App.StringIDToTypeID("channel"),
				(int)App.StringIDToTypeID("mask"));
			code.PutReference((int)App.StringIDToTypeID("null"), layer);
			try
			{
				App.ExecuteAction((int)App.StringIDToTypeID("delete"), code, noDialogs);
				return true;
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				return false;
			}
		}
	}
}
