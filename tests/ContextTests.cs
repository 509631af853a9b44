/*
 * Context files and the context model are exercised against the shared settings file. A context
 * written by SaveContext is read back field by field through CnDoContextData. An nDoContextModel
 * built by NewModel records each lifecycle callback in a list, so a test can check which steps ran
 * and in what order, both for the shipped default context and for one whose maps were never
 * written. The last two tests work on real folders: cached maps deleted on unload, and the cache
 * watcher trimming old contexts while keeping the default one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using nDo.Data;
using ndobridge;
using Xunit;

namespace Tests
{
    public class ContextTests
    {
        /// <summary>
        /// Settings are loaded before the model is built because the tests later read CnDoSettings
        /// paths. Each of the four callbacks appends one word to Events. The load callback keeps
        /// only the file name, so an assertion can compare "loaded nDoContext1.xml" without the
        /// folder.
        /// </summary>
        private static nDoContextModel NewModel(List<string> Events)
        {
            Assert.True(CnDoSettings.LoadSettings(PreviewerSettingsTests.SettingsFile));
            return new nDoContextModel(Context => Events.Add("created"), (Name, Context) => Events.Add("loaded " + Path.GetFileName(Name)), () => Events.Add("unloaded"), () => Events.Add("destroyed"));
        }

        /// <summary>
        /// Only the context XML is written here; the map, effect and mesh files it names are not
        /// created. ContextNamingAMissingMapEndsUnloaded depends on that, and the cache test
        /// creates the maps itself. The file path is returned so a call can be nested inside the
        /// next one.
        /// </summary>
        private static string SaveContext(string File, string MapFolder, string Suffix)
        {
            var Data = new CnDoContextData();
            Data.m_DiffuseFile = Path.Combine(MapFolder, "ctx_D" + Suffix);
            Data.m_DiffuseNormalFile = Path.Combine(MapFolder, "ctx_N" + Suffix);
            Data.m_SpecularFile = Path.Combine(MapFolder, "ctx_S" + Suffix);
            Data.m_SpecularNormalFile = Path.Combine(MapFolder, "default_normal_N" + Suffix);
            Data.m_GlossFile = Path.Combine(MapFolder, "ctx_G" + Suffix);
            Data.m_AOFile = Path.Combine(MapFolder, "ctx_A" + Suffix);
            Data.m_HeightFile = Path.Combine(MapFolder, "ctx_X" + Suffix);
            Data.m_EffectFile = Path.Combine(MapFolder, "look.fx");
            Data.m_CustomModel = Path.Combine(MapFolder, "mesh.fbx");
            // Every material value is different, so a field loaded into the wrong slot fails the
            // ordered comparison. Gloss 64 and tiling 2 are ints, but the array at the check mixes
            // them with floats, so C# infers float[].
            Data.m_MaterialData = new MaterialData { m_Gloss = 64, m_Specular = 0.5f, m_UvTiling = 2, m_AOIntensity = 0.25f, m_SpecularAOIntensity = 0.75f, m_DiffuseIntensity = 0.6f, m_HeightMapScale = 0.3f };
            Data.SaveContextToFile(File);
            return File;
        }

        [Fact]
        public void SavedContextLoadsBackEveryPathAndMaterialValue()
        {
            using (var Folder = new TestFolder())
            {
                var Loaded = new CnDoContextData();
                Assert.True(Loaded.LoadContextFromFile(SaveContext(Path.Combine(Folder.Path, "ctx.xml"), Folder.Path, ".tga")));
                // Substring(Folder.Path.Length + 1) strips the folder and its separator, for
                // example "<folder>/ctx_D.tga" becomes "ctx_D.tga". A path that came back under
                // another folder would therefore fail too.
                Assert.Equal(new[] { "ctx_D.tga", "ctx_N.tga", "ctx_S.tga", "default_normal_N.tga", "ctx_G.tga", "ctx_A.tga", "ctx_X.tga", "look.fx", "mesh.fbx" },
                    Array.ConvertAll(new[] { Loaded.m_DiffuseFile, Loaded.m_DiffuseNormalFile, Loaded.m_SpecularFile, Loaded.m_SpecularNormalFile, Loaded.m_GlossFile, Loaded.m_AOFile, Loaded.m_HeightFile, Loaded.m_EffectFile, Loaded.m_CustomModel }, Name => Name.Substring(Folder.Path.Length + 1)));
                MaterialData Material = Loaded.m_MaterialData;
                Assert.Equal(new[] { 64, 0.5f, 2, 0.25f, 0.75f, 0.6f, 0.3f }, new[] { Material.m_Gloss, Material.m_Specular, Material.m_UvTiling, Material.m_AOIntensity, Material.m_SpecularAOIntensity, Material.m_DiffuseIntensity, Material.m_HeightMapScale });
            }
        }

        [Fact]
        public void DefaultContextLoadsIntoTheRendererAndIsDestroyedInOrder()
        {
            using (var Folder = new TestFolder())
            {
                var Events = new List<string>();
                nDoContextModel Model = NewModel(Events);
                // The default context shipped with the data, found under DataReadPath through a
                // backslash-joined path.
                Model.ContextFilename = CnDoSettings.DataReadPath + "\\context\\nDoContext1.xml";
                Assert.True(Model.LoadContextFromFile());
                Assert.Equal(EContextState.CONTEXT_LOADED, Model.State);
                Assert.Equal(new[] { "created", "loaded nDoContext1.xml" }, Events);
                // These are the material values the shipped default context carries, for example
                // gloss 512 and diffuse intensity 0.8.
                Assert.Equal(new[] { 512, 1, 1, 1, 1, 0.8f, 0.1f }, new[] { Model.GlossFactor, Model.SpecularFactor, Model.UVTiling, Model.AOIntensity, Model.SpecularAOIntensity, Model.DiffuseIntensity, Model.HeightMapScale });
                Assert.Contains("Loaded context", File.ReadAllText(CNDOApp.GetLogPath()));

                // These setters run only to exercise a loaded context before it is torn down; of
                // their effects, only SurfaceMesh is read back.
                Model.ResetShaderDefines(CnDoSettings.Defines);
                Model.AddShaderDefine("NORMAL_OFF");
                Model.LightPresetsId = 1;
                Model.SurfaceMesh = NDOGeometryTypes.GEOMETRY_SPHERE;
                Assert.Equal(NDOGeometryTypes.GEOMETRY_SPHERE, Model.SurfaceMesh);

                // Destroying runs the unload callback and then the destroy callback. It also
                // clears SurfaceMesh back to NGT_NONE, even though it was set to a sphere.
                Model.DestroyContext();
                Assert.Equal(new[] { "created", "loaded nDoContext1.xml", "unloaded", "destroyed" }, Events);
                Assert.Equal(EContextState.CONTEXT_DESTROYED, Model.State);
                Assert.Equal(NDOGeometryTypes.NGT_NONE, Model.SurfaceMesh);
            }
        }

        [Fact]
        public void ContextNamingAMissingMapEndsUnloaded()
        {
            using (var Folder = new TestFolder())
            {
                var Events = new List<string>();
                nDoContextModel Model = NewModel(Events);
                Model.ContextFilename = SaveContext(Path.Combine(Folder.Path, "ctx.xml"), Folder.Path, ".tga");
                // None of the named maps exist, so loading fails before the load callback. Only
                // "created" is recorded, and the state stays CONTEXT_UNLOADED.
                Assert.False(Model.LoadContextFromFile());
                Assert.Equal(EContextState.CONTEXT_UNLOADED, Model.State);
                Assert.Equal(new[] { "created" }, Events);
            }
        }

        [Fact]
        public void UnloadFromCacheDeletesOnlyTheCachedMapsAndTheContext()
        {
            using (var Folder = new TestFolder())
            {
                // The maps live under Data/pscache inside the test folder, and the context is
                // saved to a separate context folder.
                string Cache = Folder.Sub(Path.Combine("Data", "pscache"));
                string Context = SaveContext(Path.Combine(Folder.Sub("context"), "ctx.xml"), Cache, ".tga");
                // Each map the context names is created as an empty file, so the deletion can be
                // seen.
                foreach (string Name in new[] { "ctx_D", "ctx_N", "ctx_S", "default_normal_N", "ctx_G", "ctx_A", "ctx_X" })
                    File.WriteAllText(Path.Combine(Cache, Name + ".tga"), "");
                // A file with the same name as a cached map, but outside the cache, checks that
                // deletion follows the cache folder and not just the name.
                string Elsewhere = Path.Combine(Folder.Path, "ctx_N.tga");
                File.WriteAllText(Elsewhere, "");

                Assert.True(nDoContextModel.UnloadContextFromCache(Context));
                Assert.False(File.Exists(Context));
                // Only the height map and the default normal map survive; the other five maps go.
                // Ordinal sorting makes the comparison independent of the order GetFiles returns.
                Assert.Equal(new[] { "ctx_X.tga", "default_normal_N.tga" }, Array.ConvertAll(Directory.GetFiles(Cache), Path.GetFileName).OrderBy(Name => Name, StringComparer.Ordinal));
                Assert.True(File.Exists(Elsewhere));
            }
        }

        [Fact]
        public void CacheWatcherRemovesTheOldestContextButNeverTheDefault()
        {
            // The folder is created under the base directory because the settings below name
            // DataFolder relative to it.
            using (var Folder = new TestFolder(AppDomain.CurrentDomain.BaseDirectory))
            {
                string Settings = Path.Combine(Folder.Sub(Path.Combine("Data", "Settings")), "nDoApplication.xml");
                // The schema file is copied beside the new settings file with the same base name.
                File.Copy(Path.ChangeExtension(PreviewerSettingsTests.SettingsFile, ".xsd"), Path.ChangeExtension(Settings, ".xsd"));
                // For example, a folder named "t1" gives "t1/Data", so the copied settings point
                // every data path into this test folder.
                string DataFolder = Path.GetFileName(Folder.Path) + "/Data";
                File.WriteAllText(Settings, File.ReadAllText(PreviewerSettingsTests.SettingsFile).Replace("<DataFolder>Data</DataFolder>", "<DataFolder>" + DataFolder + "</DataFolder>"));
                Assert.True(CnDoSettings.LoadSettings(Settings));

                string ContextFolder = Folder.Sub(Path.Combine("Data", "context"));
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "context", "nDoContext1.xml"), Path.Combine(ContextFolder, "nDoContext1.xml"));
                // The default context is made a day old, older than any watched one, so only an
                // explicit exception can keep it.
                File.SetLastWriteTime(Path.Combine(ContextFolder, "nDoContext1.xml"), DateTime.Now.AddDays(-1));
                // With i running 3, 2, 1, watched3 ends up three hours old, watched2 two hours old
                // and watched1 one hour old. That makes watched3 the oldest non-default context.
                for (int i = 3; i > 0; i--)
                    File.SetLastWriteTime(SaveContext(Path.Combine(ContextFolder, "watched" + i + ".xml"), ContextFolder, ".none"), DateTime.Now.AddHours(-i));

                // The test expects three context files to remain after the watcher reacts.
                new CnDoPSCacheWatcher().Create(3);
                // Appending a byte changes watched1, which gives the watcher an event to react to.
                File.AppendAllText(Path.Combine(ContextFolder, "watched1.xml"), " ");
                // This polls every 100 ms, for at most 100 rounds (about 10 seconds), until
                // watched3 is gone. The assertion below then fails instead of hanging.
                for (int i = 0; i < 100 && File.Exists(Path.Combine(ContextFolder, "watched3.xml")); i++)
                    Thread.Sleep(100);
                // The default context survives even though it is the oldest file.
                Assert.Equal(new[] { "nDoContext1.xml", "watched1.xml", "watched2.xml" }, Directory.GetFiles(ContextFolder).Select(Path.GetFileName).OrderBy(Name => Name, StringComparer.Ordinal));
            }
        }
    }
}
