namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// Builds a "make" action for a channel-mixer adjustment layer. red, green and blue are
        /// percentages for their matching output channels, and constant is applied to blue only.
        /// </summary>
        public static object AddChannelMixerLayer(string name, double red, double green, double blue, double constant)
        {
            dynamic makeLayerDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            dynamic classTypeDescriptor = EvvezoPSWrapper.GetActionReference();

            // The reference names a class rather than an existing layer, so the action creates a
            // new adjustment layer.
            classTypeDescriptor.PutClass(App.StringIDToTypeID("adjustmentLayer"));
            makeLayerDescriptor.PutReference(App.StringIDToTypeID("null"), classTypeDescriptor);

            dynamic layerNameDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            layerNameDescriptor.PutString(App.StringIDToTypeID("name"), name);

            dynamic normalChannelMixerDescriptor = EvvezoPSWrapper.GetActionDescriptor();

            normalChannelMixerDescriptor.PutEnumerated(App.StringIDToTypeID("presetKind"), App.StringIDToTypeID("presetKindType"), App.StringIDToTypeID("presetKindCustom"));
            dynamic red1Descriptor = EvvezoPSWrapper.GetActionDescriptor();
            red1Descriptor.PutUnitDouble(App.StringIDToTypeID("red"), App.StringIDToTypeID("percentUnit"), red);
            normalChannelMixerDescriptor.PutObject(App.StringIDToTypeID("red"), App.StringIDToTypeID("channelMatrix"), red1Descriptor);

            dynamic green1Descriptor = EvvezoPSWrapper.GetActionDescriptor();
            // Four-character IDs must keep their trailing spaces, because CharIDToTypeID expects
            // exactly four characters.
            green1Descriptor.PutUnitDouble(App.CharIDToTypeID("Grn "), App.CharIDToTypeID("#Prc"), green);
            normalChannelMixerDescriptor.PutObject(App.StringIDToTypeID("green"), App.StringIDToTypeID("channelMatrix"), green1Descriptor);

            dynamic blue1Descriptor = EvvezoPSWrapper.GetActionDescriptor();
            blue1Descriptor.PutUnitDouble(App.CharIDToTypeID("Bl  "), App.CharIDToTypeID("#Prc"), blue);
            // The constant sits inside the blue matrix, so it offsets only the blue output.
            blue1Descriptor.PutUnitDouble(App.StringIDToTypeID("constant"), App.StringIDToTypeID("percentUnit"), constant);
            normalChannelMixerDescriptor.PutObject(App.StringIDToTypeID("blue"), App.StringIDToTypeID("channelMatrix"), blue1Descriptor);

            // Descriptors nest from the inside out: the channel matrices go into the mixer, then
            // the mixer and name into the layer, then the layer into "make".
            layerNameDescriptor.PutObject(App.StringIDToTypeID("type"), App.StringIDToTypeID("channelMixer"), normalChannelMixerDescriptor);
            makeLayerDescriptor.PutObject(App.StringIDToTypeID("using"), App.StringIDToTypeID("adjustmentLayer"), layerNameDescriptor);

            try
            {
                App.ExecuteAction(App.StringIDToTypeID("make"), makeLayerDescriptor, 3);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return null;
            }
            // A newly made layer becomes the active layer, so the active layer is returned.
            return App.ActiveDocument.ActiveLayer;
        }
    }
}
