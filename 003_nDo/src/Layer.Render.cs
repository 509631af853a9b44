namespace nDo
{
    public partial class Layer
    {
        public void Render()
        {
            dynamic app = EllaLor.EvvezoPSWrapper.App;

            dynamic ref1 = EllaLor.EvvezoPSWrapper.GetActionDescriptor();
            ref1.PutReference((int)app.StringIDToTypeID("null"), m_LayerReference);
            dynamic ref2 = EllaLor.EvvezoPSWrapper.GetActionDescriptor();
            ref2.PutUnitDouble((int)app.StringIDToTypeID("opacity"), (int)app.StringIDToTypeID("percentUnit"), m_Opacity);

            // Fill opacity is sent only for "layerSectionContent" layers; every other layer gets
            // just the opacity value.
            if (LayerType == "layerSectionContent")
            {
                ref2.PutUnitDouble(
                    (int)app.StringIDToTypeID("fillOpacity"),
                    (int)app.StringIDToTypeID("percentUnit"),
                    m_FillOpacity);
            }

            // Both values ride in one "to" layer descriptor, so a single "set" action applies them
            // together.
            ref1.PutObject(
                (int)app.StringIDToTypeID("to"),
                (int)app.StringIDToTypeID("layer"),
                ref2);

            app.ExecuteAction((int)app.StringIDToTypeID("set"), ref1, 3);
        }
    }
}
