namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// Returns a dynamic layer object from the host, not the descriptor built here.
        /// </summary>
        public static dynamic DuplicateByName(string inName, string outName, int version)
        {
            //In some cases we may need to access the information stored in the CS5 ActionDescriptor, so we store it for later use
            dynamic descriptor = EvvezoPSWrapper.GetActionDescriptor();
            dynamic layerRef = EvvezoPSWrapper.GetActionReference();

            // The source layer is looked up by name, so inName must match an existing layer in the
            // active document.
            layerRef.PutName((int)App.StringIDToTypeID("layer"), inName);

            //Dupe!
            descriptor.PutReference((int)App.StringIDToTypeID("null"), layerRef);

            descriptor.PutString((int)App.StringIDToTypeID("name"), outName);

            descriptor.PutInteger((int)App.StringIDToTypeID("version"), version);

            //Need to end up with the active layer being the new duped one
            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("duplicate"), descriptor, 3);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return null;
            }

            return App.ActiveDocument.ActiveLayer;
        }
    }
}
