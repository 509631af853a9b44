/*
 * Drives two popups of the menu: a preset browser and a map-conversion panel. The preset browser
 * mirrors the NormalPresets folder as a tree, fills a list with a thumbnail for each preset XML
 * under the chosen folder, filters that list from a search box, and expands the tree to match the
 * selected preset. The conversion and apply buttons hide their popup, open files in Photoshop
 * through PhotoshopCustomFunctions, run ApplyPreset or Convert, and then restore the popup.
 * Convert reads the checked source button and the selected target items, and runs each target in
 * turn. The targets share the current Photoshop document, a cached height document and some
 * settings that are changed for a while and then put back.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using Microsoft.Win32;
using System.Collections;

using nDo.Data;
using nDo.Normal;
using EllaLor;
using PS = EllaLor.EvvezoPSWrapper;

namespace nDo
{
	/// <summary>
	/// Interaction logic for MenuView.xaml
	/// </summary>
	public partial class MenuView : UserControl
	{
	    //PRESETS
	    #region PRESETS
	    //PRESETS
		private void allItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			// PopulateListBox searches recursively, so this lists every preset in every subfolder
			// of the NormalPresets root.
			PopulateListBox(CnDoSettings.DataWritePath + "\\Presets\\NormalPresets");
		}

		/// <summary>
		/// Builds the tree depth-first, turning each subdirectory into a TreeViewItem inside the
		/// given collection. Only the first call passes _isRoot true, so only top-level headers are
		/// upper-cased. A folder with no subfolders adds nothing.
		/// </summary>
		private void PopulateTreeView(DirectoryInfo _baseDirectory, ItemCollection _baseItemCollection, Boolean _isRoot)
		{
			if (_baseDirectory.GetDirectories().Length != 0)
			{
				foreach (DirectoryInfo _subDirectory in _baseDirectory.GetDirectories())
				{
					TreeViewItem _newItem = new TreeViewItem();
					_newItem.Style = (Style)(this.FindResource("PresetTreeViewItem"));
					// Upper-cased headers still match folder names, because
					// PresetListBoxItem_Selected compares them case-insensitively.
					_newItem.Header = _isRoot ? _subDirectory.Name.ToUpper() : _subDirectory.Name;
					// The DirectoryInfo in Tag is what item_Selected reads back to find the folder
					// to list.
					_newItem.Tag = _subDirectory;
					_newItem.Selected += new RoutedEventHandler(item_Selected);
					_baseItemCollection.Add(_newItem);
					PopulateTreeView(_subDirectory, _newItem.Items, false);
				}
			}
		}

		/// <summary>
		/// Reads PresetBrowser.SelectedItem instead of sender. TreeViewItem.Selected bubbles up
		/// through the parent items, so every handler that fires lists the folder that is actually
		/// selected.
		/// </summary>
		private void item_Selected(object sender, RoutedEventArgs e)
		{
			TreeViewItem _item = (TreeViewItem)PresetBrowser.SelectedItem;
			DirectoryInfo _itemDirectory = (DirectoryInfo)_item.Tag;
			PopulateListBox(_itemDirectory.FullName);
		}

		/// <summary>
		/// Replaces the list with every XML file under _basePath and its subfolders. When any
		/// preset is found, the first one becomes the selected item; an empty folder leaves the
		/// list empty and nothing selected.
		/// </summary>
		private void PopulateListBox(string _basePath)
		{
			PresetListBox.Items.Clear();
			string[] _files = System.IO.Directory.GetFiles(_basePath, "*.xml", System.IO.SearchOption.AllDirectories);
			foreach (string _file in _files)
			{
				PresetListBox.Items.Add(CreatePresetItem(_file));
			}

			if (PresetListBox.Items.Count != 0)
				PresetListBox.SelectedItem = PresetListBox.Items.GetItemAt(0);
		}

		/// <summary>
		/// Builds one thumbnail item, and the preset's XML path is kept in Tag. The thumbnail is
		/// the JPG beside the XML: "Metal\Rust.xml" gives "Metal\Rust.jpg" and the tooltip "RUST".
		/// When that JPG is missing, the shared customPreset.jpg is used instead.
		/// </summary>
		private ListBoxItem CreatePresetItem(string _file)
		{
			ListBoxItem _item = new ListBoxItem();
			_item.Tag = _file;

			BitmapImage _myBitmapImage = new BitmapImage();
			string _imagePath = _file.Replace(".xml", ".jpg");
			if (!File.Exists(_imagePath))
			{
				_imagePath = CnDoSettings.DataWritePath + "\\Presets\\NormalPresets\\customPreset.jpg";
			}
			_myBitmapImage.BeginInit();
			// UriKind.Absolute throws UriFormatException on a relative path, so both the preset
			// path and DataWritePath have to be absolute.
			_myBitmapImage.UriSource = new Uri(_imagePath, UriKind.Absolute);
			_myBitmapImage.EndInit();

			Image _image = new Image();
			_image.Source = _myBitmapImage;
			// Every thumbnail is shown at 128 by 128 units, whatever size the image file is.
			_image.Width = _image.Height = 128;
			_item.Content = _image;
			_item.ToolTip = Path.GetFileNameWithoutExtension(_file).ToUpper();

			return _item;
		}

		/// <summary>
		/// Runs on every key release and rebuilds the list from the whole NormalPresets tree, not
		/// from the folder chosen in the tree. Both sides are lower-cased and the query is trimmed,
		/// so an empty or blank query matches every preset.
		/// </summary>
		private void Search_KeyUp(object sender, KeyEventArgs e)
		{
			PresetListBox.Items.Clear();

			TextBox _searchTextBox = sender as TextBox;
			string _stringToSearch = _searchTextBox.Text;

			string _stringToSearchLower = _stringToSearch.ToLower().Trim();
			string[] _files = System.IO.Directory.GetFiles(CnDoSettings.DataWritePath + "\\Presets\\NormalPresets", "*.xml", System.IO.SearchOption.AllDirectories);

			foreach (string _file in _files)
			{
				string _fileFormatted = Path.GetFileNameWithoutExtension(_file);

				string _fileDirectory = System.IO.Path.GetDirectoryName(_file);
				// Keeps only the last folder segment, backslash included, so
				// "...\NormalPresets\Metal" becomes "\Metal". A query such as "met" then matches
				// every preset in that folder, even when the file names don't contain it.
				_fileDirectory = _fileDirectory.Substring(_fileDirectory.LastIndexOf("\\"));
				
				//IF THE PRESET MATCHES THE INPUT OR THE FILE DIRECTORY MATCHES THE INPUT
				if (_fileFormatted.ToLower().Contains(_stringToSearchLower) || _fileDirectory.ToLower().Contains(_stringToSearchLower))
				{
					ListBoxItem _item = CreatePresetItem(_file);
					_item.Tag = _file;
					PresetListBox.Items.Add(_item);
				}
			}

			// As in PopulateListBox, the first match becomes selected; when nothing matches, the
			// list stays empty.
			if (PresetListBox.Items.Count != 0)
				PresetListBox.SelectedItem = PresetListBox.Items.GetItemAt(0);
		}

		/// <summary>
		/// Expands the tree down to the selected preset's folder. Both paths go through GetFullPath
		/// so that stripping the root prefix works; root\Metal\Rust\old.xml becomes the segments
		/// Metal, Rust and old.xml. Each segment is looked up in the current level, and a match is
		/// expanded and becomes the next level. The file-name segment normally matches no folder.
		/// </summary>
		private void PresetListBoxItem_Selected(object sender, RoutedEventArgs e)
		{
			string _preset = Path.GetFullPath(CnDoSettings.DataWritePath + "\\Presets\\NormalPresets");
			ListBoxItem _selectedPreset = sender as ListBoxItem;
			string _presetFile = Path.GetFullPath(_selectedPreset.Tag.ToString());
			string _folders = _presetFile.Replace(_preset + "\\", "");
			string[] _directories = _folders.Split('\\');

			ItemCollection _level = PresetBrowser.Items;
			for (int f = 0; f < _directories.Length; f++)
			{
				foreach (TreeViewItem _item in _level)
				{
					if (_item.Header.ToString().Equals(_directories[f], StringComparison.CurrentCultureIgnoreCase))
					{
						_item.IsExpanded = true;
						// foreach evaluated _level once when the loop began, so this reassignment
						// takes effect only from the next segment onward.
						_level = _item.Items;
					}
				}
			}
		}

		/// <summary>
		/// Selecting all the text on click means the next typing replaces the old query.
		/// </summary>
		private void SearchPreset_MouseUp(object sender, MouseButtonEventArgs e)
		{
			TextBox _textbox = sender as TextBox;
			_textbox.SelectAll();
		}

		/// <summary>
		/// The layer comes from the hosting window's DataContext; the "as" cast yields null when
		/// that DataContext is not a Layer.
		/// </summary>
		private void SavePresetClick(object sender, RoutedEventArgs e)
		{
			Window _parent = Window.GetWindow(this);
			Layer _selectedLayer = _parent.DataContext as Layer;
			CWindowFunctions.SavePreset(_selectedLayer);
		}
	    #endregion

		/// <summary>
		/// Hiding hides the previewer, turns off the animation so the popup closes at once, and
		/// then compresses the UI. Showing calls ToggleUICompress first and fades the previewer
		/// from 0 to 1. It leaves IsOpen as it is and only sets the Fade animation. Each hide pairs
		/// with a later show, so the calls to ToggleUICompress stay balanced.
		/// </summary>
		private void TogglePopup(Popup popup, bool show)
		{
			if (!show)
			{
				CWindowFunctions.mainWindow.m_Previewer.Visibility = Visibility.Hidden;
				popup.PopupAnimation = PopupAnimation.None;
				popup.IsOpen = false;

				CWindowFunctions.ToggleUICompress();

			}
			else
			{
				CWindowFunctions.ToggleUICompress();

				CWindowFunctions.mainWindow.m_Previewer.Opacity = 0;
				CWindowFunctions.mainWindow.m_Previewer.Visibility = Visibility.Visible;
				FadeObject.Fade(CWindowFunctions.mainWindow.m_Previewer, CWindowFunctions.mainWindow.m_Previewer, 0, 1, 150);
				popup.PopupAnimation = PopupAnimation.Fade;
			}
		}

        private void ApplyPresetToFile(object sender, RoutedEventArgs e)
        {
            TogglePopup(PresetPopup, false);

            // OpenFileDialog can change the process working directory, so the directory is saved
            // here and put back after the dialog closes.
            string currentDir = Environment.CurrentDirectory;
            OpenFileDialog fileDialog = new OpenFileDialog();

            fileDialog.Title = "Select one or more source textures!";

            fileDialog.FileName = "Photo source";
            fileDialog.DefaultExt = ".psd";
            fileDialog.Filter = "All files (*.*)|*.*";
            fileDialog.Multiselect = true;

            bool? dialogResult = fileDialog.ShowDialog();
            Environment.CurrentDirectory = currentDir;

            if (dialogResult == true)
            {
                foreach (string file in fileDialog.FileNames)
                {
                    // The preset is applied only to files that open successfully; files that fail
                    // to open are skipped without notice.
                    if (PhotoshopCustomFunctions.OpenFile(file))
                    {
                        ApplyPreset();
                    }
                }
            }

            // The popup is restored even when the dialog was cancelled.
            TogglePopup(PresetPopup, true);
        }

        private void ConvertFile(object sender, RoutedEventArgs e)
        {
            TogglePopup(ConvertPopup, false);
            
            string currentDir = Environment.CurrentDirectory;
            OpenFileDialog fileDialog = new OpenFileDialog();

            fileDialog.Title = "Select one or more maps!";
            fileDialog.FileName = "Map";
            fileDialog.DefaultExt = ".psd";
            fileDialog.Filter = "All files (*.*)|*.*";
            fileDialog.Multiselect = true;

            bool? dialogResult = fileDialog.ShowDialog();
            Environment.CurrentDirectory = currentDir;

            if (dialogResult == true)
            {
                foreach (string file in fileDialog.FileNames)
                {
                    if (PhotoshopCustomFunctions.OpenFile(file))
                    {
                        // A normal-map source that has no "NORMAL" layer is first passed through
                        // NormalToNDO and SetNormalChannels(false), before the previewer is set to
                        // the normal view.
                        if (ConvertFromNormalButton.IsChecked.Value)
                        {
                            if (!PhotoshopCustomFunctions.LayerExists("NORMAL"))
                            {
                                PhotoshopCustomFunctions.NormalToNDO();
                                CWindowFunctions.SetNormalChannels(false);
                            }

                            PreviewerWindow.m_CurrentView = EPreviewerViewTypes.VIEW_NORMAL;
                            PreviewerWindow.EnsurePreviewerContext();
                        }

                        Convert();
                    }
                }

                // The UI is reloaded once, after all files are converted, and only when the dialog
                // was confirmed.
                CWindowFunctions.ReloadUI();
            }

            TogglePopup(ConvertPopup, true);
        }

        /// <summary>
        /// Unlike ConvertActiveDoc, this skips ReloadUI after the work is done.
        /// </summary>
        private void ApplyPresetToActiveDoc(object sender, RoutedEventArgs e)
        {
            TogglePopup(PresetPopup, false);
            ApplyPreset();
            TogglePopup(PresetPopup, true);
        }

		private void ConvertActiveDoc(object sender, RoutedEventArgs e)
		{
			TogglePopup(ConvertPopup, false);
			Convert();
			CWindowFunctions.ReloadUI();
			TogglePopup(ConvertPopup, true);
		}

        /// <summary>
        /// sourceType comes from the first checked source button. If none is checked it stays
        /// empty, every source-specific branch is skipped, and only the previewer updates run.
        /// Targets are the Names of the selected ConvertListBox items.
        /// </summary>
        private void Convert()
        {
            string sourceType = string.Empty;

            if (ConvertFromNormalButton.IsChecked.Value)
            {
                sourceType = "Normal";
                PreviewerWindow.m_CurrentView = EPreviewerViewTypes.VIEW_NORMAL;
                PreviewerWindow.EnsurePreviewerContext();
            }
            else if (ConvertFromCavityButton.IsChecked.Value)
            {
                sourceType = "Cavity";
            }
            else if (ConvertFromHeightButton.IsChecked.Value)
            {
                sourceType = "Height";
            }

			dynamic _activeDoc = PS.App.ActiveDocument;
			dynamic _heightObjectDocument = null; //HEIGHT OBJECT PS DOCUMENT
            
            ArrayList selectedItems = new ArrayList();
            foreach (ListBoxItem item in ConvertListBox.SelectedItems)
            {
                selectedItems.Add(item.Name);
            }

            // ConvertToN is moved to the front, so [ConvertToAO, ConvertToN] becomes [ConvertToN,
            // ConvertToAO]. The normal conversion then runs first and sets _activeDoc and
            // _heightObjectDocument before the other cases read them.
            string reorderFirst = "ConvertToN";
            if (selectedItems.Contains(reorderFirst))
            {
                selectedItems.Remove(reorderFirst);
                selectedItems.Insert(0, reorderFirst);
            }

			foreach (string convert in selectedItems)
            {
				// Each target starts from _activeDoc, which is the original document unless the
				// normal case replaced it.
				PS.App.ActiveDocument = _activeDoc; //RESELEECT THE ORIGINAL DOCUMENT

                switch (convert)
                {
                    case "ConvertToN":
                        {
                            // The BW dialog setting is turned off during the normal conversion and
                            // restored afterwards.
                            bool showLinearMessage = Properties.Settings.Default.ShowBWDialog;
                            Properties.Settings.Default.ShowBWDialog = false;

                            if (sourceType == "Cavity")
							{
                                new Height.HeightObject("Cavity",
                                    true,
                                    Properties.Settings.Default.SixteenBit,
                                    false,
                                    Properties.Settings.Default.TweakingCurve);

								// The cavity-derived height document is cached here, so the
								// diffuse and specular cases can reselect it instead of rebuilding
								// it.
								_heightObjectDocument = PS.App.ActiveDocument; //SELECT NEWLY CREATED HEIGHTOBJECT

								// Tiling is forced off only for this cavity-based HeightToNormal
								// call, then set back to what it was.
								bool lastTileState = Properties.Settings.Default.IsTileable;
                                Properties.Settings.Default.IsTileable = false;
                                HeightToNormal();
                                Properties.Settings.Default.IsTileable = lastTileState;
                            }
                            else if (sourceType == "Height")
                            {
                                HeightToNormal();
                            }

                            //DO NOT SWITCH TO "ConvertToN" IF
                            //**SOURCE IS BY TYPE "NORMAL"
                            //PREVIEWER VIEW WILL BE SET LATER
                            if(sourceType != "Normal")
                                PreviewerWindow.m_CurrentView = EPreviewerViewTypes.VIEW_NORMAL;

                            Properties.Settings.Default.ShowBWDialog = showLinearMessage;
                            PreviewerWindow.PropageateToPrevewier();

                            // Later targets continue from the document that is active after the
                            // conversion; for a Normal source nothing was created here, so it
                            // stays the same document.
                            _activeDoc = PS.App.ActiveDocument; //CONTINUE FROM THE DOCUMENT CREATED BY THE NORMAL CONVERSION
                            break;
                        }
                    case "ConvertToAO":
                        {
							if ( sourceType == "Cavity" )
							{
								// Without a normal conversion in the list, the cavity is converted
								// to a normal first; with one, the normal result is already the
								// active document.
								if ( !selectedItems.Contains( "ConvertToN" ) )
								{
									CavityToNormal( );
								}

								new AmbientOcclusion.AmbientOcclusionObject( true );

								
							}
							else if ( sourceType == "Height" )
							{
								//IF HEIGHT MAP HAS BEEN UNFLATTENED, DO NOT FLATTEN IT FOR AO
								if ( PhotoshopCustomFunctions.LayerExists( "DISPLACEMENT" ) )
								{
									HeightToAO( );
								}
								else //IF HEIGHT MAP IS FLAT, WE CAN FLATTEN IT FOR AO
								{
									FlatHeightToAO( );
								}
							} else if ( sourceType == "Normal" )
							{
								new AmbientOcclusion.AmbientOcclusionObject( true );
                            }

                            PreviewerWindow.m_CurrentView = EPreviewerViewTypes.VIEW_AMBIENTOCLUSSION;
                            PreviewerWindow.PropageateToPrevewier();
                            break;
                        }
                    case "ConvertToHAR":
                        {
                            // HAR does nothing when S, D or N is also selected; the diffuse and
                            // specular cases show the height view in its place.
                            if (selectedItems.Contains("ConvertToS") || selectedItems.Contains("ConvertToD") || selectedItems.Contains("ConvertToN")) break;

                            if (sourceType == "Cavity")
							{
                                new Height.HeightObject("Cavity", 
                                    true, 
                                    Properties.Settings.Default.SixteenBit, 
                                    true, 
                                    Properties.Settings.Default.TweakingCurve);
                            }
                            else if (sourceType == "Normal")
                            {
                                new Height.HeightObject("Normal", 
                                    true, 
                                    Properties.Settings.Default.SixteenBit, 
                                    true, 
                                    Properties.Settings.Default.TweakingCurve);
                            }

                            // For a non-height source, the previewer switches to the height view
                            // and the displacement slider is reset to 0.
                            if (sourceType != "Height")
                            {
                                PreviewerWindow.m_CurrentView = EPreviewerViewTypes.VIEW_HEIGHT;
                                DisplacementView _localDisplacementView = (DisplacementView)CWindowFunctions.mainWindow.FindName("DisplacementView");
                                _localDisplacementView.DisplacementSlider.Value = 0;
                            }
                            
                            PreviewerWindow.PropageateToPrevewier();
                            break;
                        }
                    case "ConvertToHHS":
                        {
                            // HHS acts only on a Normal source; SetDefaultContourFile runs before
                            // the parameterless HeightObject is built.
                            if (sourceType == "Normal")
                            {
                                CNormalCommon.SetDefaultContourFile();
                                new Height.HeightObject(); // HHS IS A FIXED VERSION OF FUNCTIONS FOUND IN HEIGHT STRING
                                PreviewerWindow.m_CurrentView = EPreviewerViewTypes.VIEW_HEIGHT;
                            }

                            PreviewerWindow.PropageateToPrevewier();
                            break;
                        }
                    case "ConvertToD":
                        {
                            //DIFFUSE IS PRODUCED BY THE SPECULAR CONVERSION
                            if (selectedItems.Contains("ConvertToS")) break;

							//SEPERATE THIS CASE FROM CONVERT TO NORMAL CASE BECAUSE WE DON'T WANT TO GET HERE AND MAKE IT UNNEEDED CALCULATIONS
                            if(sourceType == "Cavity")
							{
								// The height document cached by the cavity normal conversion is
								// reused. Otherwise a new cavity HeightObject is built.
								if ( selectedItems.Contains( "ConvertToN" ) )
								{
									PS.App.ActiveDocument = _heightObjectDocument; //RESELECT THE HEIGHT OBJECT DOCUMENT
								}
								else
								{
									new Height.HeightObject( "Cavity",
									true,
									Properties.Settings.Default.SixteenBit,
									false,
									Properties.Settings.Default.TweakingCurve );
								}
							}
                            else if(sourceType == "Normal")
                            {
                                new Height.HeightObject("Normal",
                                    true,
                                    Properties.Settings.Default.SixteenBit,
                                    false,
                                    Properties.Settings.Default.TweakingCurve);
                            }

							// The height view is shown here only when HAR was selected, because
							// HAR itself skipped its work once D or S was present.
							if ( sourceType != "Height" && selectedItems.Contains( "ConvertToHAR" ) && Properties.Settings.Default.KeepIntermediateMaps )
							{
                                PreviewerWindow.m_CurrentView = EPreviewerViewTypes.VIEW_HEIGHT;
                                PreviewerWindow.PropageateToPrevewier();
                            }

							// The height document is captured before the diffuse conversion, so it
							// can be closed afterwards when KeepIntermediateMaps is off.
							dynamic _heightDocument = PS.App.ActiveDocument;

							//IF HEIGHT MAP HAS BEEN UNFLATTENED, DO NOT FLATTEN IT FOR DIFFUSE
							if ( PhotoshopCustomFunctions.LayerExists( "DISPLACEMENT" ) ) 
							{
								HeightToDiffuse( );
							} else { //IF HEIGHT MAP IS FLAT, WE CAN FLATTEN IT FOR DIFFUSE
								FlatHeightToDiffuse( );
							}

							if ( !Properties.Settings.Default.KeepIntermediateMaps ) _heightDocument.Close( 2 );

                            PreviewerWindow.m_CurrentView = EPreviewerViewTypes.VIEW_DIFFUSE;
                            PreviewerWindow.PropageateToPrevewier();
                            break;
                        }
                    case "ConvertToS":
                        {
							// Repeats the diffuse steps of the ConvertToD case, and then derives
							// the specular map from the diffuse result.
							if ( sourceType == "Cavity" )
							{
								if ( selectedItems.Contains( "ConvertToN" ) )
								{
									PS.App.ActiveDocument = _heightObjectDocument; //RESELECT THE HEIGHT OBJECT DOCUMENT
								}
								else
								{
									new Height.HeightObject( "Cavity",
									true,
									Properties.Settings.Default.SixteenBit,
									false,
									Properties.Settings.Default.TweakingCurve );
								}
							} else if ( sourceType == "Normal" ) {
                                new Height.HeightObject("Normal",
                                    true,
                                    Properties.Settings.Default.SixteenBit,
                                    false,
                                    Properties.Settings.Default.TweakingCurve);
                            }

							if ( sourceType != "Height" && selectedItems.Contains( "ConvertToHAR" ) && Properties.Settings.Default.KeepIntermediateMaps )
							{
								PreviewerWindow.m_CurrentView = EPreviewerViewTypes.VIEW_HEIGHT;
								PreviewerWindow.PropageateToPrevewier( );
							}

							dynamic _heightDocument = PS.App.ActiveDocument;

							//IF HEIGHT MAP HAS BEEN UNFLATTENED, DO NOT FLATTEN IT FOR DIFFUSE
							if ( PhotoshopCustomFunctions.LayerExists( "DISPLACEMENT" ) )
							{
								HeightToDiffuse( );
							}
							else
							{ //IF HEIGHT MAP IS FLAT, WE CAN FLATTEN IT FOR DIFFUSE
								FlatHeightToDiffuse( );
							}

							if ( !Properties.Settings.Default.KeepIntermediateMaps ) _heightDocument.Close( 2 );

							//HAVE TO DO DIFFUSE TO SPEC CONVERSION ALL AT ONCE
							if ( selectedItems.Contains( "ConvertToS" ) && selectedItems.Contains( "ConvertToD" ) && Properties.Settings.Default.KeepIntermediateMaps )
							{
								PreviewerWindow.m_CurrentView = EPreviewerViewTypes.VIEW_DIFFUSE;
								PreviewerWindow.PropageateToPrevewier();
							}

							dynamic _diffuseDoc = PS.App.ActiveDocument; //SELECT NEW DIFFUSE OBJECT


							// The diffuse result is copied into a new "Specular" document, and
							// DiffuseToSpecular then works on that copy. The diffuse document
							// captured just before can then be closed when intermediate maps are
							// not kept.
							PhotoshopCustomFunctions.DuplicateToNewDocument( "first", "Specular", false );

                            DiffuseToSpecular();

							if ( !Properties.Settings.Default.KeepIntermediateMaps ) _diffuseDoc.Close( 2 );

                            PreviewerWindow.m_CurrentView = EPreviewerViewTypes.VIEW_SPECULAR;
                            PreviewerWindow.PropageateToPrevewier();
                            break;
                        }
					case "ConvertToC":
						{
                            // A height source goes through FlatHeightToCavity(3). A normal source
                            // builds a CavityObject and sets the diffuse view. A cavity source
                            // only refreshes the previewer.
                            if (sourceType == "Height")
                            {
                                FlatHeightToCavity(3);
                            }
                            else if (sourceType == "Normal")
                            {
                                new Cavity.CavityObject();
                                PreviewerWindow.m_CurrentView = EPreviewerViewTypes.VIEW_DIFFUSE;
                            }

                            PreviewerWindow.PropageateToPrevewier();
							break;
						}
                }
            }
        }
	}
}
