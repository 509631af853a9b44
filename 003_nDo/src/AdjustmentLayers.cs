/*
 * Creates and edits channel mixer adjustment layers in Photoshop over COM. SetChannelMixer builds
 * a set action from a reference naming the layer and a custom mixer descriptor with a gray channel
 * matrix nested inside it. It then runs the action and reports success as a bool.
 */
using System.Runtime.InteropServices;
using EllaLor;

namespace nDo
{
    /// <summary>
    /// Channel mixer adjustment layers made and changed through action descriptors.
    /// </summary>
    public static class AdjustmentLayers
    {
        /// <summary>
        /// Makes a channel mixer layer above the active layer and returns it.
        /// </summary>
        public static dynamic MakeChannelMixer(string _name, int _red, int _green, int _blue)
        {
            return PhotoshopCustomFunctions.AddChannelMixerLayer(_name, _red, _green, _blue, 0);
        }

        /// <summary>
        /// Sets the gray output of the channel mixer layer named _name; the values are percentages.
        /// </summary>
        public static bool SetChannelMixer(string _name, bool _monochromatic, int _red, int _green, int _blue, int _constant)
        {
            dynamic app = EvvezoPSWrapper.App;
            dynamic reference = EvvezoPSWrapper.GetActionReference();
            // The layer is found by its name, not by index or by the active selection.
            reference.PutName((int)app.StringIDToTypeID("adjustmentLayer"), _name);
            dynamic descriptor = EvvezoPSWrapper.GetActionDescriptor();
            descriptor.PutReference((int)app.StringIDToTypeID("null"), reference);

            dynamic mixerDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            // A custom preset kind makes Photoshop use the values below instead of a stored
            // preset.
            mixerDescriptor.PutEnumerated((int)app.StringIDToTypeID("presetKind"), (int)app.StringIDToTypeID("presetKindType"), (int)app.StringIDToTypeID("presetKindCustom"));
            mixerDescriptor.PutBoolean((int)app.StringIDToTypeID("monochromatic"), _monochromatic);

            dynamic grayDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            // Each value is passed as a double in percent units, so _red 40 becomes 40.0 percent.
            grayDescriptor.PutUnitDouble((int)app.StringIDToTypeID("red"), (int)app.StringIDToTypeID("percentUnit"), (double)_red);
            grayDescriptor.PutUnitDouble((int)app.StringIDToTypeID("green"), (int)app.StringIDToTypeID("percentUnit"), (double)_green);
            grayDescriptor.PutUnitDouble((int)app.StringIDToTypeID("blue"), (int)app.StringIDToTypeID("percentUnit"), (double)_blue);
            grayDescriptor.PutUnitDouble((int)app.StringIDToTypeID("constant"), (int)app.StringIDToTypeID("percentUnit"), (double)_constant);
            // The gray matrix sits inside the mixer descriptor, which in turn becomes the "to"
            // value of the set action.
            mixerDescriptor.PutObject((int)app.StringIDToTypeID("gray"), (int)app.StringIDToTypeID("channelMatrix"), grayDescriptor);
            descriptor.PutObject((int)app.StringIDToTypeID("to"), (int)app.StringIDToTypeID("channelMixer"), mixerDescriptor);

            try
            {
                app.ExecuteAction((int)app.StringIDToTypeID("set"), descriptor, 3);
                return true;
            }
            catch (COMException)
            {
                return false;
            }
        }
    }
}
