// Plain stand-in for the host program's scripting object model, used on Linux where there is no COM.
// Action descriptors, references and lists keep what is put into them; save options keep their settings.

using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Photoshop
{
    /// <summary>
    /// One value of a descriptor or list. Type is Integer, Double, UnitDouble, Boolean, String, Path,
    /// Enumerated, Class, Reference, Object or List; TypeId is the unit, enumeration type or object class.
    /// </summary>
    public class ActionEntry
    {
        private readonly string m_Type;
        private readonly object m_Value;
        private readonly int m_TypeId;

        internal ActionEntry(string Type, object Value, int TypeId)
        {
            if (Value == null)
            {
                throw ComObject.Refuse("Illegal argument: no value for " + Type);
            }
            m_Type = Type;
            m_Value = Value;
            m_TypeId = TypeId;
        }

        public string Type { get { return m_Type; } }
        public object Value { get { return m_Value; } }
        public int TypeId { get { return m_TypeId; } }
        public string TypeName { get { return Application.NameOf(m_TypeId); } }

        /// <summary>The value as a test reads it: enumerations and classes as their string IDs.</summary>
        public object Readable
        {
            get { return m_Type == "Enumerated" || m_Type == "Class" ? Application.NameOf((int)m_Value) : m_Value; }
        }

        internal ActionEntry Copy()
        {
            if (m_Value is ActionDescriptor)
            {
                return new ActionEntry(m_Type, ((ActionDescriptor)m_Value).Copy(), m_TypeId);
            }
            if (m_Value is ActionList)
            {
                return new ActionEntry(m_Type, ((ActionList)m_Value).Copy(), m_TypeId);
            }
            if (m_Value is ActionReference)
            {
                return new ActionEntry(m_Type, ((ActionReference)m_Value).Copy(), m_TypeId);
            }
            return this;
        }
    }

    /// <summary>
    /// Only the typed put and get methods shown exist in this stub; Photoshop's ActionDescriptor
    /// also offers getKey, getType, erase and clear, so callers that rely on them cannot run
    /// against this class.
    /// </summary>
    [ComVisible(true)]
    [ProgId("Photoshop.ActionDescriptor.80")]
    public class ActionDescriptor : ComObject
    {
        private readonly List<int> m_Keys = new List<int>();
        private readonly Dictionary<int, ActionEntry> m_Entries = new Dictionary<int, ActionEntry>();

        public int Count { get { return m_Keys.Count; } }

        public bool HasKey(int Key) { return m_Entries.ContainsKey(Key); }

        public void PutInteger(int Key, int Value) { Put(Key, new ActionEntry("Integer", Value, 0)); }
        public void PutDouble(int Key, double Value) { Put(Key, new ActionEntry("Double", Value, 0)); }
        public void PutUnitDouble(int Key, int UnitID, double Value) { Put(Key, new ActionEntry("UnitDouble", Value, UnitID)); }
        public void PutBoolean(int Key, bool Value) { Put(Key, new ActionEntry("Boolean", Value, 0)); }
        public void PutString(int Key, string Value) { Put(Key, new ActionEntry("String", Value, 0)); }
        public void PutPath(int Key, string Value) { Put(Key, new ActionEntry("Path", Value, 0)); }
        public void PutEnumerated(int Key, int EnumType, int Value) { Put(Key, new ActionEntry("Enumerated", Value, EnumType)); }
        public void PutClass(int Key, int Value) { Put(Key, new ActionEntry("Class", Value, 0)); }
        public void PutReference(int Key, ActionReference Value) { Put(Key, new ActionEntry("Reference", Value, 0).Copy()); }
        public void PutObject(int Key, int ClassID, ActionDescriptor Value) { Put(Key, new ActionEntry("Object", Value, ClassID).Copy()); }
        public void PutList(int Key, ActionList Value) { Put(Key, new ActionEntry("List", Value, 0).Copy()); }

        public int GetInteger(int Key) { return (int)Get(Key, "Integer").Value; }
        public double GetDouble(int Key) { return System.Convert.ToDouble(Get(Key, "Double", "UnitDouble", "Integer").Value); }
        public double GetUnitDoubleValue(int Key) { return (double)Get(Key, "UnitDouble", "Double").Value; }
        public bool GetBoolean(int Key) { return (bool)Get(Key, "Boolean").Value; }
        public string GetString(int Key) { return (string)Get(Key, "String").Value; }
        public int GetEnumerationValue(int Key) { return (int)Get(Key, "Enumerated").Value; }
        public ActionDescriptor GetObjectValue(int Key) { return (ActionDescriptor)Get(Key, "Object").Value; }
        public ActionList GetList(int Key) { return (ActionList)Get(Key, "List").Value; }

        /// <summary>The value under a string ID (or a four-character code), as ActionEntry.Readable gives it; null when absent.</summary>
        public object this[string Key]
        {
            get
            {
                ActionEntry Found = Entry(Key);
                return Found == null ? null : Found.Readable;
            }
        }

        public ActionEntry Entry(string Key)
        {
            ActionEntry Found;
            m_Entries.TryGetValue(Application.KeyOf(Key), out Found);
            return Found;
        }

        internal IList<int> Keys { get { return m_Keys; } }

        internal ActionEntry Find(int Key)
        {
            ActionEntry Found;
            m_Entries.TryGetValue(Key, out Found);
            return Found;
        }

        internal ActionEntry Find(string Key)
        {
            return Find(Application.KeyOf(Key));
        }

        internal void Put(int Key, ActionEntry Entry)
        {
            if (!m_Entries.ContainsKey(Key))
            {
                m_Keys.Add(Key);
            }
            m_Entries[Key] = Entry;
        }

        internal ActionDescriptor Copy()
        {
            var Result = new ActionDescriptor();
            foreach (int Key in m_Keys)
            {
                Result.Put(Key, m_Entries[Key].Copy());
            }
            return Result;
        }

        private ActionEntry Get(int Key, params string[] Types)
        {
            ActionEntry Found = Find(Key);
            if (Found == null)
            {
                throw Refuse("The property '" + Application.NameOf(Key) + "' does not exist");
            }
            if (!Types.Contains(Found.Type))
            {
                throw Refuse("The property '" + Application.NameOf(Key) + "' is a " + Found.Type + ", not a " + Types[0]);
            }
            return Found;
        }
    }

    /// <summary>One part of a reference. Form is Class, Enumerated, Property, Name, Index or Identifier.</summary>
    public class ReferencePart
    {
        private readonly int m_ClassId;
        private readonly string m_Form;
        private readonly object m_Value;

        internal ReferencePart(int ClassId, string Form, object Value)
        {
            m_ClassId = ClassId;
            m_Form = Form;
            m_Value = Value;
        }

        public int ClassId { get { return m_ClassId; } }
        public string ClassName { get { return Application.NameOf(m_ClassId); } }
        public string Form { get { return m_Form; } }
        public object Value { get { return m_Value; } }

        /// <summary>The value as text: string IDs for enumerated values and properties.</summary>
        public string ValueName
        {
            get
            {
                if (m_Form == "Enumerated" || m_Form == "Property")
                {
                    return Application.NameOf((int)m_Value);
                }
                return m_Value == null ? "" : System.Convert.ToString(m_Value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }

    [ComVisible(true)]
    [ProgId("Photoshop.ActionReference.80")]
    public class ActionReference : ComObject
    {
        private readonly List<ReferencePart> m_Parts = new List<ReferencePart>();

        public void PutClass(int DesiredClass) { m_Parts.Add(new ReferencePart(DesiredClass, "Class", null)); }
        /// <summary>
        /// The enumeration type is dropped in this stub; Photoshop's ActionReference keeps it and
        /// returns it from getEnumeratedType.
        /// </summary>
        public void PutEnumerated(int DesiredClass, int EnumType, int Value) { m_Parts.Add(new ReferencePart(DesiredClass, "Enumerated", Value)); }
        public void PutProperty(int DesiredClass, int Value) { m_Parts.Add(new ReferencePart(DesiredClass, "Property", Value)); }
        public void PutName(int DesiredClass, string Value) { m_Parts.Add(new ReferencePart(DesiredClass, "Name", Value ?? "")); }
        public void PutIndex(int DesiredClass, int Value) { m_Parts.Add(new ReferencePart(DesiredClass, "Index", Value)); }
        public void PutIdentifier(int DesiredClass, int Value) { m_Parts.Add(new ReferencePart(DesiredClass, "Identifier", Value)); }

        /// <summary>The parts in the order they were put: the target first, then its containers.</summary>
        public IList<ReferencePart> Parts { get { return m_Parts.AsReadOnly(); } }

        internal ActionReference Copy()
        {
            var Result = new ActionReference();
            Result.m_Parts.AddRange(m_Parts);
            return Result;
        }
    }

    /// <summary>
    /// Only references and objects can be put into this stub's list, and items are read back
    /// through the indexer. Photoshop's ActionList also takes integers, doubles, strings, booleans,
    /// enumerations and nested lists, and has a matching typed getter for each.
    /// </summary>
    [ComVisible(true)]
    [ProgId("Photoshop.ActionList.80")]
    public class ActionList : ComObject
    {
        private readonly List<ActionEntry> m_Items = new List<ActionEntry>();

        public int Count { get { return m_Items.Count; } }

        public void PutReference(ActionReference Value) { m_Items.Add(new ActionEntry("Reference", Value, 0).Copy()); }
        public void PutObject(int ClassID, ActionDescriptor Value) { m_Items.Add(new ActionEntry("Object", Value, ClassID).Copy()); }

        /// <summary>The item at a zero-based position.</summary>
        public ActionEntry this[int Index] { get { return m_Items[Index]; } }

        internal IList<ActionEntry> Items { get { return m_Items; } }

        internal ActionList Copy()
        {
            var Result = new ActionList();
            Result.m_Items.AddRange(m_Items.Select(I => I.Copy()));
            return Result;
        }
    }

    /// <summary>
    /// Empty in this stub, so it keeps no settings. Photoshop's PhotoshopSaveOptions carries
    /// options such as alphaChannels, annotations, embedColorProfile, layers and spotColors.
    /// </summary>
    [ComVisible(true)]
    [ProgId("Photoshop.PhotoshopSaveOptions.80")]
    public class PhotoshopSaveOptions : ComObject
    {
    }

    /// <summary>
    /// Empty in this stub; Photoshop's TargaSaveOptions has alphaChannels, resolution and
    /// rleCompression.
    /// </summary>
    [ComVisible(true)]
    [ProgId("Photoshop.TargaSaveOptions.80")]
    public class TargaSaveOptions : ComObject
    {
    }

    /// <summary>
    /// Only six boolean options exist in this stub. Photoshop's TiffSaveOptions also has settings
    /// such as imageCompression, jpegQuality, byteOrder and layerCompression, which this class
    /// cannot hold.
    /// </summary>
    [ComVisible(true)]
    [ProgId("Photoshop.TiffSaveOptions.80")]
    public class TiffSaveOptions : ComObject
    {
        public bool AlphaChannels { get; set; }
        public bool Transparency { get; set; }
        public bool Annotations { get; set; }
        public bool EmbedColorProfile { get; set; }
        public bool Layers { get; set; }
        public bool InterleaveChannels { get; set; }
    }

    /// <summary>One ExecuteAction or DoJavaScript call as it reached the host.</summary>
    public class HostCall
    {
        private readonly string m_Kind;
        private readonly string m_Event;
        private readonly ActionDescriptor m_Descriptor;
        private readonly int? m_DialogMode;
        private readonly string m_Script;
        private string m_Error;

        internal HostCall(string Kind, string Event, ActionDescriptor Descriptor, int? DialogMode, string Script)
        {
            m_Kind = Kind;
            m_Event = Event;
            m_Descriptor = Descriptor;
            m_DialogMode = DialogMode;
            m_Script = Script;
        }

        /// <summary>"ExecuteAction" or "DoJavaScript".</summary>
        public string Kind { get { return m_Kind; } }
        /// <summary>String ID of the event (ExecuteAction).</summary>
        public string Event { get { return m_Event; } }
        /// <summary>A copy of the descriptor as it was sent; empty when none was sent.</summary>
        public ActionDescriptor Descriptor { get { return m_Descriptor; } }
        public int? DialogMode { get { return m_DialogMode; } }
        /// <summary>Script text (DoJavaScript).</summary>
        public string Script { get { return m_Script; } }
        /// <summary>True when the stand-in refused the call with a COMException.</summary>
        public bool Refused { get { return m_Error != null; } }
        public string Error { get { return m_Error; } }

        internal void Refuse(string Error)
        {
            m_Error = Error;
        }
    }
}
