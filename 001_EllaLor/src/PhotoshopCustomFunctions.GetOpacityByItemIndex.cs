/*
 * Reads one layer's opacity from Photoshop by building an action reference to that property and
 * running an action-get on it.
 */
using System.Windows;
using System.Net.NetworkInformation;
using System.Security.Policy;
namespace EllaLor
{
    /// <summary>
    /// Class to expose our Photoshop functions in .NET 4.0
    /// </summary>
    public partial class PhotoshopCustomFunctions
    {
        #region Ad Blending Functions
        public static double GetOpacityByItemIndex(int _index)
        {
            dynamic theActionReference = EvvezoPSWrapper.GetActionReference();
            theActionReference.putProperty((int)App.CharIDToTypeID("Prpr"), (int)App.StringIDToTypeID("opacity"));
            // Targets the layer by its position in the stack, not by a layer identifier.
            theActionReference.putIndex((int)App.CharIDToTypeID("Lyr "), _index);
            // Reads the result back with the same opacity key the reference requested.
            return App.ExecuteActionGet(theActionReference).GetDouble((int)App.StringIDToTypeID("opacity"));
        }

        #endregion
    }
}
