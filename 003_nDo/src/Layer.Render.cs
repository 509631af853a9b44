/*
 * Applies the layer's stored opacity, plus fill opacity for "layerSectionContent" layers, by
 * executing a "set" action whose descriptor targets m_LayerReference.
 */
namespace nDo
{
    public partial class Layer
    {
        public void Render()
        {
            dynamic app = EllaLor.EvvezoPSWrapper.App;

            dynamic desc = EllaLor.EvvezoPSWrapper.GetActionDescriptor();
            // The target layer goes under the "null" key, while the properties to change go in the
            // nested layer descriptor.
            desc.PutReference((int)app.StringIDToTypeID("null"), m_LayerReference);
            dynamic layerDesc = EllaLor.EvvezoPSWrapper.GetActionDescriptor();
            layerDesc.PutUnitDouble((int)app.StringIDToTypeID("opacity"), (int)app.StringIDToTypeID("percentUnit"), m_Opacity);

            // Fill opacity is added only for this layer type, so any other layer receives opacity
            // alone.
            if (LayerType == "layerSectionContent")
            {
                layerDesc.PutUnitDouble(
                    (int)app.StringIDToTypeID("fillOpacity"),
                    (int)app.StringIDToTypeID("percentUnit"),
                    m_FillOpacity);
            }

            desc.PutObject(
                (int)app.StringIDToTypeID("to"),
                (int)app.StringIDToTypeID("layer"),
                layerDesc);

            app.ExecuteAction((int)app.StringIDToTypeID("set"), desc, 3);
        }
    }
}
