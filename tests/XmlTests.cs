/*
 * Tests for CEHXmlObject covering schema-validated loading, validation failures and a
 * save-then-read round trip. Each test writes its files into a TestFolder and reads them through
 * ProcessXMLFile, whose callback sees each node's type, name and value. The Read helper collects
 * text values and calls Close afterward, so one object can be loaded and read more than once.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using EllaLor.Xml;
using Xunit;

namespace Tests
{
    public class XmlTests
    {
        private const string Schema = @"<?xml version='1.0'?>
<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema'>
  <xs:element name='Settings'><xs:complexType><xs:sequence>
    <xs:element name='Name' type='xs:string'/>
    <xs:element name='Size' type='xs:int'/>
  </xs:sequence></xs:complexType></xs:element>
</xs:schema>";

        /// <summary>
        /// Collects text-node values until StopAfter of them are gathered. The callback returns
        /// false at that point, so with StopAfter 1 only "gray" is returned.
        /// </summary>
        private static List<string> Read(CEHXmlObject Xml, int StopAfter)
        {
            var Values = new List<string>();
            Xml.ProcessXMLFile((Reader, Type, Name, Value) =>
            {
                if (Type == XmlNodeType.Text)
                    Values.Add(Value);
                return Values.Count < StopAfter;
            });
            Xml.Close();
            return Values;
        }

        private static bool Load(CEHXmlObject Xml, string File)
        {
            // The handler records the validation error on the object itself, so a test can check
            // Failed and Error after the load returns false.
            return Xml.LoadXmlFile(File, "", (Sender, e) => { Xml.Failed = true; Xml.Error = e.Message; });
        }

        [Fact]
        public void ValidFileIsReadAgainstTheSchemaNamedAfterIt()
        {
            using (var Folder = new TestFolder())
            {
                string File = Path.Combine(Folder.Path, "app.xml");
                // The schema sits beside the XML file under the same name with an .xsd extension.
                System.IO.File.WriteAllText(Path.ChangeExtension(File, ".xsd"), Schema);
                System.IO.File.WriteAllText(File, "<Settings><Name>gray</Name><Size>4</Size></Settings>");
                var Xml = new CEHXmlObject();
                Assert.True(Load(Xml, File));
                Assert.Equal(new[] { "gray", "4" }, Read(Xml, 10));

                // Reloads the same object to check that a closed object can be read again.
                Assert.True(Load(Xml, File));
                Assert.Equal(new[] { "gray" }, Read(Xml, 1));
            }
        }

        [Fact]
        public void InvalidFileFailsThroughTheHandler()
        {
            using (var Folder = new TestFolder())
            {
                string File = Path.Combine(Folder.Path, "app.xml");
                System.IO.File.WriteAllText(Path.ChangeExtension(File, ".xsd"), Schema);
                // "big" is not an xs:int, so the error message is expected to name Size.
                System.IO.File.WriteAllText(File, "<Settings><Name>gray</Name><Size>big</Size></Settings>");
                var Xml = new CEHXmlObject();
                Assert.False(Load(Xml, File));
                Assert.True(Xml.Failed);
                Assert.Contains("Size", Xml.Error);

                // With the schema gone, a fresh object is still expected to fail the load.
                System.IO.File.Delete(Path.ChangeExtension(File, ".xsd"));
                Assert.False(Load(new CEHXmlObject(), File));
            }
        }

        [Fact]
        public void SavedFileReadsBackWithoutSchema()
        {
            using (var Folder = new TestFolder())
            {
                string File = Path.Combine(Folder.Path, "saved.xml");
                var Xml = new CEHXmlObject();
                Assert.True(Xml.SaveXMLFile(File, new Dictionary<string, string> { { "Gloss", "0.5" }, { "Zoom", "2" } }));
                Xml.LoadXmlFileNoSchema(File);
                var Names = new List<string>();
                Assert.True(Xml.ProcessXMLFile((Reader, Type, Name, Value) =>
                {
                    // Element names and text values go into one list, so each key is followed by
                    // its value after the root Settings.
                    if (Type == XmlNodeType.Element || Type == XmlNodeType.Text)
                        Names.Add(Name + Value);
                    return true;
                }));
                Xml.Close();
                Assert.Equal(new[] { "Settings", "Gloss", "0.5", "Zoom", "2" }, Names);
            }
        }
    }
}
