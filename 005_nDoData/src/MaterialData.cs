/*
 * Holds per-material shading parameters with their default values, each a public field set
 * directly.
 */
namespace nDo.Data
{
  public class MaterialData
  {
    public float m_Gloss = 512.0f;
    public float m_Specular = 1.0f;
    public float m_UvTiling = 1.0f;
    public float m_AOIntensity = 1.0f;
    public float m_SpecularAOIntensity = 1.0f;
    public float m_DiffuseIntensity = 0.8f;
    public float m_HeightMapScale = 0.1f;    
  }
}
