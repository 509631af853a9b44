/*
 * Sets the blend-if ranges of the currently targeted Photoshop layer for one channel. BlendIf2
 * nests a range descriptor in a list, the list in a layer descriptor and that in a top-level "set"
 * descriptor, then executes it, returning true on success and false on a COM error.
 */
namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool BlendIf2(string channel, int srcBlackMin, int srcBlackMax, int srcWhiteMin, int srcWhiteMax, int destBlackMin, int destBlackMax, int destWhiteMin, int destWhiteMax)
        {
			
			// Params
			dynamic setDesc = EvvezoPSWrapper.GetActionDescriptor();			
			dynamic layerRef = EvvezoPSWrapper.GetActionReference();
			// The ordinal/targetEnum reference aims the action at whichever layer is currently
			// targeted, not at a layer chosen by name or index.
			layerRef.PutEnumerated( (int)App.StringIDToTypeID( "layer" ), (int)App.StringIDToTypeID( "ordinal" ), (int)App.StringIDToTypeID( "targetEnum" ) );
            setDesc.PutReference( (int)App.StringIDToTypeID( "null" ), layerRef );     
            dynamic layerDesc = EvvezoPSWrapper.GetActionDescriptor();
			dynamic rangeList = EvvezoPSWrapper.GetActionList();
			dynamic rangeDesc = EvvezoPSWrapper.GetActionDescriptor();
                
            // source
            dynamic channelRef = EvvezoPSWrapper.GetActionReference();    
            // The channel argument is converted to a type ID as given, so it must be a string ID
            // that Photoshop recognizes.
            channelRef.PutEnumerated( (int)App.StringIDToTypeID( "channel" ), (int)App.StringIDToTypeID( "channel" ), (int)App.StringIDToTypeID( channel ) );
            rangeDesc.PutReference( (int)App.StringIDToTypeID( "channel" ), channelRef );
            rangeDesc.PutInteger( (int)App.StringIDToTypeID( "srcBlackMin" ), srcBlackMin );
            // The eight limits are written without range checks; some keys use four-character IDs,
            // so both lookup methods are needed.
            rangeDesc.PutInteger( (int)App.CharIDToTypeID( "Srcl" ), srcBlackMax );
            rangeDesc.PutInteger( (int)App.StringIDToTypeID( "srcWhiteMin" ), srcWhiteMin );
            rangeDesc.PutInteger( (int)App.CharIDToTypeID( "Srcm" ), srcWhiteMax );
            rangeDesc.PutInteger( (int)App.CharIDToTypeID( "DstB" ), destBlackMin );
            rangeDesc.PutInteger( (int)App.CharIDToTypeID( "Dstl" ), destBlackMax );
            rangeDesc.PutInteger( (int)App.CharIDToTypeID( "DstW" ), destWhiteMin );
            rangeDesc.PutInteger( (int)App.CharIDToTypeID( "Dstt" ), destWhiteMax );
            // The list holds just this one range entry.
            rangeList.PutObject( (int)App.StringIDToTypeID( "blendRange" ), rangeDesc );
            layerDesc.PutList( (int)App.StringIDToTypeID( "blendRange" ), rangeList );
            setDesc.PutObject( (int)App.StringIDToTypeID( "to" ), (int)App.StringIDToTypeID( "layer" ), layerDesc );
			
			//now execute the action
            try
            {
                App.ExecuteAction( (int)App.StringIDToTypeID( "set" ), setDesc, 3 );
                return true;
            }
            catch (System.Runtime.InteropServices.COMException comError)
            {
                return false;
            }
        }
    }
}
