/*
 * Applies "Blend If" ranges for one channel to the active layer by building a nested action
 * descriptor and running it as a "set" action. The layer reference, the channel's blend-range
 * descriptor inside a one-item list, and a layer-effects scale are assembled into a single
 * descriptor before any execution happens. The result reports whether execution raised a COM
 * error.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        public static Boolean BlendIf(String channel, Int32 srcBlackMin, Int32 srcBlackMax, Int32 srcWhiteMin, Int32 srcWhiteMax, Int32 destBlackMin, Int32 destBlackMax, Int32 destWhiteMin, Int32 destWhiteMax, Double scale)
        {
            dynamic setDesc = EvvezoPSWrapper.GetActionDescriptor();
            dynamic layerRef = EvvezoPSWrapper.GetActionReference();
            
            // Pointing the reference at the ordinal target makes the action apply to the currently
            // targeted layer, not a layer chosen by name or index.
            layerRef.PutEnumerated((int)App.StringIDToTypeID("layer"),
                                    (int)App.StringIDToTypeID("ordinal"),
                                    (int)App.StringIDToTypeID("targetEnum"));
            
            setDesc.PutReference((int)App.StringIDToTypeID("null"), layerRef);

            dynamic effectsDesc = EvvezoPSWrapper.GetActionDescriptor();
            dynamic rangeList = EvvezoPSWrapper.GetActionList();
            dynamic rangeDesc = EvvezoPSWrapper.GetActionDescriptor();
            
            dynamic channelRef = EvvezoPSWrapper.GetActionReference();
            // The channel argument is turned into a type ID as it stands, so it must be an ID the
            // application recognises.
            channelRef.PutEnumerated((int)App.StringIDToTypeID("channel"),
                                    (int)App.StringIDToTypeID("channel"),
                                    (int)App.StringIDToTypeID(channel));
            
            rangeDesc.PutReference((int)App.StringIDToTypeID("channel"), channelRef);
            
            // The eight integers pass through unchecked, so any range limits are enforced only by
            // the application.
            rangeDesc.PutInteger((int)App.StringIDToTypeID("srcBlackMin"), srcBlackMin);
            rangeDesc.PutInteger((int)App.StringIDToTypeID("srcBlackMax"), srcBlackMax);
            rangeDesc.PutInteger((int)App.CharIDToTypeID("SrcW"), srcWhiteMin);
            rangeDesc.PutInteger((int)App.CharIDToTypeID("Srcm"), srcWhiteMax);
            rangeDesc.PutInteger((int)App.CharIDToTypeID("DstB"), destBlackMin);
            rangeDesc.PutInteger((int)App.CharIDToTypeID("Dstl"), destBlackMax);
            rangeDesc.PutInteger((int)App.CharIDToTypeID("DstW"), destWhiteMin);
            rangeDesc.PutInteger((int)App.CharIDToTypeID("Dstt"), destWhiteMax);
            
            // The list holds exactly one range descriptor, so each call sets ranges for only the
            // named channel.
            rangeList.PutObject((int)App.StringIDToTypeID("blendRange"), rangeDesc);
            
            effectsDesc.PutList((int)App.StringIDToTypeID("blendRange"), rangeList);
            
            dynamic layerEffectsDesc = EvvezoPSWrapper.GetActionDescriptor();
            
            // The scale value is sent tagged as a percent.
            layerEffectsDesc.PutUnitDouble((int)App.StringIDToTypeID("scale"), (int)App.StringIDToTypeID("percentUnit"), scale);
            
            effectsDesc.PutObject((int)App.StringIDToTypeID("layerEffects"), (int)App.StringIDToTypeID("layerEffects"), layerEffectsDesc);
            
            setDesc.PutObject((int)App.StringIDToTypeID("to"), (int)App.StringIDToTypeID("layer"), effectsDesc);
            
            try
            {
                // Only COM failures become false; any other exception type propagates to the
                // caller.
                App.ExecuteAction((int)App.StringIDToTypeID("set"), setDesc, 3);
            }
            catch (COMException)
            {
                return false;
            }
            return true;
        }
    }
}
