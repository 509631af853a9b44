namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// Builds one set action for the active layer's blend range on a single channel and returns
        /// true if the editor accepts it, false if it rejects it with a COM error.
        /// </summary>
        public static bool BlendIf2(string channel, int srcBlackMin, int srcBlackMax, int srcWhiteMin, int srcWhiteMax, int destBlackMin, int destBlackMax, int destWhiteMin, int desaturate)
        {
			
			// Params
			dynamic vStr = EvvezoPSWrapper.GetActionDescriptor();			
			dynamic rStr = EvvezoPSWrapper.GetActionReference();
			// The ordinal target enum makes the action apply to whichever layer is currently
			// active, not a fixed layer.
			rStr.PutEnumerated( (int)App.StringIDToTypeID( "layer" ), (int)App.StringIDToTypeID( "ordinal" ), (int)App.StringIDToTypeID( "targetEnum" ) );
            vStr.PutReference( (int)App.StringIDToTypeID( "null" ), rStr );     
            dynamic toStr = EvvezoPSWrapper.GetActionDescriptor();
			dynamic vArrayStr = EvvezoPSWrapper.GetActionList();
			dynamic st1Str = EvvezoPSWrapper.GetActionDescriptor();
                
            // source
            dynamic rStr2 = EvvezoPSWrapper.GetActionReference();    
            // The channel argument is converted to a type ID as given, so it must be a channel
            // name the editor recognises.
            rStr2.PutEnumerated( (int)App.StringIDToTypeID( "channel" ), (int)App.StringIDToTypeID( "channel" ), (int)App.StringIDToTypeID( channel ) );
            st1Str.PutReference( (int)App.StringIDToTypeID( "channel" ), rStr2 );
            st1Str.PutInteger( (int)App.StringIDToTypeID( "srcBlackMin" ), srcBlackMin );
            st1Str.PutInteger( (int)App.CharIDToTypeID( "Srcl" ), srcBlackMax );
            st1Str.PutInteger( (int)App.StringIDToTypeID( "srcWhiteMin" ), srcWhiteMin );
            st1Str.PutInteger( (int)App.CharIDToTypeID( "Srcm" ), srcWhiteMax );
            st1Str.PutInteger( (int)App.CharIDToTypeID( "DstB" ), destBlackMin );
            st1Str.PutInteger( (int)App.CharIDToTypeID( "Dstl" ), destBlackMax );
            st1Str.PutInteger( (int)App.CharIDToTypeID( "DstW" ), destWhiteMin );
            st1Str.PutInteger( (int)App.CharIDToTypeID( "Dstt" ), desaturate );
            vArrayStr.PutObject( (int)App.StringIDToTypeID( "blendRange" ), st1Str );
            // The list holds a single range descriptor, so only the chosen channel's range is
            // sent.
            toStr.PutList( (int)App.StringIDToTypeID( "blendRange" ), vArrayStr );
            vStr.PutObject( (int)App.StringIDToTypeID( "to" ), (int)App.StringIDToTypeID( "layer" ), toStr );
			
			//now execute the action
            try
            {
                App.ExecuteAction( (int)App.StringIDToTypeID( "set" ), vStr, 3 );
                return true;
            }
            catch (System.Runtime.InteropServices.COMException comError)
            {
                // Only COM errors are turned into false; any other exception reaches the caller.
                return false;
            }
        }
    }
}
