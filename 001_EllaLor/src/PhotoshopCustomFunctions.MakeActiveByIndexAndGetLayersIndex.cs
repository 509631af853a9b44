using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Xml.Serialization;
using System.Dynamic;
using System.Runtime.CompilerServices;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        public static void MakeActiveByIndex(int _index, bool _visible)
        {
            dynamic ActionDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            dynamic ActionReference = EvvezoPSWrapper.GetActionReference();

            ActionReference.PutIndex((int)App.CharIDToTypeID("Lyr "), _index);

            ActionDescriptor.PutReference((int)App.CharIDToTypeID("null"), ActionReference);
            // The MkVs flag carries _visible, so the selected layer can also be made visible in
            // the same step.
            ActionDescriptor.PutBoolean((int)App.CharIDToTypeID("MkVs"), _visible);

            // The select action runs with the descriptor built above and dialog mode 3.
            App.ExecuteAction((int)App.CharIDToTypeID("slct"), ActionDescriptor, 3);
        }

        public static List<int> GetLayersIndex(bool _searchEntireDocument, bool _includeLayers)
        {
            // In a group, the scan covers the GetLayerSetLayerCount items just below the group; its
            // item index counts from 1 even where a background makes layer indexes count from 0.
            int LayerCount = (_searchEntireDocument ? PhotoshopCustomFunctions.GetDocumentLayerCount() : PhotoshopCustomFunctions.GetItemIndexOfActiveLayer() - (PhotoshopCustomFunctions.DocumentHasBackground() ? 2 : 1));
            List<int> LayersIndex = new List<int>();
            int StartIndex = _searchEntireDocument ? (PhotoshopCustomFunctions.DocumentHasBackground() ? 0 : 1) : LayerCount + 1 - PhotoshopCustomFunctions.GetLayerSetLayerCount();
            int LayerSection = (int)App.StringIDToTypeID("layerSection");

            // Index 0 is the background when there is one; the count leaves the background out, so
            // the top layer has index LayerCount either way.
            for (int i = StartIndex; i <= LayerCount; i++)
            {
                string LayerType = PhotoshopCustomFunctions.GetLayerType(i, LayerSection);
                if (LayerType == "layerSectionStart")
                {
                    // Group starts are always listed. Layers inside groups are listed only when
                    // _includeLayers is set.
                    LayersIndex.Add(i);
                }
                else if (_includeLayers && LayerType == "layerSectionContent")
                {
                    LayersIndex.Add(i);
                }
            }

            return LayersIndex;
        }
    }
}
