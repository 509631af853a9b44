/*
 * Loads application settings from one XML file into static state: the data folder name, a list of
 * defines, light presets and camera values. LoadSettings validates and streams the file through a
 * CEHXmlObject, which calls back into ProcessXMLContent. That handler keeps the currently open
 * preset and light in static fields, so elements must nest in the order it expects. Static
 * properties then expose the results, and they hold null or defaults until a load has processed
 * the matching elements.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.IO;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Globalization;
using EllaLor;
using EllaLor.Xml;

namespace nDo.Data
{
  public class CnDoSettings
  {
    public static bool LoadSettings(String Filename)
    {
      // Assigned before loading because the validation callback writes Failed and Error through
      // this static field.
      m_XMLObject = new CEHXmlObject();

      // Processing runs only when the load succeeded and no validation error was flagged, and true
      // is returned only when all three checks pass.
      if (m_XMLObject.LoadXmlFile(Filename, "", XMLValidationFailed) && !m_XMLObject.Failed)
      {
        if (m_XMLObject.ProcessXMLFile(ProcessXMLContent))
        {
          m_XMLObject.Close();
          m_XMLObject = null;
          return true;
        }
        m_XMLObject.Close();
      }

      // A failed load has closed its reader already; either way the object is released.
      m_XMLObject = null;
      return false;
    }    

    // Data

    public static String DataReadPath
    {
      get 
      {
        String execPath = CEHWindowUtils.GetAssemblyExePath();

        // Example: with execPath "D:\a\b\c\d" the first candidate is "D:\a\b\c\" plus the folder,
        // and the fallback is "D:\run\" plus the folder. The fallback is returned without checking
        // that it exists. m_DataFolder is empty until a DataFolder element is read.
        String path = Path.GetFullPath(execPath + "\\..\\") + m_DataFolder;
        
        if ( !Directory.Exists( path ) )        
          path = Path.GetFullPath(execPath + "\\..\\..\\..\\..\\run\\") + m_DataFolder;

        return path;      
      }
    }

    public static String DataWritePath
    {
      get
      {
        // Reads and writes share one location.
        return DataReadPath;        
      }
    }

    /// <summary>
    /// Applied to light Offset components and Radius but not to Color or Intensity; an Offset of
    /// "1,2,0.5" becomes 6.3, 12.6, 3.15.
    /// </summary>
    static float m_LightScale = 6.3f;
    static String m_DataFolder = "";

    // Presets

    public static List<LightPresetData> LightPresets
    {
      // Reads through m_LightContextData, so it needs a LightContext element to have been loaded
      // first.
      get { return m_LightContextData.m_Presets; }
      private set { }
    }

    // Defines

    public static List<String> Defines
    {
      get { return m_Defines; }
      private set { }
    }
    static List<String> m_Defines;

    // Camera

    static CultureInfo m_Culture = new CultureInfo("en-US");

    public static CameraData CameraData
    {
      get { return m_CameraData; }
      private set { }
    }

    // Internals

    static CEHXmlObject m_XMLObject;

    static CnDoLightContextData m_LightContextData;
    static LightPresetData m_CurrentPreset;
    static LightData m_CurrentLightData;

    static CameraData m_CameraData;

    /// <summary>
    /// Validation callback: flags the shared XML object as failed, keeps the message and logs it,
    /// and LoadSettings then skips processing.
    /// </summary>
    static private void XMLValidationFailed(
      Object sender,
      ValidationEventArgs args)
    {
      m_XMLObject.Failed = true;
      m_XMLObject.Error = args.Message;
      CNdoLogger.Error(args.Message);
    }

    /// <summary>
    /// Called per node. Text-bearing elements are handled on their start tag by reading one node
    /// ahead to the text and taking its Value, which replaces the Value argument. Define needs a
    /// prior Defines; Name and Light need an open Preset; light fields need an open Light; camera
    /// fields need a prior Camera. Otherwise a null field is dereferenced.
    /// </summary>
    static private bool ProcessXMLContent(
      XmlTextReader Reader,
      XmlNodeType Type,
      String ElementName,
      String Value)
    {      
      if (ElementName == "DataFolder" &&
        Type == XmlNodeType.Element)
      {
        if (Reader.Read())
        {
          Value = Reader.Value;
          m_DataFolder = Value;
        }
      }    
      if (ElementName == "Defines" &&
        Type == XmlNodeType.Element)
      {
        m_Defines = new List<string>();
      }
      if (ElementName == "Define" &&
        Type == XmlNodeType.Element)
      {
        if (Reader.Read())
        {
          Value = Reader.Value;
          m_Defines.Add(Value);
        }
      }    

      // One else-if chain handles the light elements; names match case-sensitively, and a Name
      // element anywhere sets the current preset's name.
      if ((ElementName == "LightContext"))
      {
        if (Type == XmlNodeType.Element)
        {
          m_LightContextData = new CnDoLightContextData();
          m_LightContextData.m_Presets = new List<LightPresetData>();
        }
      }
      else if ((ElementName == "Preset"))
      {
        if (Type == XmlNodeType.Element)
        {
          m_CurrentPreset = new LightPresetData();
          m_CurrentPreset.m_Lights = new List<LightData>();
        }
        else if (Type == XmlNodeType.EndElement)
        {
          // A preset joins the list only at its end tag, after its lights were added.
          m_LightContextData.m_Presets.Add(m_CurrentPreset);
        }
      }
      else if ((ElementName == "Name") &&
        (Type == XmlNodeType.Element))
      {
        if (Reader.Read())
        {
          Value = Reader.Value;
          m_CurrentPreset.m_Name = Value;
        }
      }
      else if ((ElementName == "Light"))
      {
        if (Type == XmlNodeType.Element)
        {
          m_CurrentLightData = new LightData();
        }
        else if (Type == XmlNodeType.EndElement)
        {
          // A light is stored when its end tag arrives, so its fields are all set by then.
          m_CurrentPreset.m_Lights.Add(m_CurrentLightData);
          m_CurrentLightData = null;
        }
      }
      else if ((ElementName == "Offset") &&
        (Type == XmlNodeType.Element))
      {
        if (Reader.Read())
        {
          Value = Reader.Value;
          // Expects at least three comma-separated parts, parsed with the en-US culture so "." is
          // the decimal mark whatever the machine locale. Fewer parts or bad numbers make the
          // indexing or Convert.ToSingle throw.
          string[] splits = Value.Split(new char[] { ',' });
          m_CurrentLightData.Offset = new float[3];
          m_CurrentLightData.Offset[0] = Convert.ToSingle(splits[0], m_Culture) * m_LightScale;
          m_CurrentLightData.Offset[1] = Convert.ToSingle(splits[1], m_Culture) * m_LightScale;
          m_CurrentLightData.Offset[2] = Convert.ToSingle(splits[2], m_Culture) * m_LightScale;
        }
      }
      else if ((ElementName == "Color") &&
        (Type == XmlNodeType.Element))
      {
        if (Reader.Read())
        {
          Value = Reader.Value;
          string[] splits = Value.Split(new char[] { ',' });
          m_CurrentLightData.Color = new float[3];
          m_CurrentLightData.Color[0] = Convert.ToSingle(splits[0], m_Culture);
          m_CurrentLightData.Color[1] = Convert.ToSingle(splits[1], m_Culture);
          m_CurrentLightData.Color[2] = Convert.ToSingle(splits[2], m_Culture);
        }
      }
      else if (ElementName == "Radius" &&
        Type == XmlNodeType.Element)
      {
        if (Reader.Read())
        {
          Value = Reader.Value;
          m_CurrentLightData.Radius =
            Convert.ToSingle(Value, m_Culture) * m_LightScale;
        }
      }
      else if( ElementName == "Intensity" &&
        Type == XmlNodeType.Element)
      {
        if (Reader.Read())
        {
          Value = Reader.Value;
          m_CurrentLightData.Intensity =
            Convert.ToSingle(Value, m_Culture);
        }
      }

      // Camera context
      if (ElementName == "Camera" && Type == XmlNodeType.Element)
      {
        // Starts a fresh camera; Rotation, TargetRotation and Zoom that follow write into it.
        m_CameraData = new CameraData();
      }
      else if (ElementName == "Rotation" && Type == XmlNodeType.Element)
      {
        if (Reader.Read())
        {
          Value = Reader.Value;
          string[] splits = Value.Split(new char[] { ',' });
          m_CameraData.m_RotationX = Convert.ToSingle(splits[0], m_Culture);
          m_CameraData.m_RotationY = Convert.ToSingle(splits[1], m_Culture);
          m_CameraData.m_RotationZ = Convert.ToSingle(splits[2], m_Culture);
        }
      }
      else if (ElementName == "TargetRotation" && Type == XmlNodeType.Element)
      {
        if (Reader.Read())
        {
          Value = Reader.Value;
          string[] splits = Value.Split(new char[] { ',' });
          m_CameraData.m_TargetRotationX = Convert.ToSingle(splits[0], m_Culture);
          m_CameraData.m_TargetRotationY = Convert.ToSingle(splits[1], m_Culture);
          m_CameraData.m_TargetRotationZ = Convert.ToSingle(splits[2], m_Culture);
        }
      }
      else if (ElementName == "Zoom" &&
        Type == XmlNodeType.Element)
      {
        if (Reader.Read())
        {
          Value = Reader.Value;          
          m_CameraData.m_Zoom = Convert.ToSingle(Value, m_Culture);
        }
      }

      // Always returns true; malformed values surface as exceptions from the parsing calls
      // instead.
      return true;
    }   
  }
}
