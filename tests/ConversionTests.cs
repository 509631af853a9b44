/*
 * The convert menu objects and the ambient occlusion object are checked against what they send to
 * Photoshop. PS.Application records every host call in Calls, and Reset clears it. Each test
 * resets, opens a 512 by 512 document, triggers the code, then reads the recorded calls or the
 * Scripts text. OcclusionGroup builds the layer group that the occlusion script would leave, so
 * AmbientOcclusionObject can read its settings back from real layer properties and effects.
 */
using System.Linq;
using EllaLor;
using nDo.AmbientOcclusion;
using Xunit;
using PS = Photoshop;

namespace Tests
{
    public class ConversionTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so this check runs before every one.
        /// </summary>
        public ConversionTests()
        {
            // The program connects before it converts; the scripts take the version from that connection.
            Assert.NotNull(EvvezoPSWrapper.App);
        }

        private static PS.Document Open()
        {
            return new PS.Application().Documents.Add(512, 512, 72, "Normal map");
        }

        private static string[] Scripts
        {
            // Only DoJavaScript calls are kept, so an index into Scripts can differ from the same
            // call's index in Calls. For example, the contour ExecuteAction at Calls[0] is
            // skipped.
            get { return PS.Application.Calls.Where(C => C.Kind == "DoJavaScript").Select(C => C.Script).ToArray(); }
        }

        /// <summary>
        /// The group the occlusion script leaves: ao0 to ao3 named with the GUID, at 60% multiply;
        /// with a shadow, ao0 carries the drop shadow the script gave it.
        /// </summary>
        private static PS.LayerSet OcclusionGroup(PS.Document Document, bool WithShadow)
        {
            var App = new PS.Application();
            PS.LayerSet Group = Document.LayerSets.Add();
            Group.Name = "Ambient Occlusion";
            Group.Opacity = 60;
            Group.BlendMode = (int)EPsBlendMode.Multiply;
            // The loop names the layers ao3g1 down to ao0g1, using "g1" as the GUID suffix.
            for (int i = 3; i >= 0; i--)
            {
                Group.ArtLayers.Add().Name = "ao" + i + "g1";
            }
            // Without a shadow, ao0g1 carries no layerEffects, which is the case
            // OcclusionGroupWhoseShadowCannotBeReadIsLeftAlone needs.
            if (WithShadow)
            {
                var Curve = new PS.ActionDescriptor();
                Curve.PutString(App.StringIDToTypeID("name"), "Gaussian");
                var Shadow = new PS.ActionDescriptor();
                // Distance 12 and blur 20 come back as 12.0 and 20.0 from Distance and Blur.
                Shadow.PutUnitDouble(App.StringIDToTypeID("distance"), App.StringIDToTypeID("pixelsUnit"), 12);
                Shadow.PutUnitDouble(App.StringIDToTypeID("blur"), App.StringIDToTypeID("pixelsUnit"), 20);
                Shadow.PutObject(App.StringIDToTypeID("transferSpec"), App.StringIDToTypeID("shapeCurveType"), Curve);
                var Effects = new PS.ActionDescriptor();
                Effects.PutObject(App.StringIDToTypeID("dropShadow"), App.StringIDToTypeID("dropShadow"), Shadow);
                Group.Layers.Single(L => L.Name == "ao0g1").Descriptor.PutObject(App.StringIDToTypeID("layerEffects"), App.StringIDToTypeID("layerEffects"), Effects);
            }
            return Group;
        }

        [Fact]
        public void ConvertMenuSendsHeightPhotoNormalHeightAndDiffuseScripts()
        {
            PS.Application.Reset();
            Open();
            nDo.Normal.CNormalCommon.SetDefaultContourFile();
            new nDo.Height.HeightObject();
            new nDo.Height.HeightObject(false, true);
            new nDo.Diffuse.DiffuseObject();

            // SetDefaultContourFile sends an ExecuteAction "set" rather than a script, so it is
            // read from Calls and not from Scripts.
            PS.HostCall Contour = PS.Application.Calls[0];
            Assert.Equal(new object[] { "ExecuteAction", "set" }, new object[] { Contour.Kind, Contour.Event });
            Assert.EndsWith("\\Contours\\standard.shc", (string)Contour.Descriptor["to"]);
            // One script per object, in construction order: height, photo-normal to height, then
            // diffuse.
            Assert.Equal(3, Scripts.Length);
            Assert.Contains("NewDocument(heightMapDocumentName, normalDocument.width, normalDocument.height, 'backgroundColor', 8);", Scripts[0]);
            // The new height map takes the highest number of those open, read past a file extension.
            Assert.Contains("heightNameExtension = Math.max(heightNameExtension, parseInt(docName.substring(docName.lastIndexOf(' ')), 10) || 0);", Scripts[0]);
            Assert.StartsWith("activeDocument.suspendHistory(\"Photo-normal to height\",\"", Scripts[1]);
            Assert.Contains("heightFromPhotoNormal(250, false, true, false, false, true);", Scripts[1]);
            Assert.Contains("DuplicateToNewDocument('first', 'Diffuse map', true);", Scripts[2]);
            Assert.Contains("normalToCavity();", Scripts[2]);
        }

        [Fact]
        public void OcclusionViewChangesReRenderTheGroupFromItsSettings()
        {
            PS.Application.Reset();
            PS.LayerSet Group = OcclusionGroup(Open(), true);

            var Occlusion = new AmbientOcclusionObject((object)Group);
            Assert.Equal(new object[] { "Gaussian", 12.0, 20.0, 60.0, EPsBlendMode.Multiply },
                new object[] { Occlusion.Curve, Occlusion.Distance, Occlusion.Blur, Occlusion.Opacity, Occlusion.Blend });

            // Only distance and curve change; the blur of 20 read from the group is written back
            // unchanged.
            Occlusion.Distance = 30;
            Occlusion.Curve = "Half Round";
            Occlusion.Render();
            // Render sends exactly one script. It sets a shadow angle on each direction layer (90,
            // -90, 180 and 0 for ao0 to ao3) and then rewrites the drop shadow values.
            string Script = Scripts.Single();
            Assert.StartsWith("activeDocument.suspendHistory(\"Ambient occlusion tweak\",\"SetOcclusionShadow('ao0g1', 90); SetOcclusionShadow('ao1g1', -90); SetOcclusionShadow('ao2g1', 180); SetOcclusionShadow('ao3g1', 0); ", Script);
            Assert.Contains("stringIDToTypeID('distance'), stringIDToTypeID('pixelsUnit'), 30);", Script);
            Assert.Contains("stringIDToTypeID('blur'), stringIDToTypeID('pixelsUnit'), 20);", Script);
            Assert.Contains("m_Dsc6.putString(stringIDToTypeID('name'), 'Half Round');", Script);

            // Opacity and blend are checked on the group's own properties rather than in a script.
            Occlusion.Opacity = 40;
            Occlusion.Blend = EPsBlendMode.Overlay;
            Assert.Equal(new object[] { 40.0, (int)EPsBlendMode.Overlay }, new object[] { Group.Opacity, Group.BlendMode });
        }

        [Fact]
        public void OcclusionGroupScriptNamesTheDirectionLayersAndLeavesNoEmptyLayer()
        {
            PS.Application.Reset();
            PS.Document Document = Open();
            // Generate's return value is the document's active layer after the script runs.
            object Result = CAmbientOcclusionGroup.Generate("g1", "Ambient Occlusion");

            Assert.Same(Document.ActiveLayer, Result);
            string Script = Scripts.Single();
            Assert.StartsWith("activeDocument.suspendHistory(\"Generate AO base\",\"", Script);
            Assert.Contains(@"GenerateAOGroup(\'g1\', \'Ambient Occlusion\');", Script);
            Assert.Contains(@"var aoElementName = \'ao\' + i + _GUID;", Script);
            // Runs of spaces are collapsed first, so the check does not depend on how the script
            // is indented.
            Assert.Contains("normalMap.remove(); channelMixer.remove(); emptyLayer.remove();", OneSpaced(Script));
        }

        [Fact]
        public void OcclusionGroupWhoseShadowCannotBeReadIsLeftAlone()
        {
            PS.Application.Reset();
            PS.LayerSet Group = OcclusionGroup(Open(), false);

            // Without a readable shadow, the object keeps its own values: Linear, 8 and 16. Render
            // and the opacity change then record no call at all, and the group stays at 60.
            var Occlusion = new AmbientOcclusionObject((object)Group);
            Occlusion.Render();
            Occlusion.Opacity = 40;

            Assert.Empty(PS.Application.Calls);
            Assert.Equal(new object[] { "Linear", 8.0, 16.0, 60.0 }, new object[] { Occlusion.Curve, Occlusion.Distance, Occlusion.Blur, Group.Opacity });
        }

        private static string OneSpaced(string Script)
        {
            return System.Text.RegularExpressions.Regex.Replace(Script, " +", " ");
        }
    }
}
