/*
 * Holds the texture, effect, model and material settings of one nDo context and moves them to and
 * from an XML file. Loading creates a CEHXmlObject, can validate against a schema through
 * XMLValidationFailed, then walks the document with ProcessXMLContent as a per-node callback that
 * overwrites the matching field and prefixes relative paths with a data folder. Saving builds the
 * same element layout with LINQ to XML from the current field values. The load callback relies on
 * the Material element arriving before its child values, since that branch creates the
 * MaterialData they are stored in.
 */
namespace nDo.Data
{
	using System;
	using EllaLor.Xml;
	using System.Xml;
	using System.Xml.Linq;
	using System.Globalization;


	public class CnDoContextData
	{

		#region Attributes

		/// <summary>
		/// Default paths are relative and stay relative until a load replaces them, because only
		/// values read from a file get the data folder prefix.
		/// </summary>
		public  string           		m_DiffuseFile = "textures/default_gray.tga";
		public  string			        m_DiffuseNormalFile = "textures/default_normal.tga";
		public  string           		m_SpecularFile = "textures/default_gray.tga";
		public  string			        m_SpecularNormalFile = "textures/default_normal.tga";
		public  string           		m_GlossFile =  "textures/default_gray.tga";
		public  string           		m_AOFile =     "textures/default_white.tga";
		public  string					m_HeightFile = "textures/default_white.tga";
		public  string                  m_EffectFile = "effects/diffuse.fx";
		public  string                  m_CustomModel = "";
        /// <summary>
        /// Stays null until a Material element is read or SaveContextToFile creates a default
        /// instance.
        /// </summary>
        public  MaterialData            m_MaterialData;

		/// <summary>
		/// Used only during a load: XMLValidationFailed writes into it, and a successful load
		/// closes and clears it.
		/// </summary>
		public  CEHXmlObject            m_XMLObject;
        /// <summary>
        /// Fixed culture so floats parse with '.' as the decimal separator whatever the machine
        /// culture; for example "0.75" reads as 0.75f, where a culture using ',' would read it
        /// differently.
        /// </summary>
        private static CultureInfo      m_Culture = new CultureInfo("en-US");
	
		#endregion


		#region Public methods
            
  		/// <summary>
  		/// Loads with schema validation and returns false if LoadXmlFile reports failure, if
  		/// validation set Failed, or if ProcessXMLFile fails. Fields the callback already set
  		/// before a failure keep their new values.
  		/// </summary>
  		public bool LoadContextFromFile(string Filename,string SchemaFile)
		{
			// Assigned before LoadXmlFile because XMLValidationFailed records its result on this
			// object while loading runs.
			m_XMLObject = new CEHXmlObject();
			if(!m_XMLObject.LoadXmlFile(Filename, SchemaFile, XMLValidationFailed))
				return false;
			else
        	if(m_XMLObject.Failed == true)
        		return false;

            if(!m_XMLObject.ProcessXMLFile(ProcessXMLContent))
                return false;

			// Closing and clearing happen only on the success path; the early returns leave the
			// object in m_XMLObject.
			m_XMLObject.Close();
			m_XMLObject = null;

			return true;
		}

        /// <summary>
        /// Same flow without a schema; LoadXmlFileNoSchema returns nothing, so the Failed flag is
        /// the only load check.
        /// </summary>
        public bool LoadContextFromFile(string Filename)
        {
            m_XMLObject = new CEHXmlObject();
            m_XMLObject.LoadXmlFileNoSchema(Filename);
            if (m_XMLObject.Failed == true)
                return false;

            if (!m_XMLObject.ProcessXMLFile(ProcessXMLContent))
                return false;

            m_XMLObject.Close();
            m_XMLObject = null;

            return true;
        }

        /// <summary>
        /// Writes the fields as held, so paths read by a load are saved with the data folder prefix
        /// already added. XElement writes the floats in invariant form, which matches the en-US
        /// parsing on load, and Save replaces any existing file.
        /// </summary>
        public void SaveContextToFile(string Filename)
        {
            // Guarantees a Material section, filled with MaterialData defaults, when no material
            // was loaded.
            if (m_MaterialData == null)
            {
                m_MaterialData = new MaterialData();
            }

            XDocument nDoContextFile = new XDocument(
                    new XDeclaration("1.0", "utf-8", "yes"),
                    new XElement("nDoContext",
                    new XElement("DiffuseFilename", m_DiffuseFile),
                    new XElement("DiffuseNormalFilename", m_DiffuseNormalFile),
                    new XElement("SpecularFilename", m_SpecularFile),
                    new XElement("SpecularNormalFilename", m_SpecularNormalFile),
                    new XElement("GlossFilename", m_GlossFile),
                    new XElement("AOFilename", m_AOFile),
                    new XElement("HeightFilename", m_HeightFile),
                    new XElement("EffectFilename", m_EffectFile),
                    new XElement("CustomModelFilename", m_CustomModel),
                    new XElement("Material",
                        new XElement("Gloss", m_MaterialData.m_Gloss),
                        new XElement("Specular", m_MaterialData.m_Specular),
                        new XElement("UVTiling", m_MaterialData.m_UvTiling),
                        new XElement("AOIntensity", m_MaterialData.m_AOIntensity),
                        new XElement("SpecularAOIntensity", m_MaterialData.m_SpecularAOIntensity),
                        new XElement("DiffuseIntensity", m_MaterialData.m_DiffuseIntensity),
                        new XElement("HeightMapScale", m_MaterialData.m_HeightMapScale)
                    )));

            nDoContextFile.Save(Filename);
        }

        #endregion Public methods


        #region Private methods

		/// <summary>
		/// Schema validation callback passed to LoadXmlFile: it marks the load as failed, keeps the
		/// message on the object and logs it.
		/// </summary>
		void XMLValidationFailed(object sender, System.Xml.Schema.ValidationEventArgs args)
		{
			m_XMLObject.Failed = true;
			m_XMLObject.Error = args.Message;
            CNdoLogger.Error(args.Message);
		}
		
        /// <summary>
        /// ProcessXMLFile calls this for each node, and only start elements with known names act.
        /// For a value element, Reader.Read() steps to the child text node and its Value is used.
        /// For an empty element the next node is not text, so the value read is empty.
        /// </summary>
        bool ProcessXMLContent(XmlTextReader Reader, XmlNodeType Type, string ElementName, string Value)
		{
			// Parse diffuse filename
            if (ElementName == "DiffuseFilename" && Type == XmlNodeType.Element)
            {
                if (Reader.Read())
                {
                    Value = Reader.Value;
                    m_DiffuseFile = Value;
                    // Relative paths are joined to DataReadPath with a backslash; for example,
                    // DataReadPath C:\nDo and textures/a.tga give C:\nDo\textures/a.tga. An empty
                    // value also counts as relative and becomes the folder plus a backslash.
                    if (!System.IO.Path.IsPathRooted(m_DiffuseFile))
                    {
                        m_DiffuseFile = CnDoSettings.DataReadPath + "\\" + m_DiffuseFile;
                    }
                }
            }
            // Parse diffuse normal map filename
            else if (ElementName == "DiffuseNormalFilename" && Type == XmlNodeType.Element)
			{
                if (Reader.Read())
                {
                    Value = Reader.Value;
                    m_DiffuseNormalFile = Value;
                    if (!System.IO.Path.IsPathRooted(m_DiffuseNormalFile))
                    {
                        m_DiffuseNormalFile = CnDoSettings.DataReadPath + "\\" + m_DiffuseNormalFile;
                    }
                }
			}
			// Parse specular filename
            else if (ElementName == "SpecularFilename" && Type == XmlNodeType.Element)
			{
                if (Reader.Read())
                {
                    Value = Reader.Value;
                    m_SpecularFile = Value;
                    if (!System.IO.Path.IsPathRooted(m_SpecularFile))
                    {
                        m_SpecularFile = CnDoSettings.DataReadPath + "\\" + m_SpecularFile;
                    }
                }
			}
            // Parse specular normal map filename
            else if (ElementName == "SpecularNormalFilename" && Type == XmlNodeType.Element)
            {
                if (Reader.Read())
                {
                    Value = Reader.Value;
                    m_SpecularNormalFile = Value;
                    if (!System.IO.Path.IsPathRooted(m_SpecularNormalFile))
                    {
                        m_SpecularNormalFile = CnDoSettings.DataReadPath + "\\" + m_SpecularNormalFile;
                    }
                }
            }
			// Parse gloss filename
            else if (ElementName == "GlossFilename" && Type == XmlNodeType.Element)
			{
                if (Reader.Read())
                {
                    Value = Reader.Value;
                    m_GlossFile = Value;
                    if (!System.IO.Path.IsPathRooted(m_GlossFile))
                    {
                        m_GlossFile = CnDoSettings.DataReadPath + "\\" + m_GlossFile;
                    }
                }
			}
			// Parse AO filename
            else if (ElementName == "AOFilename" && Type == XmlNodeType.Element)
			{
                if (Reader.Read())
                {
                    Value = Reader.Value;
                    m_AOFile = Value;
                    if (!System.IO.Path.IsPathRooted(m_AOFile))
                    {
                        m_AOFile = CnDoSettings.DataReadPath + "\\" + m_AOFile;
                    }
                }
			}
			// Parse Height filename
            else if (ElementName == "HeightFilename" && Type == XmlNodeType.Element)
			{
                if (Reader.Read())
                {
                    Value = Reader.Value;
                    m_HeightFile = Value;
                    if (!System.IO.Path.IsPathRooted(m_HeightFile))
                    {
                        m_HeightFile = CnDoSettings.DataReadPath + "\\" + m_HeightFile;
                    }
                }
			}
			// Parse effect
            else if (ElementName == "EffectFilename" && Type == XmlNodeType.Element)
			{
                if (Reader.Read())
                {
                    Value = Reader.Value;
                    m_EffectFile = Value;
                    if (!System.IO.Path.IsPathRooted(m_EffectFile))
                    {
                        // Relative effect paths are resolved against DataWritePath, not against
                        // DataReadPath as the texture and model paths are.
                        m_EffectFile = CnDoSettings.DataWritePath + "\\" + m_EffectFile;
                    }
                }
			}
            // Parse custom model
            else if (ElementName == "CustomModelFilename" && Type == XmlNodeType.Element)
			{
                if (Reader.Read())
                {
                    Value = Reader.Value;
                    m_CustomModel = Value;
                    // The length check keeps an empty model name empty instead of turning it into
                    // a bare folder path.
                    if (m_CustomModel.Length > 0 && !System.IO.Path.IsPathRooted(m_CustomModel))
                    {
                        m_CustomModel = CnDoSettings.DataReadPath + "\\" + m_CustomModel;
                    }
                }

			}
            // Parse material properties
            else if (ElementName == "Material" && Type == XmlNodeType.Element)
            {
                // Replaces any earlier MaterialData, so material values missing from the file fall
                // back to MaterialData defaults; the cases below write into this instance.
                m_MaterialData = new MaterialData();
            }
            // Parse material gloss
            else if (ElementName == "Gloss" && Type == XmlNodeType.Element)
            {
                if (Reader.Read())
                {
                    Value = Reader.Value;
                    // Parses with the fixed en-US culture. An empty or non-numeric value makes
                    // Convert.ToSingle throw a FormatException, which leaves the callback instead
                    // of returning false.
                    m_MaterialData.m_Gloss = Convert.ToSingle(Value, m_Culture);
                }
            }
            // Parse material specular
            else if (ElementName == "Specular" && Type == XmlNodeType.Element)
            {
                if (Reader.Read())
                {
                    Value = Reader.Value;
                    m_MaterialData.m_Specular = Convert.ToSingle(Value, m_Culture);
                }
            }
            // Parse UV Tiling value
            else if (ElementName == "UVTiling" && Type == XmlNodeType.Element)
            {
                if (Reader.Read())
                {
                    Value = Reader.Value;
                    m_MaterialData.m_UvTiling = Convert.ToSingle(Value, m_Culture);
                }
            }
            // AO Intensity value
            else if (ElementName == "AOIntensity" && Type == XmlNodeType.Element)
            {
                if (Reader.Read())
                {
                    Value = Reader.Value;
                    m_MaterialData.m_AOIntensity = Convert.ToSingle(Value, m_Culture);
                }
            }
            // Specular AO Intensity value
            else if (ElementName == "SpecularAOIntensity" && Type == XmlNodeType.Element)
            {
                if (Reader.Read())
                {
                    Value = Reader.Value;
                    m_MaterialData.m_SpecularAOIntensity = Convert.ToSingle(Value, m_Culture);
                }
            }
            // Diffuse Intensity value
            else if (ElementName == "DiffuseIntensity" && Type == XmlNodeType.Element)
            {
                if (Reader.Read())
                {
                    Value = Reader.Value;
                    m_MaterialData.m_DiffuseIntensity = Convert.ToSingle(Value, m_Culture);
                }
            }
            // Heightmap scale
            else if (ElementName == "HeightMapScale" && Type == XmlNodeType.Element)
            {
                if (Reader.Read())
                {
                    Value = Reader.Value;
                    m_MaterialData.m_HeightMapScale = Convert.ToSingle(Value, m_Culture);
                }
            }
            

			// Unknown elements and non-element nodes reach here without changing any field, and
			// every node returns true.
			return true;
		}

		#endregion

	}
}
