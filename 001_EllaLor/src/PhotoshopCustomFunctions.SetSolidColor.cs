/*
 * Builds a Photoshop "set" action that gives the targeted content layer an RGB solid colour fill,
 * then runs it through App.ExecuteAction and reports the outcome as true or false.
 */
using System.Runtime.InteropServices;
using EllaLor;

namespace EllaLor
{
	public partial class PhotoshopCustomFunctions
	{
		public static bool SetSolidColor(double red, double green, double blue)
		{

			dynamic actionDescriptor = EvvezoPSWrapper.GetActionDescriptor();
			dynamic actionReference = EvvezoPSWrapper.GetActionReference();


			// The reference points at the currently targeted content layer by ordinal, so a
			// suitable layer must already be selected.
			actionReference.PutEnumerated(
				(int)App.StringIDToTypeID("contentLayer"),
				(int)App.StringIDToTypeID("ordinal"),
				(int)App.StringIDToTypeID("targetEnum")
				);

            actionDescriptor.PutReference((int)App.StringIDToTypeID("null"),
                actionReference
                );

			// The colour nests in two steps: rgbColor holds the channels, color wraps them under
			// "color", and the descriptor holds color under "to".
			dynamic color = EvvezoPSWrapper.GetActionDescriptor();
			dynamic rgbColor = EvvezoPSWrapper.GetActionDescriptor();

			// Channel values pass through unchecked.
			rgbColor.PutDouble(
				(int)App.StringIDToTypeID("red"),
				red
				);
			rgbColor.PutDouble(
				(int)App.CharIDToTypeID("Grn "),
				green
				);
			rgbColor.PutDouble(
				(int)App.CharIDToTypeID("Bl  "),
				blue
				);

			color.PutObject(
				(int)App.StringIDToTypeID("color"),
				(int)App.StringIDToTypeID("RGBColor"),
				rgbColor
				);

			actionDescriptor.PutObject(
				(int)App.StringIDToTypeID("to"),
				(int)App.StringIDToTypeID("solidColorLayer"),
				color
				);

			try
			{
				App.ExecuteAction(
					(int)App.StringIDToTypeID("set"),
					actionDescriptor,
					3);
				return true;
			}
			catch (COMException)
			{
				// A COMException from ExecuteAction returns false rather than propagating.
				return false;
			}

		}
	}
}
