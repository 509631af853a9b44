/*
 * Ungroups a Photoshop layer group with an action aimed at the active layer, then regroups its
 * contents under the old group's name, opacity and blend mode. CloseGroup captures those
 * properties before ungrouping and passes them to GroupSelected.
 */
using System.Runtime.InteropServices;


namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool UngroupLayers()
        {
            dynamic ungroupDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            dynamic ungroupReference = EvvezoPSWrapper.GetActionReference();
            // The ordinal/targetEnum reference makes the action work on whichever layer is
            // currently active.
            ungroupReference.PutEnumerated((int)App.StringIDToTypeID("layer"), (int)App.StringIDToTypeID("ordinal"),
                                                        (int)App.StringIDToTypeID("targetEnum"));
            ungroupDescriptor.PutReference((int)App.StringIDToTypeID("null"), ungroupReference);
            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("ungroupLayersEvent"), ungroupDescriptor,
                                                3);
                return true;
            }
            catch (COMException ex)
            {
                // A COM failure from Photoshop becomes false instead of an exception.
                return false;
            }
        }

        public static dynamic CloseGroup(dynamic _layerSet)
        {

            // UngroupLayers acts on the active layer, so this group must be activated first; its
            // properties are read before the ungroup removes it.
            App.ActiveDocument.ActiveLayer = _layerSet;
            string groupName = _layerSet.Name;
            double groupOpacity = _layerSet.Opacity;
            string blendMode = BlendModeEnumToStringID(_layerSet.BlendMode);

            //ungroup the top group
            UngroupLayers();

            //group the inside
            dynamic newGroup = GroupSelected(groupName, groupOpacity, blendMode);

            return newGroup;
        }
    }
}
