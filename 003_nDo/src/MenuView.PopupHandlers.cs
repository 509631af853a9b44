/*
 * Applies a normal-map preset chosen in the preset popup. It also keeps the tileable and
 * no-edge-bevel options from both being checked, and enables the convert popup's sources based on
 * what is available. ApplyPreset builds a NormalObject from either the normal root or a photograph
 * copy of the active document. It then reloads the UI and pushes the result to the previewer. When
 * a photograph copy was made, it also switches documents so the original document receives the
 * copy's instructions.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;
using System.IO;
using nDo.Data;
using EllaLor;

namespace nDo
{
    /// <summary>
    /// Interaction logic for MenuView.xaml
    /// </summary>
    public partial class MenuView : UserControl
    {
        void ApplyPreset()
        {
            ListBoxItem item = PresetListBox.SelectedItem as ListBoxItem;
            // The selected item's Tag carries the preset file path, which is resolved to an
            // absolute path before loading.
            String path = System.IO.Path.GetFullPath(item.Tag.ToString());

            NormalObject normalObject;
            // Captured before any document or view changes, so it reflects the previewer view at
            // the moment the preset is applied.
            bool shouldSwitchViewType = PreviewerWindow.m_CurrentView == EPreviewerViewTypes.VIEW_CREATENORMAL;

            // Stays null in the normal-view branch, which later routes the method to the single
            // propagate call.
            dynamic originalDocument = null;

            if (Properties.Settings.Default.NormalViewVisibility)
            {
                normalObject = new NormalObject(ERootType.Normal);
            }
            else
            {
                // Kept so the user's document can be made active again after the preset is applied
                // to the duplicate.
                originalDocument = EllaLor.EvvezoPSWrapper.App.ActiveDocument;
                dynamic tempDoc = PhotoshopCustomFunctions.DuplicateToNewDocument("first", "New Photo-normal", true);
                tempDoc.ArtLayers.Add().Delete();

                if ((int)tempDoc.Mode == 1)
                {
                    tempDoc.ChangeMode(2, null);
                }
                normalObject = new NormalObject(ERootType.Photograph);
            }

            normalObject.ApplyPreset(path);

            CWindowFunctions.ReloadUI();
            this.PresetPopup.IsOpen = false;

            // Either the previewer already showed the create-normal view or no duplicate was made,
            // so one propagate call is enough.
            if (shouldSwitchViewType || originalDocument == null)
            {
                PreviewerWindow.PropageateToPrevewier();
            }
            else
            {
                PreviewerWindow.EnsurePreviewerContext();
                var tempDoc = EllaLor.EvvezoPSWrapper.App.ActiveDocument;
                // Reads the instructions from the document active after EnsurePreviewerContext and
                // copies them onto the original document so it carries the same data.
                string instructions = tempDoc.Info.Instructions;

                EllaLor.EvvezoPSWrapper.App.ActiveDocument = originalDocument;
                EllaLor.EvvezoPSWrapper.App.ActiveDocument.Info.Instructions = instructions;

                // Propagates once in the normal view and once in the specular view while the
                // original document is active, so both views are updated.
                PreviewerWindow.m_CurrentView = EPreviewerViewTypes.VIEW_NORMAL;
                PreviewerWindow.PropageateToPrevewier();
                PreviewerWindow.m_CurrentView = EPreviewerViewTypes.VIEW_SPECULAR;
                PreviewerWindow.PropageateToPrevewier();

                // Restores the duplicate as active and returns the view to create-normal, the
                // state the duplicate was built for.
                EllaLor.EvvezoPSWrapper.App.ActiveDocument = tempDoc;

                PreviewerWindow.m_CurrentView = EPreviewerViewTypes.VIEW_CREATENORMAL;
            }
        }
        /// <summary>
        /// Checking one box clears the other, but unchecking it leaves the other as it was. For
        /// example, with no-edge-bevel checked, checking tileable sets no-edge-bevel to false.
        /// </summary>
        private void IsTileableCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (NoEdgeBevelCheckBox.IsChecked == true)
            {
                this.NoEdgeBevelCheckBox.IsChecked = !(this.IsTileableCheckBox.IsChecked);
            }
        }

        private void NoEdgeBevelCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (IsTileableCheckBox.IsChecked == true)
            {
                this.IsTileableCheckBox.IsChecked = !(this.NoEdgeBevelCheckBox.IsChecked);
            }
        }
        
        /// <summary>
        /// Toggles the checkbox by hand, then applies the same rule as the click handler. For
        /// example, tileable false and no-edge-bevel true become true and false.
        /// </summary>
        private void IsTileable_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.IsTileableCheckBox.IsChecked = !(this.IsTileableCheckBox.IsChecked);
            if (NoEdgeBevelCheckBox.IsChecked == true)
            {
                this.NoEdgeBevelCheckBox.IsChecked = !(this.IsTileableCheckBox.IsChecked);
            }
        }
        private void NoEdgeBevel_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.NoEdgeBevelCheckBox.IsChecked = !(this.NoEdgeBevelCheckBox.IsChecked);
            if (IsTileableCheckBox.IsChecked == true)
            {
                this.IsTileableCheckBox.IsChecked = !(this.NoEdgeBevelCheckBox.IsChecked);
            }
        }

        private void PreProcess_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.PreProcessCheckBox.IsChecked = !(this.PreProcessCheckBox.IsChecked);
        }

        private void OpenConvertPopup(object sender, RoutedEventArgs e)
        {
            ConvertPopup.IsOpen = true;
        }

        private void CloseConvertPopup(object sender, RoutedEventArgs e)
        {
            ConvertPopup.IsOpen = false;
        }

        /// <summary>
        /// Runs every time the popup opens, so button states reflect the documents and clipboard at
        /// that moment.
        /// </summary>
        private void ConvertPopup_Opened(object sender, EventArgs e)
        {
            // docs enabled if there are any open in the application 
            ActiveDocConvertButton.IsEnabled = 
                EllaLor.EvvezoPSWrapper.App.Documents.Count > 0;
            //works for some reason, simple clipboard.containsImage() doesn't find image with right-click paste in photoshop alt window
            ClipBoardConvertButton.IsEnabled = Clipboard.GetDataObject().GetDataPresent(DataFormats.Bitmap);
        }        

        /// <summary>
        /// Deselects an item once it is no longer visible, so a hidden entry cannot stay selected.
        /// </summary>
        private void ConvertListBoxItem_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
           
            var listBoxItem = sender as ListBoxItem;

            if (listBoxItem.Visibility != Visibility.Visible)
            {
                listBoxItem.IsSelected = false;
            }
        }

        private void SetNormalChannels(object sender, RoutedEventArgs e)
        {
            CWindowFunctions.SetNormalChannels(false);
        }

    }
}
