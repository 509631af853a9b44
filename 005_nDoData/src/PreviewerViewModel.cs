using System;
using EllaLor;
using EllaLor.Rendering;
using ndobridge;

namespace nDo.Data
{
    /// <summary>
    /// Binds the material sliders, light preset and surface mesh to the context model. It also
    /// keeps the loaded context file in step with the open document and the previewer cache.
    /// </summary>
    public class PreviewerViewModel : ViewModelBase
    {
        /// <summary>
        /// Members start at 1, so the default value 0 is not a named state.
        /// </summary>
        public enum EContextSwitchState
        {
            CONTEXT_UNCHANGED = 1,
            CONTEXT_CHANGED,
            CONTEXT_CLOSE,
            CONTEXT_NEW,
        };

        public enum EMapSwitchState
        {
            MAP_UNCHANGED = 1,
            MAP_CHANGED,
        };

        nDoContextModel m_ContextModel;
        bool m_DrawLightPrimitives;

        /// <summary>
        /// Static, so one delegate is shared by every instance. It is only invoked when it is
        /// non-null.
        /// </summary>
        static public OnPreviewerForceRender m_ForceRenderDelegate;
        public delegate void OnPreviewerForceRender();

        RelayCommand m_ChangeLightPresetCmd;
        RelayCommand m_ChangeSurfaceModelCmd;

        public PreviewerViewModel()
        {
            m_ContextModel = new nDoContextModel(ContextCreated, ContextLoaded, ContextUnloaded, ContextDestroyed);
        }

        /// <summary>
        /// The setter is private and empty, so the model is fixed at construction.
        /// </summary>
        public nDoContextModel ContextModel
        {
            private set
            {
            }

            get
            {
                return m_ContextModel;
            }
        }

        /// <summary>
        /// Pushes the loaded material data through the property setters. Each setter writes into
        /// the context model and raises its change notification.
        /// </summary>
        public void UpdateBindings()
        {
            CnDoContextData ContextData = ContextModel.ContextData;

            // Update bindings for material variables.
            MaterialGlossFactor = ContextData.m_MaterialData.m_Gloss;
            MaterialSpecularFactor = ContextData.m_MaterialData.m_Specular;
            MaterialUVTiling = ContextData.m_MaterialData.m_UvTiling;
            MaterialDiffuseIntensity = ContextData.m_MaterialData.m_DiffuseIntensity;
            MaterialAOIntensity = ContextData.m_MaterialData.m_AOIntensity;
            MaterialSpecularAOIntensity = ContextData.m_MaterialData.m_SpecularAOIntensity;
            MaterialHeightMapScale = ContextData.m_MaterialData.m_HeightMapScale;
        }

        static private void ForceRender()
        {
            if (m_ForceRenderDelegate != null)
            {
                m_ForceRenderDelegate();
            }
        }

        /// <summary>
        /// Each call adds another Render handler. Render itself skips drawing until a context is
        /// loaded.
        /// </summary>
        private void ContextCreated(CnDoContext Context)
        {
            // Add the render call to the dispatchers call list.
            Dx9Device.m_CustomRender += this.Render;

            m_ContextModel.CameraTransformType = ndobridge.EH_CAMERA_TRANSFORMATION_MODE.CTM_DEFAULT;
        }

        /// <summary>
        /// Assigns the model's own value back, only so that the change notification for
        /// LightPresetsId fires.
        /// </summary>
        private void ContextLoaded(String ContextFilename, CnDoContext Context)
        {
            // Set the material control binding to the new Materialsetup.
            this.LightPresetsId = m_ContextModel.LightPresetsId;
        }

        /// <summary>
        /// Live slider values are copied into the context data before the write-back, so edits made
        /// since loading reach the file.
        /// </summary>
        private void ContextUnloaded()
        {
            m_ContextModel.ContextData.m_MaterialData.m_Gloss = m_ContextModel.GlossFactor;
            m_ContextModel.ContextData.m_MaterialData.m_AOIntensity = m_ContextModel.AOIntensity;
            m_ContextModel.ContextData.m_MaterialData.m_DiffuseIntensity = m_ContextModel.DiffuseIntensity;
            m_ContextModel.ContextData.m_MaterialData.m_Specular = m_ContextModel.SpecularFactor;
            m_ContextModel.ContextData.m_MaterialData.m_SpecularAOIntensity = m_ContextModel.SpecularAOIntensity;
            m_ContextModel.ContextData.m_MaterialData.m_HeightMapScale = m_ContextModel.HeightMapScale;
            m_ContextModel.ContextData.m_MaterialData.m_UvTiling = m_ContextModel.UVTiling;

            // Write back the data to file.
            m_ContextModel.WriteBackContextData();
        }

        private void ContextDestroyed()
        {
        }

        private void Render()
        {
            if (m_ContextModel.ContextIsLoaded())
            {
                m_ContextModel.Render();
            }
        }

        public int LightPresetsId
        {
            get
            {
                return m_ContextModel.LightPresetsId;
            }

            set
            {
                m_ContextModel.LightPresetsId = value;
                OnPropertyChanged("LightPresetsId");
            }
        }

        public ndobridge.NDOGeometryTypes SurfaceMesh
        {
            get
            {
                return m_ContextModel.SurfaceMesh;
            }

            set
            {
                m_ContextModel.SurfaceMesh = value;
                OnPropertyChanged("SurfaceMesh");
            }
        }

        /// <summary>
        /// This is the only flag stored locally. The other properties read straight from the
        /// context model.
        /// </summary>
        public bool DrawLightPrimitives
        {
            get
            {
                return m_DrawLightPrimitives;
            }

            set
            {
                m_DrawLightPrimitives = value;
                m_ContextModel.SetLightDebugPrimitives(m_DrawLightPrimitives);

                OnPropertyChanged("DrawLightPrimitives");
            }
        }

        public float MaterialHeightMapScale
        {
            get
            {
                return m_ContextModel.HeightMapScale;
            }

            set
            {
                m_ContextModel.HeightMapScale = value;
                OnPropertyChanged("MaterialHeightMapScale");
            }
        }

        public float MaterialSpecularFactor
        {
            get
            {
                return m_ContextModel.SpecularFactor;
            }

            set
            {
                m_ContextModel.SpecularFactor = value;
                OnPropertyChanged("MaterialSpecularFactor");
            }
        }
        public float MaterialGlossFactor
        {
            get
            {
                return m_ContextModel.GlossFactor;
            }

            set
            {
                m_ContextModel.GlossFactor = value;
                OnPropertyChanged("MaterialGlossFactor");
            }
        }

        public float MaterialAOIntensity
        {
            get
            {
                return m_ContextModel.AOIntensity;
            }

            set
            {
                m_ContextModel.AOIntensity = value;
                OnPropertyChanged("MaterialAOIntensity");
            }
        }

        public float MaterialSpecularAOIntensity
        {
            get
            {
                return m_ContextModel.SpecularAOIntensity;
            }

            set
            {
                m_ContextModel.SpecularAOIntensity = value;
                OnPropertyChanged("MaterialSpecularAOIntensity");
            }
        }

        public float MaterialDiffuseIntensity
        {
            get
            {
                return m_ContextModel.DiffuseIntensity;
            }

            set
            {
                m_ContextModel.DiffuseIntensity = value;
                OnPropertyChanged("MaterialDiffuseIntensity");
            }
        }

        public float MaterialUVTiling
        {
            get
            {
                return m_ContextModel.UVTiling;
            }

            set
            {
                m_ContextModel.UVTiling = value;
                OnPropertyChanged("MaterialUVTiling");
            }
        }

        public System.Windows.Input.ICommand ChangeLightPresetCmd 
        {
            get
            {
                if (m_ChangeLightPresetCmd == null)
                {
                    m_ChangeLightPresetCmd = new RelayCommand(this.ChangeLightPreset);
                }

                return m_ChangeLightPresetCmd;
            }
        }


        public System.Windows.Input.ICommand ChangeSurfaceModelCmd 
        {
            get
            {
                if (m_ChangeSurfaceModelCmd == null)
                {
                    m_ChangeSurfaceModelCmd = new RelayCommand(this.ChangeSurfaceModel);
                }

                return m_ChangeSurfaceModelCmd;
            }
        }

        /// <summary>
        /// The parameter must be a string holding an integer, such as "2". Other types throw
        /// InvalidCastException, and non-numeric text throws FormatException. A null string
        /// converts to 0.
        /// </summary>
        public void ChangeLightPreset(Object parameter)
        {
            // Transform that string into an int.
            LightPresetsId = System.Convert.ToInt32((String)parameter);

            ForceRender();
        }

        /// <summary>
        /// Matches the enum member name ignoring case. An unknown name throws ArgumentException.
        /// </summary>
        public void ChangeSurfaceModel(Object parameter)
        {
            // Transform that string into a geometry type.
            SurfaceMesh = (NDOGeometryTypes)Enum.Parse(typeof(NDOGeometryTypes), (String)parameter, true);

            ForceRender();
        }


        // Changes the currently loaded context to a new context using the same textureset, but with a new texture.
        // Note that the switch is forced, any changed made to the context file will be lost and MUST be written back BEFORE calling this function. 
        public bool ApplyTextureToContext(String Filename, ETextureMapType TextureType)
        {
            // If context data already names this file, only the texture is reloaded. Otherwise
            // EnsureCorrectTextureMap has already stored the new name, and a forced switch reloads
            // the whole context.
            if (EnsureCorrectTextureMap(Filename, TextureType) == EMapSwitchState.MAP_UNCHANGED)
            {
                ContextModel.ReloadTextureMap(TextureType);
                return true;
            }
            else
            {
                // Something has happened.. reinitialize by forcing a switch. 
                // This will make certain that the context model is up to date.
                if (EnsureCorrectContext(/* Force switch = */ true) != EContextSwitchState.CONTEXT_UNCHANGED)
                {
                    return true;
                }
            }
            // Reached when even a forced switch reports CONTEXT_UNCHANGED, for example when the
            // context folder is missing or no context name is known.
            return false;
         }


        /// <summary>
        /// Updates the previeweport cache and applies the newly updated texture to the contexts for all materialsetups.
        /// </summary>
        /// <param name="ViewType">The type to update.</param>
        /// <returns>True if the texture could be loaded. False on error</returns>
        public bool UpdatePreviewerCache(EPreviewerViewTypes ViewType)
        {
            // We should never come here in the absence of open documents.
            if (EllaLor.EvvezoPSWrapper.OpenDocuments() == 0)
            {
                return false;
            }

            if (ViewType == EPreviewerViewTypes.VIEW_UNDEFINED)
            {
                EllaLor.CEHWindowUtils.m_CallbackLogger.EHError("Unable to update previewer. Undefined viewtype.");
                return false;
            }

            // Cache files live under DataWritePath\pscache, and the folder is created on first
            // use.
            String CacheFolderPath = CnDoSettings.DataWritePath + "\\pscache";

            // Verify that a cache folder exists.
            if (!System.IO.Directory.Exists(CacheFolderPath))
            {
                System.IO.Directory.CreateDirectory(CacheFolderPath);
            }

            // Before we can write back the file.. we must ensure that the correct texture type is loaded into the context manager.
            // The correct texture type is bundled together with the filename when written back to the cache. The cachetag
            // will be used to determine the file tag.
            // This code occur the following file tages: _N (normal), _S (specular), _G (gloss), _H (height), _D and _A. 
            String CacheTag = GetCacheTag(ViewType);

            // Computed before the tag is checked. An empty tag maps to UNKNOWN, so both checks
            // below reject it.
            ETextureMapType TextureType = GetTextureType(CacheTag);

            // Verify that the cache tag exists.
            if (CacheTag.Length <= 0)
            {
                CNdoLogger.Error("Failed to retrieve cache tag. Unable to write to previewer cache.");
                return false;
            }

            // Verify that the texture type exists.
            if (TextureType == ETextureMapType.UNKNOWN)
            {
                CNdoLogger.Error("Failed to retrieve texture type from tag '" + CacheTag + "'. Unable to write to previewer cache.");
                return false;
            }

            // Ask the native wrapper to export the current layer to disk.
            // This call will write the layer back to the cachefolder.
            String Filename = EllaLor.EvvezoPSWrapper.WriteToPreviewerCache(CacheFolderPath, CacheTag);

            // An empty name means the wrapper wrote no cache file.
            if (Filename.Length <= 0)
            {
                CNdoLogger.Error("Failed to build a cache filename. Unable to write to previewer cache.");
                return false;
            }

            return ApplyTextureToContext(Filename, TextureType);
        }

        /// <summary>
        /// Updates only the filename slot that matches TextureType, and reports MAP_CHANGED when
        /// that slot differed. Any other type changes nothing and reports MAP_UNCHANGED.
        /// </summary>
        private EMapSwitchState EnsureCorrectTextureMap(String CorrectFilename, ETextureMapType TextureType)
        {
            bool Changed = false;

            if ((TextureType == ETextureMapType.AMBIENTOCCLUSION) &&
                (ContextModel.ContextData.m_AOFile != CorrectFilename))
            {
                ContextModel.ContextData.m_AOFile = CorrectFilename;
                Changed = true;
            }
            else if ((TextureType == ETextureMapType.DIFFUSE_NORMAL) &&
                (ContextModel.ContextData.m_DiffuseNormalFile != CorrectFilename))
            {
                ContextModel.ContextData.m_DiffuseNormalFile = CorrectFilename;
                Changed = true;
            }
            else if ((TextureType == ETextureMapType.HEIGHT) &&
                (ContextModel.ContextData.m_HeightFile != CorrectFilename))
            {
                ContextModel.ContextData.m_HeightFile = CorrectFilename;
                Changed = true;
            }
            else if ((TextureType == ETextureMapType.DIFFUSE) &&
                (ContextModel.ContextData.m_DiffuseFile != CorrectFilename))
            {
                ContextModel.ContextData.m_DiffuseFile = CorrectFilename;
                Changed = true;
            }
            else if ((TextureType == ETextureMapType.SPECULAR) &&
                (ContextModel.ContextData.m_SpecularFile != CorrectFilename))
            {
                ContextModel.ContextData.m_SpecularFile = CorrectFilename;
                Changed = true;
            }
            else if ((TextureType == ETextureMapType.GLOSS) &&
                (ContextModel.ContextData.m_GlossFile != CorrectFilename))
            {
                ContextModel.ContextData.m_GlossFile = CorrectFilename;
                Changed = true;
            }

            if (Changed)
            {
                return EMapSwitchState.MAP_CHANGED;
            }

            return EMapSwitchState.MAP_UNCHANGED;
        }

        /// <summary>
        /// Both normal view types share "_N". Any other view type gives "", which the caller
        /// rejects. Tags here must match the cases in GetTextureType.
        /// </summary>
        private String GetCacheTag(EPreviewerViewTypes ViewType)
        {
            // Note that this list is connected to the class : EPreviewerViewTypes and should not be changed without 
            // verifying the contents first.
            if ((ViewType == EPreviewerViewTypes.VIEW_NORMAL) ||
                (ViewType == EPreviewerViewTypes.VIEW_CREATENORMAL))
            {
                return "_N";
            }
            else if (ViewType == EPreviewerViewTypes.VIEW_AMBIENTOCLUSSION)
            {
                return "_A";
            }
            else if (ViewType == EPreviewerViewTypes.VIEW_HEIGHT)
            {
                return "_H";
            }
            else if ((ViewType == EPreviewerViewTypes.VIEW_DIFFUSE) ||
                (ViewType == EPreviewerViewTypes.VIEW_COLOR))
            {
                return "_D";
            }
            else if (ViewType == EPreviewerViewTypes.VIEW_SPECULAR)
            {
                return "_S";
            }
            else if (ViewType == EPreviewerViewTypes.VIEW_GLOSS)
            {
                return "_G";
            }

            return "";
        }

        /// <summary>
        /// Inverse of GetCacheTag, so "_N" gives DIFFUSE_NORMAL. Any unmatched tag, including "",
        /// gives UNKNOWN.
        /// </summary>
        private ETextureMapType GetTextureType(String CacheTag)
        {
            switch (CacheTag)
            {
                case "_N":
                {
                    return ETextureMapType.DIFFUSE_NORMAL;
                }

                case "_A":
                {
                    return ETextureMapType.AMBIENTOCCLUSION;

                }

                case "_D":
                {
                    return ETextureMapType.DIFFUSE;

                }

                case "_H":
                {
                    return ETextureMapType.HEIGHT;

                }

                case "_S":
                {
                    return ETextureMapType.SPECULAR;

                }

                case "_G":
                {
                    return ETextureMapType.GLOSS;

                }
            }

            return ETextureMapType.UNKNOWN;
        }

        // Ensures that the correct context is loaded. 
        public PreviewerViewModel.EContextSwitchState EnsureCorrectContext(bool ForceSwitch = false)
        {
            // Becomes CONTEXT_NEW only when the wrapper had no context name. That state takes
            // precedence over CONTEXT_CHANGED in the result.
            EContextSwitchState RetState = PreviewerViewModel.EContextSwitchState.CONTEXT_UNCHANGED;

            // If there are no open documents.. we should not fetch any contexts.
            // Fall back to the default context (ndoContext1).
            String ContextFilename = "";
            // With no open documents, the default context is forced unless the current name
            // already contains "ndocontext1" in any case. Otherwise the name stays empty and the
            // method returns CONTEXT_UNCHANGED.
            if (EllaLor.EvvezoPSWrapper.OpenDocuments() == 0)
            {
                if (ContextModel.ContextFilename.Length == 0 || ContextModel.ContextFilename.ToLower().Contains("ndocontext1") == false)
                {
                    ForceSwitch = true;
                    ContextFilename = "nDoContext1";
                }
            }
            else if (PreviewerWindow.m_CurrentView != EPreviewerViewTypes.VIEW_UNDEFINED)
            {
                // Ask the wrapper what context to load.
                ContextFilename = EllaLor.EvvezoPSWrapper.GetContextFilename();

                // If the fetch operation returned an empty string, then we should create create
                // a new context.
                if (ContextFilename.Length == 0 && EllaLor.EvvezoPSWrapper.OpenDocuments() > 0)
                {
                    // Creates a GUID-named file and registers its name with the wrapper, which is
                    // then read back.
                    CreateNewContextFile(EPreviewerViewTypes.VIEW_NORMAL);

                    ContextFilename = EllaLor.EvvezoPSWrapper.GetContextFilename();
                    RetState = EContextSwitchState.CONTEXT_NEW;
                }
            }
            else if (ContextModel.ContextFilename.Length == 0)
            {
                // Reached with open documents but an undefined previewer view, and only when no
                // context has been loaded yet.
                ForceSwitch = true;
                ContextFilename = "nDoContext1";
            }

            // Without a context filename there is nothing to switch to.
            if (ContextFilename.Length == 0)
            {
                return PreviewerViewModel.EContextSwitchState.CONTEXT_UNCHANGED;
            }

            // Names are kept without an extension here, so "nDoContext1" becomes
            // "nDoContext1.xml".
            ContextFilename += ".xml";

            // If the context managed by the model is different compared to the one the wrapper 
            // wants us to use.. switch.
            bool bContextShouldChange = ContextModel.ContextFilename.EndsWith(ContextFilename) ? false : true;

            // If the native wrapper returned a valid context filename, and it is different
            // then the context managed by the model, switch context files.
            if (bContextShouldChange || ForceSwitch)
            {
                if (ForceSwitch)
                {
                    bContextShouldChange = true;
                }

                // The unload below must come before ContextFilename changes, so that the unload
                // callback's write-back targets the file being left.
                String ContextFolder = System.IO.Path.GetFullPath(CnDoSettings.DataWritePath + "\\Context");
                String FullContextPath = ContextFolder + "\\" + ContextFilename;

                // Verify that the context folder is valid. If it is not, abort.
                if (!System.IO.Directory.Exists(ContextFolder))
                {
                    CNdoLogger.Error("FATAL ERROR: Was unable to locate the ndo context folder: '" + ContextFolder + "'");
                    return PreviewerViewModel.EContextSwitchState.CONTEXT_UNCHANGED;
                }
                

                // A missing default context is written back with default data under its own name.
                if (!System.IO.File.Exists(FullContextPath) && ContextFilename == "nDoContext1.xml")
                {
                    new CnDoContextData().SaveContextToFile(FullContextPath);
                }

                // If the new context doesn't exist, create it.
                if (!System.IO.File.Exists(FullContextPath))
                {
                    CreateNewContextFile(EPreviewerViewTypes.VIEW_NORMAL);
                    ContextModel.UnloadContext();

                    // Recursive kicks back in here. This call should never be more than once.
                    ContextModel.ContextFilename = "";
                    // Clearing the model's name means the retry always sees a change and reloads.
                    return EnsureCorrectContext(ForceSwitch);
                }

                // Unload the context. This will also free the memory allcocated for the contextdata.
                ContextModel.UnloadContext();


                // Switch context files.
                ContextModel.ContextFilename = FullContextPath;

                // Load the context from file.
                ContextModel.LoadContextFromFile();

                // Update the binding.
                UpdateBindings();
            }

            // If the context was changed because a new document was opened, use the specialized context switch state.
            if (RetState != EContextSwitchState.CONTEXT_UNCHANGED)
            {
                // CONTEXT_NEW is reported even though the switch also changed the context.
                return RetState;
            }

            if (bContextShouldChange)
            {
                return PreviewerViewModel.EContextSwitchState.CONTEXT_CHANGED;
            }
      
            return PreviewerViewModel.EContextSwitchState.CONTEXT_UNCHANGED;
        }

        /// <summary>
        /// Only the two normal view types create a file. On a name clash, the wrapper's context
        /// name is cleared instead.
        /// </summary>
        private void CreateNewContextFile(EPreviewerViewTypes ViewType)
        {
            if ((ViewType == EPreviewerViewTypes.VIEW_NORMAL) ||
                (ViewType == EPreviewerViewTypes.VIEW_CREATENORMAL))
            {
                String ContextFilename = Guid.NewGuid().ToString();

                // Fetch the path to the contextfolder.
                String ContextFolder = CnDoSettings.DataWritePath + "\\Context";
                String FullContextPath = ContextFolder + "\\" + ContextFilename + ".xml";

                // Verify that the context folder is valid. This is not an anticipated error condition as it is a software error. 
                if (!System.IO.Directory.Exists(ContextFolder))
                {
                    // A missing folder is only printed to the console, and the save below is still
                    // attempted.
                    System.Console.WriteLine("FATAL ERROR: Was unable to locate the ndo context folder: '" + ContextFolder + "'");
                }

                // If the file we want to create already exists.
                if (System.IO.File.Exists(FullContextPath))
                {
                    CNdoLogger.Error("Failed to create new context file '" + FullContextPath + "'. The Specified context file already exists");
                    EllaLor.EvvezoPSWrapper.SetContextFilename("");
                    return;
                }

                EllaLor.EvvezoPSWrapper.SetContextFilename(ContextFilename);
                // Saves default context data for the new file.
                new CnDoContextData().SaveContextToFile(FullContextPath);
            }
        }
    }
}
