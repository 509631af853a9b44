/*
 * Builds and runs a Photoshop "make" action that adds a named Channel Mixer adjustment layer. It
 * returns the active layer afterwards, or null when the COM call fails. Descriptors nest
 * bottom-up: the per-channel matrices go into the mixer settings, the settings go into the layer
 * description under "type", and that description goes into the make descriptor under "using".
 */
namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        public static object AddChannelMixerLayer(string name, double red, double green, double blue, double constant)
        {
            // The outer descriptor for the make action. Its "null" key holds the reference naming
            // the adjustmentLayer class as the target.
            dynamic makeLayerDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            dynamic adjustmentLayerReference = EvvezoPSWrapper.GetActionReference();

            adjustmentLayerReference.PutClass(App.StringIDToTypeID("adjustmentLayer"));
            makeLayerDescriptor.PutReference(App.StringIDToTypeID("null"), adjustmentLayerReference);

            dynamic layerNameDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            layerNameDescriptor.PutString(App.StringIDToTypeID("name"), name);

            dynamic normalChannelMixerDescriptor = EvvezoPSWrapper.GetActionDescriptor();

            // The custom preset kind is set so that the explicit channel values below apply.
            normalChannelMixerDescriptor.PutEnumerated(App.StringIDToTypeID("presetKind"), App.StringIDToTypeID("presetKindType"), App.StringIDToTypeID("presetKindCustom"));
            dynamic redDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            // Each channel value is stored as a percentage in its own channelMatrix object, so red
            // 100 stores 100 percent on the red key.
            redDescriptor.PutUnitDouble(App.StringIDToTypeID("red"), App.StringIDToTypeID("percentUnit"), red);
            normalChannelMixerDescriptor.PutObject(App.StringIDToTypeID("red"), App.StringIDToTypeID("channelMatrix"), redDescriptor);

            dynamic greenDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            greenDescriptor.PutUnitDouble(App.CharIDToTypeID("Grn "), App.CharIDToTypeID("#Prc"), green);
            normalChannelMixerDescriptor.PutObject(App.StringIDToTypeID("green"), App.StringIDToTypeID("channelMatrix"), greenDescriptor);

            dynamic blueDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            blueDescriptor.PutUnitDouble(App.CharIDToTypeID("Bl  "), App.CharIDToTypeID("#Prc"), blue);
            // The constant is stored only inside the blue matrix, next to the blue value.
            blueDescriptor.PutUnitDouble(App.StringIDToTypeID("constant"), App.StringIDToTypeID("percentUnit"), constant);
            normalChannelMixerDescriptor.PutObject(App.StringIDToTypeID("blue"), App.StringIDToTypeID("channelMatrix"), blueDescriptor);

            layerNameDescriptor.PutObject(App.StringIDToTypeID("type"), App.StringIDToTypeID("channelMixer"), normalChannelMixerDescriptor);
            makeLayerDescriptor.PutObject(App.StringIDToTypeID("using"), App.StringIDToTypeID("adjustmentLayer"), layerNameDescriptor);

            try
            {
                // A COMException is caught and turned into a null return, so callers must check
                // for null.
                App.ExecuteAction(App.StringIDToTypeID("make"), makeLayerDescriptor, 3);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return null;
            }
            // Returns whatever layer is active once the action completes.
            return App.ActiveDocument.ActiveLayer;
        }
    }
}
