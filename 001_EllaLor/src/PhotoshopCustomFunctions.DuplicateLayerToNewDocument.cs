using Microsoft.Win32;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;

namespace EllaLor
{
    /// <summary>
    /// Builds editor actions from string IDs converted to type IDs at call time through the
    /// wrapper's application object.
    /// </summary>
    public partial class PhotoshopCustomFunctions
    {
        public static bool DuplicateLayerToNewDocument(string _layerName, string _documentName)
        {
            try
            {
                // Get the Action Descriptor
                dynamic _descriptor = EvvezoPSWrapper.GetActionDescriptor();

                // Get the Action Reference
                dynamic _reference = EvvezoPSWrapper.GetActionReference();

                const string paramNAME = "name";
                const string paramUSING = "using";

                // Reference the document class
                _reference.PutClass((int)App.StringIDToTypeID("document"));

                //Add the action reference to the action descriptor
                _descriptor.PutReference((int)App.StringIDToTypeID("null"), _reference);

                //Add a name for the new document
                //This will be the new file name
                _descriptor.PutString((int)App.StringIDToTypeID(paramNAME), _documentName);

                //Reference the layer by its name
                dynamic _layerReference = EvvezoPSWrapper.GetActionReference();
                // The layer is matched by name, so duplicate layer names leave the choice of layer
                // to the editor.
                _layerReference.PutName((int)App.StringIDToTypeID("layer"), _layerName);

                //Reference specifies the layer used for the new document
                _descriptor.PutReference((int)App.StringIDToTypeID(paramUSING), _layerReference);

                //Make the new document from the layer
                App.ExecuteAction((int)App.StringIDToTypeID("make"), _descriptor, 3);

                // Reaching here means the make action returned without a COM error.
                return true;
            }
            catch (COMException)
            {
                // Only COM failures are caught and turned into false, such as a layer name that
                // matches no layer or an action the editor refuses. Any other exception type
                // propagates to the caller.
                return false;
            }
        }
    }
}
