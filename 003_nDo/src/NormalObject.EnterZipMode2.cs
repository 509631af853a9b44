/*
 * Switches this normal object into Zip edit mode. It leaves Sculpt mode if the root layer records
 * it, makes the last layer of m_Normal the new root, and builds a merged layer carrying the root's
 * copied style before hiding the root and closing the group.
 */
using Microsoft.CSharp.RuntimeBinder;
using System.Runtime.CompilerServices;
using System.Xml.Xsl;
using System.Windows;
using System.Windows.Controls;
using EllaLor;
using nDo.Normal;
namespace nDo
{
        public partial class NormalObject
        {
            //Enter Zip Mode
            public void EnterZipMode2()
            {
                if (nDo.Normal.CNormalRoot.GetRootProperty(m_RootLayer, "editMode") == "Sculpt")
                {
                    ExitSculptModeSimple();
                }
                m_EditMode = EEditMode.Zip;
                nDo.Normal.CNormalRoot.SetRootProperty(m_RootLayer, "editMode", m_EditMode.ToString());
                
                // The last layer takes the old root's name and replaces it, so later steps act on
                // the new root.
                App.ActiveDocument.ActiveLayer = m_Normal.Layers[m_Normal.Layers.Count - 1];
                App.ActiveDocument.ActiveLayer.Name = m_RootLayer.Name;
                m_RootLayer.Delete();
                m_RootLayer = this.App.ActiveDocument.ActiveLayer;
                
                // The style copied here is pasted onto the merged layer.
                PhotoshopCustomFunctions.CopyLayerStyle();
                
                PhotoshopCustomFunctions.Duplicate("Optimizing normal...", 2);
                PhotoshopCustomFunctions.SelectContinuous(0 + (string)m_GUID);
                this.App.ActiveDocument.ActiveLayer.Merge();
                PhotoshopCustomFunctions.PasteLayerStyle();
                PhotoshopCustomFunctions.BlendIf2("gray", 0, 0, 255, 255, 0, 0, 255, 255);
                this.App.ActiveDocument.ActiveLayer.FillOpacity = 100;
                PhotoshopCustomFunctions.HideLayerStyle();
                // Replaces the first character with 4, e.g. "2xyz" becomes "4xyz"; an empty name
                // throws.
                this.App.ActiveDocument.ActiveLayer.Name = 4 + this.App.ActiveDocument.ActiveLayer.Name.Substring(1);
                this.App.ActiveDocument.ActiveLayer = m_RootLayer;
                PhotoshopCustomFunctions.ClearLayerStyle();
                // The root keeps no style and is fully transparent; m_Normal then becomes what
                // CloseGroup returns.
                m_RootLayer.Opacity = 0;
                m_Normal = PhotoshopCustomFunctions.CloseGroup(m_Normal);
            }
        }
}
