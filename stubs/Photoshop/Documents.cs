// Plain stand-in for the host program's scripting object model, used on Linux where there is no COM.
// Open documents with their layers, selection, paths, channels and file info.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Photoshop
{
    public class Documents : ComCollection<Document>
    {
        internal Documents() : base(() => Application.DocumentList.ToList(), D => D.Name)
        {
        }

        /// <summary>
        /// Opens a new document and makes it the active one. InitialFill 3 (transparent) starts it with
        /// "Layer 1", any other fill with a background layer; BitsPerChannel is 8, 16 or 32.
        /// </summary>
        public Document Add(object Width = null, object Height = null, object Resolution = null, object Name = null, object Mode = null,
            object InitialFill = null, object PixelAspectRatio = null, object BitsPerChannel = null, object ColorProfileName = null)
        {
            // PixelAspectRatio and ColorProfileName are ignored, while the host applies them to
            // the new document.
            Document Added = Application.OpenDocument(Name as string, Number(Width, 512), Number(Height, 512), Number(Resolution, 72),
                (int)Number(BitsPerChannel, 8), (int)Number(InitialFill, 1) != 3);
            if (Mode != null)
            {
                Added.ChangeMode((int)Number(Mode, 2));
            }
            return Added;
        }

        private static double Number(object Value, double Default)
        {
            return Value == null ? Default : Convert.ToDouble(Value, CultureInfo.InvariantCulture);
        }
    }

    public class Document : ComObject, ILayerContainer
    {
        private readonly List<Layer> m_Children = new List<Layer>();
        private readonly List<PathItem> m_Paths = new List<PathItem>();
        private readonly List<Channel> m_Channels = new List<Channel>();
        private readonly Dictionary<string, int> m_NameCounters = new Dictionary<string, int>();
        private readonly DocumentInfo m_Info = new DocumentInfo();
        private readonly Selection m_Selection;
        private readonly int m_DocumentId;
        private string m_Name;
        private string m_FullName;
        private double m_Width;
        private double m_Height;
        private double m_Resolution;
        private int m_BitsPerChannel;
        private int m_Mode = 2;
        private int m_NextLayerId = 1;
        private Layer m_ActiveLayer;
        private List<Layer> m_Targets = new List<Layer>();

        internal sealed class LayerEntry
        {
            internal readonly Layer m_Layer;
            internal readonly bool m_IsEnd;

            internal LayerEntry(Layer Layer, bool IsEnd)
            {
                m_Layer = Layer;
                m_IsEnd = IsEnd;
            }
        }

        internal Document(string Name, double Width, double Height, double Resolution, int BitsPerChannel, bool Background, int DocumentId)
        {
            m_Name = Name;
            m_Width = Width;
            m_Height = Height;
            m_Resolution = Resolution;
            m_BitsPerChannel = BitsPerChannel;
            m_DocumentId = DocumentId;
            m_Selection = new Selection(this);
            // Every document starts with Red, Green and Blue whatever its mode, and ChangeMode
            // leaves them as they are, while the host gives each mode its own channels (a
            // grayscale image has a single Gray channel).
            foreach (string Component in new[] { "Red", "Green", "Blue" })
            {
                m_Channels.Add(new Channel(Component, 1));
            }
            var First = new ArtLayer(this, Background ? "Background" : NextName("Layer"), 1);
            if (Background)
            {
                First.SetBounds(0, 0, Width, Height);
            }
            First.IsBackgroundLayer = Background;
            Adopt(new[] { First });
        }

        public string Name { get { return m_Name; } }
        public string Typename { get { return "Document"; } }
        public double Width { get { return m_Width; } }
        public double Height { get { return m_Height; } }
        public double Resolution { get { return m_Resolution; } }
        /// <summary>8, 16 or 32 (1 for bitmaps).</summary>
        public int BitsPerChannel { get { return m_BitsPerChannel; } }
        /// <summary>1 grayscale, 2 RGB, 3 CMYK, ...</summary>
        public int Mode { get { return m_Mode; } }

        public string FullName
        {
            get
            {
                if (m_FullName == null)
                {
                    throw Refuse("The document has not been saved yet");
                }
                return m_FullName;
            }
        }

        public DocumentInfo Info { get { return m_Info; } }
        public Selection Selection { get { return m_Selection; } }
        public PathItems PathItems { get { return new PathItems(m_Paths); } }
        public Channels Channels { get { return new Channels(m_Channels); } }
        public Layers Layers { get { return new Layers(this); } }
        public ArtLayers ArtLayers { get { return new ArtLayers(this); } }
        public LayerSets LayerSets { get { return new LayerSets(this); } }

        public Layer ActiveLayer
        {
            get
            {
                return m_ActiveLayer ?? throw Refuse("The document has no active layer");
            }
            set
            {
                if (value == null || value.OwnerDocument != this || value.Container == null)
                {
                    throw Refuse("The layer is not part of the document");
                }
                Activate(value);
            }
        }

        public void ChangeMode(int DestinationMode, object Options = null)
        {
            // Only the mode number changes: Options is ignored and no pixel or channel data is
            // converted, unlike the host.
            m_Mode = DestinationMode;
        }

        /// <summary>ResampleMethod 1 keeps the pixels and changes only the resolution; any other scales the image.</summary>
        public void ResizeImage(object Width = null, object Height = null, object Resolution = null, object ResampleMethod = null)
        {
            // Only the stored size and resolution change; no pixels are resampled, unlike the
            // host.
            double NewResolution = Resolution == null ? m_Resolution : Convert.ToDouble(Resolution, CultureInfo.InvariantCulture);
            if (ResampleMethod == null || Convert.ToInt32(ResampleMethod, CultureInfo.InvariantCulture) != 1)
            {
                double Scale = NewResolution / m_Resolution;
                double NewWidth = Width == null ? m_Width * Scale : Convert.ToDouble(Width, CultureInfo.InvariantCulture);
                double NewHeight = Height == null ? m_Height * Scale : Convert.ToDouble(Height, CultureInfo.InvariantCulture);
                if (Width == null && Height != null)
                {
                    NewWidth = m_Width * NewHeight / m_Height;
                }
                if (Height == null && Width != null)
                {
                    NewHeight = m_Height * NewWidth / m_Width;
                }
                m_Width = NewWidth;
                m_Height = NewHeight;
            }
            m_Resolution = NewResolution;
        }

        public void Save()
        {
            // A document that has a full name passes without error, but nothing is written to
            // disk, where the host writes the file.
            if (m_FullName == null)
            {
                throw Refuse("The document has not been saved yet");
            }
        }

        public void SaveAs(string SaveIn, object Options = null, object AsCopy = null, object ExtensionType = null)
        {
            if (string.IsNullOrEmpty(SaveIn))
            {
                throw Refuse("No file name to save to");
            }
            // No file is written and Options, AsCopy and ExtensionType are ignored; only the full
            // path is recorded, which FullName and Save then see.
            m_FullName = System.IO.Path.GetFullPath(SaveIn);
        }

        public void Close(object Saving = null)
        {
            // Saving is ignored: the document leaves the list without being saved or prompting,
            // whatever option is passed, while the host acts on it.
            Application.CloseDocument(this);
        }

        /// <summary>The selected layers (the active one first), which an ordinal target reference names.</summary>
        internal IList<Layer> TargetLayers { get { return m_Targets.AsReadOnly(); } }

        internal void SelectLayers(IEnumerable<Layer> Layers)
        {
            List<Layer> Flat = Flatten(m_Children).Where(E => !E.m_IsEnd).Select(E => E.m_Layer).ToList();
            List<Layer> Selected = Layers.Distinct().Where(L => L.Container != null).OrderByDescending(Flat.IndexOf).ToList();
            if (Selected.Count > 0)
            {
                m_ActiveLayer = Selected[0];
                m_Targets = Selected;
            }
        }

        internal int DocumentId { get { return m_DocumentId; } }
        internal List<Layer> Children { get { return m_Children; } }
        internal List<PathItem> PathList { get { return m_Paths; } }
        List<Layer> ILayerContainer.Children { get { return m_Children; } }
        Document ILayerContainer.OwnerDocument { get { return this; } }

        internal ArtLayer Background
        {
            get
            {
                ArtLayer Bottom = m_Children.LastOrDefault() as ArtLayer;
                return Bottom != null && Bottom.IsBackgroundLayer ? Bottom : null;
            }
        }

        /// <summary>The layer count the host reports: group ends included, the background not.</summary>
        internal int NumberOfLayers
        {
            get { return Flatten(m_Children).Count - (Background == null ? 0 : 1); }
        }

        internal int NextLayerId()
        {
            return m_NextLayerId++;
        }

        internal string NextName(string Stem)
        {
            int Number;
            m_NameCounters.TryGetValue(Stem, out Number);
            m_NameCounters[Stem] = ++Number;
            return Stem + " " + Number;
        }

        internal void SetFullName(string FullName)
        {
            m_FullName = FullName;
        }

        /// <summary>The layers as the action interface numbers them: bottom first, each group end below its contents.</summary>
        internal static List<LayerEntry> Flatten(List<Layer> Children)
        {
            var Result = new List<LayerEntry>();
            for (int i = Children.Count - 1; i >= 0; i--)
            {
                LayerSet Set = Children[i] as LayerSet;
                if (Set != null)
                {
                    Result.Add(new LayerEntry(Set, true));
                    Result.AddRange(Flatten(Set.Children));
                }
                Result.Add(new LayerEntry(Children[i], false));
            }
            return Result;
        }

        /// <summary>With a background layer index 0 is the background; without one indexes start at 1.</summary>
        internal LayerEntry EntryAtIndex(int Index)
        {
            List<LayerEntry> Entries = Flatten(m_Children);
            int Position = Background == null ? Index - 1 : Index;
            return Position >= 0 && Position < Entries.Count ? Entries[Position] : null;
        }

        internal LayerEntry EntryWithId(int Id)
        {
            return Flatten(m_Children).FirstOrDefault(E => (E.m_IsEnd ? ((LayerSet)E.m_Layer).EndId : E.m_Layer.LayerId) == Id);
        }

        internal int ItemIndexOf(Layer Layer, bool IsEnd)
        {
            return Flatten(m_Children).FindIndex(E => E.m_Layer == Layer && E.m_IsEnd == IsEnd) + 1;
        }

        internal Layer FindLayer(string Name)
        {
            return Flatten(m_Children).Where(E => !E.m_IsEnd).Select(E => E.m_Layer).LastOrDefault(L => L.Name == Name);
        }

        internal void Insert(ILayerContainer Container, int Position, Layer Layer)
        {
            Layer.m_Container = Container;
            Container.Children.Insert(Math.Max(0, Math.Min(Position, Container.Children.Count)), Layer);
        }

        /// <summary>Takes a layer out of the document; the active layer moves to the one that took its place.</summary>
        internal void Detach(Layer Layer)
        {
            ILayerContainer Container = Layer.Container;
            if (Container == null)
            {
                return;
            }
            bool WasActive = m_ActiveLayer == Layer || (m_ActiveLayer != null && Layer.Contains(m_ActiveLayer));
            int Position = Container.Children.IndexOf(Layer);
            Container.Children.RemoveAt(Position);
            Layer.m_Container = null;
            m_Targets.RemoveAll(T => T == Layer || Layer.Contains(T));
            if (WasActive)
            {
                List<Layer> Siblings = Container.Children;
                Activate(Position < Siblings.Count ? Siblings[Position] : Position > 0 ? Siblings[Position - 1] : Container as Layer ?? m_Children.FirstOrDefault());
            }
        }

        /// <summary>Replaces every layer of the document; the first becomes active.</summary>
        internal void Adopt(IEnumerable<Layer> Layers)
        {
            m_Children.Clear();
            foreach (Layer Added in Layers)
            {
                Insert(this, m_Children.Count, Added);
            }
            Activate(m_Children.FirstOrDefault());
        }

        /// <summary>Puts a new layer above the active one, or at the top of the active set, and makes it active.</summary>
        internal void AddAboveActive(Layer Added)
        {
            Layer Active = ActiveLayer;
            if (Active is LayerSet)
            {
                Insert((LayerSet)Active, 0, Added);
            }
            else
            {
                Insert(Active.Container, Active.Container.Children.IndexOf(Active), Added);
            }
            Activate(Added);
        }

        private void Activate(Layer Layer)
        {
            m_ActiveLayer = Layer;
            m_Targets = Layer == null ? new List<Layer>() : new List<Layer> { Layer };
        }

        internal static double[] Union(double[] First, double[] Second)
        {
            bool FirstEmpty = First[2] <= First[0] || First[3] <= First[1];
            bool SecondEmpty = Second[2] <= Second[0] || Second[3] <= Second[1];
            if (FirstEmpty || SecondEmpty)
            {
                return (double[])(FirstEmpty ? Second : First).Clone();
            }
            return new[] { Math.Min(First[0], Second[0]), Math.Min(First[1], Second[1]), Math.Max(First[2], Second[2]), Math.Max(First[3], Second[3]) };
        }
    }

    public class DocumentInfo : ComObject
    {
        private string m_Instructions = "";

        public string Instructions { get { return m_Instructions; } set { m_Instructions = value ?? ""; } }
    }

    public class Selection : ComObject
    {
        private readonly Document m_Owner;
        private double[] m_Bounds;

        internal Selection(Document Owner)
        {
            m_Owner = Owner;
        }

        /// <summary>Left, top, right, bottom in pixels; refused when nothing is selected.</summary>
        public object[] Bounds
        {
            get
            {
                if (m_Bounds == null)
                {
                    throw Refuse("There is no selection");
                }
                return m_Bounds.Select(V => (object)V).ToArray();
            }
        }

        public bool HasSelection { get { return m_Bounds != null; } }

        public void SelectAll()
        {
            m_Bounds = new[] { 0, 0, m_Owner.Width, m_Owner.Height };
        }

        public void Deselect()
        {
            m_Bounds = null;
        }

        /// <summary>Empties the selected area of the active layer; the model empties the layer when the selection covers it.</summary>
        public void Clear()
        {
            if (m_Bounds == null)
            {
                throw Refuse("There is no selection to clear");
            }
            ArtLayer Active = m_Owner.ActiveLayer as ArtLayer;
            if (Active == null)
            {
                throw Refuse("Clear needs an art layer");
            }
            double[] Area = Active.Extent;
            if (m_Bounds[0] <= Area[0] && m_Bounds[1] <= Area[1] && m_Bounds[2] >= Area[2] && m_Bounds[3] >= Area[3])
            {
                // A selection that covers only part of the layer's extent leaves the layer
                // unchanged, whereas the host erases just the selected pixels.
                Active.Clear();
            }
        }

        /// <summary>Selects a rectangle (left, top, right, bottom in pixels).</summary>
        public void SelectRectangle(double Left, double Top, double Right, double Bottom)
        {
            m_Bounds = new[] { Left, Top, Right, Bottom };
        }

        internal void Select(double[] Area)
        {
            m_Bounds = Area;
        }
    }

    public class PathItems : ComCollection<PathItem>
    {
        private readonly List<PathItem> m_Paths;

        internal PathItems(List<PathItem> Paths) : base(() => Paths.ToList(), P => P.Name)
        {
            m_Paths = Paths;
        }

        /// <summary>Adds a path of a kind (1 normal, 2 clipping, 3 work path, 4 vector mask, 5 text mask).</summary>
        public PathItem Add(string Name, int Kind = 1)
        {
            // The host's Add takes the path's sub-path data as its second argument; this one takes
            // a kind instead, and the path holds no points.
            var Added = new PathItem(m_Paths, Name, Kind);
            m_Paths.Add(Added);
            return Added;
        }
    }

    public class PathItem : ComObject
    {
        private readonly List<PathItem> m_Paths;
        private string m_Name;
        private int m_Kind;

        internal PathItem(List<PathItem> Paths, string Name, int Kind)
        {
            m_Paths = Paths;
            m_Name = Name;
            m_Kind = Kind;
        }

        public string Name { get { return m_Name; } }
        public int Kind { get { return m_Kind; } }

        public void Delete()
        {
            if (!m_Paths.Remove(this))
            {
                throw Refuse("The path no longer exists");
            }
        }

        /// <summary>
        /// The body is empty, so nothing is deselected, unlike the host.
        /// </summary>
        public void Deselect()
        {
        }

        /// <summary>
        /// The body is empty: nothing is stroked and both arguments are ignored, where the host
        /// paints along the path.
        /// </summary>
        public void StrokePath(object Tool = null, object SimulatePressure = null)
        {
        }
    }

    public class Channels : ComCollection<Channel>
    {
        private readonly List<Channel> m_Channels;

        internal Channels(List<Channel> Channels) : base(() => Channels.ToList(), C => C.Name)
        {
            m_Channels = Channels;
        }

        /// <summary>Adds an alpha channel.</summary>
        public Channel Add()
        {
            var Added = new Channel("Alpha " + (m_Channels.Count(C => C.Kind != 1) + 1), 2);
            m_Channels.Add(Added);
            return Added;
        }
    }

    public class Channel : ComObject
    {
        private string m_Name;
        private readonly int m_Kind;

        internal Channel(string Name, int Kind)
        {
            m_Name = Name;
            m_Kind = Kind;
        }

        public string Name { get { return m_Name; } }
        /// <summary>1 component channel, 2 alpha channel.</summary>
        public int Kind { get { return m_Kind; } }
    }
}
