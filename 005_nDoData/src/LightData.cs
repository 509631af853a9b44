/*
 * Holds light data that the settings loader fills: lights grouped into named presets under one
 * context.
 */
using System;
using System.Collections.Generic;
using ndobridge;

namespace nDo.Data
{
  public class LightData
  {
    /// <summary>
    /// Loaded as three values each; Offset and Radius arrive already multiplied by the light scale.
    /// </summary>
    public float[] Offset;
    public float[] Color;
    public float Radius;
    public float Intensity;
  }

  public class LightPresetData
  {
    public String m_Name;
    public List<LightData> m_Lights;
  }

  public class CnDoLightContextData
  {
    public List<LightPresetData> m_Presets;
  }
}
