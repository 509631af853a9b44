/*
 * Makes a Photoshop layer group from the target layers in one action, sets its name, opacity and
 * blend mode, and returns the document's active layer afterwards.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Xml.Serialization;


namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// Wraps the target layers in a new group and returns it; a COMException from the make
        /// action returns null.
        /// </summary>
        public static dynamic GroupSelected(string name, double opacity, string mode)
        {
            dynamic groupDesc = EvvezoPSWrapper.GetActionDescriptor();
            dynamic groupRef = EvvezoPSWrapper.GetActionReference();
            groupRef.PutClass(App.StringIDToTypeID("layerSection"));
            groupDesc.PutReference(App.StringIDToTypeID("null"), groupRef);
            dynamic selectRef = EvvezoPSWrapper.GetActionReference();
            // The "from" reference points at the targeted layers, and these become the group's
            // contents.
            selectRef.PutEnumerated(App.StringIDToTypeID("layer"), App.StringIDToTypeID("ordinal"), App.StringIDToTypeID("targetEnum"));
            groupDesc.PutReference(App.StringIDToTypeID("from"), selectRef);

            dynamic groupObj = EvvezoPSWrapper.GetActionDescriptor();
            groupObj.PutString(App.StringIDToTypeID("name"), name);

            // Opacity is sent in percent units, so 50 gives half opacity.
            groupObj.PutUnitDouble(App.StringIDToTypeID("opacity"), App.StringIDToTypeID("percentUnit"), opacity);
            
            // mode is converted directly with StringIDToTypeID, so it must be a blend mode string
            // ID.
            groupObj.PutEnumerated(App.StringIDToTypeID("mode"), App.StringIDToTypeID("blendMode"), App.StringIDToTypeID(mode));

            groupDesc.PutObject(App.StringIDToTypeID("using"), App.StringIDToTypeID("layerSection"), groupObj);

            try
            {
                App.ExecuteAction(App.StringIDToTypeID("make"), groupDesc, 3);
            }
            catch (COMException)
            {
                return null;
            }
            // The active layer is read only after the make action succeeds and is taken to be the
            // new group.
            return App.ActiveDocument.ActiveLayer;
        }


    }





}
