using System;
using System.Linq;
using System.Text.RegularExpressions;
using EllaLor;
using nDo;
using nDo.Data;
using nDo.Normal;
using nDo.Properties;
using Xunit;
using PS = Photoshop;

namespace Tests
{
    /// <summary>
    /// The panel's normal jobs: following Photoshop, creating and editing a normal and the
    /// normal options.
    /// </summary>
    public class NormalTests
    {
        public NormalTests()
        {
            Assert.NotNull(EvvezoPSWrapper.App);
            PS.Application.Reset();
        }

        private static PS.Document Open()
        {
            return new PS.Application().Documents.Add(512, 512, 72, "Doc");
        }

        private static string[] Scripts
        {
            get { return PS.Application.Calls.Select(C => C.Script).ToArray(); }
        }

        /// <summary>The text of one case of the script's switch, up to its break.</summary>
        private static string Case(string Script, string Label)
        {
            string From = Script.Substring(Script.IndexOf("case '" + Label + "':"));
            return From.Substring(0, From.IndexOf("break;"));
        }

        /// <summary>Functions the script calls on no object but never declares, apart from the host's own.</summary>
        private static string[] Undeclared(string Script)
        {
            string[] Host = { "if", "for", "while", "switch", "catch", "function", "return", "executeAction", "charIDToTypeID", "stringIDToTypeID" };
            return Regex.Matches(Script, @"(?<![\w.]|new )([A-Za-z]\w*)\s*\(").Cast<Match>().Select(M => M.Groups[1].Value)
                .Where(N => !Host.Contains(N) && !Script.Contains("function " + N + "(")).Distinct().ToArray();
        }

        /// <summary>Runs Body with the given settings and puts the old values back afterwards.</summary>
        private static void WithSettings(Action Body, params object[] NamesAndValues)
        {
            var Saved = new object[NamesAndValues.Length];
            for (int i = 0; i < NamesAndValues.Length; i += 2)
            {
                Saved[i + 1] = Settings.Default[(string)NamesAndValues[i]];
                Settings.Default[(string)NamesAndValues[i]] = NamesAndValues[i + 1];
            }
            try
            {
                Body();
            }
            finally
            {
                for (int i = 0; i < NamesAndValues.Length; i += 2)
                    Settings.Default[(string)NamesAndValues[i]] = Saved[i + 1];
            }
        }

        // J14: ReloadUI takes the normal branch only for layers inside the group named NORMAL, and
        // Layer reads a normal's kind back from its root layer's name.
        [Fact]
        public void PanelFollowsTheNormalGroupAndTheRootTypeStoredInTheName()
        {
            PS.Document Document = Open();
            PS.LayerSet Normal = Document.LayerSets.Add();
            Normal.Name = "NORMAL";
            PS.LayerSet Group = Normal.LayerSets.Add();
            PS.ArtLayer Root = Group.ArtLayers.Add();
            Root.Name = "rootType=[PathOpen]; gUID=[g1]; editMode=[Normal]; ";
            Assert.True(CNormalCommon.IsContainedWithinNormalGroup());
            Assert.Equal(ERootType.PathOpen, (ERootType)Enum.Parse(typeof(ERootType), CNormalRoot.GetRootProperty(Root.Name, "rootType")));

            Document.ActiveLayer = Document.ArtLayers[1];
            Assert.False(CNormalCommon.IsContainedWithinNormalGroup());
            Normal.Name = "Group 1";
            Document.ActiveLayer = Root;
            Assert.False(CNormalCommon.IsContainedWithinNormalGroup());
        }

        // J14: the plain image the panel shows for an uncontained layer reaches the previewer as the
        // diffuse map.
        [Fact]
        public void ColorViewExportsTheDocumentUnderTheDiffuseTag()
        {
            Assert.True(CnDoSettings.LoadSettings(PreviewerSettingsTests.SettingsFile));
            Open();
            Assert.True(EvvezoPSWrapper.SetContextFilename("ctx"));
            var ViewModel = new PreviewerViewModel();
            ViewModel.ContextModel.ContextFilename = CnDoSettings.DataReadPath + "\\context\\nDoContext1.xml";
            Assert.True(ViewModel.ContextModel.LoadContextFromFile());
            string Diffuse = ViewModel.ContextModel.ContextData.m_DiffuseFile;
            string Expected = CnDoSettings.DataWritePath + "\\pscache\\ctx_D.tga";
            ViewModel.ContextModel.ContextData.m_DiffuseFile = Expected;
            try
            {
                Assert.True(ViewModel.UpdatePreviewerCache(EPreviewerViewTypes.VIEW_COLOR));
                Assert.Contains("new File('" + Expected.Replace("\\", "/") + "')", PS.Application.Calls.Last().Script);
            }
            finally
            {
                ViewModel.ContextModel.ContextData.m_DiffuseFile = Diffuse;
                ViewModel.ContextModel.DestroyContext();
            }
        }

        // J15: the uncontained view's NormalObject builds the root layer, then the group around it,
        // each in one script named after the root kind.
        [Fact]
        public void CreatingANormalSendsTheRootScriptThenTheGroupScript()
        {
            PS.Document Document = Open();
            PS.ArtLayer Layer = Document.ArtLayers.Add();
            var Guid = ShortGuid.NewGuid();

            Assert.Same(Layer, CNormalRoot.GenerateRootLayer(ERootType.PathOpen, EEditMode.Normal, Guid));
            Assert.Same(Layer, CNormalGroup.Generate(ERootType.PathOpen, EEditMode.Normal, 80, "overlay", Guid, "PathOpen", true));

            string[] Sent = Scripts;
            Assert.Equal(new[] { "DoJavaScript", "DoJavaScript" }, PS.Application.Calls.Select(C => C.Kind));
            Assert.StartsWith("activeDocument.suspendHistory(\"Convert PathOpen\",\"", Sent[0]);
            Assert.Contains("AddSolidColorLayer(128, 128, 128);", Case(Sent[0], "PathOpen"));
            Assert.Contains("activeDocument.activeLayer.name = 'rootType=[PathOpen]; gUID=[" + (string)Guid + "]; editMode=[Normal]; '", Sent[0]);
            Assert.DoesNotContain("\n", Sent[0]);

            Assert.StartsWith("activeDocument.suspendHistory(\"New normal (from PathOpen)\",\"", Sent[1]);
            Assert.Contains("GroupSelected('PathOpen', 80, 'overlay');", Sent[1]);
            Assert.Contains("Duplicate(4 + '" + (string)Guid + "', 2);", Sent[1]);
            Assert.Contains("pathItem.strokePath(ToolType.BRUSH, false);", Case(Sent[1], "PathOpen"));
            Assert.Contains("if ('Normal' == 'Normal' && true)", Sent[1]);
        }

        // J15: a sculpt-mode group stays open without direction layers, and a brush root is emptied
        // only when the original layer is not kept.
        [Fact]
        public void GroupScriptFollowsTheEditModeAndTheKeepOriginalSetting()
        {
            Open();
            WithSettings(() => CNormalGroup.Generate(ERootType.Brush, EEditMode.Sculpt, 100, "normal", ShortGuid.NewGuid(), "Brush", true), "SaveOriginalLayer", false);
            Assert.Contains("if ('Sculpt' == 'Normal' && true)", Scripts[0]);
            Assert.Contains("if (true)", Case(Scripts[0], "Brush"));

            // The call-by-call builder shows and bakes a heightmap root's copy as the script does.
            PS.ArtLayer Root = Open().ArtLayers.Add();
            PS.Application.Calls.Clear();
            WithSettings(() => CNormalGroup.Generate2(ERootType.Heightmap, EEditMode.Sculpt, 100, 2, ShortGuid.NewGuid(), "Heightmap", false), "SaveOriginalLayer", true);
            Assert.Equal(new[] { "make", "duplicate", "set", "make" }, PS.Application.Calls.Select(C => C.Event));
            Assert.Equal(100, ((PS.LayerSet)Root.Parent).ArtLayers[1].Opacity);
        }

        // J16: the root layer's name carries the edit mode that Sculpt and Zip read, and a duplicate
        // takes a new GUID before its group is built.
        [Fact]
        public void EditModeAndGuidAreReadAndRewrittenInTheRootName()
        {
            PS.ArtLayer Root = Open().ArtLayers.Add();
            Root.Name = "rootType=[Text]; gUID=[g1]; editMode=[Zip]; ";
            Assert.Equal(new[] { "Zip", "g1" }, new[] { CNormalRoot.GetRootProperty((object)Root, "editMode"), CNormalRoot.GetRootProperty((object)Root, "gUID") });

            CNormalRoot.SetRootProperty(Root, "gUID", "g2");
            Assert.Equal("rootType=[Text]; gUID=[g2]; editMode=[Zip]; ", Root.Name);
            Assert.Equal("rootType=[Text]; gUID=[g2]; editMode=[Normal]; ", CNormalRoot.ChangeRootProperty(Root.Name, "editMode", "Normal"));
        }

        // J22: the photograph options decide the pre-process, dilation and tiling steps of the root
        // script, and no edge bevel also reaches the edge brush step.
        [Fact]
        public void PhotographAndNoBevelOptionsReachTheRootScript()
        {
            Open();
            WithSettings(() =>
            {
                CNormalRoot.GenerateRootLayer(ERootType.Photograph, EEditMode.Normal, ShortGuid.NewGuid());
                CNormalRoot.GenerateRootLayer(ERootType.EdgeBrush, EEditMode.Normal, ShortGuid.NewGuid());
                CNormalRoot.GenerateRootLayer(ERootType.EdgeSelection, EEditMode.Normal, ShortGuid.NewGuid());
            }, "ShowBWDialog", false, "NoEdgeBevel", true, "IsTileable", false, "Dilation", 24);
            WithSettings(() => CNormalRoot.GenerateRootLayer2(ERootType.Photograph, EEditMode.Normal, ShortGuid.NewGuid()), "NoEdgeBevel", false, "IsTileable", true, "Dilation", 24);

            string Photograph = Case(Scripts[0], "Photograph");
            Assert.Equal(new[] { "false", "true", "false" }, Regex.Matches(Photograph, @"if \((\w+)\)").Cast<Match>().Select(M => M.Groups[1].Value));
            Assert.Contains("var radius = 24;", Photograph);
            Assert.Contains("if (true)", Case(Scripts[1], "EdgeBrush"));
            // An edge selection on the background removes the layer it first captured.
            Assert.Contains("activeDocument.activeLayer.isBackgroundLayer = false;", Case(Scripts[2], "EdgeSelection"));
            Assert.EndsWith("tileLayer(24);\");", Scripts[3]);
            Assert.All(Scripts, S => Assert.Empty(Undeclared(S)));
        }
    }
}
