using System.Windows;
using System.Runtime.InteropServices;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// Sets the named layer's opacity via a Photoshop "set" action; returns false only when
        /// Photoshop raises a COMException.
        /// </summary>
        public static bool SetOpacityOfLayer(double opacity, string layer)
        {
            var playObjRefLayer = EvvezoPSWrapper.GetActionDescriptor();
            var idOrdn = EvvezoPSWrapper.GetActionReference();

            // The layer is targeted by name, so the reference resolves to whichever layer
            // Photoshop finds under that name.
            idOrdn.PutName((int)App.StringIDToTypeID("layer"), layer);
            playObjRefLayer.PutReference((int)App.StringIDToTypeID("null"), idOrdn);

            var playObjTemplatei = EvvezoPSWrapper.GetActionDescriptor();
            var idOpct = (int)App.StringIDToTypeID("opacity");
            var idPrc = (int)App.StringIDToTypeID("percentUnit");
            // Opacity is sent in percent units, so 50 means half opaque.
            playObjTemplatei.PutUnitDouble(idOpct, idPrc, opacity);

            var idTo = (int)App.StringIDToTypeID("to");
            var idLyr = (int)App.StringIDToTypeID("layer");

            playObjRefLayer.PutObject(idTo, idLyr, playObjTemplatei);

            try
            {
                var idSetd = (int)App.StringIDToTypeID("set");
                // Only this call is guarded; failures while building descriptors propagate.
                App.ExecuteAction(idSetd, playObjRefLayer, 3);
                return true;
            }
            catch (COMException)
            {
                return false;
            }
        }
    }
}
