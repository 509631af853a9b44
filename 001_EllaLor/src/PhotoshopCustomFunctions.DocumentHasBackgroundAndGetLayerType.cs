/*
 * Queries Photoshop through action references, each built from a wrapper-supplied reference and
 * run through App.ExecuteActionGet: one reads the background flag of the back-ordinal layer, the
 * other reads one enumerated property of an indexed layer as a string ID.
 */
namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool DocumentHasBackground()
        {
            dynamic reference = EvvezoPSWrapper.GetActionReference();

            reference.PutProperty(
                (int)App.CharIDToTypeID("Prpr"),
                (int)App.CharIDToTypeID("Bckg"));

            reference.PutEnumerated(
                (int)App.CharIDToTypeID("Lyr "),
                (int)App.CharIDToTypeID("Ordn"),
                (int)App.CharIDToTypeID("Back"));

            // A COMException from the query is reported as false instead of surfacing to callers.
            try
            {
                return App.ExecuteActionGet(reference).GetBoolean((int)App.CharIDToTypeID("Bckg"));
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return false;
            }
        }

        /// <summary>
        /// Gets type of layer at specific index
        /// </summary>
        public static string GetLayerType(int _index, int _property)
        {
            dynamic reference = EvvezoPSWrapper.GetActionReference();

            reference.PutIndex((int)App.CharIDToTypeID("Lyr "), _index);

            // There is no catch here, so COM errors propagate; _property is a type ID whose
            // enumerated value is converted back to its string ID.
            return App.TypeIDToStringID(App.ExecuteActionGet(reference).GetEnumerationValue(_property));
        }
    }
}
