/*
 * Drives PreviewerViewModel through its properties and commands after loading the shipped settings
 * and a context file. It checks that values reach nDoContextModel and that each change raises
 * PropertyChanged exactly once, in order. It also checks that renders are requested through the
 * static m_ForceRenderDelegate. The last test runs EnumerateFileViewModel on a folder that does
 * not exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using nDo.Data;
using ndobridge;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The converters implement a WPF interface and do not load under Mono, so the values below are
    /// what their ConvertBack hands the view model: Specular (diffuse, specular, both AO) /100,
    /// Gloss x4 from 6 up, Height /1000, tiling unconverted.
    /// </summary>
    public class PreviewerViewModelTests
    {
        /// <summary>
        /// Subscribes to PropertyChanged only after the context has loaded, so loading adds nothing
        /// to Changes and the tests can assert the exact sequence of names.
        /// </summary>
        private static PreviewerViewModel LoadedModel(List<string> Changes)
        {
            Assert.True(CnDoSettings.LoadSettings(PreviewerSettingsTests.SettingsFile));
            var Model = new PreviewerViewModel();
            Model.ContextModel.ContextFilename = CnDoSettings.DataReadPath + "\\context\\nDoContext1.xml";
            Assert.True(Model.ContextModel.LoadContextFromFile());
            Model.PropertyChanged += (s, e) => Changes.Add(e.PropertyName);
            return Model;
        }

        [Fact]
        public void SliderValuesReachTheContextAndItsDataOnUnload()
        {
            using (new TestFolder())
            {
                var Changes = new List<string>();
                PreviewerViewModel Model = LoadedModel(Changes);
                Model.MaterialDiffuseIntensity = 40 / 100f;
                Model.MaterialSpecularFactor = 35 / 100f;
                Model.MaterialGlossFactor = 30 * 4f;
                Model.MaterialHeightMapScale = 25 / 1000f;
                Model.MaterialAOIntensity = 60 / 100f;
                Model.MaterialSpecularAOIntensity = 70 / 100f;
                Model.MaterialUVTiling = 2.5f;

                nDoContextModel Context = Model.ContextModel;
                // These are the values ConvertBack would pass: 40 /100 gives 0.4, 30 x4 gives 120,
                // 25 /1000 gives 0.025, and tiling 2.5 is unchanged.
                float[] Expected = { 0.4f, 0.35f, 120, 0.025f, 0.6f, 0.7f, 2.5f };
                Assert.Equal(Expected, new[] { Context.DiffuseIntensity, Context.SpecularFactor, Context.GlossFactor, Context.HeightMapScale, Context.AOIntensity, Context.SpecularAOIntensity, Context.UVTiling });
                Assert.Equal(new[] { "MaterialDiffuseIntensity", "MaterialSpecularFactor", "MaterialGlossFactor", "MaterialHeightMapScale", "MaterialAOIntensity", "MaterialSpecularAOIntensity", "MaterialUVTiling" }, Changes);

                // The material object is taken before UnloadContext so the same instance can be
                // checked afterwards, once unloading has written the context's values into it.
                MaterialData Material = Context.ContextData.m_MaterialData;
                Context.UnloadContext();
                Assert.Equal(Expected, new[] { Material.m_DiffuseIntensity, Material.m_Specular, Material.m_Gloss, Material.m_HeightMapScale, Material.m_AOIntensity, Material.m_SpecularAOIntensity, Material.m_UvTiling });
            }
        }

        [Fact]
        public void LightPresetAndMeshCommandsReachTheContextAndRequestARender()
        {
            using (new TestFolder())
            {
                var Changes = new List<string>();
                PreviewerViewModel Model = LoadedModel(Changes);
                int Renders = 0;
                // m_ForceRenderDelegate is static, so it is cleared in finally to keep later tests
                // from calling into this closure.
                PreviewerViewModel.m_ForceRenderDelegate = () => Renders++;
                try
                {
                    // The preset arrives as the string "2" and the mesh as its lowercase name, as
                    // command parameters would; each command requests one render, which gives the
                    // two counted below.
                    Model.ChangeLightPresetCmd.Execute("2");
                    Model.ChangeSurfaceModelCmd.Execute("geometry_plane");
                }
                finally
                {
                    PreviewerViewModel.m_ForceRenderDelegate = null;
                }
                Assert.Equal(2, Model.ContextModel.LightPresetsId);
                Assert.Equal(NDOGeometryTypes.GEOMETRY_PLANE, Model.ContextModel.SurfaceMesh);
                Assert.Equal(new[] { "LightPresetsId", "SurfaceMesh" }, Changes);
                Assert.Equal(2, Renders);
            }
        }

        [Fact]
        public void EnumerateCommandOnAMissingFolderLeavesTheListEmpty()
        {
            // The GUID in the name keeps the folder from existing.
            var Model = new EnumerateFileViewModel { Folder = Path.Combine(Path.GetTempPath(), "ehtest-missing-" + Guid.NewGuid()) };
            Model.EnumerateFilesCmd.Execute(null);
            // An empty list here means Files stays null, and Execute lets no exception escape.
            Assert.Null(Model.Files);
        }
    }
}
