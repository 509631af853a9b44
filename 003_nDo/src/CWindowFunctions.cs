/*
 * Picks which editing panel the main window shows and which preview mode the previewer uses, based
 * on the active document's root type and its active layer. ReloadUI sorts the current selection
 * into one root type. It then calls HideAllViews to clear every panel flag in the shared
 * application settings, turns on the flags for that type and sets the previewer's current view.
 * The order matters because one branch reads a flag back after setting it and relies on the reset
 * having happened first. SelectLayerParent moves the selection up one level and does not refresh
 * the panels itself, and COM errors from the host document are swallowed throughout.
 */
using System.IO.Packaging;
using System.Windows;
using Microsoft.CSharp.RuntimeBinder;
using System.Runtime.InteropServices;
using NT = nDo.Normal.CNormalCommon;

namespace nDo
{
    internal partial class CWindowFunctions
    {
        /// <summary>
        /// Rebuilds the panel state for the current selection. When the window is minimized nothing
        /// runs, so the flags and the previewer view keep their old values until a later call. A
        /// COMException from the document count or the root type lookup ends the update with every
        /// flag left as it was.
        /// </summary>
        public static void ReloadUI()
        {
            Window window = mainWindow;
            if (window.WindowState != WindowState.Minimized)
            {
                try
                {
                    // With no open documents the else branch shows only the create-document panel
                    // and turns the previewer off.
                    if (App.Documents.Count > 0)
                    {
                        EllaLor.ERootType returnRootType = GetAbstractRootType(App.ActiveDocument);
                        // rootType keeps the root type before any remapping. When the document
                        // root is ArtLayer it becomes the active layer's own root type, and the
                        // uncontained case reads it to choose photograph or no-bevel options after
                        // returnRootType has been changed to Uncontained.
                        EllaLor.ERootType rootType = returnRootType;
                        try
                        {
                            Layer layer = null;
                            // An art layer needs a second look: its role comes first from its
                            // exact name, then from its own root type and whether it sits inside a
                            // normal group.
                            if (returnRootType == EllaLor.ERootType.ArtLayer)
                            {
                                layer = new Layer(true);
                                EllaLor.ERootType abstractRootType = layer.RootType;
                                rootType = abstractRootType;
                                // Names are compared exactly and case-sensitively, so a layer
                                // called "Diffuse" falls through to the root type checks. Each
                                // name match also replaces the main window's DataContext with a
                                // new group Layer before the switch, and HideAllViews does not
                                // undo that.
                                if (layer.Name == "DISPLACEMENT")
                                {
                                    returnRootType = EllaLor.ERootType.Heightmap;
                                    mainWindow.DataContext = new Layer(EllaLor.ERootType.HeightmapMainGroup, "Displacement");
                                }
                                else if (layer.Name == "DIFFUSE")
                                {
                                    returnRootType = EllaLor.ERootType.eDIFFUSE_MAP_LAYER;
                                    mainWindow.DataContext = new Layer(EllaLor.ERootType.DiffuseMainGroup, "Diffuse");
                                }
                                else if (layer.Name == "SPECULAR")
                                {
                                    returnRootType = EllaLor.ERootType.eSPECULAR_MAP_LAYER;
                                    mainWindow.DataContext = new Layer(EllaLor.ERootType.SpecularMainGroup, "Specular");
                                }
                                else if (abstractRootType == EllaLor.ERootType.DiffuseMainGroup || abstractRootType == EllaLor.ERootType.SpecularMainGroup ||
                                         abstractRootType == EllaLor.ERootType.AmbientOcclusion || abstractRootType == EllaLor.ERootType.AmbientOcclusionContainer)
                                {
                                    returnRootType = abstractRootType;
                                }
                                else
                                {
                                    // For example, an art layer that is not a named map and sits
                                    // outside a normal group becomes Uncontained. Inside a normal
                                    // group it becomes Normal when layer.IsNormal is true, and
                                    // otherwise it keeps its own root type.
                                    if (NT.IsContainedWithinNormalGroup() == false)
                                    {
                                        returnRootType = EllaLor.ERootType.Uncontained;
                                    }
                                    else
                                    {
                                        if (layer.IsNormal)
                                        {
                                            returnRootType = EllaLor.ERootType.Normal;
                                        }
                                        else
                                        {
                                            returnRootType = abstractRootType;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // For every other document root type the only remap is to
                                // Uncontained when the selection is outside a normal group, so the
                                // switch sees the raw type only when
                                // NT.IsContainedWithinNormalGroup returns true.
                                layer = new Layer(returnRootType, true);
                                if (NT.IsContainedWithinNormalGroup() == false)
                                {
                                    returnRootType = EllaLor.ERootType.Uncontained;
                                }
                            }

                            // Clearing every flag here must come before the switch. The normal
                            // group case reads NormalViewVisibility back to learn which branch it
                            // took, and a stale true would hide the option panels. Root types with
                            // no case leave all panels hidden and the previewer on its previous
                            // view.
                            HideAllViews();

                            switch (returnRootType)
                            {
                                case EllaLor.ERootType.HeightmapMainGroup:
                                case EllaLor.ERootType.Heightmap:
                                    Properties.Settings.Default.DisplacementViewVisibility = true;
                                    Data.PreviewerWindow.m_CurrentView = Data.EPreviewerViewTypes.VIEW_HEIGHT;
                                    break;
                                case EllaLor.ERootType.eDIFFUSE_MAP_LAYER:
                                    Properties.Settings.Default.DiffuseViewVisibility = true;
                                    Data.PreviewerWindow.m_CurrentView = Data.EPreviewerViewTypes.VIEW_DIFFUSE;
                                    break;
                                case EllaLor.ERootType.eSPECULAR_MAP_LAYER:
                                    // Specular map layers share the diffuse visibility flag, and
                                    // only the previewer view tells them apart.
                                    Properties.Settings.Default.DiffuseViewVisibility = true;
                                    Data.PreviewerWindow.m_CurrentView = Data.EPreviewerViewTypes.VIEW_SPECULAR;
                                    break;
                                case EllaLor.ERootType.NormalMainGroup:
                                case EllaLor.ERootType.eHIGH_LAYER_SET:
                                case EllaLor.ERootType.eMID_LAYER_SET:
                                case EllaLor.ERootType.eLOW_LAYER_SET:
                                case EllaLor.ERootType.eHIGH_DETAIL_LAYER_SET:
                                case EllaLor.ERootType.eMID_DETAIL_LAYER_SET:
                                case EllaLor.ERootType.eLOW_DETAIL_LAYER_SET:
                                case EllaLor.ERootType.Photograph:
                                case EllaLor.ERootType.Normal:
                                case EllaLor.ERootType.EdgeBrush:
                                case EllaLor.ERootType.EdgeSelection:
                                case EllaLor.ERootType.Selection:
                                case EllaLor.ERootType.PathOpen:
                                case EllaLor.ERootType.PathClosed:
                                    // The NormalObject built for this type decides the panel. With
                                    // a LayerSet, the normal editor is bound to it. Without one,
                                    // the manual creation panel is shown instead. Both use the
                                    // normal preview.
                                    NormalObject normalObject = new NormalObject(returnRootType);
                                    if (normalObject.LayerSet != null)
                                    {
                                        NormalView NormalView = window.FindName("NormalView") as NormalView;
                                        NormalView.DataContext = normalObject;
                                        Properties.Settings.Default.NormalViewVisibility = true;
                                        Data.PreviewerWindow.m_CurrentView = Data.EPreviewerViewTypes.VIEW_NORMAL;
                                    }
                                    else
                                    {
                                        Properties.Settings.Default.ManualNormalCreationViewVisibility = true;
                                        Data.PreviewerWindow.m_CurrentView = Data.EPreviewerViewTypes.VIEW_NORMAL;
                                    }

                                    // After HideAllViews this flag is false only when LayerSet was
                                    // null. In that case Photograph, EdgeBrush and EdgeSelection
                                    // also get their option panels next to the manual creation
                                    // panel. For example, a Photograph without a LayerSet shows
                                    // manual creation plus photograph options, while with a
                                    // LayerSet it shows only the normal editor.
                                    if (Properties.Settings.Default.NormalViewVisibility == false)
                                    {
                                        if (returnRootType == EllaLor.ERootType.Photograph)
                                        {
                                            Properties.Settings.Default.PhotographOptionsViewVisibility = true;
                                        }
                                        else if (returnRootType == EllaLor.ERootType.EdgeBrush ||
                                                returnRootType == EllaLor.ERootType.EdgeSelection)
                                        {
                                            Properties.Settings.Default.NoBevelOptionsViewVisibility = true;
                                        }
                                    }
                                    break;
                                // The layer set panel is shared by several group types, which
                                // differ only in previewer mode. Diffuse groups get VIEW_COLOR,
                                // matte, container, group and rough sets get VIEW_NORMAL, and
                                // clay, metal and the AO container get VIEW_AMBIENTOCLUSSION.
                                case EllaLor.ERootType.DiffuseMainGroup:
                                    Properties.Settings.Default.LayerSetViewVisibility = true;
                                    Data.PreviewerWindow.m_CurrentView = Data.EPreviewerViewTypes.VIEW_COLOR;
                                    break;
                                case EllaLor.ERootType.eMATTE_LAYER_SET:
                                case EllaLor.ERootType.NormalContainer:
                                case EllaLor.ERootType.Group:
                                    Properties.Settings.Default.LayerSetViewVisibility = true;
                                    Data.PreviewerWindow.m_CurrentView = Data.EPreviewerViewTypes.VIEW_NORMAL;
                                    break;
                                case EllaLor.ERootType.eCLAY_LAYER_SET:
                                case EllaLor.ERootType.AmbientOcclusionContainer:
                                    Properties.Settings.Default.LayerSetViewVisibility = true;
                                    Data.PreviewerWindow.m_CurrentView = Data.EPreviewerViewTypes.VIEW_AMBIENTOCLUSSION;
                                    break;
                                case EllaLor.ERootType.eROUGH_LAYER_SET:
                                    Properties.Settings.Default.LayerSetViewVisibility = true;
                                    Data.PreviewerWindow.m_CurrentView = Data.EPreviewerViewTypes.VIEW_NORMAL;
                                    break;
                                case EllaLor.ERootType.eMETAL_LAYER_SET:
                                    Properties.Settings.Default.LayerSetViewVisibility = true;
                                    Data.PreviewerWindow.m_CurrentView = Data.EPreviewerViewTypes.VIEW_AMBIENTOCLUSSION;
                                    break;
                                // Pigment swatch sets get no panel at all, only the colour
                                // preview.
                                case EllaLor.ERootType.ePIGMENT_COLOR_SWATCH_LAYER_SET:
                                    Data.PreviewerWindow.m_CurrentView = Data.EPreviewerViewTypes.VIEW_COLOR;
                                    break;
                                case EllaLor.ERootType.Uncontained:
                                    Properties.Settings.Default.UncontainedViewVisibility = true;
                                    Data.PreviewerWindow.m_CurrentView = Data.EPreviewerViewTypes.VIEW_COLOR;
                                    // Photograph options appear for Photograph, and no-bevel
                                    // options only for EdgeBrush. In the non-image branch
                                    // rootType is still the document root type.
                                    if (rootType == EllaLor.ERootType.Photograph)
                                    {
                                        Properties.Settings.Default.PhotographOptionsViewVisibility = true;
                                    }
                                    else if (rootType == EllaLor.ERootType.EdgeBrush)
                                    {
                                        Properties.Settings.Default.NoBevelOptionsViewVisibility = true;
                                    }
                                    break;
                                case EllaLor.ERootType.eHIGH_MAIN_NORMAL_LAYER:
                                    // The main high normal layer is edited through a NormalObject
                                    // built for Normal. Unlike the group case, LayerSet is
                                    // not checked for null here.
                                    NormalView highNormalView = window.FindName("NormalView") as NormalView;
                                    highNormalView.DataContext = new NormalObject(EllaLor.ERootType.Normal);
                                    Properties.Settings.Default.NormalViewVisibility = true;
                                    Data.PreviewerWindow.m_CurrentView = Data.EPreviewerViewTypes.VIEW_NORMAL;
                                    break;
                                case EllaLor.ERootType.AmbientOcclusion:
                                    {
                                        AmbientOcclusionView AMOView = window.FindName("AmbientOcclusionView") as AmbientOcclusionView;
                                        // The AO panel's object is built directly from the host's
                                        // active layer, not from the Layer created above.
                                        AMOView.DataContext = new AmbientOcclusion.AmbientOcclusionObject(App.ActiveDocument.ActiveLayer);
                                        Properties.Settings.Default.AmbientOcclusionViewVisibility = true;
                                        Data.PreviewerWindow.m_CurrentView = Data.EPreviewerViewTypes.VIEW_AMBIENTOCLUSSION;
                                    }
                                    break;
                                // Both types show no panel, only the colour preview. ArtLayer
                                // arrives here only when an art layer inside a normal group is not
                                // normal and its own root type is ArtLayer.
                                case EllaLor.ERootType.SpecularMainGroup:
                                case EllaLor.ERootType.ArtLayer:
                                    Data.PreviewerWindow.m_CurrentView = Data.EPreviewerViewTypes.VIEW_COLOR;
                                    break;
                            }
                        }
                        catch (COMException ex) { }
                    }
                    else
                    {
                        HideAllViews();

                        Properties.Settings.Default.CreateDocumentViewVisibility = true;
                        Data.PreviewerWindow.m_CurrentView = Data.EPreviewerViewTypes.VIEW_NONE;
                    }
                }
                catch (COMException ex) { }
            }
        }

        /// <summary>
        /// Sets all ten panel visibility flags to false, so callers can then turn on only the ones
        /// they want. ReloadUI calls it before every change to the panels.
        /// </summary>
        public static void HideAllViews()
        {
            Properties.Settings.Default.NormalViewVisibility = false;
            Properties.Settings.Default.AmbientOcclusionViewVisibility = false;
            Properties.Settings.Default.ManualNormalCreationViewVisibility = false;
            Properties.Settings.Default.UncontainedViewVisibility = false;
            Properties.Settings.Default.LayerSetViewVisibility = false;
            Properties.Settings.Default.CreateDocumentViewVisibility = false;
            Properties.Settings.Default.PhotographOptionsViewVisibility = false;
            Properties.Settings.Default.NoBevelOptionsViewVisibility = false;
            Properties.Settings.Default.DisplacementViewVisibility = false;
            Properties.Settings.Default.DiffuseViewVisibility = false;
        }

        /// <summary>
        /// Makes the active layer's parent the active layer. Any COMException from the host is
        /// ignored, and the panels keep whatever state they had until ReloadUI runs again.
        /// </summary>
        public static void SelectLayerParent()
        {
            try
            {
                App.ActiveDocument.ActiveLayer = App.ActiveDocument.ActiveLayer.Parent;
            }
            catch (COMException ex) { }
        }
    }
}
