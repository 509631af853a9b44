// Plain stand-in for the host program's scripting object model, used on Linux where there is no COM.
// Layers and layer sets of a document, and the collections that list them.

using System;
using System.Collections.Generic;
using System.Linq;

namespace Photoshop
{
    /// <summary>A document or a layer set: something that holds layers, listed top first.</summary>
    internal interface ILayerContainer
    {
        List<Layer> Children { get; }
        Document OwnerDocument { get; }
    }

    public abstract class Layer : ComObject
    {
        private readonly Document m_Owner;
        private readonly int m_Id;
        private readonly ActionDescriptor m_Descriptor = new ActionDescriptor();
        private string m_Name;
        private bool m_Visible = true;
        private double m_Opacity = 100;
        private double m_FillOpacity = 100;
        private int m_BlendMode;
        private bool m_HasLayerMask;
        internal ILayerContainer m_Container;

        protected Layer(Document Owner, string Name, int BlendMode)
        {
            m_Owner = Owner;
            m_Name = Name;
            m_BlendMode = BlendMode;
            m_Id = Owner.NextLayerId();
        }

        public string Name { get { return m_Name; } set { m_Name = value ?? ""; } }
        public bool Visible { get { return m_Visible; } set { m_Visible = value; } }
        public double Opacity { get { return m_Opacity; } set { m_Opacity = value; } }
        public double FillOpacity { get { return m_FillOpacity; } set { m_FillOpacity = value; } }
        /// <summary>The blend mode number (1 pass through, 2 normal, 12 overlay, 16 linear light, ...).</summary>
        public int BlendMode { get { return m_BlendMode; } set { m_BlendMode = value; } }

        /// <summary>The document or layer set that holds the layer.</summary>
        public object Parent { get { return Attached().m_Container; } }

        /// <summary>Left, top, right, bottom in pixels.</summary>
        public object[] Bounds { get { return Extent.Select(V => (object)V).ToArray(); } }

        /// <summary>1 for an art layer, 2 for a layer set.</summary>
        public abstract int LayerType { get; }
        public abstract string Typename { get; }

        /// <summary>Whether the layer carries a pixel mask (fill and adjustment layers are made with one).</summary>
        public bool HasLayerMask { get { return m_HasLayerMask; } set { m_HasLayerMask = value; } }

        /// <summary>Further keys that ExecuteActionGet reports for this layer (layerEffects, ...).</summary>
        public ActionDescriptor Descriptor { get { return m_Descriptor; } }

        public int LayerId { get { return m_Id; } }

        public void Delete()
        {
            Attached();
            if (m_Owner.Children.Count == 1 && m_Owner.Children[0] == this)
            {
                throw Refuse("A document keeps at least one layer");
            }
            m_Owner.Detach(this);
        }

        public void MoveBefore(Layer RelativeObject)
        {
            Move(RelativeObject, 0);
        }

        public void MoveAfter(Layer RelativeObject)
        {
            Move(RelativeObject, 1);
        }

        public abstract Layer Merge();

        internal abstract double[] Extent { get; }

        internal abstract Layer CloneFor(Document Target);

        internal Document OwnerDocument { get { return m_Owner; } }

        internal ILayerContainer Container { get { return m_Container; } }

        internal Layer Attached()
        {
            if (m_Container == null)
            {
                throw Refuse("The layer no longer exists");
            }
            return this;
        }

        internal bool Contains(Layer Other)
        {
            for (ILayerContainer Step = Other.m_Container; Step is Layer; Step = ((Layer)Step).m_Container)
            {
                if (Step == (ILayerContainer)this)
                {
                    return true;
                }
            }
            return false;
        }

        internal ActionDescriptor Describe(bool IsEnd)
        {
            var Result = new ActionDescriptor();
            LayerSet Set = this as LayerSet;
            ArtLayer Art = this as ArtLayer;
            Result.PutString(Application.Id("name"), IsEnd ? "</Layer group>" : m_Name);
            Result.PutInteger(Application.Id("layerID"), IsEnd ? Set.EndId : m_Id);
            Result.PutInteger(Application.Id("itemIndex"), m_Owner.ItemIndexOf(this, IsEnd));
            Result.PutInteger(Application.Id("opacity"), IsEnd ? 255 : (int)Math.Round(m_Opacity * 255 / 100));
            Result.PutInteger(Application.Id("fillOpacity"), IsEnd ? 255 : (int)Math.Round(m_FillOpacity * 255 / 100));
            Result.PutBoolean(Application.Id("visible"), IsEnd || m_Visible);
            Result.PutBoolean(Application.Id("background"), !IsEnd && Art != null && Art.IsBackgroundLayer);
            Result.PutEnumerated(Application.Id("layerSection"), Application.Id("layerSectionType"),
                Application.Id(IsEnd ? "layerSectionEnd" : Set != null ? "layerSectionStart" : "layerSectionContent"));
            Result.PutEnumerated(Application.Id("mode"), Application.Id("blendMode"), Application.Id(Application.BlendModeName(IsEnd ? 1 : m_BlendMode)));
            if (IsEnd)
            {
                return Result;
            }
            Result.PutBoolean(Application.Id("hasUserMask"), m_HasLayerMask);
            if (Set != null)
            {
                Result.PutInteger(Application.Id("numberOfLayers"), Document.Flatten(Set.Children).Count);
            }
            else if (Art.Kind == 2)
            {
                var Text = new ActionDescriptor();
                Text.PutString(Application.Id("textKey"), m_Name);
                Result.PutObject(Application.Id("textKey"), Application.Id("textLayer"), Text);
            }
            else if (Art.Kind >= 3)
            {
                Result.PutList(Application.Id("adjustment"), new ActionList());
            }
            foreach (int Key in m_Descriptor.Keys)
            {
                Result.Put(Key, m_Descriptor.Find(Key).Copy());
            }
            return Result;
        }

        /// <summary>Takes the values of a "set" or "make" descriptor that the model knows; keeps the rest as further keys.</summary>
        internal void Apply(ActionDescriptor Values)
        {
            foreach (int Key in Values.Keys)
            {
                ActionEntry Value = Values.Find(Key);
                switch (Application.NameOf(Key))
                {
                    case "name":
                        m_Name = (string)Value.Value;
                        break;
                    case "opacity":
                        m_Opacity = Convert.ToDouble(Value.Value);
                        break;
                    case "fillOpacity":
                        m_FillOpacity = Convert.ToDouble(Value.Value);
                        break;
                    case "visible":
                        m_Visible = (bool)Value.Value;
                        break;
                    case "mode":
                        int Mode = Application.BlendModeNumber(Value.Readable as string);
                        m_BlendMode = Mode > 0 ? Mode : m_BlendMode;
                        break;
                    default:
                        m_Descriptor.Put(Key, Value.Copy());
                        break;
                }
            }
        }

        protected void CopyTo(Layer Copy)
        {
            Copy.m_Visible = m_Visible;
            Copy.m_Opacity = m_Opacity;
            Copy.m_FillOpacity = m_FillOpacity;
            Copy.m_BlendMode = m_BlendMode;
            Copy.m_HasLayerMask = m_HasLayerMask;
            foreach (int Key in m_Descriptor.Keys)
            {
                Copy.m_Descriptor.Put(Key, m_Descriptor.Find(Key).Copy());
            }
        }

        private void Move(Layer RelativeObject, int Offset)
        {
            Attached();
            RelativeObject.Attached();
            if (RelativeObject == this || Contains(RelativeObject) || (this is ArtLayer && ((ArtLayer)this).IsBackgroundLayer) || RelativeObject.m_Owner != m_Owner)
            {
                throw Refuse("The layer cannot be moved there");
            }
            Layer Active = m_Owner.ActiveLayer;
            m_Owner.Detach(this);
            ILayerContainer Target = RelativeObject.m_Container;
            m_Owner.Insert(Target, Target.Children.IndexOf(RelativeObject) + Offset, this);
            m_Owner.ActiveLayer = Active;
        }
    }

    public class ArtLayer : Layer
    {
        private int m_Kind;
        private bool m_IsBackgroundLayer;
        private double[] m_Bounds = new double[4];

        internal ArtLayer(Document Owner, string Name, int Kind) : base(Owner, Name, 2)
        {
            m_Kind = Kind;
        }

        /// <summary>1 normal, 2 text, 3 solid fill, 12 channel mixer, ...</summary>
        public int Kind { get { return m_Kind; } }

        public bool IsBackgroundLayer
        {
            get
            {
                return m_IsBackgroundLayer;
            }
            set
            {
                if (value == m_IsBackgroundLayer)
                {
                    return;
                }
                if (value)
                {
                    if (OwnerDocument.Background != null)
                    {
                        throw Refuse("The document already has a background layer");
                    }
                    if (Container != null)
                    {
                        OwnerDocument.Detach(this);
                        OwnerDocument.Insert(OwnerDocument, OwnerDocument.Children.Count, this);
                    }
                    Name = "Background";
                }
                else if (Name == "Background")
                {
                    Name = "Layer 0";
                }
                m_IsBackgroundLayer = value;
            }
        }

        public override int LayerType { get { return 1; } }
        public override string Typename { get { return "ArtLayer"; } }

        /// <summary>Sets the bounds that Bounds reports (left, top, right, bottom in pixels).</summary>
        public void SetBounds(double Left, double Top, double Right, double Bottom)
        {
            m_Bounds = new[] { Left, Top, Right, Bottom };
        }

        public void AutoLevels()
        {
            // AutoLevels only checks that the layer still exists and leaves the layer unchanged in
            // this stub, whereas Photoshop adjusts the layer's pixel levels automatically.
            Attached();
        }

        public void Rasterize(object Target = null)
        {
            // Rasterize ignores its Target argument and changes nothing in this stub, whereas
            // Photoshop turns the layer's content into pixels.
            Attached();
        }

        /// <summary>Merges the layer down into the art layer below it, which keeps its name and is returned.</summary>
        public override Layer Merge()
        {
            Attached();
            List<Layer> Siblings = Container.Children;
            int Position = Siblings.IndexOf(this);
            ArtLayer Below = Position + 1 < Siblings.Count ? Siblings[Position + 1] as ArtLayer : null;
            if (Below == null)
            {
                throw Refuse("There is no art layer below to merge with");
            }
            // Only the bounds of the two layers are combined here, as their union; this stub holds
            // no pixels, whereas Photoshop blends the upper layer's pixels into the layer below.
            Below.m_Bounds = Document.Union(Below.m_Bounds, m_Bounds);
            OwnerDocument.Detach(this);
            OwnerDocument.ActiveLayer = Below;
            return Below;
        }

        internal override double[] Extent { get { return m_Bounds; } }

        internal void Clear()
        {
            m_Bounds = new double[4];
        }

        internal override Layer CloneFor(Document Target)
        {
            var Copy = new ArtLayer(Target, Name, m_Kind);
            CopyTo(Copy);
            Copy.m_Bounds = (double[])m_Bounds.Clone();
            Copy.m_IsBackgroundLayer = m_IsBackgroundLayer;
            return Copy;
        }
    }

    public class LayerSet : Layer, ILayerContainer
    {
        private readonly List<Layer> m_Children = new List<Layer>();
        private readonly int m_EndId;

        internal LayerSet(Document Owner, string Name) : base(Owner, Name, 1)
        {
            m_EndId = Owner.NextLayerId();
        }

        public Layers Layers { get { return new Layers(this); } }
        public ArtLayers ArtLayers { get { return new ArtLayers(this); } }
        public LayerSets LayerSets { get { return new LayerSets(this); } }

        public override int LayerType { get { return 2; } }
        public override string Typename { get { return "LayerSet"; } }

        /// <summary>Merges the set into one art layer of the same name, which is returned.</summary>
        public override Layer Merge()
        {
            Attached();
            // The set becomes a new art layer with only the set's name, union of child bounds and
            // visibility; its children's pixels, opacity and blend modes are not combined as
            // Photoshop does when merging a group.
            var Flat = new ArtLayer(OwnerDocument, Name, 1);
            double[] Area = Extent;
            Flat.SetBounds(Area[0], Area[1], Area[2], Area[3]);
            Flat.Visible = Visible;
            ILayerContainer Parent = Container;
            int Position = Parent.Children.IndexOf(this);
            OwnerDocument.Detach(this);
            OwnerDocument.Insert(Parent, Position, Flat);
            OwnerDocument.ActiveLayer = Flat;
            return Flat;
        }

        internal List<Layer> Children { get { return m_Children; } }
        List<Layer> ILayerContainer.Children { get { return m_Children; } }
        Document ILayerContainer.OwnerDocument { get { return OwnerDocument; } }

        internal int EndId { get { return m_EndId; } }

        internal override double[] Extent
        {
            get { return m_Children.Select(C => C.Extent).Aggregate(new double[4], Document.Union); }
        }

        internal override Layer CloneFor(Document Target)
        {
            var Copy = new LayerSet(Target, Name);
            CopyTo(Copy);
            foreach (Layer Child in m_Children)
            {
                Layer ChildCopy = Child.CloneFor(Target);
                ChildCopy.m_Container = Copy;
                Copy.m_Children.Add(ChildCopy);
            }
            return Copy;
        }
    }

    /// <summary>A collection with one-based indexes and lookup by name, as the host's collections have.</summary>
    public class ComCollection<T> : ComObject, IEnumerable<T> where T : class
    {
        private readonly Func<IList<T>> m_Items;
        private readonly Func<T, string> m_NameOf;

        internal ComCollection(Func<IList<T>> Items, Func<T, string> NameOf)
        {
            m_Items = Items;
            m_NameOf = NameOf;
        }

        public int Count { get { return m_Items().Count; } }

        [System.Runtime.CompilerServices.IndexerName("Element")]
        public T this[object Index] { get { return Item(Index); } }

        public T Item(object Index)
        {
            IList<T> Items = m_Items();
            string Name = Index as string;
            if (Name != null)
            {
                return Items.FirstOrDefault(I => m_NameOf(I) == Name) ?? throw Refuse("No element named '" + Name + "'");
            }
            int Position = Convert.ToInt32(Index, System.Globalization.CultureInfo.InvariantCulture);
            if (Position < 1 || Position > Items.Count)
            {
                throw Refuse("No element at index " + Position);
            }
            return Items[Position - 1];
        }

        public IEnumerator<T> GetEnumerator()
        {
            return m_Items().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Layers : ComCollection<Layer>
    {
        internal Layers(ILayerContainer Container) : base(() => Container.Children.ToList(), L => L.Name)
        {
        }
    }

    public class ArtLayers : ComCollection<ArtLayer>
    {
        private readonly ILayerContainer m_Container;

        internal ArtLayers(ILayerContainer Container) : base(() => Container.Children.OfType<ArtLayer>().ToList(), L => L.Name)
        {
            m_Container = Container;
        }

        /// <summary>Adds an empty art layer at the top of the document or set and makes it the active layer.</summary>
        public ArtLayer Add()
        {
            Document Owner = m_Container.OwnerDocument;
            var Added = new ArtLayer(Owner, Owner.NextName("Layer"), 1);
            Owner.Insert(m_Container, 0, Added);
            Owner.ActiveLayer = Added;
            return Added;
        }
    }

    public class LayerSets : ComCollection<LayerSet>
    {
        private readonly ILayerContainer m_Container;

        internal LayerSets(ILayerContainer Container) : base(() => Container.Children.OfType<LayerSet>().ToList(), L => L.Name)
        {
            m_Container = Container;
        }

        /// <summary>Adds an empty layer set at the top of the document or set and makes it the active layer.</summary>
        public LayerSet Add()
        {
            Document Owner = m_Container.OwnerDocument;
            var Added = new LayerSet(Owner, Owner.NextName("Group"));
            Owner.Insert(m_Container, 0, Added);
            Owner.ActiveLayer = Added;
            return Added;
        }
    }
}
