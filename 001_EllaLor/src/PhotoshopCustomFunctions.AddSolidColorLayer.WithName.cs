using System;
using System.Windows;
using System.Windows.Controls;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// Builds and runs a "make" action for a solid-colour fill layer and returns the new layer,
        /// which is active afterwards; a refused request returns null.
        /// </summary>
        public static dynamic AddSolidColorLayer(String name, Double red, Double green, Double blue)
        {
            dynamic objDescriptorLayer = EvvezoPSWrapper.GetActionDescriptor();
            dynamic refTarget = EvvezoPSWrapper.GetActionReference();
            refTarget.PutClass(App.StringIDToTypeID("contentLayer"));

            objDescriptorLayer.PutReference(App.StringIDToTypeID("null"), refTarget);
            dynamic objUsing = EvvezoPSWrapper.GetActionDescriptor();
            objUsing.PutString(App.StringIDToTypeID("name"), name);
            {
                dynamic objFillType = EvvezoPSWrapper.GetActionDescriptor(); // Descriptor for solid color layer

                dynamic objColor = EvvezoPSWrapper.GetActionDescriptor();
                {
                    objColor.PutDouble(App.StringIDToTypeID("red"), red);
                    objColor.PutDouble(App.StringIDToTypeID("green"), green);
                    // Blue is keyed by the char ID "Bl  " (padded to four characters), not a
                    // string ID like red and green.
                    objColor.PutDouble(App.CharIDToTypeID("Bl  "), blue);
                    objFillType.PutObject(App.StringIDToTypeID("color"), App.StringIDToTypeID("RGBColor"), objColor);
                }
                objUsing.PutObject(App.StringIDToTypeID("type"), App.StringIDToTypeID("solidColorLayer"), objFillType);
            }

            objDescriptorLayer.PutObject(App.StringIDToTypeID("using"), App.StringIDToTypeID("contentLayer"), objUsing);

            try
            {
                // Dialog mode 3 shows no dialog; a refused make raises a COMException.
                App.ExecuteAction(App.StringIDToTypeID("make"), objDescriptorLayer, 3); // CREATE LAYER CUSTOMISED
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // PS Dialog Error
                return null;
            }
            return App.ActiveDocument.ActiveLayer;

        }
    }
}
