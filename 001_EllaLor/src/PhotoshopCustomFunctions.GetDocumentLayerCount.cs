/*
 * Reads the active Photoshop document's layer count by building an action reference to that one
 * property and running an action get on it.
 */
using System.Dynamic;
using System.Windows;
using System.Linq.Expressions;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        //Get Number of Document Layers
        public static int GetDocumentLayerCount()
        {
            dynamic reference = EvvezoPSWrapper.GetActionReference();
            reference.PutProperty((int)App.CharIDToTypeID("Prpr"), (int)App.CharIDToTypeID("NmbL"));
            // Targets the current document, so the result depends on which document is active.
            reference.putEnumerated((int)App.CharIDToTypeID("Dcmn"),
                              (int)App.CharIDToTypeID("Ordn"),
                              (int)App.CharIDToTypeID("Trgt"));

            // The integer is read with the same key passed to PutProperty.
            return App.ExecuteActionGet(reference)
                      .GetInteger((int)App.CharIDToTypeID("NmbL"));
        }
    }
}
