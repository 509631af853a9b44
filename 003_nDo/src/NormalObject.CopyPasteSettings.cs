/*
 * Captures this object's effect settings as an ordered list of boxed values and writes such a list
 * back onto an object. PasteSettings reads entries by position, so it relies on the order
 * CopySettings uses, and the two methods must change together.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using EllaLor;

namespace nDo {
    public partial class NormalObject {

        public List<object> CopySettings() {
            return new List<object>() { 
                    m_Blend, m_Opacity, m_Scale, m_Shape, m_Bevel, 
                    m_Depth, m_Contrast, m_Size, m_Slant, m_BevelCurveType, 
                    m_bAntiAliasGloss, m_Softness, m_bUseContour, m_Curve,
                    m_AntiAlias, m_Falloff, m_bUseBump, m_PlaneFill,
                    m_ZFactor
                };
        }

        public void PasteSettings(List<object> settingsObject)
        {
            // Gel is pasted as Dissolve, and every other blend mode is kept as it is.
            m_Blend = ((dynamic)settingsObject[0] == EPsBlendMode.Gel) ? EPsBlendMode.Dissolve : settingsObject[0];
            // Each entry is converted to its field's type when this runs, so a list with fewer
            // than 19 entries or a wrong type throws partway through.
            m_Opacity = (dynamic)settingsObject[1];
            m_Scale = (dynamic)settingsObject[2];
            m_Shape = (dynamic)settingsObject[3];
            m_Bevel = (dynamic)settingsObject[4];
            m_Depth = (dynamic)settingsObject[5];
            m_Contrast = (dynamic)settingsObject[6];
            m_Size = (dynamic)settingsObject[7];
            m_Slant = (dynamic)settingsObject[8];
            m_BevelCurveType = (dynamic)settingsObject[9];
            m_bAntiAliasGloss = (dynamic)settingsObject[10];
            m_Softness = (dynamic)settingsObject[11];
            m_bUseContour = (dynamic)settingsObject[12];
            m_Curve = (dynamic)settingsObject[13];
            m_AntiAlias = (dynamic)settingsObject[14];
            m_Falloff = (dynamic)settingsObject[15];
            m_bUseBump = (dynamic)settingsObject[16];
            m_PlaneFill = (dynamic)settingsObject[17];
            m_ZFactor = (dynamic)settingsObject[18];

            // Opacity and Blend are also set through their properties, with Blend parsed
            // case-insensitively from the name of m_Blend.
            Opacity = m_Opacity;
            Blend = (EPsBlendMode)Enum.Parse(typeof(EPsBlendMode), m_Blend.ToString(), true);
        }
    }
}
