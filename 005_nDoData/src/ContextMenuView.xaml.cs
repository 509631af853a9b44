/*
 * Code-behind for a WPF control that edits the previewer's rendering settings and texture inputs
 * through the PreviewerViewModel it borrows from its PreviewerWindow. Checkboxes add or remove
 * named shader defines on the context model, and sliders change their own tick spacing from the
 * held modifier keys. Texture maps come from a file dialog or a typed path, and a custom FBX mesh
 * comes from a file dialog. The link buttons tie the active document of the COM application
 * returned by EvvezoPSWrapper.App to a view type, and a FileSystemWatcher pushes that document to
 * the previewer each time it is saved. Almost every change ends with the static
 * PreviewerWindow.ForceRender so the result shows at once.
 */
using EllaLor;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Threading;
using Microsoft.Win32;

namespace nDo.Data
{
  public partial class ContextMenuView : UserControl
  {
    /// <summary>
    /// Used only to change this window's state and backdrop; rendering, view selection and
    /// propagation go through PreviewerWindow's static members instead.
    /// </summary>
    private PreviewerWindow       m_PreviewerWindow;
    /// <summary>
    /// Maps a document's full path to the watcher linked to it. AddMapWatcher adds entries and
    /// replaces an entry when the same path is linked again, so each path has at most one live
    /// watcher.
    /// </summary>
    private Dictionary<string, FileSystemWatcher> m_MapWatchers                = new Dictionary<string, FileSystemWatcher>();

    public ContextMenuView(PreviewerWindow PreviewerWindow)
    {
      // The DataContext is set before InitializeComponent, so XAML bindings resolve against the
      // previewer's view model from the start, and every handler can cast DataContext to
      // PreviewerViewModel.
      DataContext = PreviewerWindow.DataContext;
      m_PreviewerWindow = PreviewerWindow;
      InitializeComponent();
    }

    // Keeping track of major events
    private void SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
      // The spacing is read from the modifiers held at the moment of the change. Ctrl gives 10,
      // Ctrl+Shift gives 20 and Ctrl+Alt gives 5; Shift wins if both Shift and Alt are held.
      // Without Ctrl the spacing is 1.
      Slider slider = sender as Slider;
      // If CTRL is down - then use a tickfrequency of 10
      if (( Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
      {
        double tickFreq = 10;
        if (( Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
        {
          tickFreq *= 2;
        }
        else if (( Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
        {
          tickFreq /= 2;
        }
        slider.TickFrequency = tickFreq;
      }
      else
        slider.TickFrequency = 1;
      PreviewerWindow.ForceRender();
    }

    private void TilingValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
      // Tiling uses a much finer step: 0.01 normally and 1 while Ctrl is held.
      Slider slider = sender as Slider;
      // If CTRL is down - then use a tickfrequency of 1
      if (( Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
      {
        slider.TickFrequency = 1;
      }
      else
        slider.TickFrequency = 0.01;
      PreviewerWindow.ForceRender();
    }

    private void Minimize_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
      m_PreviewerWindow.WindowState = WindowState.Minimized;
    }

    private void ToggleBackdrop(object sender, RoutedEventArgs e)
    {
      CheckBox checkbox = sender as CheckBox;
      // The (bool) cast throws InvalidOperationException if the checkbox is ever in its
      // indeterminate (null) state.
      m_PreviewerWindow.GradientWindow = (bool)checkbox.IsChecked;
    }

    private void NormalOnly(object sender, RoutedEventArgs e)
    {
      CheckBox checkbox = sender as CheckBox;
      // Unlike ToggleDefine, this maps directly: checked adds RENDER_NORMAL_ONLY and unchecked
      // removes it.
      bool bChecked = (bool)checkbox.IsChecked;
      PreviewerViewModel viewModel = (PreviewerViewModel)DataContext;
      if (bChecked)
        viewModel.ContextModel.AddShaderDefine("RENDER_NORMAL_ONLY");
      else
        viewModel.ContextModel.RemoveShaderDefine("RENDER_NORMAL_ONLY");
      PreviewerWindow.ForceRender();

    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      // Seeds each load button's Tag with the file path already held in the context data.
      // LoadTextureMap later overwrites the Tag of whichever button was used.
      PreviewerViewModel viewModel = (PreviewerViewModel)DataContext;
      // Put in the tags in the buttons! Yes - its a bit lazy, but sometimes, just sometimes, one shouldn't try to be too oop.
      LoadNormal.Tag = viewModel.ContextModel.ContextData.m_DiffuseNormalFile;
      LoadDiffuse.Tag = viewModel.ContextModel.ContextData.m_DiffuseFile;
      LoadSpecular.Tag = viewModel.ContextModel.ContextData.m_SpecularFile;
      LoadGloss.Tag = viewModel.ContextModel.ContextData.m_GlossFile;
      LoadHeight.Tag = viewModel.ContextModel.ContextData.m_HeightFile;
      LoadDiffuseAO.Tag = viewModel.ContextModel.ContextData.m_AOFile;
    }

    /// <summary>
    /// Checked means "feature on", so for the *_OFF defines a checked box removes the define and an
    /// unchecked box adds it. With reverseToggle the sense flips, which suits the *_SOLO defines.
    /// For example, checking Toggle_NormalSolo gives bChecked = false after the flip, so
    /// NORMAL_SOLO is added.
    /// </summary>
    private void ToggleDefine(object sender, string define, bool reverseToggle)
    {
      CheckBox checkbox = sender as CheckBox;
      PreviewerViewModel viewModel = (PreviewerViewModel)DataContext;
      bool bChecked = (bool)checkbox.IsChecked;
      if (reverseToggle)
        bChecked = !bChecked;
      if (bChecked)
        viewModel.ContextModel.RemoveShaderDefine(define);
      else
        viewModel.ContextModel.AddShaderDefine(define);
      PreviewerWindow.ForceRender();
    }

    private void LoadTextureMap(object sender, ETextureMapType mapType)
    {
      // Pick a texture map - and apply it
      string cwd = System.Environment.CurrentDirectory;
      // The current directory is saved and restored around the dialog because the open file dialog
      // can change it, and later relative paths would then resolve elsewhere.
      Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
      // Default file extension
      dlg.DefaultExt = ".*";
      // All files
      dlg.Filter = "All formats (*.*)|*.*|Targa (.tga)|*.tga|PNG (.png)|*.png|DDS (.dds)|*.dds|Bitmap (.bmp)|*.bmp|JPEG (.jpg)|*.jpg|High Dynamic Range (.hdr)|*.hdr|Portable pixmap (.ppm)|*.ppm|Portable float map (.pfm)|*.pfm|DIB (.dib)|*.dib";

      // Show open file dialog box
      bool? result = dlg.ShowDialog();

      // Reset the cwd - fml
      System.Environment.CurrentDirectory = cwd;

      // A cancelled dialog (false) or a null result leaves the texture and the button's Tag
      // untouched.
      if (result == true)
      {
        PreviewerViewModel viewModel = (PreviewerViewModel)DataContext;

        Button button   = sender as Button;
        // The Tag is updated before the texture is applied, so it holds the picked path even when
        // ApplyTextureToContext returns false. A render is forced only when the apply succeeds.
        button.Tag = dlg.FileName;

        if (viewModel.ApplyTextureToContext(dlg.FileName, mapType))
          PreviewerWindow.ForceRender();
      }
      return;
    }

    private void EnterTextureMap(object sender, KeyEventArgs e, ETextureMapType mapType)
    {
      TextBox txtbox  = sender as TextBox;
      UIElement ele   = e.OriginalSource as UIElement;

      // Only Return commits the path, and marking it Handled stops the key from being processed
      // further.
      if (e.Key == Key.Return)
      {
        e.Handled = true;
        // Moving focus Next and then Last takes focus out of the text box before the typed text is
        // applied.
        ele.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        ele.MoveFocus(new TraversalRequest(FocusNavigationDirection.Last));

        PreviewerViewModel viewModel = (PreviewerViewModel)DataContext;

        // The raw text is passed as the path, with no check, so an empty or mistyped path is left
        // to ApplyTextureToContext to reject.
        if (viewModel.ApplyTextureToContext(txtbox.Text, mapType))
          PreviewerWindow.ForceRender();
      }
    }

    private void Toggle_Normal(object sender, RoutedEventArgs e)
    {
      ToggleDefine(sender, "NORMAL_OFF", false);
    }
    private void Toggle_NormalSolo(object sender, RoutedEventArgs e)
    {
      ToggleDefine(sender, "NORMAL_SOLO", true);
    }

    private void NormalLoad_Click(object sender, RoutedEventArgs e)
    {
      LoadTextureMap(sender, ETextureMapType.DIFFUSE_NORMAL);
    }

    private void LoadNormalText_KeyDown(object sender, KeyEventArgs e)
    {
      EnterTextureMap(sender, e, ETextureMapType.DIFFUSE_NORMAL);
    }

    private void Toggle_Diffuse(object sender, RoutedEventArgs e)
    {
      ToggleDefine(sender, "DIFFUSE_OFF", false);
    }
    private void Toggle_DiffuseTexture(object sender, RoutedEventArgs e)
    {
      ToggleDefine(sender, "DIFFUSE_TEXTURE_OFF", false);
    }
    private void Toggle_DiffuseSolo(object sender, RoutedEventArgs e)
    {
      ToggleDefine(sender, "DIFFUSE_SOLO", true);
    }

    private void DiffuseLoad_Click(object sender, RoutedEventArgs e)
    {
      LoadTextureMap(sender, ETextureMapType.DIFFUSE);
    }

    private void LoadDiffuseText_KeyDown(object sender, KeyEventArgs e)
    {
      EnterTextureMap(sender, e, ETextureMapType.DIFFUSE);
    }
    

    private void Toggle_Specular(object sender, RoutedEventArgs e)
    {
      ToggleDefine(sender, "SPECULAR_OFF", false);
    }
    private void Toggle_SpecularTexture(object sender, RoutedEventArgs e)
    {
      ToggleDefine(sender, "SPECULAR_TEXTURE_OFF", false);
    }
    private void Toggle_SpecularSolo(object sender, RoutedEventArgs e)
    {
      ToggleDefine(sender, "SPECULAR_SOLO", true);
    }

    private void SpecularLoad_Click(object sender, RoutedEventArgs e)
    {
      LoadTextureMap(sender, ETextureMapType.SPECULAR);
    }

    private void LoadSpecularText_KeyDown(object sender, KeyEventArgs e)
    {
      EnterTextureMap(sender, e, ETextureMapType.SPECULAR);
    }


    private void Toggle_Gloss(object sender, RoutedEventArgs e)
    {
      ToggleDefine(sender, "GLOSS_OFF", false);
    }
    private void Toggle_GlossTexture(object sender, RoutedEventArgs e)
    {
      ToggleDefine(sender, "GLOSS_TEXTURE_OFF", false);
    }
    private void Toggle_GlossSolo(object sender, RoutedEventArgs e)
    {
      ToggleDefine(sender, "GLOSS_SOLO", true);
    }

    private void GlossLoad_Click(object sender, RoutedEventArgs e)
    {
      LoadTextureMap(sender, ETextureMapType.GLOSS);
    }

    private void LoadGlossText_KeyDown(object sender, KeyEventArgs e)
    {
      EnterTextureMap(sender, e, ETextureMapType.GLOSS);
    }


    private void Toggle_Height(object sender, RoutedEventArgs e)
    {
      ToggleDefine(sender, "HEIGHT_OFF", false);
    }
    private void Toggle_HeightSolo(object sender, RoutedEventArgs e)
    {
      ToggleDefine(sender, "HEIGHT_SOLO", true);
    }

    private void HeightLoad_Click(object sender, RoutedEventArgs e)
    {
      LoadTextureMap(sender, ETextureMapType.HEIGHT);
    }

    private void LoadHeightText_KeyDown(object sender, KeyEventArgs e)
    {
      EnterTextureMap(sender, e, ETextureMapType.HEIGHT);
    }


    private void Toggle_DiffuseAO(object sender, RoutedEventArgs e)
    {
      ToggleDefine(sender, "DIFFUSEAO_OFF", false);
    }
    private void Toggle_DiffuseAOSolo(object sender, RoutedEventArgs e)
    {
      ToggleDefine(sender, "DIFFUSEAO_SOLO", true);
    }

    private void DiffuseAOLoad_Click(object sender, RoutedEventArgs e)
    {
      LoadTextureMap(sender, ETextureMapType.AMBIENTOCCLUSION);
    }

    private void LoadDiffuseAOText_KeyDown(object sender, KeyEventArgs e)
    {
      EnterTextureMap(sender, e, ETextureMapType.AMBIENTOCCLUSION);
    }


    private void Toggle_SpecularAO(object sender, RoutedEventArgs e)
    {
      ToggleDefine(sender, "SPECULARAO_OFF", false);
    }
    private void Toggle_SpecularAOSolo(object sender, RoutedEventArgs e)
    {
      ToggleDefine(sender, "SPECULARAO_SOLO", true);
    }


    private void Toggle_Tiling(object sender, RoutedEventArgs e)
    {
      ToggleDefine(sender, "TILING_OFF", false);
    }

    private void LoadCustomMesh(object sender, RoutedEventArgs e)
    {
      // Pick a mesh - and load it
      string cwd = System.Environment.CurrentDirectory;
      Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
      // Default file extension
      dlg.DefaultExt = ".fbx";
      // FBX files
      dlg.Filter = "FBX (.fbx)|*.fbx";

      // Show open file dialog box
      bool? result = dlg.ShowDialog();

      // Reset the cwd - fml
      System.Environment.CurrentDirectory = cwd;

      if (result == true)
      {
        PreviewerViewModel viewModel = (PreviewerViewModel)DataContext;
        // Existing custom models are unloaded first, so after the load the picked file is the only
        // custom model for SetNextCustomModel to move to.
        viewModel.ContextModel.UnloadCustomModels();
        viewModel.ContextModel.LoadCustomModel(dlg.FileName);
        viewModel.ContextModel.SetNextCustomModel();

        PreviewerWindow.ForceRender();
      }
    }

    private void AddMapWatcher_Normal(object sender, RoutedEventArgs e)
    {
      dynamic app = EvvezoPSWrapper.App;
      // If no NORMAL layer exists and the active layer is not a layer set, NormalToNDO runs first.
      // Only the normal button does this preparation and calls EnsurePreviewerContext; the other
      // link buttons go straight to AddMapWatcher, which refuses the default context.
      if (!PhotoshopCustomFunctions.LayerExists("NORMAL") && app.ActiveDocument.ActiveLayer.Typename != "LayerSet")
      {
        PhotoshopCustomFunctions.NormalToNDO();
      }
   
      PreviewerWindow.m_CurrentView = EPreviewerViewTypes.VIEW_NORMAL;
      PreviewerWindow.EnsurePreviewerContext();

      AddMapWatcher(EPreviewerViewTypes.VIEW_NORMAL);
    }
    private void AddMapWatcher_Diffuse(object sender, RoutedEventArgs e)
    {
      AddMapWatcher(EPreviewerViewTypes.VIEW_DIFFUSE);

    }
    private void AddMapWatcher_Specular(object sender, RoutedEventArgs e)
    {
      AddMapWatcher(EPreviewerViewTypes.VIEW_SPECULAR);
    }
    private void AddMapWatcher_Gloss(object sender, RoutedEventArgs e)
    {
      AddMapWatcher(EPreviewerViewTypes.VIEW_GLOSS);
    }
    private void AddMapWatcher_Height(object sender, RoutedEventArgs e)
    {
      AddMapWatcher(EPreviewerViewTypes.VIEW_HEIGHT);
    }
    private void AddMapWatcher_AO(object sender, RoutedEventArgs e)
    {
      AddMapWatcher(EPreviewerViewTypes.VIEW_AMBIENTOCLUSSION);
    }


    [System.Security.Permissions.PermissionSetAttribute(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
    private void AddMapWatcher(EPreviewerViewTypes viewType)
    {
      try
      {
        dynamic app = EvvezoPSWrapper.App;
        // Just bring current open document in here
        if (app != null)
        {
          PreviewerViewModel viewModel = (PreviewerViewModel)DataContext;

          // Here - see if we can do some magic with our * filenames
          string contextName = Path.GetFileNameWithoutExtension(viewModel.ContextModel.ContextFilename);

          // A context file named nDoContext1 counts as "no project yet". The method stops here
          // before any watcher is created or the document is tagged.
          if (contextName == "nDoContext1")
          {
            EllaLor.CEHModalDialog Modal = new CEHModalDialog("No project was found. Please link normal map first!","Couldn't link!",false);
            Modal.ShowDialog();
            return;
          }

          // Watch the folder of the currently opened document
          try
          {
            // Reading FullName throws a COMException for a document that has never been saved. The
            // catch below reports this, and execution then goes on to tag and push the document
            // once anyway.
            string filePath   = app.ActiveDocument.FullName.ToString();
            string dir        = Path.GetDirectoryName(filePath);
            // At most one watcher is kept per document path. Relinking the same document turns the
            // old watcher off and disposes it before replacing it, so one save cannot refresh
            // twice.
            if (m_MapWatchers.ContainsKey(filePath))
            {
              m_MapWatchers[filePath].EnableRaisingEvents = false;
              m_MapWatchers[filePath].Dispose();
              m_MapWatchers.Remove(filePath);
            }
            FileSystemWatcher watcher = new FileSystemWatcher();
            watcher.Path = dir;
            // The watcher covers the whole folder and reacts only to size changes, so writing any
            // file in that folder fires it. The handler filters events by checking the active
            // document, not the file that changed.
            watcher.NotifyFilter = NotifyFilters.Size;
            watcher.Changed += (s, ex) =>
            {
              // FileSystemWatcher raises events on a worker thread. Dispatcher.Invoke runs the
              // check on the UI thread and blocks the watcher thread until it finishes.
              Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate
                {
                  try
                  {
                    dynamic currentApp = EvvezoPSWrapper.App;
                    // The push happens only when the linked document is still the active one and
                    // its Instructions field still holds the current context's name.
                    // ContextFilename is read when the event fires, so switching contexts stops
                    // older links from pushing.
                    if (currentApp.ActiveDocument.FullName == filePath && currentApp.ActiveDocument.Info.Instructions == Path.GetFileNameWithoutExtension(viewModel.ContextModel.ContextFilename))
                    {
                      // viewType is captured per watcher, so each linked document always updates
                      // the view it was linked for.
                      PreviewerWindow.m_CurrentView = viewType;
                      PreviewerWindow.PropageateToPrevewier();
                    }
                  }
                  catch (System.Runtime.InteropServices.COMException)
                  {
                  }
                }
              ));
            };
            watcher.EnableRaisingEvents = true;
            m_MapWatchers.Add(filePath, watcher);
          }
          catch (System.Runtime.InteropServices.COMException)
          {
            CEHModalDialog Modal = new CEHModalDialog("The document has no file yet, so saving it will not update the previewer. Please save it and link again!", "Couldn't link!", false);
            Modal.ShowDialog();
          }

          // Stamping the context name into the document's Instructions field is what the watcher's
          // check compares against. A document linked under one context does not refresh the
          // previewer under another.
          app.ActiveDocument.Info.Instructions = contextName;

          // An initial push, so the previewer shows the document right after linking without
          // waiting for a save.
          PreviewerWindow.m_CurrentView = viewType;
          PreviewerWindow.PropageateToPrevewier();

        }
        else
        {
          // Reached when the wrapper returns no application object.
          CEHModalDialog Modal = new CEHModalDialog("Sorry, I did something wrong!", "Can't connect!",false);
          Modal.ShowDialog();
        }
      }
      catch (System.Runtime.InteropServices.COMException)
      {
      }
    }


    /// <summary>
    /// This runs in the preview phase, before the text box processes the key, so each render
    /// reflects the state before that keystroke.
    /// </summary>
    private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      PreviewerWindow.ForceRender();
    }
  }
}
