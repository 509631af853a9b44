/*
 * Classifies a layer into a root-type value and stores a matching image path. It checks its
 * sources in a fixed order: the name of the last layer of the last layer set, then the last layer
 * name, then the layer type string, then the length. Every branch sets both m_RootType and
 * m_RootTypeImagePath, building the path from a folder prefix, the enum member name and
 * fileExtension. The fields read here must be filled in before the call.
 */
using System;
using System.Linq;

namespace nDo
{
    /// <summary>
    /// Layer class.
    /// </summary>
    public partial class Layer
    {
        /// <summary>
        /// Gets the type of the root.
        /// </summary>
        public void GetRootType()
        {
            // Resolved at run time; only the "layerSectionContent" branch uses it.
            dynamic app = EllaLor.EvvezoPSWrapper.App;
                
            // A non-null set-level name takes precedence, so the last layer name is ignored
            // whenever both are set.
            if (m_LastLayerOfLastLayerSetName != null)
            {
                // Here the marker alone decides the type; the property value is not read, unlike
                // in the per-layer branch.
                if (m_LastLayerOfLastLayerSetName.Contains("rootType=["))
                {
                    m_RootType = EllaLor.ERootType.NormalContainer;
                    // The path is prefix, enum member name (e.g. "NormalContainer"), then extension.
                    m_RootTypeImagePath = rootTypesPath + m_RootType.ToString() + fileExtension;          
                }
                else if (m_LastLayerOfLastLayerSetName.StartsWith("ao0"))
                {
                    // Reached only when the name lacks the marker, so a name holding both the
                    // marker and the prefix becomes NormalContainer.
                    m_RootType = EllaLor.ERootType.AmbientOcclusionContainer;
                    m_RootTypeImagePath = rootTypesPath + m_RootType.ToString() + fileExtension;                
                }
                else if (m_Length > 0)
                {
                    // Zero or negative length falls through to EmptyGroup.
                    m_RootType = EllaLor.ERootType.Group;
                    m_RootTypeImagePath = rootTypesPath + m_RootType.ToString() + fileExtension;                
                }
                else
                {
                    m_RootType = EllaLor.ERootType.EmptyGroup;
                    m_RootTypeImagePath = rootTypesPath + m_RootType.ToString() + fileExtension;                
                }
            }
            else if (m_LastLayerName != null)
            {
                if (m_LastLayerName.Contains("rootType=["))
                {
                    // The "rootType" value must exactly match an enum member name; otherwise
                    // Enum.Parse throws ArgumentException and neither field is updated.
                    m_RootType = (EllaLor.ERootType) System.Enum.Parse(typeof(EllaLor.ERootType), nDo.Normal.CNormalRoot.GetRootProperty(m_LastLayerName, "rootType"));
                    // Parsed types use normalConversionPath instead of rootTypesPath.
                    m_RootTypeImagePath = normalConversionPath + m_RootType.ToString() + fileExtension;                
                }
                else if (m_LastLayerName.StartsWith("ao0"))
                {
                    m_RootType = EllaLor.ERootType.AmbientOcclusion;
                    m_RootTypeImagePath = rootTypesPath + m_RootType.ToString() + fileExtension;                
                }
                else if (m_Length > 0)
                {
                    m_RootType = EllaLor.ERootType.Group;
                    m_RootTypeImagePath = rootTypesPath + m_RootType.ToString() + fileExtension;                
                }
                else
                {
                    m_RootType = EllaLor.ERootType.EmptyGroup;
                    m_RootTypeImagePath = rootTypesPath + m_RootType.ToString() + fileExtension;                
                }
            }
            else if (m_LayerType == "layerSectionContent")
            {

                // Default when the descriptor has neither key listed below.
                m_RootType = EllaLor.ERootType.ArtLayer;
                
                // Order matters: the first key found wins, so a descriptor with both "adjustment"
                // and "textKey" yields Unsupported.
                object[][] roots = new object[][]
                {
                    new object[] { "adjustment", EllaLor.ERootType.Unsupported },
                    new object[] { "textKey", EllaLor.ERootType.Text }
                };
                for(int i = 0; i < roots.Length; i++)
                {
                    // Each key string is turned into an integer ID before the lookup.
                    if (m_LayerDescriptor.HasKey((int)app.StringIDToTypeID(roots[i][0].ToString())))
                    {
                        // Unboxes the enum value stored as object in the table.
                        m_RootType = (EllaLor.ERootType)roots[i][1];
                        break;
                    }
                }            
                
                m_RootTypeImagePath = rootTypesPath + m_RootType.ToString() + fileExtension;   
                
            }
            else if (m_Length > 0)
            {
                m_RootType = EllaLor.ERootType.Group;
                m_RootTypeImagePath = rootTypesPath + m_RootType.ToString() + fileExtension;                
            }
            else
            {
                // Reached when no name is set, the layer type differs and m_Length is zero or
                // less.
                m_RootType = EllaLor.ERootType.EmptyGroup;
                m_RootTypeImagePath = rootTypesPath + m_RootType.ToString() + fileExtension;                
            }
        }

    }
}
