/*
 * Reads an XML file node by node, optionally after checking it against an XSD schema, and writes
 * flat settings files. LoadXmlFile runs the whole file through a validating reader and then
 * reopens it, so ProcessXMLFile can walk it from the start. LoadXmlFileNoSchema opens the file
 * without any check. Close releases the reader once processing is done, and Error and Failed hold
 * the outcome of the last load or pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System.Xml.Schema;

namespace EllaLor.Xml
{
    public class CEHXmlObject
    {
        private XmlSchemaCollection m_XmlSchemaCollection;
        private string m_Error;
        private bool m_Failed;
        private XmlTextReader m_XmlReader;

        public bool LoadXmlFile( string Filename, string SchemaFile, ValidationEventHandler ErrorDelegate)
        {
            // An empty schema path falls back to the file's own name with the extension changed,
            // e.g. "data/settings.xml" uses "data/settings.xsd".
            if ( SchemaFile.Length <= 0 )
                SchemaFile = Path.ChangeExtension( Filename, ".xsd" );

            try
            {
                m_XmlSchemaCollection = new XmlSchemaCollection();
                // With a null namespace argument, the schema's own targetNamespace is used.
                m_XmlSchemaCollection.Add( null, SchemaFile );

                m_XmlReader = new XmlTextReader( Filename );
                // A null resolver stops the reader from fetching external resources such as a DTD.
                m_XmlReader.XmlResolver = null;

                m_Failed = false;
                m_Error = "";
                if ( ValidateXMLFile(ErrorDelegate) )
                {
                    m_XmlReader.Close();
                    // Validation has read the first reader to its end, so a fresh reader is opened
                    // at the start of the file for ProcessXMLFile.
                    m_XmlReader = new XmlTextReader(Filename);
                    m_XmlReader.XmlResolver = null;

                    return true;
                }
                m_XmlReader.Close();
            }
            catch ( IOException )
            {
                // Only I/O errors are caught here; exceptions of any other type pass on to the
                // caller.
                m_XmlReader = null;
                return false;
            }

            return false;
        }

        public void LoadXmlFileNoSchema( string Filename )
        {
            m_XmlSchemaCollection = null;
            m_XmlReader = new XmlTextReader( Filename );
            m_XmlReader.XmlResolver = null;

            m_Failed = false;
            m_Error = "";
        }

        public void Close()
        {
            m_XmlReader.Close();
        }

        public bool ProcessXMLFile(ProcessXMLElement ElementDelegate)
        {
            try
            {
                while (m_XmlReader.Read())
                {
                    // The delegate receives every node the reader returns, including whitespace
                    // and end elements. Returning false stops the walk and makes the method return
                    // false without setting Error.
                    if (false == ElementDelegate(m_XmlReader, m_XmlReader.NodeType, m_XmlReader.Name, m_XmlReader.Value))
                    {
                        return false;
                    }
                }
            }
            catch (XmlException e)
            {
                // Parse errors and all other exceptions are both stored in Error, echoed to the
                // console, and reported as false.
                m_Error = e.ToString();
                Console.WriteLine(m_Error);
                return false;
            }
            catch (Exception e)
            {
                m_Error = e.ToString();
                Console.WriteLine(m_Error);
                return false;
            }

            return true;
        }

        public bool SaveXMLFile(string Filename, Dictionary<string, string> Values)
        {
            // Writes a Settings root with one child element per key, in the dictionary's
            // enumeration order, using the value as its text, e.g. {"Port":"80"} gives
            // <Settings><Port>80</Port></Settings>. Write errors surface as exceptions; otherwise
            // the method returns true.
            using (XmlWriter writer = XmlWriter.Create(Filename))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("Settings");

                foreach (String key in Values.Keys)
                {
                    writer.WriteElementString(key, Values[key]);
                }

                writer.WriteEndElement();
                writer.WriteEndDocument();
            }

            return true;
        }

        public string Error
        {
            get { return m_Error; }
            set { m_Error = value; }
        }

        public bool Failed
        {
            get { return m_Failed; }
            set { m_Failed = value; }
        }

        private bool ValidateXMLFile(ValidationEventHandler ErrorDelegate )
        {
            XmlValidatingReader xmlValidator = null;
            try
            {
                xmlValidator = new XmlValidatingReader(m_XmlReader);
                // A resolver that may fetch nothing; Mono skips schema validation when it is null.
                xmlValidator.XmlResolver = new XmlSecureResolver(new XmlUrlResolver(), new System.Security.PermissionSet(System.Security.Permissions.PermissionState.None));

                xmlValidator.Schemas.Add(m_XmlSchemaCollection);
                // With a handler attached, schema errors go to ErrorDelegate instead of throwing,
                // so they do not set m_Failed. Only an exception marks the file as failed.
                xmlValidator.ValidationEventHandler += ErrorDelegate;

                while (xmlValidator.Read()) ;
            }
            catch (Exception e)
            {
                m_Error = e.ToString();
                // A sharing-violation message counts as success, so a file held open by another
                // process passes without being validated.
                if (m_Error.Contains("because it is being used by another process"))
                {
                    m_Failed = false;

                    return true;
                }

                m_Failed = true;
            }
            finally
            {
                xmlValidator.Close();
            }

            // True unless an exception other than the sharing case was caught.
            return !m_Failed;
        }
    }
}
