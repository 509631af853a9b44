/*
 * Keeps the normal-map channel orientation in step between the host application and the previewer,
 * driven by the FlipX, FlipY and ReverseRGB settings. SetNormalChannels runs a generated script
 * through the cached App object, and when not resetting it also turns the same settings into
 * shader defines on the previewer's context model. ToggleUICompress switches the main window
 * between its minimum size and a remembered larger size.
 */
namespace nDo
{
  internal partial class CWindowFunctions
  {
    /// <summary>
    /// Cache for App; stays null until App is first read.
    /// </summary>
    private static dynamic m_App = null;

    /// <summary>
    /// Lazily fetched from the wrapper and reused afterwards; a null result is fetched again on the
    /// next read.
    /// </summary>
    private static dynamic App
    {
      get
      {
        if (CWindowFunctions.m_App == null)
        {
          CWindowFunctions.m_App = EllaLor.EvvezoPSWrapper.App;
        }
        return CWindowFunctions.m_App;
      }
    }

    /// <summary>
    /// The three settings and reset become the arguments of the script's leading setChannels call.
    /// The script builds a channel-mixer matrix where a flip negates that channel's main weight and
    /// sets its constant to 100, and ReverseRGB moves the red row into the blue row. Example, FlipX
    /// and ReverseRGB with reset false: red becomes blue 100 with constant 50, and blue becomes red
    /// -100 with constant 100. With reset it creates a new custom channel mixer; otherwise it sets
    /// the adjustment layer named by a single space. The script returns false if the action throws.
    /// </summary>
    public static string SetNormalChannelsJS(bool reset)
    {
      return "\r\nsetChannels(" + ((Properties.Settings.Default.FlipX) ? "true" : "false") + ", " + ((Properties.Settings.Default.FlipY) ? "true" : "false") + ", " + ((Properties.Settings.Default.ReverseRGB) ? "true" : "false") + ", " + ((reset) ? "true" : "false") + ");\r\n\r\nfunction setChannels(flipX, flipY, reverseRGB, reset) {\r\n\tvar m_Dsc1 = new ActionDescriptor();\r\n    var m_Dsc2 = new ActionDescriptor();\r\n\r\n\tif(reset)\r\n    {\r\n        m_Dsc2.putEnumerated( stringIDToTypeID( 'presetKind' ), stringIDToTypeID( 'presetKindType' ), stringIDToTypeID( 'presetKindCustom' ) );\r\n    }\r\n    else\r\n    {\r\n        var m_Ref1 = new ActionReference();\r\n\t    m_Ref1.putName( stringIDToTypeID( 'adjustmentLayer' ), ' ' );\r\n\t    m_Dsc1.putReference( stringIDToTypeID( 'null' ), m_Ref1 );\r\n    }\r\n\r\n    var xR = 100;\r\n    var xB = 0;\r\n    var xC = 0;\r\n\r\n    var yG = 100;\r\n    var yC = 0;\r\n\r\n    var zR = 0;\r\n    var zB = 100;\r\n    var zC = reset ? 0 : 50;\r\n\r\n    if(flipX)\r\n    {\r\n        xR *= -1;\r\n        xC = 100;\r\n    }\r\n\r\n    if(flipY)\r\n    {\r\n        yG *= -1;\r\n        yC = 100;\r\n    }\r\n\r\n    if(reverseRGB)\r\n    {\r\n        zR = xR;\r\n        zB = 0;\r\n        zC = xC;\r\n\r\n        xR = 0;\r\n        xB = 100;\r\n        xC = reset ? 0 : 50;\r\n    }\r\n\r\n\tvar m_Dsc3 = new ActionDescriptor();\r\n\tm_Dsc3.putUnitDouble( stringIDToTypeID( 'red' ), stringIDToTypeID( 'percentUnit' ), xR );\r\n\tm_Dsc3.putUnitDouble( stringIDToTypeID( 'blue' ), stringIDToTypeID( 'percentUnit' ), xB );\r\n\tm_Dsc3.putUnitDouble( stringIDToTypeID( 'constant' ), stringIDToTypeID( 'percentUnit' ), xC );\r\n\tm_Dsc2.putObject( stringIDToTypeID( 'red' ), stringIDToTypeID( 'channelMatrix' ), m_Dsc3 );\r\n\r\n\r\n\tvar m_Dsc4 = new ActionDescriptor();\r\n\tm_Dsc4.putUnitDouble( stringIDToTypeID( 'green' ), stringIDToTypeID( 'percentUnit' ), yG );\r\n\tm_Dsc4.putUnitDouble( charIDToTypeID( 'Cnst' ), charIDToTypeID( '#Prc' ), yC );\r\n\tm_Dsc2.putObject( stringIDToTypeID( 'green' ), stringIDToTypeID( 'channelMatrix' ), m_Dsc4 );\r\n\r\n\r\n\tvar m_Dsc5 = new ActionDescriptor();\r\n\tm_Dsc5.putUnitDouble( charIDToTypeID( 'Rd  ' ), charIDToTypeID( '#Prc' ), zR );\r\n\tm_Dsc5.putUnitDouble( charIDToTypeID( 'Bl  ' ), charIDToTypeID( '#Prc' ), zB );\r\n\tm_Dsc5.putUnitDouble( charIDToTypeID( 'Cnst' ), charIDToTypeID( '#Prc' ), zC );\r\n\tm_Dsc2.putObject( stringIDToTypeID( 'blue' ), stringIDToTypeID( 'channelMatrix' ), m_Dsc5 );\r\n\r\n\r\n\tif(!reset) m_Dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'channelMixer' ), m_Dsc2 );\r\n\t\r\n\ttry {\r\n\t\treset ? executeAction( stringIDToTypeID( 'channelMixer' ), m_Dsc2, DialogModes.NO ) : executeAction( stringIDToTypeID( 'set' ), m_Dsc1, DialogModes.NO );\r\n\t\treturn true;\r\n\t} catch(e) {\r\n\t\treturn false;\r\n\t}\r\n}\r\n            ";
    }

    /// <summary>
    /// Each setting adds its define when on and removes it when off, so all three defines follow
    /// the current settings whatever their previous state.
    /// </summary>
    public static void SetNormalChannelDefines(bool propagate, Data.PreviewerViewModel viewModel)
    {
      string flipXDefine = "FLIPX";
      string flipYDefine = "FLIPY";
      string reverseRgbDefine = "REVERSERGB";
      if (Properties.Settings.Default.FlipX)
      {
        viewModel.ContextModel.AddShaderDefine(flipXDefine);
      }
      else
      {
        viewModel.ContextModel.RemoveShaderDefine(flipXDefine);
      }
      if (Properties.Settings.Default.FlipY)
      {
        viewModel.ContextModel.AddShaderDefine(flipYDefine);
      }
      else
      {
        viewModel.ContextModel.RemoveShaderDefine(flipYDefine);
      }
      if (Properties.Settings.Default.ReverseRGB)
      {
        viewModel.ContextModel.AddShaderDefine(reverseRgbDefine);
      }
      else
      {
        viewModel.ContextModel.RemoveShaderDefine(reverseRgbDefine);
      }
      // Pushes the changed defines out to the previewer only when the caller asks for it.
      if (propagate)
      {
        Data.PreviewerWindow.PropageateToPrevewier();
      }
    }

    public static void SetNormalChannelDefines(bool propagate)
    {
      // The explicit cast throws if the previewer's DataContext is not a PreviewerViewModel.
      Data.PreviewerViewModel viewModel = (Data.PreviewerViewModel) ((System.Windows.FrameworkElement) mainWindow.m_Previewer).DataContext;
      SetNormalChannelDefines(propagate, viewModel);
    }

    public static void SetNormalChannels(bool reset)
    {
      CWindowFunctions.App.DoJavaScript(CWindowFunctions.SetNormalChannelsJS(reset), null, null);
      // A reset only rebuilds the mixer in the host application and leaves the previewer defines
      // untouched.
      if (reset)
      {
        return;
      }
      CWindowFunctions.SetNormalChannelDefines(true);
    }

    public static void ToggleUICompress()
    {
      // Any size other than the minimum counts as expanded: remember that size, then shrink to the
      // minimum.
      if (CWindowFunctions.mainWindow.Height != CWindowFunctions.mainWindow.MinHeight || CWindowFunctions.mainWindow.Width != CWindowFunctions.mainWindow.MinWidth)
      {
        CWindowFunctions.mainWindow.m_Height = CWindowFunctions.mainWindow.Height;
        CWindowFunctions.mainWindow.m_Width = CWindowFunctions.mainWindow.Width;
        CWindowFunctions.mainWindow.Height = CWindowFunctions.mainWindow.MinHeight;
        CWindowFunctions.mainWindow.Width = CWindowFunctions.mainWindow.MinWidth;
        return;
      }
      // If the remembered size is itself the minimum, for example when the window was never
      // enlarged, restoring would change nothing, so fixed sizes of 362 by 356 are used instead.
      if (CWindowFunctions.mainWindow.m_Height == CWindowFunctions.mainWindow.MinHeight)
      {
        CWindowFunctions.mainWindow.m_Height = 362.0;
      }
      if (CWindowFunctions.mainWindow.m_Width == CWindowFunctions.mainWindow.MinWidth)
      {
        CWindowFunctions.mainWindow.m_Width = 356.0;
      }
      CWindowFunctions.mainWindow.Height = CWindowFunctions.mainWindow.m_Height;
      CWindowFunctions.mainWindow.Width = CWindowFunctions.mainWindow.m_Width;
    }
  }
}
