using System;
using System.Runtime.InteropServices;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
		/// <summary>
		/// Will fail if there is nothing to delete.
		/// </summary>
		public static bool DeleteLayerMask(bool apply)
		{
			dynamic actionDescriptor = EvvezoPSWrapper.GetActionDescriptor();
			dynamic actionReference = EvvezoPSWrapper.GetActionReference();

			// This targets the mask channel of the current layer. With apply set, the mask is
			// applied before removal.
			actionReference.PutEnumerated((int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("mask"));
			actionDescriptor.PutReference((int)App.StringIDToTypeID("null"), actionReference);
			actionDescriptor.PutBoolean((int)App.StringIDToTypeID("apply"), apply);

			//MUST RUN LAST
			try
			{
				// Sent after the descriptor is fully built. The failure when no mask exists
				// surfaces here as a COMException and becomes a false return.
				App.ExecuteAction((int)App.StringIDToTypeID("delete"), actionDescriptor, 3);
				return true;
			}
			catch (COMException)
			{
				return false;
			}
		}

		/// <summary>
		/// Checks if the user has a selection the entire size of the canvas.
		/// </summary>
		public static bool IsSelectAll()
		{
			try
			{
				// Bounds are compared as strings. The selection matches only if its left and top
				// are "0" and its right and bottom equal the document width and height formatted
				// the same way.
				var bounds = App.ActiveDocument.Selection.Bounds as Array;
				double width = App.ActiveDocument.Width;
				double height = App.ActiveDocument.Height;

				if( bounds.GetValue(0).ToString() != "0" ||
					bounds.GetValue(1).ToString() != "0" ||
					bounds.GetValue(2).ToString() != width.ToString() ||
					bounds.GetValue(3).ToString() != height.ToString() )
				{
					return false;
				}
				else
				{
					return true;
				}

			}
			catch (COMException)
			{
				// A COMException, such as from a document with no selection, is reported as not
				// fully selected.
				return false;
			}
		}
	}
}
