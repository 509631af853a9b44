using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;

namespace nDo
{
    partial class CWindowFunctions
    {

        public static void DuplicateNormal2(Window _window)
        {
            //get selected view
            NormalView nv = _window.FindName("NormalView") as NormalView;
            //get selected view object (viewmodel)
            NormalObject no = nv.DataContext as NormalObject;
            //if layer set exists
            if (no.LayerSet != null)
            {
                //closeNormal scaler
                nDo.Normal.CNormalScaler.Hide();
                dynamic parent = no.LayerSet;
                App.ActiveDocument.ActiveLayer = parent;
                // This GUID text in each layer name is what gets swapped for the new short
                // identifier.
                String guid = no.GUID.ToString();
                String newName = ShortGuid.NewGuid();
                dynamic group = EllaLor.PhotoshopCustomFunctions.Duplicate(no.LayerSet.Name, 2);
               
                //rename layers of the copy
                for (int i = 1; i <= group.Layers.Count; i++)
                {
                    App.ActiveDocument.ActiveLayer = group.Layers[i];
                    // Layers is indexed from 1, and each copy's name comes from the original layer
                    // at the same index, so both groups must keep the same layer order.
                    group.Layers[i].Name = parent.Layers[i].Name.Replace(guid, newName);
                }

                App.ActiveDocument.ActiveLayer = group;

               EllaLor.PhotoshopCustomFunctions.CloseGroup(group);

                // The scaler is shown again only after the copy's group is closed.
                nDo.Normal.CNormalScaler.Show();

                no = new NormalObject(true);
                ReloadUI();

            }

        }
    }
}
