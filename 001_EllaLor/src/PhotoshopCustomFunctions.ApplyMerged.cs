/*
 * Runs Photoshop's Apply Image command with the merged RGB image as its source, keeping
 * transparency, and returns whether Photoshop accepted it.
 */
namespace EllaLor
{
	public partial class PhotoshopCustomFunctions
	{
		public static bool ApplyMerged()
		{
			dynamic actionDesc = EvvezoPSWrapper.GetActionDescriptor();
			dynamic calculationDesc = EvvezoPSWrapper.GetActionDescriptor();
			dynamic actionRef = EvvezoPSWrapper.GetActionReference();
			// Both entries go into one reference, so the source is the RGB composite channel of
			// the merged layers.
			actionRef.PutEnumerated((int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("RGB"));
			actionRef.PutEnumerated((int)App.StringIDToTypeID("layer"), (int)App.StringIDToTypeID("ordinal"), (int)App.StringIDToTypeID("merged"));
			calculationDesc.PutReference((int)App.StringIDToTypeID("to"), actionRef);
			calculationDesc.PutBoolean((int)App.StringIDToTypeID("preserveTransparency"), true);
			actionDesc.PutObject((int)App.StringIDToTypeID("with"), (int)App.StringIDToTypeID("calculation"), calculationDesc);
			try
			{
				// A COMException from Photoshop becomes false instead of reaching the caller.
				App.ExecuteAction((int)App.StringIDToTypeID("applyImageEvent"), actionDesc, 3);
				return true;
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				return false;
			}
		}
	}
}
