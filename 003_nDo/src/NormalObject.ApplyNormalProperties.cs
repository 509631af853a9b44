/*
 * Builds script text and runs it through App.DoJavaScript to apply normal settings, either as a
 * plain call or wrapped in activeDocument.suspendHistory, depending on whether
 * EllaLor.EvvezoPSWrapper.Version starts with "9". ApplyNormalProperties branches on m_EditMode,
 * while ApplyZNormalProperties always sends the bevel script. The properties expose cached fields,
 * and Name also renames the m_Normal layer set.
 */
using System;
using EllaLor;
using nDo;
using nDo.Normal;
using System.Windows;
using System.Windows.Interop;
using System.Text.RegularExpressions;

namespace nDo
{
   public partial class NormalObject
   {
      private void ApplyNormalProperties()
      {
         // Only Normal mode uses ApplyNormalPropertiesJS; Zip, Sculpt and any other mode take the
         // bevel branch below.
         if (this.m_EditMode == EEditMode.Normal)
         {
            string script = this.ApplyNormalPropertiesJS();
            // Tabs and line breaks become spaces because the script is embedded in a double-quoted
            // argument, where a raw line break would end the string. The wrapped call records the
            // whole edit as one history step named "Normal tweak".
            string undoableScript = "activeDocument.suspendHistory(\"Normal tweak\",\"" + System.Text.RegularExpressions.Regex.Replace(script, @"[\n\r\t]", " ") + "\");";
            // A version string beginning with "9" gets the unwrapped script, so no grouped history
            // step is made.
            if (EllaLor.EvvezoPSWrapper.Version.ToString().StartsWith("9"))
               App.DoJavaScript(script, null, null);
            else
               App.DoJavaScript(undoableScript, null, null);
         }
         else
         {
            string legacyScript = "SetDirectionalBevel('Front', 4); " + SetDirectionalBevelJS();
            string undoableScript = "activeDocument.suspendHistory(\"Sculpt normal tweak\",\"SetDirectionalBevel('Front', 4); "
               + System.Text.RegularExpressions.Regex.Replace(this.SetDirectionalBevelJS(), @"[\n\r\t]", " ") + "\");";
            if (EllaLor.EvvezoPSWrapper.Version.ToString().StartsWith("9"))
            {
               App.DoJavaScript(legacyScript, null, null);
            }
            else
               App.DoJavaScript(undoableScript, null, null);
         }
      }

      private void ApplyZNormalProperties()
      {
         // Uses the same script pair as the non-Normal branch above, differing only in the history
         // step name "Z tweak". It never checks m_EditMode.
         string legacyScript = "SetDirectionalBevel('Front', 4); " + SetDirectionalBevelJS();
         string undoableScript = "activeDocument.suspendHistory(\"Z tweak\",\"SetDirectionalBevel('Front', 4); "
            + System.Text.RegularExpressions.Regex.Replace(this.SetDirectionalBevelJS(), @"[\n\r\t]", " ") + "\");";
         if (EllaLor.EvvezoPSWrapper.Version.ToString().StartsWith("9"))
         {
            App.DoJavaScript(legacyScript, null, null);
         }
         else
            App.DoJavaScript(undoableScript, null, null);
      }



      public ShortGuid GUID
      {
         get
         {
            return this.m_GUID;
         }
      }

      public ERootType NormalRootType
      {
         get
         {
            return this.m_RootType;
         }
      }

      /// <summary>
      /// Passes the layer at index Layers.Count to CNormalRoot.GetRootProperty to read "rootType",
      /// then parses that text by name. Enum.Parse throws if the text matches no ERootType member.
      /// </summary>
      public ERootType SourceRootType
      {
         get
         {
            // Helper to get the source type from inside children
            return (EllaLor.ERootType)Enum.Parse(typeof(EllaLor.ERootType), CNormalRoot.GetRootProperty(this.m_Normal.Layers[this.m_Normal.Layers.Count], "rootType"));
         }
      }

      public EEditMode NormalEditMode
      {
         get
         {
            return this.m_EditMode;
         }
         set
         {
            this.m_EditMode = value;
         }
      }

      /// <summary>
      /// Derived from m_EditMode, like Sculpt, so setting NormalEditMode changes both.
      /// </summary>
      public bool Zip
      {
         get
         {
            return this.m_EditMode == EEditMode.Zip;
         }
      }

      public bool Sculpt
      {
         get
         {
            return this.m_EditMode == EEditMode.Sculpt;
         }
      }
      public dynamic LayerSet
      {
         get
         {
            return this.m_Normal;
         }
      }

      public EShape Shape
      {
         get
         {
            return this.m_Shape;
         }
         set
         {
            this.m_Shape = value;
         }
      }

      public ESlant Slant
      {
         get
         {
            return this.m_Slant;
         }
         set
         {
            this.m_Slant = value;
         }
      }

      public EBevel Bevel
      {
         get
         {
            return this.m_Bevel;
         }
         set
         {
            this.m_Bevel = value;
         }
      }



      public string Curve
      {
         get
         {
            return this.m_Curve;
         }
         set
         {
            this.m_Curve = value;
         }
      }

      public string Name
      {
         get
         {
            return this.m_Name;
         }
         set
         {
            // The chained assignment stores the value in m_Name and renames the m_Normal layer
            // set, keeping the two in step.
            this.m_Name = this.m_Normal.Name = value;
         }
      }
   }
}
