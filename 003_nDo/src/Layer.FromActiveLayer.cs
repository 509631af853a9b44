/*
 * Builds a Layer from the host application's currently targeted layer, copying its section type,
 * name, opacities and visibility from an action descriptor, then calls Traverse and optionally
 * binds the window to this instance.
 */
using System;
using System.Text;

using EllaLor;

namespace nDo
{
    public partial class Layer
    {

        public Layer(Boolean _setDataContext)
        {
            //Get the current active layer
            dynamic app = EllaLor.EvvezoPSWrapper.App;
            dynamic reference = EllaLor.EvvezoPSWrapper.GetActionReference();
            // The ordinal/targetEnum reference selects whichever layer is currently targeted, so
            // no index or name is needed.
            reference.putEnumerated((int)app.StringIDToTypeID("layer"), (int)app.StringIDToTypeID("ordinal"), (int)app.StringIDToTypeID("targetEnum"));
            m_LayerReference = reference;
            m_LayerDescriptor = app.ExecuteActionGet(m_LayerReference);

            m_LayerType = app.TypeIDToStringID(m_LayerDescriptor.GetEnumerationValue((int)app.StringIDToTypeID("layerSection")));
            m_Name = m_LayerDescriptor.GetString((int)app.CharIDToTypeID("Nm  "));

            // Opacity is read as a percentage and rescaled to 0–255, e.g. 50 gives 127.5, which
            // Math.Round's half-to-even rounding makes 128.
            m_Opacity = Math.Round(m_LayerDescriptor.GetDouble((int)app.StringIDToTypeID("opacity")) * 255 / 100);
            m_FillOpacity = Math.Round(m_LayerDescriptor.GetDouble((int)app.StringIDToTypeID("fillOpacity")) * 255 / 100);
            m_Visible = m_LayerDescriptor.GetBoolean((int)app.StringIDToTypeID("visible"));
            Traverse();

            // Binding comes last, so the window only sees a fully populated instance.
            if (_setDataContext) { mainWindow.DataContext = this; }
        }
    }
}
