/*
 * Owns one native CnDoContext and tracks its lifecycle in m_State (destroyed, created, loaded,
 * unloaded), forwarding camera, light, texture, shader and material calls to it while it is
 * loaded. A load starts by setting ContextFilename and calling LoadContextFromFile: the first call
 * creates the native context from CnDoSettings camera data and the window size. Each call then
 * parses a context XML into m_ContextData and hands its texture paths and material values to the
 * native context. Optional callbacks given to the constructor fire on create, load, unload and
 * destroy. Static helpers delete a cached context file together with the pscache texture maps it
 * names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.IO;

using EllaLor;

using ndobridge;

namespace nDo.Data
{
    //sent when a context is created
    public delegate void ContextCreate(CnDoContext Context);
    //sent when a context is loaded
    public delegate void ContextLoad(string ContextName, CnDoContext Context);
    //sent when a context is unloaded
    public delegate void ContextUnload();
    //sent when a context is destroyed
    public delegate void ContextDestroy();

    public class nDoContextModel
    {
        /// <summary>
        /// nDo Context Model; Stores all information about the current context and provides a single
        /// interface for updating all Surface and DVE parameters.
        /// </summary>
        public nDoContextModel(ContextCreate Created, ContextLoad Loaded, ContextUnload Unloaded, ContextDestroy Destroyed)
        {
            // Any of these callbacks may be null; each is checked before it is invoked.
            m_OnCreate = Created;
            m_OnDestroy = Destroyed;
            m_OnLoad = Loaded;
            m_OnUnloaded = Unloaded;
        }

        /// <summary>
        /// Parses the file into a separate CnDoContextData, not the model's own, then tries to
        /// delete each of its seven texture maps and finally the XML itself. Texture delete results
        /// are ignored, so the return value reflects only the parse and the XML delete. On a parse
        /// failure nothing is deleted and false is returned. CnDoPSCacheWatcher calls this for the
        /// oldest cached context.
        /// </summary>
        public static bool UnloadContextFromCache(string ContextFilename)
        {
            CnDoContextData Context = new CnDoContextData();
            if (Context.LoadContextFromFile(ContextFilename))
            {
                UnloadTextureMapFromCache(Context.m_DiffuseFile);
                UnloadTextureMapFromCache(Context.m_DiffuseNormalFile);
                UnloadTextureMapFromCache(Context.m_SpecularFile);
                UnloadTextureMapFromCache(Context.m_SpecularNormalFile);
                UnloadTextureMapFromCache(Context.m_GlossFile);
                UnloadTextureMapFromCache(Context.m_AOFile);
                UnloadTextureMapFromCache(Context.m_HeightFile);
                return UnloadContextFile(ContextFilename);
            }
            else
            {
                CNdoLogger.Error("Parsing of '" + ContextFilename + "' failed.");
                return false;
            }            
        }

        /// <summary>
        /// Logs and returns false on any of the listed exceptions. File.Delete does not throw for a
        /// file that is already gone, so that case returns true.
        /// </summary>
        private static bool UnloadContextFile(string ContextFilename)
        {
            try
            {
                System.IO.File.Delete(ContextFilename);
            }
            catch (System.ArgumentException e)
            {
                CNdoLogger.Error("UnloadContextFile: " + e.ToString());
                return false;
            }
            catch (System.IO.DirectoryNotFoundException e)
            {
                CNdoLogger.Error("UnloadContextFile: " + e.ToString());
                return false;
            }
            catch (System.NotSupportedException e)
            {
                CNdoLogger.Error("UnloadContextFile: " + e.ToString());
                return false;
            }
            catch (System.IO.PathTooLongException e)
            {
                CNdoLogger.Error("UnloadContextFile: " + e.ToString());
                return false;
            }
            catch (System.UnauthorizedAccessException e)
            {
                CNdoLogger.Error("UnloadContextFile: " + e.ToString());
                return false;
            }
            catch (System.IO.IOException e)
            {
                CNdoLogger.Error("UnloadContextFile: " + e.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Deletes a texture only if it passes three filters: the name has no "default_", the
        /// folder path contains data\pscache, and the name contains one of the cache suffixes. A
        /// skipped texture returns true; false means only that a delete threw. Example:
        /// "C:\App\Data\PSCache\Wall_N.tga" lowercases to folder "c:\app\data\pscache" and name
        /// "wall_n.tga", matches "_n.tga" at index 0 and is deleted.
        /// </summary>
        private static bool UnloadTextureMapFromCache(string TextureMap)
        {
            string DefaultMapPrefix = "default_";
            string[] CacheMapSuffixes = { "_n.tga", "_a.tga", "_d.tga" ,"_h.tga", "_s.tga", "_g.tga" };
            string LocalCacheAppendix = "data\\pscache";

            // Lowercasing makes the filters case-insensitive; the delete below still uses the path
            // as given.
            string TextureName      = System.IO.Path.GetFileName(TextureMap.ToLower());
            string TextureFolder    = System.IO.Path.GetDirectoryName(TextureMap.ToLower());

            if (TextureName.Contains(DefaultMapPrefix))
            {
                //Filter out default maps, they will be unloaded when we shut down 
                //the software and clear temp data.
                return true;
            }

            if (!TextureFolder.Replace(System.IO.Path.DirectorySeparatorChar, '\\').Contains(LocalCacheAppendix))
            {
                //Filter out any maps that are not in the PSCache folder.
                return true;
            }
            //Filter out all other textures. Since all textures that are placed in the 
            //cache are named appropriately we will simply check for the tail of the filename
            int Counter = 0;

            // Leaves Counter at the first matching suffix, or at CacheMapSuffixes.Length when the
            // name contains none of them.
            for (; Counter < CacheMapSuffixes.Length; Counter++)
            {
                if (TextureName.Contains(CacheMapSuffixes[Counter]))
                {
                    break;
                }
            }
            if (Counter == CacheMapSuffixes.Length)
            {
                //Filter out all other texture maps.
                return true;
            }
            try
            {
                System.IO.File.Delete(TextureMap);
            }
            catch (System.ArgumentException e)
            {
                CNdoLogger.Error("UnloadTextureMapFromCache: " + e.ToString());
                return false;
            }
            catch (System.IO.DirectoryNotFoundException e)
            {
                CNdoLogger.Error("UnloadTextureMapFromCache: " + e.ToString());
                return false;
            }
            catch (System.NotSupportedException e)
            {
                CNdoLogger.Error("UnloadTextureMapFromCache: " + e.ToString());
                return false;
            }
            catch (System.IO.PathTooLongException e)
            {
                CNdoLogger.Error("UnloadTextureMapFromCache: " + e.ToString());
                return false;
            }
            catch (System.UnauthorizedAccessException e)
            {
                CNdoLogger.Error("UnloadTextureMapFromCache: " + e.ToString());
                return false;
            }
            catch (System.IO.IOException e)
            {
                CNdoLogger.Error("UnloadTextureMapFromCache: " + e.ToString());
                return false;
            }
            return true;
        }


        /// <summary>
        /// Normalizes forward slashes and builds the schema path in the context file's folder.
        /// Example: "maps/ctx/a.xml" becomes "maps\ctx\a.xml", with schema
        /// "maps\ctx\nDoContextSchema.xsd". An empty ContextFilename returns false without touching
        /// the state.
        /// </summary>
        public bool LoadContextFromFile()
        {
            if (m_ContextFilename.Length > 0)
            {
                // The normalized name is stored back, so ContextFilename and WriteBackContextData
                // use the backslash form afterwards.
                m_ContextFilename = m_ContextFilename.Replace("/", "\\");
                string SchemaFile = m_ContextFilename.Substring(0, m_ContextFilename.LastIndexOf("\\")) + "\\" + m_SchemaFile;
                return LoadContextFromFile(m_ContextFilename, SchemaFile, WindowWidth, WindowHeight);
            }
            return false;
        }

        public void ReloadContext()
        {
            if (ContextIsLoaded())
            {
                m_Context.Reload();
            }        
        }

        /// <summary>
        /// The unload callback runs before the native Unload, so listeners still see a loaded
        /// context.
        /// </summary>
        public void UnloadContext()
        {
            if (ContextIsLoaded())
            {
                if (m_OnUnloaded != null)
                {
                    m_OnUnloaded();
                }
                m_Context.Unload();
                m_State = EContextState.CONTEXT_UNLOADED;
            }
        }

        /// <summary>
        /// From the loaded state this first goes through UnloadContext, so the unload callback
        /// fires before the destroy callback. From created or unloaded only the destroy step runs;
        /// from destroyed nothing happens.
        /// </summary>
        public void DestroyContext()
        {
            if (ContextIsLoaded())
            {
                UnloadContext();
            }
            if (ContextIsUnloaded())
            {
                if (m_OnDestroy != null)
                {
                    m_OnDestroy();
                }
                m_Context.Destroy();
                m_State = EContextState.CONTEXT_DESTROYED;
            }
        }

        public void Render()
        {
            if (ContextIsLoaded())
            {
                m_Context.Render();
            }
        }

        /// <summary>
        /// Skips saving when no file is set or when the file name equals nDoContext1.xml ignoring
        /// case, so "C:\x\NDOCONTEXT1.XML" is never overwritten.
        /// </summary>
        public void WriteBackContextData()
        {
            string FileName = System.IO.Path.GetFileName(m_ContextFilename);
            //Avoid storing context data if we just create default context file.
            if (m_ContextFilename.Length > 0 && 
                String.Compare(FileName, m_DefaultContextFilename, true) != 0)
            {
                ContextData.SaveContextToFile(m_ContextFilename);
            }
        }

        public void LoadCustomModel(string Filename)
        {
            if (ContextIsLoaded())
            {
                // Recording the model in the context data lets WriteBackContextData save it with
                // the context.
                m_ContextData.m_CustomModel = Filename;
                m_Context.LoadCustomModel("fbxloader", Filename);
            }
        }

        public void SetNextCustomModel()
        {
            if (ContextIsLoaded())
            {
                m_Context.SetNextCustomSurfaceModel();
            }
        }

        public void UnloadCustomModels()
        {
            if (ContextIsLoaded())
            {
                m_Context.UnloadCustomModels();
            }
        }

        public bool ContextIsLoaded()
        {
            return (m_State == EContextState.CONTEXT_LOADED);
        }

        /// <summary>
        /// A created context counts as unloaded so DestroyContext can destroy one that was created
        /// but never loaded successfully.
        /// </summary>
        public bool ContextIsUnloaded()
        {
            return (m_State == EContextState.CONTEXT_UNLOADED || m_State == EContextState.CONTEXT_CREATED);
        }

        public void EvaluateInitialViewMatrix()
        {
            if (ContextIsLoaded())
            {
                m_Context.EvaluateInitialViewMatrix();
            }        
        }

        #region Input
        /// <summary>
        /// Starts a camera drag only when the current mode equals the configured transform type.
        /// The window size is pushed first so the begin coordinates are measured against the
        /// current view; returns true when the drag has started.
        /// </summary>
        public bool TryStartCameraTransform(System.Windows.Size WindowSize, float MouseX, float MouseY)
        {
            if (!ContextIsLoaded())
            {
                return false;
            }
            if (m_Context.GetCameraTransformMode() == m_Context.GetCameraTransformType())
            {
                UpdateCameraWindow(WindowSize);
                m_Context.UpdateCameraBegin(MouseX, MouseY);
                return true;
            }
            return false;
        }

        public void StopCameraTransform()
        {
            if (ContextIsLoaded())
            {
                m_Context.UpdateCameraEnd();
            }
        }

        public void UpdateCameraWindow(System.Windows.Size WindowSize)
        {
            if (ContextIsLoaded())
            {
                m_Context.UpdateCameraWindow((int)WindowSize.Width, (int)WindowSize.Height);
            }
        }

        public void UpdateCameraZoom(float Delta)
        {
            if (ContextIsLoaded())
            {
                m_Context.UpdateCameraZoom(Delta);
            }
        }

        public void UpdateCameraTransform(float MouseX, float MouseY)
        {
            if (ContextIsLoaded())
            {
                m_Context.UpdateCameraRotation(MouseX, MouseY, 60.0f);
            }   
        }

        public void UpdateLightTransform(float MouseX, float MouseY)
        {
            if (ContextIsLoaded())
            {
                m_Context.UpdateLightsTransform(MouseX, MouseY);
            }
        }
        public void UpdateLightZoom(float Delta)
        {
            if (ContextIsLoaded())
            {
                m_Context.UpdateLightsZoom(Delta);
            }
        }

        public void StopLightTransform()
        {
            if (ContextIsLoaded())
            {
                m_Context.UpdateLightsEnd(true);
            }
        }

        /// <summary>
        /// Starts a light drag only in light position mode, pushing the window size before the
        /// begin point; returns true when started.
        /// </summary>
        public bool TryStartLightTransform(System.Windows.Size WindowSize, float MouseX, float MouseY)
        {
            if (!ContextIsLoaded())
            {
                return false;
            }
            if (m_Context.GetLightTransformMode() == EH_LIGHT_TRANSFORMATION_MODE.EH_LTM_LIGHTPOSITION)
            {
                m_Context.UpdateLightsWindow((int)WindowSize.Width, (int)WindowSize.Height);
                m_Context.UpdateLightsBegin(MouseX, MouseY);
                return true;
            }
            return false;
        }

        #endregion

        #region Shading/Rendering

        public void SetLightDebugPrimitives(bool Status)
        {
            if (ContextIsLoaded())
            {
                m_Context.SetDebugPrimitives(Status);
            }
        }

        /// <summary>
        /// Creates the native context once, when m_Context is still null, using the debug effect,
        /// the stored camera rotations, the log path and the given window size. Each call then
        /// parses Filename and loads its textures, effect and custom model. Outcomes: parse failure
        /// returns false with the state unchanged, native load failure sets the state to unloaded,
        /// success sets it to loaded and fires the load callback.
        /// </summary>
        private bool LoadContextFromFile(string Filename, string SchemaFile, int WindowWidth, int WindowHeight)
        {
            if (m_Context == null)
            {
                m_Context = new CnDoContext();
                if (m_Context.Create(  CnDoSettings.DataWritePath + "\\effects\\debug.fx",0,0,0,
                                                0,0,-1,
                                                CnDoSettings.CameraData.m_RotationX, CnDoSettings.CameraData.m_RotationY, CnDoSettings.CameraData.m_RotationZ,
                                        CnDoSettings.CameraData.m_TargetRotationX, CnDoSettings.CameraData.m_TargetRotationY, CnDoSettings.CameraData.m_TargetRotationZ,
                                        EllaLor.CEHWindowUtils.GetAssemblyExePath(), CnDoSettings.DataReadPath + "\\FBX", CNDOApp.GetLogPath(), WindowWidth, WindowHeight, 50.0f))
                {
                    // The state is set before the create callback, so handlers see
                    // ContextIsUnloaded as true.
                    m_State = EContextState.CONTEXT_CREATED;
                    if (m_OnCreate != null)
                    {
         
                        m_OnCreate(m_Context);
                    }
                }
                else
                {
                    CNdoLogger.Error("First time initialization of context failed.");
                }
            }
            // A new data object replaces the old one before parsing, so ContextData refers to it
            // even when parsing fails.
            m_ContextData = new CnDoContextData();
            if (m_ContextData.LoadContextFromFile(Filename))
            {
                if ( m_Context.Load(
                    m_ContextData.m_DiffuseFile, 
                    m_ContextData.m_DiffuseNormalFile, 
                    m_ContextData.m_SpecularFile,
                    m_ContextData.m_SpecularNormalFile,
                    m_ContextData.m_GlossFile,
                    m_ContextData.m_AOFile, 
                    m_ContextData.m_HeightFile, 
                    m_ContextData.m_EffectFile,
                    m_ContextData.m_CustomModel)
                    )                
                {
                    // Material values are applied only after the native Load succeeds, from the
                    // file just parsed.
                    m_Context.SetMaterialParameters(
                        m_ContextData.m_MaterialData.m_Specular, 
                        m_ContextData.m_MaterialData.m_Gloss,
                        m_ContextData.m_MaterialData.m_UvTiling, 
                        m_ContextData.m_MaterialData.m_AOIntensity,
                        m_ContextData.m_MaterialData.m_SpecularAOIntensity,
                        m_ContextData.m_MaterialData.m_DiffuseIntensity,
                        m_ContextData.m_MaterialData.m_HeightMapScale);

                    CNdoLogger.Info("Loaded context '" + Filename + "'.");
                    // Set before the load callback so handlers can already use the guarded
                    // methods.
                    m_State = EContextState.CONTEXT_LOADED;
                    if (m_OnLoad != null)
                    {
                        m_OnLoad(Filename, m_Context);
                    }
                    return true;
                }
                else
                {
                    CNdoLogger.Error("Failed to load context '" + Filename + "'");
                }
            }
            else
            {
                // On a parse failure this returns false and leaves m_State untouched.
                CNdoLogger.Error("Parsing of '" + Filename + "' failed.");
                return false;
            }
            // Reached only when parsing worked but the native Load failed.
            m_State = EContextState.CONTEXT_UNLOADED;
            return false;
        }

        /// <summary>
        /// Ids outside the preset list, or calls while not loaded, do nothing. Otherwise every
        /// current light is cleared and the preset's lights are added in list order, then the light
        /// transform is reset and an update forced. Example: with 3 presets, id 3 is ignored and
        /// the old lights stay.
        /// </summary>
        private void SetLightPreset(int PresetId)
        {
            if (!ContextIsLoaded())
            {
                return;
            }
            if (PresetId >= 0 && PresetId < CnDoSettings.LightPresets.Count)
            {
                m_Context.GetLightContext().Clear();
                LightPresetData Preset = CnDoSettings.LightPresets[PresetId];
                for (int i = 0; i < Preset.m_Lights.Count; i++)
                {
                    LightData Light = Preset.m_Lights[i];
                    m_Context.GetLightContext().AddLight(   Light.Offset[0], Light.Offset[1], Light.Offset[2],
                                                            Light.Color[0], Light.Color[1], Light.Color[2], 
                                                            Light.Radius, Light.Intensity);
                }
                m_Context.GetLightContext().ResetLightTransform();
                m_Context.GetLightContext().ForceUpdate();
            }
        }

        /// <summary>
        /// Types without a case here do nothing.
        /// </summary>
        public void ReloadTextureMap(ETextureMapType Type)
        {
            if (!ContextIsLoaded())
            {
                return;
            }
            switch (Type)
            {
                case ETextureMapType.DIFFUSE_NORMAL:
                    m_Context.ReloadDiffuseNormalMap();                    
                    break;
                case ETextureMapType.AMBIENTOCCLUSION:
                    m_Context.ReloadAmbientOcclusionMap();
                    break;
                case ETextureMapType.DIFFUSE:
                    m_Context.ReloadDiffuseMap();
                    break;
                case ETextureMapType.HEIGHT:
                    m_Context.ReloadHeightMap();
                    break;
                case ETextureMapType.SPECULAR:
                    m_Context.ReloadSpecularMap();
                    break;
                case ETextureMapType.GLOSS:
                    m_Context.ReloadGlossMap();
                    break;

            }        
        }
        public void ReloadShaders()
        {
            if (ContextIsLoaded())
            {
                m_Context.ReloadShaders();
            }        
        }
        /// <summary>
        /// Rebuilds the define list from CnDoSettings.Defines and reloads the shaders once for the
        /// whole set.
        /// </summary>
        public void ResetShaderDefines(List<string> ShaderDefines)
        {
            if (ContextIsLoaded())
            {
                m_Context.RemoveAllShaderDefines();
                for (int i = 0; i < CnDoSettings.Defines.Count; i++)
                {
                    m_Context.AddShaderDefine(CnDoSettings.Defines[i]);
                }
                m_Context.ReloadShaders();
            }        
        }
        /// <summary>
        /// Each single add or remove triggers a full shader reload.
        /// </summary>
        public void RemoveShaderDefine(string Define)
        {
            if (ContextIsLoaded())
            {
                m_Context.RemoveShaderDefine(Define);
                m_Context.ReloadShaders();
            }        
        }
        public void AddShaderDefine(string Define)
        {
            if (ContextIsLoaded())
            {
                m_Context.AddShaderDefine(Define);
                m_Context.ReloadShaders();
            } 
        }

        #endregion

        #region Properties

        public EH_CAMERA_TRANSFORMATION_MODE CameraTransformType
        {
            get
            {
                return m_Context.GetCameraTransformType();
            }
            set
            {
                m_Context.SetCameraTransformType(value);
            }
        }
        public EH_CAMERA_TRANSFORMATION_MODE CameraTransformMode
        {
            get
            {
                return m_Context.GetCameraTransformMode();
            }
            set
            {
                if (ContextIsLoaded())
                {
                    m_Context.SetCameraTransformMode(value);
                }
            }
        }
        public EH_LIGHT_TRANSFORMATION_MODE LightTransformMode
        {
            get
            {
                return m_Context.GetLightTransformMode();
            }
            set
            {
                if (ContextIsLoaded())
                {
                    m_Context.SetLightTransformMode(value);
                }
            }
        }

        /// <summary>
        /// Reads NGT_NONE and ignores writes while no context is loaded.
        /// </summary>
        public NDOGeometryTypes SurfaceMesh
        {
            get
            {
                if (ContextIsLoaded())
                {
                    return m_Context.GetSurfaceMesh();
                }
                return NDOGeometryTypes.NGT_NONE;
            }
            set
            {
                if (ContextIsLoaded())
                {
                    m_Context.SetSurfaceMesh(value);
                }
            }
        }

        public int WindowWidth
        {
            get
            {
                return m_WindowWidth;
            }
            set
            {
                m_WindowWidth = value;
            }
        }
        public int WindowHeight
        {
            get
            {
                return m_WindowHeight;
            }
            set
            {
                m_WindowHeight = value;
            }
        }
        public string ContextFilename
        {
            get
            {
                return m_ContextFilename;
            }
            set
            {
                m_ContextFilename = value;
            }
        }
        public CnDoContextData ContextData
        {
            get { return m_ContextData; }
            private set { }
        }

        public EContextState State
        {
            get { return m_State; }
            private set { }
        }
        /// <summary>
        /// The id is stored even when SetLightPreset ignores it, so the getter returns the last
        /// value set, not the applied preset.
        /// </summary>
        public int LightPresetsId
        {
            get
            {
                return m_LightPresetsId;
            }
            set
            {
                m_LightPresetsId = value;
                SetLightPreset(m_LightPresetsId);
            }
        }

        /// <summary>
        /// This and the following material properties read 0 before the native context exists; once
        /// it exists they read and write it in any state.
        /// </summary>
        public float HeightMapScale
        {
            get
            {
                if (m_Context == null)
                {
                    return 0;
                }
                return m_Context.GetHeightMapScale();
            }
            set
            {
                m_Context.SetHeightMapScale(value);
            }
        }

        public float SpecularFactor
        {
            get
            {
                if (m_Context == null)
                {
                    return 0;
                }
                return m_Context.GetSpecularFactor();
            }
            set
            {
                m_Context.SetSpecularFactor(value);
            }
        }
        public float GlossFactor
        {
            get
            {
                if (m_Context == null)
                {
                    return 0;
                }
                return m_Context.GetGlossFactor();
            }
            set
            {
                m_Context.SetGlossFactor(value);
            }
        }
        public float UVTiling
        {
            get
            {
                if (m_Context == null)
                {
                    return 0;
                }
                return m_Context.GetUVTiling();
            }
            set
            {
                m_Context.SetUVTiling(value);
            }
        }
        public float DiffuseIntensity
        {
            get
            {
                if (m_Context == null)
                {
                    return 0;
                }
                return m_Context.GetDiffuseIntensity();
            }
            set
            {
                m_Context.SetDiffuseIntensity(value);
            }
        }
        public float SpecularAOIntensity
        {
            get
            {
                if (m_Context == null)
                {
                    return 0;
                }
                return m_Context.GetSpecularAOIntensity();
            }
            set
            {
                m_Context.SetSpecularAOIntensity(value);
            }
        }
        public float AOIntensity
        {
            get
            {
                if (m_Context == null)
                {
                    return 0;
                }
                return m_Context.GetAOIntensity();
            }
            set
            {
                m_Context.SetAOIntensity(value);
            }
        }

        #endregion

        #region Member Variables

        private ContextCreate m_OnCreate;
        private ContextLoad m_OnLoad;
        private ContextUnload m_OnUnloaded;
        private ContextDestroy m_OnDestroy;

        /// <summary>
        /// Joined with the context file's folder in the public LoadContextFromFile.
        /// </summary>
        private const string m_SchemaFile = "nDoContextSchema.xsd";
        /// <summary>
        /// WriteBackContextData never saves over a context with this name.
        /// </summary>
        private static string m_DefaultContextFilename = "nDoContext1.xml";
        private string m_ContextFilename = "";
        /// <summary>
        /// Starts at 1 and is passed to the native Create only on the first load.
        /// </summary>
        private int m_WindowWidth = 1;
        private int m_WindowHeight = 1;
        private CnDoContext m_Context;
        /// <summary>
        /// Starts destroyed; the first successful native Create moves it to created.
        /// </summary>
        private EContextState m_State = EContextState.CONTEXT_DESTROYED;
        private CnDoContextData m_ContextData;
        private int m_LightPresetsId;

        #endregion
    }
}
