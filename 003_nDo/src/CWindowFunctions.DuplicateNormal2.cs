/*
 * Duplicates the layer group behind the window's normal view and renames each copied layer by
 * swapping the source's GUID text for a new short GUID. The normal scaler is hidden for the whole
 * operation and shown again before the UI is reloaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;

namespace nDo
{
    partial class CWindowFunctions
    {

        /// <summary>
        /// Does nothing when the view model has no layer set; the window must contain an element
        /// named "NormalView" whose data context is a NormalObject.
        /// </summary>
        public static void DuplicateNormal2(Window _window)
        {
            //get selected view
            NormalView normalView = _window.FindName("NormalView") as NormalView;
            //get selected view object (viewmodel)
            NormalObject normalObject = normalView.DataContext as NormalObject;
            //if layer set exists
            if (normalObject.LayerSet != null)
            {
                //closeNormal scaler
                nDo.Normal.CNormalScaler.Hide();
                dynamic parent = normalObject.LayerSet;
                App.ActiveDocument.ActiveLayer = parent;
                String guid = normalObject.GUID.ToString();
                String newGuid = ShortGuid.NewGuid();
                dynamic group = EllaLor.PhotoshopCustomFunctions.Duplicate(normalObject.LayerSet.Name, 2);
               
                //rename layers of the copy
                for (int i = 1; i <= group.Layers.Count; i++)
                {
                    App.ActiveDocument.ActiveLayer = group.Layers[i];
                    group.Layers[i].Name = parent.Layers[i].Name.Replace(guid, newGuid);
                }

                App.ActiveDocument.ActiveLayer = group;

               EllaLor.PhotoshopCustomFunctions.CloseGroup(group);

                nDo.Normal.CNormalScaler.Show();

                normalObject = new NormalObject(true);
                ReloadUI();

            }

        }
    }
}
