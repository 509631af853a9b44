/*
 * Makes a Photoshop selection from two channel sources by sending one set action that targets the
 * selection channel and supplies a calculation object as its value. The code builds the target
 * reference, then one reference per source from a channel, a layer ordinal and a document name. It
 * nests both in the calculation, runs the action, and turns a COM failure into false.
 */
using System.Windows;
using System.Windows.Controls;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool CalculationsToSelection(string _channel, string _layer, string _document, string _channel1, string _layer1, string _document1)
        {
            dynamic setDescriptor = EvvezoPSWrapper.GetActionDescriptor();

            dynamic selectionRef = EvvezoPSWrapper.GetActionReference();


            // Targeting the selection property means the calculation's result becomes the
            // selection.
            selectionRef.PutProperty(App.StringIDToTypeID("channel"), App.StringIDToTypeID("selection"));
            setDescriptor.PutReference(App.StringIDToTypeID("null"), selectionRef);

            dynamic calculationDesc = EvvezoPSWrapper.GetActionDescriptor();
            dynamic sourceRef = EvvezoPSWrapper.GetActionReference();
            // Channel and layer arguments are converted as string IDs, while the document is
            // matched by its name.
            sourceRef.PutEnumerated(App.StringIDToTypeID("channel"), App.StringIDToTypeID("channel"), App.StringIDToTypeID(_channel));
            sourceRef.PutEnumerated(App.StringIDToTypeID("layer"), App.StringIDToTypeID("ordinal"), App.StringIDToTypeID(_layer));
            sourceRef.PutName(App.StringIDToTypeID("document"), _document);
            calculationDesc.PutReference(App.StringIDToTypeID("to"), sourceRef);

            dynamic source2Ref = EvvezoPSWrapper.GetActionReference();
            source2Ref.PutEnumerated(App.StringIDToTypeID("channel"), App.StringIDToTypeID("channel"), App.StringIDToTypeID(_channel1));
            source2Ref.PutEnumerated(App.StringIDToTypeID("layer"), App.StringIDToTypeID("ordinal"), App.StringIDToTypeID(_layer1));
            source2Ref.PutName(App.CharIDToTypeID("Dcmn"), _document1);
            calculationDesc.PutReference(App.StringIDToTypeID("source2"), source2Ref);

            setDescriptor.PutObject(App.StringIDToTypeID("to"), App.StringIDToTypeID("calculation"), calculationDesc);

            try
            {
                // Only a COMException is caught, so any other exception still reaches the caller.
                App.ExecuteAction(App.StringIDToTypeID("set"), setDescriptor, 3);
                return true;
            }
            catch (System.Runtime.InteropServices.COMException comException)
            {
                return false;
            }

        }
    }
}
