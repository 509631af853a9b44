/*
 * Models one normal group in the host application's document, reached through dynamic COM objects:
 * a layer set (m_Normal), its root layer, and the property fields that describe it. The
 * constructors either wrap a given layer set and read its properties, look up or auto-create a set
 * for a root type through Initialize, or only load defaults. Render leaves Zip mode when needed,
 * then writes the fields back to the layers through ApplyNormalProperties.
 */
using System;
using System.Linq;
using System.Windows;
using Microsoft.Win32;

namespace nDo
{
    public partial class NormalObject
    {
        private dynamic m_App;
        /// <summary>
        /// Fetched from the wrapper on the first get and cached in m_App; if the wrapper yields
        /// null, every get asks again.
        /// </summary>
        public dynamic App
        {
            get
            {
                if (m_App == null)
                {
                    m_App = EllaLor.EvvezoPSWrapper.App;
                }

                return m_App;
            }
        }
        /// <summary>
        /// Initialize reads DataContext from this static field, so it must be set before the
        /// rootType or bool(true) constructors run.
        /// </summary>
        public static MainWindow mainWindow;
        private Object m_CurveList;
        private dynamic m_Normal;
        private EllaLor.ERootType m_RootType;
        private dynamic m_RootLayer;
        private ShortGuid m_GUID;
        private string m_Name;
        private EEditMode m_EditMode;
        private Object m_Blend;
        private double m_Opacity;
        private double m_Scale;
        private EShape m_Shape;
        private EBevel m_Bevel;
        private double m_Depth;
        private double m_Contrast;
        private double m_Size;
        private ESlant m_Slant;
        private string m_BevelCurveType;
        private bool m_bAntiAliasGloss;
        private double m_Softness;
        private bool m_bUseContour;
        private string m_Curve;
        private double m_AntiAlias;
        private double m_Falloff;
        private bool m_bUseBump;
        private double m_PlaneFill;
        private double m_ZFactor;
        

        public NormalObject(EllaLor.ERootType _rootType)
        {
            //initialize everything in Initialize()            
            m_RootType = _rootType;

            Initialize();
        }

        public NormalObject(Object _layerSet)
        {
            m_Normal = _layerSet;
            try
            {
                // The layer at index Count, the last in the set, is taken as the root layer. If
                // reading it or the properties throws, m_Normal is reset to null and the property
                // fields keep whatever values they had.
                m_RootLayer = m_Normal.Layers[m_Normal.Layers.Count];
                GetNormalProperties();
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                //Layers[count] returns an exception of type System.Runtime.InteropServices.COMException / User cancelled operation
                m_Normal = null;
                //assume no normal layers exist
            }

        }
        //Creates new NormalObject via default settings specified in NormalPanel.xaml
        public NormalObject(bool _initialize)
        {
            if (_initialize)
            {
                
                // DataContext must be a Layer, because "as" gives null otherwise and layer.RootType
                // throws.
                Layer layer = CWindowFunctions.mainWindow.DataContext as Layer;
                m_RootType = layer.RootType;
                Initialize();
            }
            else //for use in Refresh mode
            {
                // Only defaults are loaded here; m_Normal and m_RootLayer stay null.
                SetDefaultProperties();
            }
        }

        private void Initialize()
        {
            // GetNormal gives null when the current layer has no normal group for this root type.
            m_Normal = nDo.Normal.CNormalIdentifier.GetNormal(m_RootType, mainWindow.DataContext as Layer);

            if (m_Normal != null)
            {
                m_RootLayer = m_Normal.Layers[m_Normal.Layers.Count];
                GetNormalProperties();

                if (m_EditMode == EEditMode.Sculpt && nDo.Properties.Settings.Default.AutoSelectSculptLayers)
                {
                    // Index 1 is the first layer of the set, while index Count above is the root
                    // layer.
                    App.ActiveDocument.ActiveLayer = m_Normal.Layers[1];
                }
            }
            else if (nDo.Properties.Settings.Default.AutoCreateNormal)
            {
                // With no existing group and auto-create off, m_Normal stays null. Otherwise the
                // root layer is generated before the group, both with the same m_GUID, and the
                // defaults are then pushed to the new layers.
                SetDefaultProperties();

                if (nDo.Properties.Settings.Default.CreateInSculptMode)
                {
                    m_EditMode = EEditMode.Sculpt;
                }

                m_RootLayer = nDo.Normal.CNormalRoot.GenerateRootLayer(m_RootType, m_EditMode, m_GUID);
                m_Normal = nDo.Normal.CNormalGroup.Generate(m_RootType, m_EditMode, m_Opacity, EllaLor.PhotoshopCustomFunctions.BlendModeEnumToStringID(m_Blend), m_GUID, m_Name, true);
                ApplyNormalProperties();
            }
        }

        public void Render()
        {
            if (m_EditMode == EEditMode.Zip)
            {
                // Zip mode is left and the UI reloaded before ApplyNormalProperties runs.
                ExitZipMode();
                CWindowFunctions.ReloadUI();
            }
            ApplyNormalProperties();
        }
    }
}
