/*
 * Menu actions that build a normal map from a height or displacement layer, and that paste a
 * clipboard bitmap into a new document before applying a preset or running a conversion.
 * HeightToNormal works on a duplicate document and then syncs the previewer against both the
 * source and the duplicate. Both clipboard handlers depend on PasteClipBoardToNewDocument
 * succeeding before they touch the active document. The preset and convert popups are hidden while
 * the work runs and shown again afterwards.
 */
namespace nDo
{
    using System;
    using System.CodeDom.Compiler;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using CnDoSettings = nDo.Data.CnDoSettings;
    using EllaLor;
    using EPreviewerViewTypes = nDo.Data.EPreviewerViewTypes;
    using nDo;
    using nDo.Data;
    using nDo.Normal;
    using nDo.Properties;
    using System.Windows.Media.Effects;
    using System.Windows.Threading;
    using PreviewerWindow = nDo.Data.PreviewerWindow;

    public partial class MenuView : UserControl, IComponentConnector
    {
        private void HeightToNormal()
        {


            // Kept so the source document can be made active again later, once the duplicate has
            // taken over as the active document.
            dynamic oldDocument = EllaLor.EvvezoPSWrapper.App.ActiveDocument;

            // If a DISPLACEMENT layer can be copied into a new Normal document, it is merged,
            // backed with a full-strength gray fill and auto-levelled. Otherwise the layer named
            // first is duplicated instead, and a layer is added and removed at once.
            if (EllaLor.PhotoshopCustomFunctions.DuplicateLayerToNewDocument("DISPLACEMENT", "Normal"))
            {
                EllaLor.EvvezoPSWrapper.App.ActiveDocument.ActiveLayer.Merge();
                EllaLor.PhotoshopCustomFunctions.Fill("gray", 100, "behind");
                EllaLor.EvvezoPSWrapper.App.ActiveDocument.ActiveLayer.AutoLevels();
            }
            else
            {

                dynamic tempDocument = EllaLor.PhotoshopCustomFunctions.DuplicateToNewDocument("first", "Normal", true);
                tempDocument.ArtLayers.Add().Delete();
            }


            // The fixed value 2 sends control to the branch that calls HeightToRegularNormal and
            // then NormalToNDO, with normal channels turned off.
            int height2normalLocation = 2;

            switch (height2normalLocation)
            {
                case 0:
                    bool createNormalValue = Settings.Default.AutoCreateNormal;
                    Settings.Default.AutoCreateNormal = true;
                    NormalObject heightNormal = new NormalObject(EllaLor.ERootType.Heightmap);
                    Settings.Default.AutoCreateNormal = createNormalValue;
                    heightNormal.Size = 16;
                    heightNormal.Curve = "Half Round";
                    CNormalScaler.CreateScaler();
                    heightNormal.Render();
                    break;
                case 1:
                    string presetPath = Path.GetFullPath(CnDoSettings.DataWritePath + "\\Presets\\NormalPresets\\General\\Standard\\Height to Normal.xml");
                    NormalObject presetNormal = new NormalObject(EllaLor.ERootType.Normal);
                    presetNormal.ApplyPreset(presetPath);
                    CWindowFunctions.ReloadUI();
                    PresetPopup.IsOpen = false;
                    break;
                case 2:
                    HeightToRegularNormal();

                    EllaLor.PhotoshopCustomFunctions.NormalToNDO();
                    CWindowFunctions.SetNormalChannels(false);
                    break;

            }

            nDo.Data.PreviewerWindow.m_CurrentView = EPreviewerViewTypes.VIEW_HEIGHT;
            nDo.Data.PreviewerWindow.EnsurePreviewerContext();



            // The instructions are read from the new document before switching, because the switch
            // changes what ActiveDocument returns.
            dynamic newDocument = EllaLor.EvvezoPSWrapper.App.ActiveDocument;
            string instruct = EllaLor.EvvezoPSWrapper.App.ActiveDocument.Info.Instructions;
            // The source document is made active only long enough to receive the copied
            // instructions and to push the colour view to the previewer. The new document is then
            // restored, and the view is set back to height.
            EllaLor.EvvezoPSWrapper.App.ActiveDocument = oldDocument;
            EllaLor.EvvezoPSWrapper.App.ActiveDocument.Info.Instructions = instruct;

            nDo.Data.PreviewerWindow.m_CurrentView = EPreviewerViewTypes.VIEW_COLOR;
            nDo.Data.PreviewerWindow.PropageateToPrevewier();

            EllaLor.EvvezoPSWrapper.App.ActiveDocument = newDocument;

            nDo.Data.PreviewerWindow.m_CurrentView = EPreviewerViewTypes.VIEW_HEIGHT;
        }

        private void ApplyPresetToClipBoard(object sender, RoutedEventArgs e)
        {
            if (PasteClipBoardToNewDocument("New Photo-normal"))
            {
                TogglePopup(PresetPopup, false);
                ApplyPreset();
                TogglePopup(PresetPopup, true);
            }

        }

        private void ConvertClipBoard(object sender, RoutedEventArgs e)
        {
            // The popup stays hidden for the whole conversion. It is reopened whether or not the
            // paste succeeds.
            TogglePopup(ConvertPopup, false);

            string docName = string.Empty;

            // The checked button sets the document name, and that name later decides the extra
            // normal-map setup. If no button is checked, the name stays empty and the Normal
            // branch is skipped.
            if (ConvertFromNormalButton.IsChecked.Value)
            {
                docName = "Normal";
            }
            else if (ConvertFromCavityButton.IsChecked.Value)
            {
                docName = "Cavity";
            }
            else if (ConvertFromHeightButton.IsChecked.Value)
            {
                docName = "Height";
            }

            if (PasteClipBoardToNewDocument(docName))
            {
                if (docName == "Normal")
                {
                    // The NDO layout and channel setup run only when the pasted document has no
                    // NORMAL layer yet.
                    if (EllaLor.PhotoshopCustomFunctions.LayerExists("NORMAL") == false)
                    {
                        EllaLor.PhotoshopCustomFunctions.NormalToNDO();
                        CWindowFunctions.SetNormalChannels(false);
                    }

                    nDo.Data.PreviewerWindow.m_CurrentView = EPreviewerViewTypes.VIEW_HEIGHT;
                    nDo.Data.PreviewerWindow.EnsurePreviewerContext();
                }

                Convert();
                CWindowFunctions.ReloadUI();
            }

            TogglePopup(ConvertPopup, true);
        }

        /// <summary>
        /// Returns true only when the clipboard holds a bitmap and the paste into a new document of
        /// the bitmap's pixel size succeeds. In every other case it shows the "No image" dialog and
        /// returns false. A failed paste also reaches the dialog, and the newly added document
        /// stays open.
        /// </summary>
        private bool PasteClipBoardToNewDocument(string documentName)
        {
            if (Clipboard.GetDataObject().GetDataPresent(System.Windows.DataFormats.Bitmap))
            {
                var image = System.Windows.Clipboard.GetImage();
                EllaLor.EvvezoPSWrapper.App.Documents.Add((double)image.PixelWidth, (double)image.PixelHeight, null,
                    /* documentName */ documentName,
                    /* NewDocumentMode.psRGBColor */ 2,
                    3, null, null, null);
                if (PhotoshopCustomFunctions.Paste())
                {
                    return true;
                }
            }
            CEHModalDialog dialog = new CEHModalDialog("No image was found in clipboard!", "Oops!", false);
            dialog.ShowDialog();
            return false;
        }
    }
}
