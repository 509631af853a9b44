/*
 * Loads the document's transparency channel as the current selection by building a Photoshop "set"
 * action descriptor and executing it, returning whether it succeeded.
 */
using System;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.InteropServices;
using System.Windows;
using System.Runtime.CompilerServices;

namespace EllaLor
{
	public partial class PhotoshopCustomFunctions
	{
		public static Boolean LoadTransparency()
		{
			// Get Transparency Selection.
			dynamic descTransparency = EvvezoPSWrapper.GetActionDescriptor();
		  dynamic selectionRef = EvvezoPSWrapper.GetActionReference();
			// The target of the set is the selection property, stored under the "null" key.
			selectionRef.PutProperty((int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("selection"));
			descTransparency.PutReference((int)App.StringIDToTypeID("null"), selectionRef);

			dynamic transparencyRef = EvvezoPSWrapper.GetActionReference();
			// The value to set is the transparency channel, named by enumeration under the "to"
			// key.
			transparencyRef.PutEnumerated((int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("transparencyEnum"));
			descTransparency.PutReference((int)App.StringIDToTypeID("to"), transparencyRef);

			try
			{
				// Execute action.
				App.ExecuteAction((int)App.StringIDToTypeID("set"), descTransparency, 3); //dialogMode.NO=3
				return true;
			}
			catch (COMException e)
			{
				// Only COM errors from executing the action are caught here; failures while
				// building the descriptors propagate.
				return false;
			}
		}

		

		
		
	}
}
