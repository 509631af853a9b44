/*
 * Loads the settings XML that sits beside the test assembly through CnDoSettings.LoadSettings. It
 * then checks the static values that loading fills: data folder, defines, light presets and
 * camera. The second test writes an altered copy of the file and copies the matching .xsd beside
 * it under the same base name. That shows LoadSettings returns false for a file that breaks the
 * schema rather than throwing.
 */
using System;
using System.IO;
using nDo.Data;
using Xunit;

namespace Tests
{
    public class PreviewerSettingsTests
    {
        /// <summary>
        /// Shared with PreviewerViewModelTests, which loads the same file before building its view
        /// model.
        /// </summary>
        public static readonly string SettingsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Settings", "nDoApplication.xml");

        [Fact]
        public void ShippedSettingsGiveDataFolderDefinesLightPresetsAndCamera()
        {
            Assert.True(CnDoSettings.LoadSettings(SettingsFile));
            Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data"), CnDoSettings.DataReadPath);
            Assert.Equal(new[] { "PARALLAX_MAPPING" }, CnDoSettings.Defines);

            Assert.Equal(new[] { "Studio", "Top", "Grazing" }, CnDoSettings.LightPresets.ConvertAll(Preset => Preset.m_Name));
            Assert.Equal(2, CnDoSettings.LightPresets[0].m_Lights.Count);
            LightData Light = CnDoSettings.LightPresets[0].m_Lights[1];
            // Offset and Radius are expected as multiples of 6.3, while Color and Intensity are
            // expected unscaled.
            Assert.Equal(new[] { -1 * 6.3f, 0.5f * 6.3f, -1 * 6.3f }, Light.Offset);
            Assert.Equal(3 * 6.3f, Light.Radius);
            Assert.Equal(new[] { 0.4f, 0.45f, 0.5f }, Light.Color);
            Assert.Equal(0.5f, Light.Intensity);

            Assert.Equal(20f, CnDoSettings.CameraData.m_RotationX);
            Assert.Equal(-30f, CnDoSettings.CameraData.m_RotationY);
            Assert.Equal(50f, CnDoSettings.CameraData.m_Zoom);
        }

        [Fact]
        public void SettingsThatBreakTheSchemaAreRefused()
        {
            using (var Folder = new TestFolder())
            {
                string File = Path.Combine(Folder.Path, "nDoApplication.xml");
                System.IO.File.Copy(Path.ChangeExtension(SettingsFile, ".xsd"), Path.ChangeExtension(File, ".xsd"));
                // Replacing a numeric Radius with text breaks the schema, so LoadSettings must
                // report failure.
                System.IO.File.WriteAllText(File, System.IO.File.ReadAllText(SettingsFile).Replace("<Radius>2</Radius>", "<Radius>wide</Radius>"));
                Assert.False(CnDoSettings.LoadSettings(File));
            }
        }
    }
}
