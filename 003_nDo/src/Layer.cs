/*
 * Holds the display state of one layer entry. It is built either from a layer descriptor and
 * reference, with a given type, name, opacities and visibility, or from a root type with default
 * values. The first two constructors can make the new instance the shared main window's
 * DataContext.
 */
using System;
using System.Windows.Controls;
using System.Runtime;

using System.Windows;

namespace nDo
{
    public partial class Layer
    {
        /// <summary>
        /// Must be assigned before either constructor runs with _setDataContext true, or setting
        /// DataContext throws a NullReferenceException.
        /// </summary>
        public static MainWindow mainWindow;
            
        /// <summary>
        /// Joined with the enum member's name and fileExtension, e.g. a member named Foo gives
        /// "../../../img/icons/roottypes/RootType_Foo.png".
        /// </summary>
        string rootTypesPath = "../../../img/icons/roottypes/RootType_";
        string normalConversionPath = "../../../img/icons/normalconversion/NormalConversion_";
        string fileExtension = ".png";

        bool m_bIsNormal;
            
        bool m_bIsAmbientOcclusion;
            
        dynamic m_LayerDescriptor;
        
        object m_LayerReference;
            
        string m_Name;

        double m_Opacity;

        double m_FillOpacity;

        bool m_Visible;

        string m_LayerType;
        
        int m_Index;

        int m_ID;
        
        int m_Length;
                    
        string m_LastLayerName;

        string m_LastLayerOfLastLayerSetName;

        string m_RootTypeImagePath;

        EllaLor.ERootType m_RootType;

        /// <summary>
        /// Leaves m_RootType at its default value and m_RootTypeImagePath null.
        /// </summary>
        public Layer(object _layerDescriptor, object _layerReference,
                    string _layerType, string _name,
                    double _opacity, double _fillOpacity, bool _visible, bool _setDataContext)
        {
            m_LayerDescriptor = _layerDescriptor;

            m_LayerReference = _layerReference;

            m_LayerType = _layerType;

            m_Name = _name;

            m_Opacity = _opacity;

            m_FillOpacity = _fillOpacity;

            m_Visible = _visible;

            if (_setDataContext == true)
            {
                mainWindow.DataContext = this;
            }
        }

        public Layer(EllaLor.ERootType _rootType, bool _setDataContext)
        {
            m_RootType = _rootType;

            m_RootTypeImagePath = rootTypesPath + _rootType.ToString() + fileExtension;

            m_LayerType = "";

            m_Name = _rootType.ToString();

            // Root-type layers start with opacity and fill opacity of 100 and are visible.
            m_Opacity = 100;

            m_FillOpacity = 100;

            m_Visible = true;

            if (_setDataContext == true)
            {
                mainWindow.DataContext = this;
            }
        }

        /// <summary>
        /// Takes the name from the caller instead of the enum, and never touches DataContext.
        /// </summary>
        public Layer(EllaLor.ERootType _rootType, String name)
        {
            m_RootType = _rootType;

            m_RootTypeImagePath = rootTypesPath + _rootType.ToString() + fileExtension;

            m_LayerType = "";

            m_Name = name;

            m_Opacity = 100;

            m_FillOpacity = 100;

            m_Visible = true;
        }


    }
}
