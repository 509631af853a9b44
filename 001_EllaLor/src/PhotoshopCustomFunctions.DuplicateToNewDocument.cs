
/*
 * Duplicates a Photoshop document, selected by an ordinal, into a new document through an action
 * descriptor, and returns the new active document, or null if the COM call fails.
 */
namespace EllaLor
{
	
	
	public partial class PhotoshopCustomFunctions
	{
		public static object DuplicateToNewDocument(string _document,string _name,bool _merged)
		{
			try
			{
				dynamic desc = EvvezoPSWrapper.GetActionDescriptor();
				dynamic @ref = EvvezoPSWrapper.GetActionReference();

				// _document is passed to StringIDToTypeID as the ordinal value, so it must be an
				// ordinal string ID.
				@ref.PutEnumerated((int)App.StringIDToTypeID("document"), (int)App.StringIDToTypeID("ordinal"), (int)App.StringIDToTypeID(_document));
				desc.PutReference((int)App.StringIDToTypeID("null"), @ref);

				desc.PutString((int)App.StringIDToTypeID("name"), _name);
				desc.PutBoolean((int)App.StringIDToTypeID("merged"), _merged);
				App.ExecuteAction((int)App.StringIDToTypeID("duplicate"), desc, 3);//3 = dialog no;
			}
			catch(System.Runtime.InteropServices.COMException)
			{
				// A COM failure returns null instead of throwing, so callers must check for null.
				return null;
			}
			// The duplicate becomes the active document.
			return App.ActiveDocument;
		}
	}
}
