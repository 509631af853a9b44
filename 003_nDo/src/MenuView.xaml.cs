/*
 * Wires the nDo main menu and preset popup to shared static helpers. Most commands go straight to
 * CWindowFunctions, and conversions also set the static previewer view in Data.PreviewerWindow.
 * The preset menu is rebuilt from folders under the data write path. Each file item carries its
 * full path, and clicking it applies that preset through a NormalObject for the parent window's
 * Layer. Several conversions note the active document first, show the new map in the previewer,
 * then make the noted document active again and set the view back to normal.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Diagnostics;
using System.Windows.Threading;

namespace nDo
{
    public partial class MenuView : UserControl
    {

        public MenuView()
        {
            // VersionItem is created by InitializeComponent, so the header can only be set after
            // this call.
            InitializeComponent();

            //update version item text
            this.VersionItem.Header = "Current version: " + VersionHelper.FormatVersion(Properties.Settings.Default.VersionNumber);
        }
        
        //file
        private System.Windows.Window GetParentWindow()
        {
            // Window.GetWindow returns null when the control is not hosted in a window; the
            // handlers below pass the result on unchecked.
            return System.Windows.Window.GetWindow(this);
        }

        private void MenuItem_SaveDocument(object sender, RoutedEventArgs e)
        {
            CWindowFunctions.SaveDocument(GetParentWindow());            
        }

        private void MenuItem_CloseDocument(object sender, RoutedEventArgs e)
        {
            CWindowFunctions.CloseDocument(GetParentWindow());
        }

        private void MenuItem_ToggleVisibility(object sender, RoutedEventArgs e)
        {
            CWindowFunctions.ToggleVisibility();
        }  

        private void MenuItem_Duplicate(object sender, RoutedEventArgs e)
        {
            CWindowFunctions.DuplicateNormal(GetParentWindow());            
        }

        private void MenuItem_Transform(object sender, RoutedEventArgs e)
        {
            CWindowFunctions.FreeTransform(GetParentWindow());           
        }

        private void MenuItem_Exit(object sender, RoutedEventArgs e)
        {
            // Exit acts on the static main window held by CWindowFunctions, not on the window
            // hosting this menu, and calls ShutDownDistinguish before Close.
            var mainWin = CWindowFunctions.mainWindow;
            mainWin.ShutDownDistinguish();
            mainWin.Close();
        }

        private void CreatePresetMenu(MenuItem _menuItem)
        {
            // Clearing first lets this run again, on every Loaded and after a save, without
            // duplicating items.
            _menuItem.Items.Clear();
            _menuItem.IsHitTestVisible = true;

            MenuItem itemSave = new MenuItem();
            itemSave.Header = "Save...";
            itemSave.Click += new RoutedEventHandler(Menu_SavePreset_Click);

            _menuItem.Items.Add(itemSave);

            Separator itemSep = new Separator();
            itemSep.Style = (Style)FindResource("ItemSeparator");
            _menuItem.Items.Add(itemSep);
                        
            // The setting is passed unchanged; MenuFromDirectoryRecursive resolves it against the
            // data write path when it is relative.
            MenuFromDirectoryRecursive(Properties.Settings.Default.NormalPresetPath, _menuItem);            
        }

        private void Menu_SavePreset_Click(object sender, RoutedEventArgs e)
        {
            var parentWindow = Window.GetWindow(this);
            // The as cast yields null when DataContext is not a Layer, and that value goes to
            // SavePreset as is.
            var layer = parentWindow.DataContext as Layer;

            CWindowFunctions.SavePreset(layer);
            
            //menu needs to be rebuilt
            CreatePresetMenu(Menu_Presets);
        }

        /// <summary>
        /// Builds one submenu per folder, depth first: a folder's own files are added as items
        /// before its subfolders. For example, a relative setting "Presets" becomes DataWritePath +
        /// "\Presets". A missing folder adds nothing and raises nothing.
        /// </summary>
        private void MenuFromDirectoryRecursive(string _directory, MenuItem _menuItem)
        {
            // Presets live under the data write path. A relative setting such as the preset folder
            // name is appended after a backslash; a full path from the recursion is used as it is.
            string presetFolder = Path.IsPathRooted(_directory) ? _directory : Data.CnDoSettings.DataWritePath + "\\" + _directory;

            if (Directory.Exists(presetFolder))
            {                
                // Only the top level is listed here; deeper levels come from the recursive call at
                // the end of the loop.
                foreach (string directory in Directory.GetDirectories(presetFolder, "*", SearchOption.TopDirectoryOnly))
                {   
                    //create a menu item for each directory. "_" is replaced with " " for visual purposes
                    MenuItem folderItem = new MenuItem();
                    // Folder names go through GetFileNameWithoutExtension too, so "Rough_Stone"
                    // shows as "Rough Stone" and a name like "Metal.Old" shows as "Metal".
                    folderItem.Header = Path.GetFileNameWithoutExtension(directory).Replace("_", " ");
                    folderItem.ItemContainerStyle = (Style)FindResource("CMSMenuItemExtended");
                    
                    _menuItem.Items.Add(folderItem);                    

                    // Every file in the folder becomes an item, whatever its extension.
                    string[] files = Directory.GetFiles(directory);
                    // A folder with no files of its own is disabled, even though its subfolders
                    // are still added by the recursive call below.
                    if (files.Length == 0)
                        folderItem.IsEnabled = false;
                    else
                    {
                        foreach (string file in files)
                        {
                            MenuItem fileItem = new MenuItem();
                            fileItem.Header = Path.GetFileNameWithoutExtension(file).Replace("_", " ");
                            // The full path stored in Tag is what menuContent_Click reads back to
                            // find the preset.
                            fileItem.Tag = file;

                            fileItem.Click += new RoutedEventHandler(menuContent_Click);

                            folderItem.Items.Add(fileItem);

                        }
                    }

                    // The full path passed here is rooted, so the next level uses it as it is.
                    MenuFromDirectoryRecursive(directory, folderItem);
                }
            }
        }

        void menuContent_Click(object sender, RoutedEventArgs e)
        {
            MenuItem _menuItem = sender as MenuItem;

            //need check whether we want to work on it as normal or not
            var parentWindow = Window.GetWindow(this);
            var layer = parentWindow.DataContext as Layer;
            // The layer's own root type is used, unless the layer reports IsNormal, in which case
            // the Normal root is forced.
            EllaLor.ERootType whichRoot = layer.RootType;

            if (layer.IsNormal)
                whichRoot = EllaLor.ERootType.Normal;

            var nObj = new NormalObject(whichRoot);

            // The preset is applied only when the NormalObject has a LayerSet; otherwise the click
            // does nothing, and neither the UI nor the previewer is refreshed.
            if (nObj.LayerSet != null)
            {
                nObj.ApplyPreset(_menuItem.Tag.ToString());

                // The UI is reloaded before the previewer is updated, so both reflect the applied
                // preset.
                CWindowFunctions.ReloadUI();
                Data.PreviewerWindow.PropageateToPrevewier();
            }

        }

        //convert
        private void MenuItem_Convert_NormalToAO(object sender, RoutedEventArgs e)
        {
            // The object is built only for what its constructor does; the instance is discarded.
            new AmbientOcclusion.AmbientOcclusionObject(true);
            
            // The view is set before PropageateToPrevewier so that the previewer shows the new
            // map.
            Data.PreviewerWindow.m_CurrentView = Data.EPreviewerViewTypes.VIEW_AMBIENTOCLUSSION;
            Data.PreviewerWindow.PropageateToPrevewier();
            
            CWindowFunctions.ReloadUI();
        }

        private void MenuItem_Convert_NormalToHeight(object sender, RoutedEventArgs e)
        {
            // The current document is kept so it can be made active again once the height map is
            // built.
            var activeDocument = EllaLor.EvvezoPSWrapper.App.ActiveDocument;

            // The default contour file is set before the HeightObject is built.
            Normal.CNormalCommon.SetDefaultContourFile();
            new Height.HeightObject();

            Data.PreviewerWindow.m_CurrentView = Data.EPreviewerViewTypes.VIEW_HEIGHT;
            Data.PreviewerWindow.PropageateToPrevewier();

            // After the height view is sent to the previewer, the original document is restored
            // and the view is set back to normal without a further propagation.
            EllaLor.EvvezoPSWrapper.App.ActiveDocument = activeDocument;
            
            Data.PreviewerWindow.m_CurrentView = Data.EPreviewerViewTypes.VIEW_NORMAL;
        }

        private void MenuItem_Convert_NormalToOrganicHeight(object sender, RoutedEventArgs e)
        {
            new Height.HeightObject("Normal",
                                    true,
                                    Properties.Settings.Default.SixteenBit,
                                    true,
                                    Properties.Settings.Default.TweakingCurve);

            Data.PreviewerWindow.m_CurrentView = Data.EPreviewerViewTypes.VIEW_HEIGHT;
            Data.PreviewerWindow.PropageateToPrevewier();

            // DisplacementView is found by name on the main window, not inside this control.
            DisplacementView displacementView = CWindowFunctions.mainWindow.FindName("DisplacementView") as DisplacementView;

            //set displacement to 0 so it won't displace twice 
            displacementView.DisplacementSlider.Value = 0.0;
            
            CWindowFunctions.ReloadUI();
        }

        private void MenuItem_Convert_PhotoNormalToHeight(object sender, RoutedEventArgs e)
        {
            var activeDocument = EllaLor.EvvezoPSWrapper.App.ActiveDocument; // to reselect the map for previewer

            new Height.HeightObject(false, true); // photonormal should not use the contour file. We defined it earlier

            // The previewer is updated and the original document restored only when the conversion
            // changed the active document; otherwise nothing more happens.
            if (EllaLor.EvvezoPSWrapper.App.ActiveDocument != activeDocument)
            {
                Data.PreviewerWindow.m_CurrentView = Data.EPreviewerViewTypes.VIEW_HEIGHT;
                Data.PreviewerWindow.PropageateToPrevewier();

                EllaLor.EvvezoPSWrapper.App.ActiveDocument = activeDocument;
                
                Data.PreviewerWindow.m_CurrentView = Data.EPreviewerViewTypes.VIEW_NORMAL;
            }
        }

        private void MenuItem_Convert_NormalToDiffuse(object sender, RoutedEventArgs e)
        {
            // The same order as the height conversion: keep the document, build the map, show the
            // diffuse view, then restore the document and set the normal view.
            var activeDocument = EllaLor.EvvezoPSWrapper.App.ActiveDocument;
                        
            new Diffuse.DiffuseObject();

            Data.PreviewerWindow.m_CurrentView = Data.EPreviewerViewTypes.VIEW_DIFFUSE;
            Data.PreviewerWindow.PropageateToPrevewier();

            EllaLor.EvvezoPSWrapper.App.ActiveDocument = activeDocument;

            Data.PreviewerWindow.m_CurrentView = Data.EPreviewerViewTypes.VIEW_NORMAL;
        }
        
        //settings
        private void AutoUpdate3D_Checked_Toggle(object sender, RoutedEventArgs e)
        {
            MenuItem settingsMenuItem = (MenuItem)sender;
            // IsChecked is read after the menu item has toggled, so the static flag takes the new
            // state; the next handler works the same way.
            Boolean check = settingsMenuItem.IsChecked;
            Data.PreviewerWindow.m_AutoUpdatePreviewerCache = check;
        }

        private void AnimateTransparency_Checked_Toggle(object sender, RoutedEventArgs e)
        {
            MenuItem settingsMenuItem = (MenuItem)sender;
            Boolean check = settingsMenuItem.IsChecked;
            EllaLor.FadeObject.m_AnimateTransparency = check;
        }

        private void MenuItem_CompactPanel(object sender, RoutedEventArgs e)
        {
            CWindowFunctions.ToggleUICompress();
        }

        //new document
        private void MenuItem_File_NewDocument(object sender, RoutedEventArgs e)
        {
            // New documents always start at 512 by 512; the UI and previewer context are refreshed
            // right after.
            CWindowFunctions.NewDocument(512, 512, "New normal document");
            CWindowFunctions.ReloadUI();
            Data.PreviewerWindow.EnsurePreviewerContext();
        }

        private void Menu_Presets_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once in WPF; the Clear in CreatePresetMenu keeps repeated
            // builds from stacking items.
            CreatePresetMenu(Menu_Presets);
        }

        private void MenuItem_NewSculptLayer(object sender, RoutedEventArgs e)
        {
            // The edgeless variant differs only by passing true here.
            CWindowFunctions.NewSculptLayer(false);
        }

        private void MenuItem_NewEdgelessSculptLayer(object sender, RoutedEventArgs e)
        {
            CWindowFunctions.NewSculptLayer(true);
        }

        //edit
        private void MenuItem_PasteToNormal(object sender, RoutedEventArgs e)
        {
            //autonormal is temporarily set to true when converting the clipboard map and then reset back
            //this is so that the clipboardmap always gets converted into a normal because paste to layer uses the normal created from the clipboard map to paint on the sculptmap.
            //now the autonormalization becomes sort of redundant for this instance.           
            var autoNormalSettings = Properties.Settings.Default.AutoCreateNormal;
            Properties.Settings.Default.AutoCreateNormal = true;
            CWindowFunctions.Paste();
            CWindowFunctions.ReloadUI();
            // The saved value is put back right after the paste and reload, so the user's setting
            // outlasts this command.
            Properties.Settings.Default.AutoCreateNormal = autoNormalSettings;
            Data.PreviewerWindow.PropageateToPrevewier();
        }

        private void MenuItem_CopyToClipboard(object sender, RoutedEventArgs e)
        {
            CWindowFunctions.CopyToClipboard();
        }

        //help
        private void MenuItem_Tutorials(object sender, RoutedEventArgs e)
        {
            // Each help item hands a fixed web address to Process.Start and returns at once.
            Process.Start(new ProcessStartInfo("http://vendor.example/forum/index.php?topic=5.0"));
        }

        private void MenuItem_nDo2Online(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("http://vendor.example/"));
        }

        private void MenuItem_Legal(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("http://vendor.example/nDo2/ToS.pdf"));
        }

        private void MenuItem_DownloadLatest(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("http://vendor.example/nDo2/nDo2_release.exe"));
        }

        private void MenuItem_Twitter(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("http://twitter.com/example_tool"));
        }

        private void MenuItem_Facebook(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("http://www.facebook.com/examplestudio"));
        }

        private void MenuItem_Mix_NormalToNDO(object sender, RoutedEventArgs e)
        {
            EllaLor.PhotoshopCustomFunctions.NormalToNDO();
            CWindowFunctions.SetNormalChannels(false);    //ensure the new nDo normal has correct channel settings

            Data.PreviewerWindow.m_CurrentView = Data.EPreviewerViewTypes.VIEW_NORMAL;

            // Unlike the conversions, this sets the normal view and calls EnsurePreviewerContext
            // instead of PropageateToPrevewier.
            Data.PreviewerWindow.EnsurePreviewerContext();
        }

        private void MenuItem_Mix_Overlay(object sender, RoutedEventArgs e)
        {
            // Overlay only calls the custom function; no UI reload or previewer update follows.
            EllaLor.PhotoshopCustomFunctions.OverlayNormal();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Button_Click and OpenPresetPopup both open the same popup.
            PresetPopup.IsOpen = true;
        }
        private void OpenPresetPopup(object sender, RoutedEventArgs e)
        {
            PresetPopup.IsOpen = true;
        }

        private void ClosePresetPopup(object sender, RoutedEventArgs e)
        {
            PresetPopup.IsOpen = false;
        }

        private void PresetPopup_Opened(object sender, EventArgs e)
        {
            // The tree is built only on the first opening, while it is still empty; later openings
            // skip it and only refresh the two buttons below.
            if (PresetBrowser.Items.Count == 0)
            {
                PresetBrowser.Items.Clear();
                TreeViewItem showAll = new TreeViewItem();
                // A "SHOW ALL" entry goes first and starts selected; its mouse-down is handled by
                // allItem_PreviewMouseDown.
                showAll.Style = (Style)this.FindResource("PresetTreeViewItem");
                showAll.Header = "SHOW ALL";
                showAll.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(allItem_PreviewMouseDown);

                PresetBrowser.Items.Add(showAll);
                showAll.IsSelected = true;

                // The browser reads a fixed Presets\NormalPresets folder under the data write
                // path, while the preset menu reads the NormalPresetPath setting.
                System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(Data.CnDoSettings.DataWritePath + "\\Presets\\NormalPresets");
                PopulateTreeView(directory, PresetBrowser.Items, true);

                PopulateListBox(Data.CnDoSettings.DataWritePath + "\\Presets\\NormalPresets");
            }
            // Both buttons are rechecked on every opening: the document button needs at least one
            // open document, the clipboard button needs a bitmap on the clipboard.
            this.ActiveDocButton.IsEnabled = (EllaLor.EvvezoPSWrapper.App.Documents.Count > 0);
            this.ClipBoardButton.IsEnabled = (Clipboard.GetDataObject().GetDataPresent(System.Windows.DataFormats.Bitmap));
        }
    }
}
