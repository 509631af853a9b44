/*
 * Renames a Photoshop layer, found by its current name, by building a "set" action descriptor and
 * running it through the application's action system.
 */
namespace EllaLor
{
	public partial class PhotoshopCustomFunctions
	{
		public static bool SetLayerName(string _originalName, string _newName)
		{
			dynamic descriptor = EvvezoPSWrapper.GetActionDescriptor();
			dynamic reference = EvvezoPSWrapper.GetActionReference();

			// Create reference
			reference.PutName((int)App.StringIDToTypeID("layer"), _originalName);

			// Create descriptor
			descriptor.PutReference((int)App.StringIDToTypeID("null"), reference);

			// Create rename descriptor
			dynamic nameDescriptor = EvvezoPSWrapper.GetActionDescriptor();
			nameDescriptor.PutString((int)App.StringIDToTypeID("name"), _newName);
			// The new name goes under the "to" key, inside a nested descriptor typed as a layer.
			descriptor.PutObject((int)App.StringIDToTypeID("to"), (int)App.StringIDToTypeID("layer"), nameDescriptor);

			try
			{
				// Execute
				App.ExecuteAction((int)App.StringIDToTypeID("set"), descriptor, 3);
				return true;
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				// Only COM failures during execution become false; failures while building the
				// descriptors above still throw.
				return false;
			}
		}
	}
}
