/*
 * Builds a collection of Layer objects from the contents of the active layer group by fetching
 * action descriptors one item index at a time through the dynamic App object. The constructor
 * reads the active layer's index, and if that layer opens a group it walks down the stack. It adds
 * each direct content layer as a Layer and each direct nested group as one Layer, which is added
 * only once its end marker fills in its Length and last-layer names. GetLayerProperties turns raw
 * descriptor values into percentages and a visibility flag, and App caches the application object
 * every query uses.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.ObjectModel;
using System.Windows;
using EllaLor;

namespace nDo
{
    class ObservableLayerSet : ObservableCollection<Layer>
    {
        private dynamic m_App;

        public ObservableLayerSet()
        {

            int layerIndex = PhotoshopCustomFunctions.GetItemIndexOfActiveLayer();
            int layerSectionKey = (int)App.StringIDToTypeID("layerSection");

            // The index is shifted down by one when the document has a background, before it is
            // used with PutIndex.
            if (PhotoshopCustomFunctions.DocumentHasBackground())
                layerIndex--;

            var actionReference = EvvezoPSWrapper.GetActionReference();
            actionReference.PutIndex((int)App.CharIDToTypeID("Lyr "), (layerIndex));
            dynamic actionDescriptor = App.ExecuteActionGet(actionReference);
            
            string layerSection = App.TypeIDToStringID(actionDescriptor.GetEnumerationValue(layerSectionKey));

            // If the active layer is not the start of a group, no layers are added and the
            // collection stays empty.
            if(layerSection == "layerSectionStart")
            {
                int depth = 0;
                Layer set = null;
                int length = 0;

                // Keeps every descriptor read in the walk, so an end marker can look back at the
                // item read just before it.
                List<dynamic> layerDescriptors = new List<dynamic>();
                int layerSetCount = 0;

                bool ended = false;
                // Walks downward through the stack, one index at a time. depth is 0 for direct
                // children of the selected group, 1 inside a nested group, 2 or more deeper.
                while (!ended)
                {
                    layerIndex--;
                    actionReference = EvvezoPSWrapper.GetActionReference();
                    actionReference.PutIndex((int)App.CharIDToTypeID("Lyr "), layerIndex);
                    actionDescriptor = App.ExecuteActionGet(actionReference);
                    layerDescriptors.Add(actionDescriptor);
                    layerSetCount++;

                    layerSection = App.TypeIDToStringID(actionDescriptor.GetEnumerationValue(layerSectionKey));

                    // A group start at depth 0 creates the nested group's Layer, but it is held in
                    // set and added only when its matching end is reached.
                    if(layerSection == "layerSectionStart")
                    {
                        if (depth == 0)
                        {
                            string name;
                            double opacity;
                            double fillOpacity;
                            bool visible;

                            GetLayerProperties(actionDescriptor, out name, out opacity, out fillOpacity, out visible);

                            set = new Layer(actionDescriptor, actionReference, layerSection, name, opacity, fillOpacity, visible, false);
                        }
                        depth++;
                    }
                    else if(layerSection == "layerSectionContent")
                    {
                        if (depth == 0)
                        {
                            string name = actionDescriptor.GetString((int)App.CharIDToTypeID("Nm  "));
                            // Content layers named " ", "  " or "white" are skipped and never
                            // added.
                            if (name != " " && name != "  " && name != "white")
                            {
                                double opacity;
                                double fillOpacity;
                                bool visible;

                                GetLayerProperties(actionDescriptor, out opacity, out fillOpacity, out visible);

                                Layer layer =  new Layer(actionDescriptor, actionReference, layerSection, name, opacity, fillOpacity, visible, false);
                                layer.GetRootType();
                                Add(layer);
                            }
                        }
                        else if(depth == 1)
                        {
                            // Length counts only content layers directly inside the nested group.
                            // Deeper groups add nothing, because depth is 2 or more inside them.
                            length++;
                        }
                    }
                    else if(layerSection == "layerSectionEnd")
                    {
                        if(depth == 2)
                        {
                            // The current end marker is at layerSetCount - 1, so layerSetCount - 2
                            // is the item read just before it. For example, with [A, End] the
                            // count is 2 and index 0 gives A. At depth 2 each closing sub-group
                            // overwrites this, so the last one closed wins.
                            string lastLayerName = layerDescriptors[layerSetCount - 2].GetString((int)App.CharIDToTypeID("Nm  "));
                            set.LastLayerOfLastLayerSetName = lastLayerName;
                        }
                        else if(depth == 1)
                        {
                            string name = layerDescriptors[layerSetCount - 2].GetString((int)App.CharIDToTypeID("Nm  "));
                            set.LastLayerName = name;
                            set.Length = length;
                            // Resetting here lets the next nested group at depth 0 start its count
                            // from zero.
                            length = 0;
                            set.GetRootType();
                            Add(set);
                            
                        }
                        else if(depth == 0)
                        {
                            // The end marker at depth 0 closes the selected group itself, so the
                            // walk stops there.
                            ended = true;
                        }
                        depth--;
                    }
                }
                
            }
        }

        private void GetLayerProperties(dynamic _actionDescripor, out double _opacity, out double _fillOpacity, out bool _visible)
        {
            // Descriptor opacity is on a 0–255 scale and is turned into a rounded percentage. For
            // example, 191 / 255 * 100 = 74.9, which rounds to 75.
            _opacity = Math.Round(((_actionDescripor.GetDouble((int)App.StringIDToTypeID("opacity")) / 255) * 100));
            _fillOpacity = Math.Round(((_actionDescripor.GetDouble((int)App.StringIDToTypeID("fillOpacity")) / 255) * 100));
            _visible = _actionDescripor.GetBoolean((int)App.StringIDToTypeID("visible"));
        }

        /// <summary>
        /// Gets name of Layer AS WELL as visibility, opacity and fill opacity through an actiondescriptor
        /// variable
        /// </summary>
        /// <param name="_actionDescripor"></param>
        private void GetLayerProperties(dynamic _actionDescripor, out string _name, out double _opacity, out double _fillOpacity, out bool _visible)
        {
            // The name is read here, and the shared overload then fills in the other three values.
            _name = _actionDescripor.GetString((int)App.CharIDToTypeID("Nm  "));

            GetLayerProperties(_actionDescripor, out _opacity, out _fillOpacity, out _visible);
        }

        private dynamic App
        {
            get
            {
                // The wrapper's application object is fetched on first access and cached for all
                // later queries.
                if (m_App == null)
                    m_App = EvvezoPSWrapper.App;
                return m_App;
            }
        }
    }
}
