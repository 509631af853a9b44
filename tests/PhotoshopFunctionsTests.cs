/*
 * Each helper in PhotoshopCustomFunctions is checked against the recording Photoshop application.
 * Every test resets the recorded calls and opens a 512 by 512 document, then checks either the
 * last call's event and descriptor or the document state the helper leaves. Last, Nested,
 * BlendRange and Target read the most recent recorded call, so each must run right after the
 * helper it checks. RefusedCallsReturnFalse checks the false results and the calls marked Refused.
 */
using System.Linq;
using EllaLor;
using Xunit;
using PS = Photoshop;

namespace Tests
{
    public class PhotoshopFunctionsTests
    {
        public PhotoshopFunctionsTests()
        {
            // The program connects before it calls a helper; the helpers take the ProgID suffix from that connection.
            Assert.NotNull(EvvezoPSWrapper.App);
        }

        private static PS.Document Open(bool Transparent = false)
        {
            // A fill of 3 gives a transparent document without a Background layer. A fill of 1
            // gives one with a Background, as the layer list in the first test shows.
            return new PS.Application().Documents.Add(512, 512, 72, "Doc", InitialFill: Transparent ? 3 : 1);
        }

        private static PS.HostCall Last
        {
            // Enumerable.Last throws if nothing has been recorded since Reset.
            get { return PS.Application.Calls.Last(); }
        }

        private static PS.ActionDescriptor Nested(PS.ActionDescriptor Descriptor, string Key)
        {
            return (PS.ActionDescriptor)Descriptor[Key];
        }

        private static object[] BlendRange(params string[] SourceKeys)
        {
            // This reads the first blendRange entry of the last call's "to" descriptor and asserts
            // that it targets the gray channel. It then returns the values of the given source
            // keys followed by five fixed keys, so three source keys give the eight values a
            // BlendIf call passes.
            var Range = (PS.ActionDescriptor)((PS.ActionList)Nested(Last.Descriptor, "to")["blendRange"])[0].Value;
            Assert.Equal("gray", ((PS.ActionReference)Range["channel"]).Parts[0].ValueName);
            return SourceKeys.Concat(new[] { "Srcm", "DstB", "Dstl", "DstW", "Dstt" }).Select(Key => Range[Key]).ToArray();
        }

        private static PS.ReferencePart Target(string Key)
        {
            // The first part of the reference under Key, for example the target of "null" in a
            // select.
            return ((PS.ActionReference)Last.Descriptor[Key]).Parts[0];
        }

        [Fact]
        public void LayerCallsAddDuplicateRenameSelectDeleteFillPasteAndTransform()
        {
            PS.Application.Reset();
            PS.Document Document = Open();
            // In an opaque document the first added layer is named "Layer 1".
            Assert.Equal("Layer 1", ((PS.Layer)PhotoshopCustomFunctions.AddLayer()).Name);
            PS.Layer Copy = PhotoshopCustomFunctions.Duplicate("Copy", 5);
            Assert.Equal("Copy", Copy.Name);
            Assert.True(PhotoshopCustomFunctions.SetLayerName("Copy", "Renamed"));
            Assert.Equal("Renamed", Nested(Last.Descriptor, "to")["name"]);
            Assert.True(PhotoshopCustomFunctions.SetOpacityOfLayer(40, "Renamed"));
            // Both the rename and the opacity change reach the duplicated layer object itself;
            // opacity reads back as a double.
            Assert.Equal(new object[] { "Renamed", 40.0 }, new object[] { Copy.Name, Copy.Opacity });
            Assert.True(PhotoshopCustomFunctions.SelectLayer("Layer 1", true));
            Assert.Equal("Layer 1", Document.ActiveLayer.Name);
            Assert.True(PhotoshopCustomFunctions.DeleteLayersByName(new[] { "Renamed" }));
            // The list runs top to bottom, so the deleted copy leaves "Layer 1" above the
            // Background.
            Assert.Equal(new[] { "Layer 1", "Background" }, Document.Layers.Select(L => L.Name));

            Assert.True(PhotoshopCustomFunctions.Fill("foregroundColor", 50, "multiply"));
            Assert.Equal(new object[] { "foregroundColor", 50.0, "multiply" }, new[] { Last.Descriptor["using"], Last.Descriptor["opacity"], Last.Descriptor["mode"] });
            Assert.True(PhotoshopCustomFunctions.Paste());
            Assert.Equal("antiAliasNone", Last.Descriptor["antiAlias"]);
            Assert.True(PhotoshopCustomFunctions.FreeTransform());
            // FreeTransform is sent with dialog mode 1, the only call here checked for it.
            Assert.Equal(1, Last.DialogMode);
            // Nine events in call order; the rename and the opacity change both record "set".
            Assert.Equal(new[] { "make", "duplicate", "set", "set", "select", "delete", "fill", "paste", "transform" }, PS.Application.Calls.Select(C => C.Event));
        }

        [Fact]
        public void GroupCallsGroupCloseAndUngroup()
        {
            PS.Application.Reset();
            PS.Document Document = Open();
            PS.ArtLayer Layer = Document.ArtLayers.Add();
            PS.LayerSet Group = PhotoshopCustomFunctions.GroupSelected("NORMAL", 80, "overlay");
            Assert.Equal(new object[] { "NORMAL", 80.0, 12 }, new object[] { Group.Name, Group.Opacity, Group.BlendMode });
            Assert.Same(Layer, Group.Layers.Single());

            // Closing records a make, an ungroup and a second make. The new group takes over the
            // name, opacity, blend mode and the single layer of the old one.
            PS.LayerSet Closed = PhotoshopCustomFunctions.CloseGroup(Group);
            Assert.Equal(new[] { "make", "ungroupLayersEvent", "make" }, PS.Application.Calls.Select(C => C.Event));
            Assert.Equal("overlay", Nested(Last.Descriptor, "using")["mode"]);
            Assert.Equal(new object[] { "NORMAL", 80.0, 12 }, new object[] { Closed.Name, Closed.Opacity, Closed.BlendMode });
            Assert.Same(Layer, Closed.Layers.Single());

            // Ungrouping leaves no layer sets and the formerly grouped layer active.
            Assert.True(PhotoshopCustomFunctions.UngroupLayers());
            Assert.Empty(Document.LayerSets);
            Assert.Same(Layer, Document.ActiveLayer);
        }

        [Fact]
        public void MaskCallsAddSelectAndDeleteLayerAndVectorMasks()
        {
            PS.Application.Reset();
            PS.Document Document = Open(true);
            PS.Layer Layer = Document.ActiveLayer;
            Assert.True(PhotoshopCustomFunctions.AddLayerMask());
            Assert.Equal(new object[] { "channel", "revealAll" }, new[] { Last.Descriptor["new"], Last.Descriptor["using"] });
            Assert.True(Layer.HasLayerMask);
            Assert.True(PhotoshopCustomFunctions.SelectLayerMask());
            // Passing true deletes the mask with "apply" set.
            Assert.True(PhotoshopCustomFunctions.DeleteLayerMask(true));
            Assert.Equal(true, Last.Descriptor["apply"]);
            Assert.False(Layer.HasLayerMask);
            Assert.True(PhotoshopCustomFunctions.AddInverseLayerMask());
            Assert.Equal("hideAll", Last.Descriptor["using"]);
            Assert.True(PhotoshopCustomFunctions.DeleteLayerMask());
            // MaskFromSelection needs a selection; on a document without one it returns false, as
            // RefusedCallsReturnFalse shows.
            Document.Selection.SelectRectangle(0, 0, 64, 64);
            Assert.True(PhotoshopCustomFunctions.MaskFromSelection());
            Assert.Equal("revealSelection", Last.Descriptor["using"]);
            Assert.True(Layer.HasLayerMask);

            // SelectVectorMask and DeleteVectorMask act on the path named "Layer 1 Vector Mask",
            // added here by hand.
            Document.PathItems.Add("Layer 1 Vector Mask", 4);
            Assert.True(PhotoshopCustomFunctions.SelectVectorMask());
            Assert.True(PhotoshopCustomFunctions.DeleteVectorMask());
            Assert.Empty(Document.PathItems);
            Assert.True(PhotoshopCustomFunctions.AddVectorMask());
            Assert.Equal(new[] { "path", "vectorMask" }, new[] { Target("null").ClassName, Target("at").ValueName });
        }

        [Fact]
        public void PathCallsFindConvertSelectAndDeletePaths()
        {
            PS.Application.Reset();
            PS.Document Document = Open(true);
            Document.PathItems.Add("Saved Path", 1);
            // With one path of kind 1 in the document, the last index of that kind is 1.
            Assert.Equal(1, PhotoshopCustomFunctions.LastPathIndexOf(1));
            Document.PathItems.Add("Work Path", 3);
            Document.PathItems.Add("Layer 1 Vector Mask", 4);
            // The vector mask path was added third, so the first path of kind 4 is at index 3.
            Assert.Equal(3, PhotoshopCustomFunctions.FirstPathIndexOf(4));

            PS.PathItem Path = PhotoshopCustomFunctions.ConvertVectorToPath("Temporary Path");
            Assert.Equal("Temporary Path", Path.Name);
            Assert.Equal("vectorMask", Target("from").ValueName);
            Assert.Equal(1, PhotoshopCustomFunctions.FirstPathIndexOf(1, Document));

            Assert.True(PhotoshopCustomFunctions.SelectLayer("Layer 1", false, "vectorMask"));
            Assert.Equal("vectorMask", Target("null").ValueName);
            Assert.True(PhotoshopCustomFunctions.DeleteWorkPath());
            // After the work path is deleted, no kind-3 path is left, and -1 reports that.
            Assert.Equal(-1, PhotoshopCustomFunctions.FirstPathIndexOf(3));
        }

        [Fact]
        public void StyleCallsCopyPasteHideCutAndBlendIf()
        {
            PS.Application.Reset();
            PS.Document Document = Open(true);
            Assert.True(PhotoshopCustomFunctions.CopyLayerStyle());
            Assert.True(PhotoshopCustomFunctions.PasteLayerStyle());
            Assert.True(PhotoshopCustomFunctions.HideLayerStyle());
            // CutLayerStyle's result is not checked; it records a copyEffects followed by a
            // disableLayerStyle.
            PhotoshopCustomFunctions.CutLayerStyle();
            Assert.Equal(new[] { "copyEffects", "pasteEffects", "hide", "copyEffects", "disableLayerStyle" }, PS.Application.Calls.Select(C => C.Event));

            // The eight values match in both calls; BlendIf2 and BlendIf differ only in the keys
            // that hold the first three.
            Assert.True(PhotoshopCustomFunctions.BlendIf2("gray", 0, 10, 200, 255, 5, 15, 240, 250));
            Assert.Equal(new object[] { 0, 10, 200, 255, 5, 15, 240, 250 }, BlendRange("srcBlackMin", "Srcl", "srcWhiteMin"));
            Assert.True(PhotoshopCustomFunctions.BlendIf("gray", 0, 10, 200, 255, 5, 15, 240, 250, 50));
            Assert.Equal(new object[] { 0, 10, 200, 255, 5, 15, 240, 250 }, BlendRange("srcBlackMin", "srcBlackMax", "SrcW"));
            // BlendIf's last argument, 50, ends up as the layer effects scale of the active layer.
            Assert.Equal(50.0, Nested(Document.ActiveLayer.Descriptor, "layerEffects")["scale"]);
        }

        [Fact]
        public void SelectionCallsLoadTransparencySaveAlphaAndReadBounds()
        {
            PS.Application.Reset();
            PS.Document Document = Open(true);
            var Layer = (PS.ArtLayer)Document.ActiveLayer;
            // The layer is given bounds that reach past the canvas on the left (-8 < 0) and the
            // right (600 > 512), while top 16 and bottom 128 stay inside.
            Layer.SetBounds(-8, 16, 600, 128);
            Assert.False(PhotoshopCustomFunctions.IsSelectAll());
            Assert.True(PhotoshopCustomFunctions.LoadTransparency());
            // The loaded selection keeps the layer's bounds, including the parts outside the
            // canvas.
            Assert.Equal(new object[] { -8.0, 16.0, 600.0, 128.0 }, Document.Selection.Bounds);
            PS.Channel Alpha = PhotoshopCustomFunctions.SaveSelectionAsAlpha();
            // The new alpha is named "Alpha 1", and it raises the channel count to 4.
            Assert.Equal(new object[] { "Alpha 1", 4 }, new object[] { Alpha.Name, Document.Channels.Count });
            Assert.True(PhotoshopCustomFunctions.ApplyMerged());
            Assert.Equal("merged", ((PS.ActionReference)Nested(Last.Descriptor, "with")["to"]).Parts[1].ValueName);

            Assert.False(PhotoshopCustomFunctions.IsSizeOfDocument());
            // The true entries line up with left and right, the two edges outside the canvas, and
            // the string ID for such bounds is "exceeds".
            Assert.Equal(new[] { true, false, true, false }, PhotoshopCustomFunctions.GetBoundsType());
            Assert.Equal("exceeds", PhotoshopCustomFunctions.GetBoundsStringID(Layer.Bounds));
            Layer.SetBounds(0, 0, 512, 512);
            Assert.True(PhotoshopCustomFunctions.IsSizeOfDocument());
            // ClearAll drops the selection and empties the layer, leaving zero bounds.
            PhotoshopCustomFunctions.ClearAll();
            Assert.False(Document.Selection.HasSelection);
            Assert.Equal(new object[] { 0.0, 0.0, 0.0, 0.0 }, Layer.Bounds);
            Document.Selection.SelectAll();
            Assert.True(PhotoshopCustomFunctions.IsSelectAll());
        }

        [Fact]
        public void DocumentCallsMakeOpenAndDuplicateDocuments()
        {
            PS.Application.Reset();
            var App = new PS.Application();
            // A 512 by 256, 16-bit, transparent document, which therefore has no Background.
            Assert.True(PhotoshopCustomFunctions.NewDocument(512, 256, 72, "transparent", 16));
            Assert.Equal("transparent", Nested(Last.Descriptor, "new")["fill"]);
            Assert.Equal(new object[] { 512.0, 256.0, 16 }, new object[] { App.ActiveDocument.Width, App.ActiveDocument.Height, App.ActiveDocument.BitsPerChannel });
            Assert.False(PhotoshopCustomFunctions.DocumentHasBackground());

            using (var Folder = new TestFolder())
            {
                string File = System.IO.Path.Combine(Folder.Path, "photo.png");
                // The photo is an empty file; OpenFile fails for a path that does not exist, as
                // the refused test shows.
                System.IO.File.WriteAllText(File, "");
                Assert.True(PhotoshopCustomFunctions.OpenFile(File));
                Assert.Equal("photo.png", App.ActiveDocument.Name);
            }
            Assert.True(PhotoshopCustomFunctions.DuplicateLayerToNewDocument("Background", "Single"));
            Assert.Equal("Single", App.ActiveDocument.Name);
            var Merged = (PS.Document)PhotoshopCustomFunctions.DuplicateToNewDocument("first", "Normal", true);
            Assert.Equal(new object[] { "Normal", 512.0, 256.0 }, new object[] { Merged.Name, Merged.Width, Merged.Height });
            Assert.True(PhotoshopCustomFunctions.DocumentHasBackground());
            // Four documents: the new one, photo.png, "Single" and "Normal".
            Assert.Equal(4, App.Documents.Count);
        }

        [Fact]
        public void ApplicationCallsZoomUnitsPlaybackToolAndOpenGL()
        {
            PS.Application.Reset();
            Open();
            // The four-character codes passed in are checked under their string IDs, for example
            // "ZmIn" as "zoomIn".
            Assert.True(PhotoshopCustomFunctions.SetZoom("ZmIn"));
            Assert.Equal("zoomIn", Target("null").ValueName);
            Assert.True(PhotoshopCustomFunctions.SetAppUnits("#Prc", "#Pxl"));
            Assert.Equal(new object[] { "percentUnit", "pixelsUnit" }, new[] { PS.Application.Preference("unitsPrefs")["rulerUnits"], PS.Application.Preference("unitsPrefs")["typeUnits"] });
            PhotoshopCustomFunctions.GoStepByStep();
            Assert.Equal("stepByStep", PS.Application.Preference("playbackOptions")["performance"]);
            PhotoshopCustomFunctions.GoAccelerated();
            Assert.Equal("accelerated", PS.Application.Preference("playbackOptions")["performance"]);
            Assert.True(PhotoshopCustomFunctions.SelectTool("moveTool"));
            Assert.Equal("moveTool", Target("null").ClassName);
            Assert.True(PhotoshopCustomFunctions.ToggleOpenGL(true));
            Assert.Contains("desc4.putBoolean( idopenglEnabled, true );", Last.Script);
            PS.Application.ScreenResolution = 144;
            // A screen resolution of 144 gives 144 / 72 = 2.0.
            Assert.Equal(2.0, PhotoshopCustomFunctions.GetScreenResolution());
        }

        [Fact]
        public void QueriesReadCountIndexIdNameOpacityAndType()
        {
            PS.Application.Reset();
            PS.Document Document = Open(true);
            PS.ArtLayer Second = Document.ArtLayers.Add();
            Second.Opacity = 50;
            PS.LayerSet Group = Document.LayerSets.Add();
            PS.ArtLayer Inner = Group.ArtLayers.Add();
            // Item indexes: 1 Layer 1, 2 Layer 2, 3 end of Group 1, 4 Layer 3 (active), 5 Group 1.
            Assert.Equal(5, PhotoshopCustomFunctions.GetDocumentLayerCount());
            Assert.False(PhotoshopCustomFunctions.DocumentHasBackground());
            Assert.Equal(4, PhotoshopCustomFunctions.GetItemIndexOfActiveLayer());
            Assert.Equal(Inner.LayerId, PhotoshopCustomFunctions.GetLayerIDOfActiveLayer());
            Assert.Equal(4, PhotoshopCustomFunctions.GetItemIndexByLayerID(Inner.LayerId));
            Assert.Equal(Inner.LayerId, PhotoshopCustomFunctions.GetLayerIDByItemIndex(4));
            Assert.Equal("Layer 2", PhotoshopCustomFunctions.GetNameByItemIndex(2));
            Assert.Equal(5, PhotoshopCustomFunctions.GetItemIndexByName("Group 1"));
            // An opacity of 50 reads back on a 0 to 255 scale: 50% of 255 is 127.5, which rounds
            // to 128.
            Assert.Equal(128.0, PhotoshopCustomFunctions.GetOpacityByItemIndex(2));
            // Item index 3 is the hidden end marker of Group 1, not a visible layer.
            Assert.Equal("layerSectionEnd", PhotoshopCustomFunctions.GetLayerType(3, new PS.Application().StringIDToTypeID("layerSection")));
            Assert.True(PhotoshopCustomFunctions.LayerExists("Layer 3"));
            Assert.Equal(new[] { "Layer 1", "Layer 2", "Layer 3", "Group 1" }, PhotoshopCustomFunctions.GetLayerNames(true, true));
            // Of the items, only index 5, the group, comes back for these flags.
            Assert.Equal(new[] { 5 }, PhotoshopCustomFunctions.GetLayersIndex(true, false));
            // Once the group is active, the set-level queries below count and list only its one
            // inner layer.
            PhotoshopCustomFunctions.MakeActiveByIndex(5, false);
            Assert.Same(Group, Document.ActiveLayer);
            Assert.Equal(1, PhotoshopCustomFunctions.GetLayerSetLayerCount());
            Assert.Equal(new[] { "Layer 3" }, PhotoshopCustomFunctions.GetLayerNames(false, true));
            Assert.Equal(new[] { 4 }, PhotoshopCustomFunctions.GetLayersIndex(false, true));
        }

        [Fact]
        public void ScriptBuildersSendOneLineScriptsUnderOneHistoryStep()
        {
            PS.Application.Reset();
            Open();
            // CreateScalerJS only builds and returns the script text; NormalToNDO is what sends
            // it.
            string Scaler = PhotoshopCustomFunctions.CreateScalerJS();
            Assert.Contains("var scalerName = 'NORMAL';", Scaler);
            PhotoshopCustomFunctions.NormalToNDO();
            PhotoshopCustomFunctions.OverlayNormal();
            string[] Scripts = PS.Application.Calls.Select(C => C.Script).ToArray();
            Assert.StartsWith("if(documents.length != 0) activeDocument.suspendHistory(\"Normal to ", Scripts[0]);
            Assert.Contains("function CreateScaler()", Scripts[0]);
            Assert.Contains("CreateScaler();", Scripts[0]);
            Assert.StartsWith("if(documents.length != 0) activeDocument.suspendHistory(\"Overlay Normal\",\"", Scripts[1]);
            Assert.Contains("OverlayNormal('linearLight', 50, true, 100, true, 'linearBurn', 100, 255, 255, 128);", Scripts[1]);
            // Each sent script holds exactly four double quotes, the two quoted arguments of
            // suspendHistory, with no newline and no "//". A line comment in a one-line script
            // would otherwise swallow everything after it.
            Assert.All(Scripts, S => Assert.Equal(new object[] { 4, false, false }, new object[] { S.Count(C => C == '"'), S.Contains("\n"), S.Contains("//") }));
        }

        [Fact]
        public void RefusedCallsReturnFalse()
        {
            PS.Application.Reset();
            // With no document open, even deleting a mask is refused.
            Assert.False(PhotoshopCustomFunctions.DeleteLayerMask());
            Open(true);
            Assert.False(PhotoshopCustomFunctions.SetLayerName("Missing", "Renamed"));
            Assert.False(PhotoshopCustomFunctions.SelectLayer("Missing", true));
            Assert.False(PhotoshopCustomFunctions.DeleteLayerMask(false));
            Assert.False(PhotoshopCustomFunctions.SelectLayerMask());
            Assert.False(PhotoshopCustomFunctions.MaskFromSelection());
            Assert.False(PhotoshopCustomFunctions.DeleteVectorMask());
            Assert.False(PhotoshopCustomFunctions.DeleteWorkPath());
            Assert.False(PhotoshopCustomFunctions.UngroupLayers());
            Assert.False(PhotoshopCustomFunctions.DuplicateLayerToNewDocument("Missing", "New"));
            Assert.False(PhotoshopCustomFunctions.OpenFile("/nonexistent/photo.png"));
            Assert.False(PhotoshopCustomFunctions.LayerExists("Missing"));
            Assert.Null(PhotoshopCustomFunctions.DuplicateByName("Missing", "Copy", 2));
            // The thirteen helper calls leave twelve recorded calls, each one marked Refused.
            Assert.Equal(12, PS.Application.Calls.Count);
            Assert.All(PS.Application.Calls, C => Assert.True(C.Refused));
        }
    }
}
