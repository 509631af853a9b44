// Plain stand-in for the host program's scripting object model, used on Linux where there is no COM.
// The application: one running host per process, whatever number of objects are created for it.
// It records every ExecuteAction and DoJavaScript call, runs no script and renders nothing.

using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

namespace Photoshop
{
    [ComVisible(true)]
    [ProgId("Photoshop.Application")]
    public partial class Application : ComObject
    {
        private static readonly object m_Lock = new object();
        private static readonly Dictionary<string, int> m_StringIds = new Dictionary<string, int>();
        private static readonly Dictionary<int, string> m_IdStrings = new Dictionary<int, string>();
        private static int m_NextId = 10000;

        private static readonly List<Document> m_Documents = new List<Document>();
        private static readonly List<HostCall> m_Calls = new List<HostCall>();
        private static readonly Dictionary<int, ActionDescriptor> m_Preferences = new Dictionary<int, ActionDescriptor>();
        private static Document m_ActiveDocument;
        private static int m_NextDocumentId;

        // String IDs that the host also knows by a four-character code; both name one type ID.
        private static readonly string[,] m_Aliases =
        {
            { "null", "null" }, { "layer", "Lyr " }, { "document", "Dcmn" }, { "application", "capp" },
            { "ordinal", "Ordn" }, { "targetEnum", "Trgt" }, { "property", "Prpr" }, { "name", "Nm  " },
            { "itemIndex", "ItmI" }, { "layerID", "LyrI" }, { "numberOfLayers", "NmbL" }, { "background", "Bckg" },
            { "back", "Back" }, { "first", "Frst" }, { "forwardEnum", "Frwr" }, { "backwardEnum", "Bckw" },
            { "select", "slct" }, { "set", "setd" }, { "to", "T   " }, { "makeVisible", "MkVs" },
            { "red", "Rd  " }, { "green", "Grn " }, { "blue", "Bl  " }, { "constant", "Cnst" },
            { "percentUnit", "#Prc" }, { "pixelsUnit", "#Pxl" }, { "distanceUnit", "#Rlt" }, { "vertical", "Vrtc" },
            { "height", "Hght" }, { "scale", "Scl " }, { "opacity", "Opct" },
            { "antiAlias", "AntA" }, { "strengthRatio", "srgR" }, { "highlightOpacity", "hglO" },
            { "playbackOptions", "PbkO" },
            { "menuItemClass", "Mn  " }, { "menuItemType", "MnIt" }, { "printSize", "PrnS" },
            { "zoomIn", "ZmIn" }, { "zoomOut", "ZmOt" }, { "actualPixels", "ActP" }
        };

        static Application()
        {
            for (int i = 0; i < m_Aliases.GetLength(0); i++)
            {
                int Id = CharId(m_Aliases[i, 1]);
                m_StringIds[m_Aliases[i, 0]] = Id;
                m_IdStrings[Id] = m_Aliases[i, 0];
            }
            Reset();
        }

        /// <summary>Closes every document, forgets the recorded calls and restores the preferences.</summary>
        public static void Reset()
        {
            lock (m_Lock)
            {
                m_Documents.Clear();
                m_Calls.Clear();
                m_ActiveDocument = null;
                m_NextDocumentId = 0;
                m_Preferences.Clear();
                var Units = new ActionDescriptor();
                Units.PutEnumerated(Id("rulerUnits"), Id("rulerUnits"), Id("pixelsUnit"));
                Units.PutEnumerated(Id("typeUnits"), Id("typeUnits"), Id("pointsUnit"));
                Units.PutUnitDouble(Id("newDocPresetScreenResolution"), Id("densityUnit"), 72);
                Units.PutUnitDouble(Id("newDocPresetPrintResolution"), Id("densityUnit"), 300);
                m_Preferences[Id("unitsPrefs")] = Units;
            }
        }

        /// <summary>ExecuteAction and DoJavaScript calls in the order they reached the host.</summary>
        public static IList<HostCall> Calls
        {
            get { return m_Calls; }
        }

        /// <summary>The screen resolution preset of the units preferences, in pixels per inch.</summary>
        public static double ScreenResolution
        {
            get { return Preference("unitsPrefs").GetUnitDoubleValue(Id("newDocPresetScreenResolution")); }
            set { Preference("unitsPrefs").PutUnitDouble(Id("newDocPresetScreenResolution"), Id("densityUnit"), value); }
        }

        /// <summary>A preference object of the application (unitsPrefs, playbackOptions, ...), made empty on first use.</summary>
        public static ActionDescriptor Preference(string Key)
        {
            ActionDescriptor Found;
            if (!m_Preferences.TryGetValue(KeyOf(Key), out Found))
            {
                Found = new ActionDescriptor();
                m_Preferences[KeyOf(Key)] = Found;
            }
            return Found;
        }

        /// <summary>
        /// Always reports 15.0.0, whatever host the code runs against, while the host returns its
        /// own version.
        /// </summary>
        public string Version { get { return "15.0.0"; } }

        /// <summary>
        /// This is a fixed path, where the host returns the folder it is installed in.
        /// </summary>
        public string Path { get { return "/opt/host"; } }

        public Documents Documents { get { return new Documents(); } }

        public Document ActiveDocument
        {
            get { return RequireDocument(); }
            set
            {
                if (value == null || !m_Documents.Contains(value))
                {
                    throw Refuse("The document is not open");
                }
                m_ActiveDocument = value;
            }
        }

        public int StringIDToTypeID(string StringID)
        {
            return Id(StringID ?? "");
        }

        public int CharIDToTypeID(string CharID)
        {
            if (CharID == null || CharID.Length != 4)
            {
                throw Refuse("A character ID has exactly four characters: '" + CharID + "'");
            }
            return CharId(CharID);
        }

        public string TypeIDToStringID(int TypeID)
        {
            return NameOf(TypeID);
        }

        public ActionDescriptor ExecuteAction(int EventID, ActionDescriptor Descriptor = null, object DisplayDialogs = null)
        {
            // DisplayDialogs is only recorded and no dialog ever shows. The result is always an
            // empty descriptor, while the host returns the descriptor the action produced.
            var Call = new HostCall("ExecuteAction", NameOf(EventID), Descriptor == null ? new ActionDescriptor() : Descriptor.Copy(), DialogMode(DisplayDialogs), null);
            m_Calls.Add(Call);
            try
            {
                Perform(Call.Event, Descriptor ?? new ActionDescriptor());
            }
            catch (COMException Error)
            {
                Call.Refuse(Error.Message);
                throw;
            }
            return new ActionDescriptor();
        }

        public ActionDescriptor ExecuteActionGet(ActionReference Reference)
        {
            if (Reference == null)
            {
                throw Refuse("No reference");
            }
            Target Found = Resolve(Reference);
            ActionDescriptor All = Describe(Found);
            if (Found.m_Property == 0)
            {
                return All;
            }
            ActionEntry Value = All.Find(Found.m_Property);
            if (Value == null)
            {
                throw Refuse("The property '" + NameOf(Found.m_Property) + "' is not available");
            }
            var Result = new ActionDescriptor();
            Result.Put(Found.m_Property, Value.Copy());
            return Result;
        }

        public string DoJavaScript(string JavaScriptCode, object Arguments = null, object ExecutionMode = null)
        {
            // The script text is kept but nothing runs, and the result is always an empty string,
            // whereas the host returns the value of the script's last statement as a string.
            m_Calls.Add(new HostCall("DoJavaScript", null, null, DialogMode(ExecutionMode), JavaScriptCode));
            return "";
        }

        /// <summary>The type ID of a string ID; IDs are given out on first use.</summary>
        internal static int Id(string StringID)
        {
            lock (m_Lock)
            {
                int Found;
                if (!m_StringIds.TryGetValue(StringID, out Found))
                {
                    // String IDs without an alias get numbers from 10000 on in the order of first
                    // use, so their values depend on call order and need not match the host's type
                    // IDs.
                    Found = m_NextId++;
                    m_StringIds[StringID] = Found;
                    m_IdStrings[Found] = StringID;
                }
                return Found;
            }
        }

        /// <summary>The string ID of a type ID; a four-character code without a string ID comes back as itself.</summary>
        internal static string NameOf(int TypeID)
        {
            lock (m_Lock)
            {
                string Found;
                if (m_IdStrings.TryGetValue(TypeID, out Found))
                {
                    return Found;
                }
            }
            if (TypeID >= 0x20202020)
            {
                return new string(new[] { (char)((TypeID >> 24) & 0xFF), (char)((TypeID >> 16) & 0xFF), (char)((TypeID >> 8) & 0xFF), (char)(TypeID & 0xFF) });
            }
            return "";
        }

        /// <summary>The type ID for a key written as a string ID or, failing that, as a four-character code.</summary>
        internal static int KeyOf(string Key)
        {
            lock (m_Lock)
            {
                if (m_StringIds.ContainsKey(Key) || Key.Length != 4)
                {
                    return Id(Key);
                }
            }
            return CharId(Key);
        }

        internal static IList<Document> DocumentList { get { return m_Documents; } }

        internal static Document RequireDocument()
        {
            if (m_ActiveDocument == null)
            {
                throw Refuse("There is no open document");
            }
            return m_ActiveDocument;
        }

        internal static Document OpenDocument(string Name, double Width, double Height, double Resolution, int Bits, bool Background)
        {
            m_NextDocumentId++;
            var Result = new Document(string.IsNullOrEmpty(Name) ? "Untitled-" + m_NextDocumentId : Name, Width, Height, Resolution, Bits, Background, m_NextDocumentId);
            m_Documents.Add(Result);
            m_ActiveDocument = Result;
            return Result;
        }

        internal static void CloseDocument(Document Closed)
        {
            m_Documents.Remove(Closed);
            if (m_ActiveDocument == Closed)
            {
                m_ActiveDocument = m_Documents.LastOrDefault();
            }
        }

        private static int CharId(string CharID)
        {
            return (CharID[0] << 24) | (CharID[1] << 16) | (CharID[2] << 8) | CharID[3];
        }

        private static int? DialogMode(object Mode)
        {
            return Mode == null ? (int?)null : System.Convert.ToInt32(Mode, CultureInfo.InvariantCulture);
        }
    }
}
