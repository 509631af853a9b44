/*
 * Declares a delegate taking an XmlTextReader, node type, element name and value, and returning
 * bool.
 */
using System;
using System.Xml;

namespace EllaLor.Xml
{
    public delegate bool ProcessXMLElement(XmlTextReader  Reader, XmlNodeType  Type, String  ElementName, String Value);
}
