// Plain stand-in for the host program's scripting object model, used on Linux where there is no COM.
// How the application resolves action references against its model, answers ExecuteActionGet and
// carries out the few actions whose effect the callers read back.

using System;
using System.Collections.Generic;
using System.Linq;

namespace Photoshop
{
    public partial class Application
    {
        private static readonly string[] m_BlendModes =
        {
            "", "passThrough", "normal", "dissolve", "darken", "multiply", "colorBurn", "linearBurn", "lighten",
            "screen", "colorDodge", "linearDodge", "overlay", "softLight", "hardLight", "vividLight", "linearLight",
            "pinLight", "difference", "exclusion", "hue", "saturation", "color", "luminosity"
        };

        private static readonly string[] m_LayerClasses = { "layer", "contentLayer", "adjustmentLayer", "layerSection" };

        /// <summary>What a reference names: its kind (application, document, layer, mask, selection, channel, path, class, other).</summary>
        private sealed class Target
        {
            internal string m_Kind;
            internal string m_Class;
            internal string m_Value = "";
            internal int m_Property;
            internal Document m_Document;
            internal bool m_IsEnd;
            internal readonly List<Layer> m_Layers = new List<Layer>();

            internal Layer Layer { get { return m_Layers.FirstOrDefault(); } }
        }

        internal static string BlendModeName(int Mode)
        {
            return Mode > 0 && Mode < m_BlendModes.Length ? m_BlendModes[Mode] : "normal";
        }

        internal static int BlendModeNumber(string Name)
        {
            return Array.IndexOf(m_BlendModes, Name ?? "");
        }

        private static Target Resolve(ActionReference Reference)
        {
            IList<ReferencePart> Parts = Reference.Parts;
            var Result = new Target();
            int i = 0;
            while (i < Parts.Count && Parts[i].Form == "Property" && Parts[i].ClassName == "property")
            {
                Result.m_Property = (int)Parts[i].Value;
                i++;
            }
            if (i == Parts.Count)
            {
                throw Refuse("The reference names no object");
            }
            ReferencePart Part = Parts[i];
            Result.m_Class = Part.ClassName;
            Result.m_Value = Part.ValueName;
            ReferencePart DocumentPart = Parts.Skip(i + 1).FirstOrDefault(P => P.ClassName == "document");
            Document Container = DocumentPart == null ? null : ResolveDocument(DocumentPart);
            if (Part.Form == "Class")
            {
                Result.m_Kind = "class";
                return Result;
            }
            switch (Result.m_Class)
            {
                case "application":
                    Result.m_Kind = "application";
                    break;
                case "document":
                    Result.m_Kind = "document";
                    Result.m_Document = ResolveDocument(Part);
                    break;
                case "layer":
                case "contentLayer":
                case "adjustmentLayer":
                case "layerSection":
                    Result.m_Kind = "layer";
                    Result.m_Document = Container ?? RequireDocument();
                    for (; i < Parts.Count && Parts[i].ClassId == Part.ClassId && Parts[i].Form != "Property"; i++)
                    {
                        ResolveLayer(Result, Parts[i]);
                    }
                    break;
                case "channel":
                    Result.m_Document = Container ?? RequireDocument();
                    Result.m_Kind = Result.m_Value == "selection" ? "selection" : Result.m_Value == "mask" ? "mask" : "channel";
                    if (Result.m_Kind == "mask")
                    {
                        ReferencePart LayerPart = Parts.Skip(i + 1).FirstOrDefault(P => m_LayerClasses.Contains(P.ClassName));
                        if (LayerPart != null)
                        {
                            ResolveLayer(Result, LayerPart);
                        }
                        else
                        {
                            Result.m_Layers.Add(Result.m_Document.ActiveLayer);
                        }
                    }
                    break;
                case "path":
                    Result.m_Kind = "path";
                    Result.m_Document = Container ?? RequireDocument();
                    break;
                default:
                    Result.m_Kind = "other";
                    break;
            }
            return Result;
        }

        private static Document ResolveDocument(ReferencePart Part)
        {
            Document Found = null;
            switch (Part.Form)
            {
                case "Enumerated":
                    Found = Part.ValueName == "first" ? m_Documents.FirstOrDefault() : Part.ValueName == "last" ? m_Documents.LastOrDefault() : RequireDocument();
                    break;
                case "Name":
                    Found = m_Documents.FirstOrDefault(D => D.Name == (string)Part.Value);
                    break;
                case "Index":
                    int Index = (int)Part.Value;
                    Found = Index >= 1 && Index <= m_Documents.Count ? m_Documents[Index - 1] : null;
                    break;
                case "Identifier":
                    Found = m_Documents.FirstOrDefault(D => D.DocumentId == (int)Part.Value);
                    break;
            }
            if (Found == null)
            {
                throw Refuse("No such document: " + Part.ValueName);
            }
            return Found;
        }

        private static void ResolveLayer(Target Result, ReferencePart Part)
        {
            Document Owner = Result.m_Document;
            switch (Part.Form)
            {
                // Only targetEnum and back are understood in this stub. Other enumerations, such
                // as forwardEnum or backwardEnum, add no layer, whereas Photoshop picks the layer
                // relative to the active one.
                case "Enumerated":
                    if (Part.ValueName == "targetEnum")
                    {
                        Result.m_Layers.Add(Owner.ActiveLayer);
                        Result.m_Layers.AddRange(Owner.TargetLayers.Skip(1));
                    }
                    else if (Part.ValueName == "back")
                    {
                        Result.m_Layers.Add(Owner.Background ?? throw Refuse("The document has no background layer"));
                    }
                    break;
                case "Name":
                    Result.m_Layers.Add(Owner.FindLayer((string)Part.Value) ?? throw Refuse("No layer named '" + Part.Value + "'"));
                    break;
                case "Index":
                case "Identifier":
                    Document.LayerEntry Entry = Part.Form == "Index" ? Owner.EntryAtIndex((int)Part.Value) : Owner.EntryWithId((int)Part.Value);
                    if (Entry == null)
                    {
                        throw Refuse("No layer with " + Part.Form.ToLowerInvariant() + " " + Part.Value);
                    }
                    Result.m_Layers.Add(Entry.m_Layer);
                    Result.m_IsEnd = Entry.m_IsEnd;
                    break;
            }
        }

        /// <summary>
        /// Only the application, documents and tracked layers can be described, each with a short
        /// fixed set of keys. Photoshop's executeActionGet also answers for channels, paths and
        /// many more properties. When the reference starts with a property part, Photoshop returns
        /// just that property, whereas this stub ignores m_Property and returns the whole
        /// descriptor.
        /// </summary>
        private static ActionDescriptor Describe(Target Found)
        {
            var Result = new ActionDescriptor();
            switch (Found.m_Kind)
            {
                case "application":
                    foreach (KeyValuePair<int, ActionDescriptor> Preference in m_Preferences)
                    {
                        Result.PutObject(Preference.Key, Preference.Key, Preference.Value);
                    }
                    Result.PutInteger(Id("numberOfDocuments"), m_Documents.Count);
                    return Result;
                case "document":
                    Document Owner = Found.m_Document;
                    Result.PutString(Id("title"), Owner.Name);
                    Result.PutInteger(Id("documentID"), Owner.DocumentId);
                    Result.PutInteger(Id("itemIndex"), m_Documents.IndexOf(Owner) + 1);
                    Result.PutInteger(Id("numberOfLayers"), Owner.NumberOfLayers);
                    Result.PutBoolean(Id("hasBackgroundLayer"), Owner.Background != null);
                    Result.PutUnitDouble(Id("width"), Id("pixelsUnit"), Owner.Width);
                    Result.PutUnitDouble(Id("height"), Id("pixelsUnit"), Owner.Height);
                    Result.PutUnitDouble(Id("resolution"), Id("densityUnit"), Owner.Resolution);
                    Result.PutInteger(Id("depth"), Owner.BitsPerChannel);
                    return Result;
                case "layer":
                    if (Found.Layer == null)
                    {
                        throw Refuse("The stand-in does not track the layer '" + Found.m_Value + "'");
                    }
                    return Found.Layer.Describe(Found.m_IsEnd);
                default:
                    throw Refuse("The stand-in cannot describe a " + Found.m_Class);
            }
        }

        /// <summary>
        /// Only select, selectAllLayers, set, make, delete, duplicate, show, hide,
        /// ungroupLayersEvent and open change the model. Any other event passes the document check
        /// and then does nothing, where Photoshop would carry it out.
        /// </summary>
        private static void Perform(string Event, ActionDescriptor Descriptor)
        {
            var Targets = new Dictionary<string, Target>();
            foreach (int Key in Descriptor.Keys)
            {
                ActionEntry Entry = Descriptor.Find(Key);
                IEnumerable<ActionEntry> References = Entry.Type == "List" ? ((ActionList)Entry.Value).Items : new[] { Entry };
                foreach (ActionEntry Item in References.Where(R => R.Type == "Reference"))
                {
                    Target Found = Resolve((ActionReference)Item.Value);
                    if (Targets.ContainsKey(NameOf(Key)))
                    {
                        Targets[NameOf(Key)].m_Layers.AddRange(Found.m_Layers);
                    }
                    else
                    {
                        Targets[NameOf(Key)] = Found;
                    }
                }
            }
            Target Subject;
            Targets.TryGetValue("null", out Subject);
            ActionEntry New = Descriptor.Find("new");
            bool NeedsDocument = Event != "open" && !(New != null && New.TypeName == "document");
            if (Subject != null && (Subject.m_Kind == "application" || (Subject.m_Kind == "class" && !m_LayerClasses.Contains(Subject.m_Class)
                && Subject.m_Class != "channel" && Subject.m_Class != "path" && Subject.m_Class != "document")))
            {
                NeedsDocument = false;
            }
            if (NeedsDocument)
            {
                RequireDocument();
            }
            switch (Event)
            {
                case "select":
                    Select(Subject, Descriptor);
                    break;
                case "selectAllLayers":
                    RequireDocument().SelectLayers(RequireDocument().Children.Where(L => L != RequireDocument().Background));
                    break;
                case "set":
                    Set(Subject, Targets, Descriptor);
                    break;
                case "make":
                    Make(Subject, Targets, Descriptor);
                    break;
                case "delete":
                    Delete(Subject);
                    break;
                case "duplicate":
                    Duplicate(Subject, Descriptor);
                    break;
                case "show":
                case "hide":
                    if (Subject != null && Subject.m_Kind == "layer")
                    {
                        Subject.m_Layers.ForEach(L => L.Visible = Event == "show");
                    }
                    break;
                case "ungroupLayersEvent":
                    Ungroup(Subject);
                    break;
                case "open":
                    Open(Descriptor);
                    break;
            }
        }

        /// <summary>
        /// Channels, paths and documents named as the target are not selected in this stub. Only
        /// layers change, and a mask is merely checked for existence, whereas Photoshop makes the
        /// named channel, path or document the active one.
        /// </summary>
        private static void Select(Target Subject, ActionDescriptor Descriptor)
        {
            if (Subject == null || Subject.Layer == null)
            {
                return;
            }
            if (Subject.m_Kind == "layer")
            {
                Document Owner = Subject.m_Document;
                ActionEntry Modifier = Descriptor.Find("selectionModifier");
                string Adding = Modifier == null ? "" : (string)Modifier.Readable;
                var Selected = new List<Layer>(Subject.m_Layers);
                if (Adding == "addToSelection" || Adding == "addToSelectionContinuous")
                {
                    Selected.AddRange(Owner.TargetLayers);
                }
                if (Adding == "addToSelectionContinuous")
                {
                    List<Layer> Flat = Document.Flatten(Owner.Children).Where(E => !E.m_IsEnd).Select(E => E.m_Layer).ToList();
                    int From = Flat.IndexOf(Owner.ActiveLayer);
                    int To = Flat.IndexOf(Subject.Layer);
                    Selected.AddRange(Flat.Skip(Math.Min(From, To)).Take(Math.Abs(From - To) + 1).Where(L => L.Container == Subject.Layer.Container));
                }
                Owner.SelectLayers(Selected);
                ActionEntry MakeVisible = Descriptor.Find("makeVisible");
                if (MakeVisible != null && (bool)MakeVisible.Value)
                {
                    Subject.m_Layers.ForEach(L => L.Visible = true);
                }
            }
            else if (Subject.m_Kind == "mask" && !Subject.Layer.HasLayerMask)
            {
                throw Refuse("The layer has no mask");
            }
        }

        private static void Set(Target Subject, Dictionary<string, Target> Targets, ActionDescriptor Descriptor)
        {
            // In this stub, only layer properties, application preferences and a selection set to
            // transparency have any effect. Other set targets, such as document properties or
            // channels, are ignored, where Photoshop would apply them.
            ActionEntry To = Descriptor.Find("to");
            if (Subject == null || To == null)
            {
                return;
            }
            if (Subject.m_Kind == "layer" && To.Type == "Object")
            {
                Subject.m_Layers.ForEach(L => L.Apply((ActionDescriptor)To.Value));
            }
            else if (Subject.m_Kind == "application" && Subject.m_Property != 0 && To.Type == "Object")
            {
                ActionDescriptor Preference = Application.Preference(NameOf(Subject.m_Property));
                ActionDescriptor Values = (ActionDescriptor)To.Value;
                foreach (int Key in Values.Keys)
                {
                    Preference.Put(Key, Values.Find(Key).Copy());
                }
            }
            else if (Subject.m_Kind == "selection" && Targets.ContainsKey("to") && Targets["to"].m_Value == "transparencyEnum")
            {
                // The selection becomes the active layer's bounding rectangle, whereas Photoshop
                // loads the layer's actual transparency as the selection.
                Subject.m_Document.Selection.Select((double[])Subject.m_Document.ActiveLayer.Extent.Clone());
            }
        }

        private static void Make(Target Subject, Dictionary<string, Target> Targets, ActionDescriptor Descriptor)
        {
            ActionEntry New = Descriptor.Find("new");
            ActionEntry Using = Descriptor.Find("using");
            ActionDescriptor Settings = Using != null && Using.Type == "Object" ? (ActionDescriptor)Using.Value : new ActionDescriptor();
            if (New != null && New.Type == "Object" && New.TypeName == "document")
            {
                NewDocument((ActionDescriptor)New.Value);
                return;
            }
            if (New != null && New.Type == "Class" && New.Readable.Equals("channel") && Targets.ContainsKey("at") && Targets["at"].m_Kind == "mask")
            {
                Layer Masked = Targets["at"].Layer;
                if (Masked.HasLayerMask || (Masked is ArtLayer && ((ArtLayer)Masked).IsBackgroundLayer))
                {
                    throw Refuse("A mask cannot be made on this layer");
                }
                if (Using != null && Using.Readable.ToString().EndsWith("Selection") && !Masked.OwnerDocument.Selection.HasSelection)
                {
                    throw Refuse("There is no selection");
                }
                Masked.HasLayerMask = true;
                return;
            }
            if (Subject == null || Subject.m_Kind != "class")
            {
                return;
            }
            Document Owner = RequireDocument();
            switch (Subject.m_Class)
            {
                case "layer":
                    Owner.AddAboveActive(new ArtLayer(Owner, Owner.NextName("Layer"), 1));
                    break;
                case "contentLayer":
                case "adjustmentLayer":
                    ActionEntry Type = Settings.Find("type");
                    bool Fill = Subject.m_Class == "contentLayer";
                    var Made = new ArtLayer(Owner, Owner.NextName(Fill ? "Color Fill" : "Adjustment"), Fill ? 3 : Type != null && Type.TypeName == "channelMixer" ? 12 : 6);
                    Made.SetBounds(0, 0, Owner.Width, Owner.Height);
                    Made.HasLayerMask = true;
                    Made.Apply(Settings);
                    Owner.AddAboveActive(Made);
                    break;
                case "layerSection":
                    List<Layer> Members = Targets.ContainsKey("from") ? Targets["from"].m_Layers : new List<Layer> { Owner.ActiveLayer };
                    if (Members.Any(M => M is ArtLayer && ((ArtLayer)M).IsBackgroundLayer))
                    {
                        throw Refuse("The background layer cannot be grouped");
                    }
                    List<Layer> Flat = Document.Flatten(Owner.Children).Select(E => E.m_Layer).ToList();
                    Members = Members.Distinct().OrderByDescending(Flat.IndexOf).ToList();
                    var Group = new LayerSet(Owner, Owner.NextName("Group"));
                    Owner.Insert(Members[0].Container, Members[0].Container.Children.IndexOf(Members[0]), Group);
                    foreach (Layer Member in Members)
                    {
                        Owner.Detach(Member);
                        Owner.Insert(Group, Group.Children.Count, Member);
                    }
                    Group.Apply(Settings);
                    Owner.ActiveLayer = Group;
                    break;
                // Only a path made from the vector mask is handled in this stub. A work path made
                // from a selection is not created here, as it would be in Photoshop.
                case "path":
                    if (Targets.ContainsKey("from") && Targets["from"].m_Value == "vectorMask")
                    {
                        if (!Owner.PathList.Any(P => P.Kind == 4))
                        {
                            throw Refuse("There is no vector mask");
                        }
                        // A path made from the vector mask joins the saved paths, which the host lists first.
                        ActionEntry PathName = Descriptor.Find("name");
                        int At = Owner.PathList.FindIndex(P => P.Kind != 1);
                        Owner.PathList.Insert(At < 0 ? Owner.PathList.Count : At, new PathItem(Owner.PathList, PathName == null ? "Path 1" : (string)PathName.Value, 1));
                    }
                    break;
                case "document":
                    if (Targets.ContainsKey("using") && Targets["using"].Layer != null)
                    {
                        Document Source = Targets["using"].m_Document;
                        ActionEntry Name = Descriptor.Find("name");
                        Document Made2 = OpenDocument(Name == null ? null : (string)Name.Value, Source.Width, Source.Height, Source.Resolution, Source.BitsPerChannel, false);
                        Made2.Adopt(Targets["using"].m_Layers.Select(L => L.CloneFor(Made2)));
                    }
                    break;
            }
        }

        /// <summary>
        /// Channels and named saved paths are left alone in this stub, and among paths only the
        /// work path and vector mask can be deleted; Photoshop deletes those targets as well.
        /// </summary>
        private static void Delete(Target Subject)
        {
            if (Subject == null)
            {
                return;
            }
            switch (Subject.m_Kind)
            {
                case "layer":
                    if (Subject.m_Layers.Count > 0 && Subject.m_Document.Children.All(Subject.m_Layers.Contains))
                    {
                        throw Refuse("A document keeps at least one layer");
                    }
                    Subject.m_Layers.Distinct().ToList().ForEach(Subject.m_Document.Detach);
                    break;
                case "mask":
                    if (!Subject.Layer.HasLayerMask)
                    {
                        throw Refuse("The layer has no mask");
                    }
                    Subject.Layer.HasLayerMask = false;
                    break;
                case "path":
                    int Kind = Subject.m_Value == "workPath" ? 3 : Subject.m_Value == "vectorMask" ? 4 : 0;
                    if (Kind != 0)
                    {
                        PathItem Path = Subject.m_Document.PathList.FirstOrDefault(P => P.Kind == Kind);
                        if (Path == null)
                        {
                            throw Refuse("There is no " + Subject.m_Value);
                        }
                        Path.Delete();
                    }
                    break;
            }
        }

        private static void Duplicate(Target Subject, ActionDescriptor Descriptor)
        {
            if (Subject == null)
            {
                return;
            }
            ActionEntry Name = Descriptor.Find("name");
            if (Subject.m_Kind == "layer" && Subject.Layer != null)
            {
                Layer Source = Subject.Layer;
                Layer Copy = Source.CloneFor(Subject.m_Document);
                Copy.Name = Name == null ? Source.Name + " copy" : (string)Name.Value;
                Subject.m_Document.Insert(Source.Container, Source.Container.Children.IndexOf(Source), Copy);
                Subject.m_Document.ActiveLayer = Copy;
            }
            else if (Subject.m_Kind == "document")
            {
                Document Source = Subject.m_Document;
                ActionEntry Merged = Descriptor.Find("merged");
                Document Copy = OpenDocument(Name == null ? Source.Name + " copy" : (string)Name.Value, Source.Width, Source.Height, Source.Resolution, Source.BitsPerChannel, false);
                Copy.Info.Instructions = Source.Info.Instructions;
                // A merged copy gets one blank background layer sized to the document. Photoshop
                // instead fills it by flattening the source's visible layers.
                if (Merged != null && (bool)Merged.Value)
                {
                    var Flat = new ArtLayer(Copy, "Background", 1);
                    Flat.SetBounds(0, 0, Copy.Width, Copy.Height);
                    Flat.IsBackgroundLayer = true;
                    Copy.Adopt(new[] { Flat });
                }
                else
                {
                    Copy.Adopt(Source.Children.Select(L => L.CloneFor(Copy)));
                }
            }
            else if (Subject.m_Kind == "selection")
            {
                if (!Subject.m_Document.Selection.HasSelection)
                {
                    throw Refuse("There is no selection");
                }
                Subject.m_Document.Channels.Add();
            }
        }

        private static void Ungroup(Target Subject)
        {
            if (Subject == null || Subject.m_Kind != "layer" || Subject.Layer == null)
            {
                return;
            }
            LayerSet Group = Subject.Layer as LayerSet;
            if (Group == null)
            {
                throw Refuse("The layer is not a group");
            }
            Document Owner = Subject.m_Document;
            ILayerContainer Parent = Group.Container;
            int Position = Parent.Children.IndexOf(Group);
            List<Layer> Members = Group.Children.ToList();
            foreach (Layer Member in Members)
            {
                Owner.Detach(Member);
                Owner.Insert(Parent, Position++, Member);
            }
            Owner.Detach(Group);
            Owner.SelectLayers(Members);
        }

        private static void NewDocument(ActionDescriptor Settings)
        {
            double Resolution = Settings.HasKey(Id("resolution")) ? Settings.GetUnitDoubleValue(Id("resolution")) : 72;
            Func<string, double> Pixels = Key =>
            {
                ActionEntry Size = Settings.Find(Key);
                if (Size == null)
                {
                    return 512;
                }
                double Value = Convert.ToDouble(Size.Value);
                return Size.TypeName == "distanceUnit" ? Value * Resolution / 72 : Value;
            };
            ActionEntry Name = Settings.Find("name");
            ActionEntry Fill = Settings.Find("fill");
            ActionEntry Depth = Settings.Find("depth");
            OpenDocument(Name == null ? null : (string)Name.Value, Pixels("width"), Pixels("height"), Resolution,
                Depth == null ? 8 : (int)Depth.Value, Fill == null || !Fill.Readable.Equals("transparent"));
        }

        private static void Open(ActionDescriptor Descriptor)
        {
            ActionEntry File = Descriptor.Find("null");
            if (File == null || File.Type != "Path" || !System.IO.File.Exists((string)File.Value))
            {
                throw Refuse("The file could not be opened");
            }
            // The file's contents are never read in this stub: every opened file becomes a 512 by
            // 512 pixel, 72 ppi, 8-bit document. Photoshop takes the size, resolution, depth and
            // layers from the file itself.
            OpenDocument(System.IO.Path.GetFileName((string)File.Value), 512, 512, 72, 8, true).SetFullName((string)File.Value);
        }
    }
}
