namespace EllaLor
{
	public partial class PhotoshopCustomFunctions
	{
		/// <summary>
		/// Renames the layer found by its current name; returns false only for a COMException, so
		/// any other exception reaches the caller.
		/// </summary>
		public static bool SetLayerName(string _originalName, string _newName)
		{
			dynamic desc8 = EvvezoPSWrapper.GetActionDescriptor();
			dynamic ref8 = EvvezoPSWrapper.GetActionReference();

			// Create reference
			ref8.PutName((int)App.StringIDToTypeID("layer"), _originalName);

			// Create descriptor
			desc8.PutReference((int)App.StringIDToTypeID("null"), ref8);

			// Create rename descriptor
			dynamic desc9 = EvvezoPSWrapper.GetActionDescriptor();
			desc9.PutString((int)App.StringIDToTypeID("name"), _newName);
			// The new name sits in a layer-typed object under "to", while the target layer
			// reference sits under "null".
			desc8.PutObject((int)App.StringIDToTypeID("to"), (int)App.StringIDToTypeID("layer"), desc9);

			try
			{
				// Execute
				App.ExecuteAction((int)App.StringIDToTypeID("set"), desc8, 3);
				return true;
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				return false;
			}
		}
	}
}
