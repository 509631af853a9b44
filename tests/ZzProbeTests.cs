using System;
using EllaLor;
using Xunit;
using Xunit.Abstractions;
using PS = Photoshop;

namespace Tests
{
    public class ZzProbeTests
    {
        private readonly ITestOutputHelper m_Out;
        public ZzProbeTests(ITestOutputHelper Out) { m_Out = Out; Assert.NotNull(EvvezoPSWrapper.App); }

        private void Try(string Name, Action A)
        {
            try { A(); m_Out.WriteLine(Name + ": OK"); }
            catch (Exception E) { m_Out.WriteLine(Name + ": " + E.GetType().Name + " " + E.Message.Split('\n')[0]); }
        }

        [Fact]
        public void Probe()
        {
            PS.Application.Reset();
            new PS.Application().Documents.Add(512, 512, 72, "Doc");
            Try("Diffuse", () => new nDo.Diffuse.DiffuseObject());
            Try("HeightPhoto", () => new nDo.Height.HeightObject(false, true));
            Try("HeightNormal", () => new nDo.Height.HeightObject());
            Try("HeightCalc", () => new nDo.Height.HeightObject("Normal", true, false, true, "Gaussian"));
            Try("Cavity", () => new nDo.Cavity.CavityObject());
            Try("AOGroup", () => nDo.AmbientOcclusion.CAmbientOcclusionGroup.Generate(nDo.ShortGuid.NewGuid(), "AO"));
            Try("AOScaler", () => nDo.AmbientOcclusion.CAmbientOcclusionScaler.CreateScaler());
            Try("AOObjLayer", () => new nDo.AmbientOcclusion.AmbientOcclusionObject((object)new PS.Application().ActiveDocument.ActiveLayer).Render());
            Try("AOObjTrue", () => new nDo.AmbientOcclusion.AmbientOcclusionObject(true));
            Try("Settings", () => { var s = nDo.Properties.Settings.Default.FlipX; });
            Try("NormalToNDO", () => PhotoshopCustomFunctions.NormalToNDO());
            Try("Overlay", () => PhotoshopCustomFunctions.OverlayNormal());
            Try("Adjust", () => nDo.AdjustmentLayers.MakeChannelMixer("x", 1, 2, 3));
            foreach (var C in PS.Application.Calls) m_Out.WriteLine(C.Kind + " " + C.Event + " " + (C.Script ?? "").Length);
        }
    }
}
