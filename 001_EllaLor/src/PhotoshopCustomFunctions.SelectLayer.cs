namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {       
        /// <summary>
        /// Selects the layer with the given name in the active document through the action
        /// interface; returns false only when the editor rejects the action with a COM error.
        /// </summary>
        public static bool SelectLayer(string layer, bool makeVisible)
        {
            var actionDesc = EvvezoPSWrapper.GetActionDescriptor();
            var actionRef = EvvezoPSWrapper.GetActionReference();
            //Set Layer name in the action reference.
            actionRef.PutName((int)App.StringIDToTypeID("layer"),
                layer);
            //Put the reference in the action descriptor.
            actionDesc.PutReference((int)App.StringIDToTypeID("null"),
                actionRef);
            //Set whether its visible incase its not
            actionDesc.PutBoolean((int)App.StringIDToTypeID("makeVisible"),
                makeVisible);
            try
            {
                //execute the select command.
                App.ExecuteAction((int)App.StringIDToTypeID("select"),
                    actionDesc,
                    3);
                // Reaching here means the select action ran without a COM error.
                return true;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // Other exception types still propagate to the caller.
                return false;
            }   
            
        }
    }
}
