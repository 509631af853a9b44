/*
 * Builds a Photoshop action descriptor for a new RGB document with the given size, resolution,
 * fill and bit depth, then runs the "make" action with it. Success or failure comes back as a
 * boolean, not an exception.
 */
using System;
using System.Xml.Serialization;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {

        public static bool NewDocument(double _width, double _height, double _resolution, string _fill, int _depth)
        {
            // The outer descriptor only wraps the settings object built in param under the "new"
            // key.
            dynamic descriptor = EvvezoPSWrapper.GetActionDescriptor();
            dynamic param = EvvezoPSWrapper.GetActionDescriptor();
            //  set up parameters for new image
            param.PutClass((int)App.StringIDToTypeID("mode"), (int)App.StringIDToTypeID("RGBColorMode"));
            param.PutUnitDouble((int)App.StringIDToTypeID("width"), (int)App.StringIDToTypeID("distanceUnit"), _width);
            param.PutUnitDouble((int)App.CharIDToTypeID("Hght"), (int)App.CharIDToTypeID("#Rlt"), _height);
            param.PutUnitDouble((int)App.StringIDToTypeID("resolution"), (int)App.StringIDToTypeID("densityUnit"), _resolution);
            param.PutDouble((int)App.StringIDToTypeID("pixelScaleFactor"), 1);
            // _fill is passed through StringIDToTypeID, so it must be a string ID that Photoshop
            // accepts as a fill value.
            param.PutEnumerated((int)App.StringIDToTypeID("fill"), (int)App.StringIDToTypeID("fill"), (int)App.StringIDToTypeID(_fill));
            param.PutInteger((int)App.StringIDToTypeID("depth"), _depth);
            param.PutString((int)App.StringIDToTypeID("profile"), "sRGB IEC61966-2.1");

            descriptor.PutObject((int)App.StringIDToTypeID("new"), (int)App.StringIDToTypeID("document"), param);

            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("make"), descriptor, 3);
                return true;
            }
            catch (System.Exception)
            {
                // Any exception thrown while the action runs, such as one caused by rejected
                // parameters, is swallowed here and reported as false.
                return false;
            }
        }




    }
}
