/*
 * Wraps a layer's cached flags, descriptors, name and opacities, and drives the host application
 * with action descriptors that target the layer by its stored reference. Setting Name caches the
 * value and sends a rename action, while the opacity setters only update cached fields. MakeActive
 * sends a select action for that same reference.
 */
using System;
using EllaLor;

namespace nDo
{
    public partial class Layer
    {
        public bool IsNormal
        {
            get { return m_bIsNormal; }
        }

        public bool IsAmbientOcclusion
        {
            get { return m_bIsAmbientOcclusion; }
        }

        public object Descriptor
        {
            get { return m_LayerDescriptor; }
        }

        public object Reference
        {
            get { return m_LayerReference; }
        }

        public string Name
        {
            get { return m_Name; }
            // The field changes first, so it keeps the new name even if SetName's rename fails and
            // its COM exception is swallowed.
            set { m_Name = value; SetName(value); }
        }

        public double LayerOpacity
        {
            get { return m_Opacity; }
            set { m_Opacity = value; }
        }

        public double LayerFillOpacity
        {
            get { return m_FillOpacity; }
            set { m_FillOpacity = value; }
        }

        public void MakeActive()
        {
            dynamic app = EvvezoPSWrapper.App;
            dynamic desc = EvvezoPSWrapper.GetActionDescriptor();
            desc.PutReference((int)app.StringIDToTypeID("null"), m_LayerReference);
            desc.PutBoolean((int)app.CharIDToTypeID("MkVs"), false);
            app.ExecuteAction((int)app.CharIDToTypeID("slct"), desc, 3);
        }

        private void SetName(String _name)
        {
            try
            {
                dynamic app = EvvezoPSWrapper.App;
                dynamic desc = EvvezoPSWrapper.GetActionDescriptor();
                desc.PutReference((int)app.StringIDToTypeID("null"), m_LayerReference);
                dynamic renameDesc = EvvezoPSWrapper.GetActionDescriptor();
                renameDesc.PutString((int)app.StringIDToTypeID("name"), _name);
                // The new name goes in a nested descriptor under "to", while the outer descriptor
                // names the target layer.
                desc.PutObject((int)app.StringIDToTypeID("to"), (int)app.StringIDToTypeID("layer"), renameDesc);
                app.ExecuteAction((int)app.StringIDToTypeID("set"), desc, 3);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
            }
        }
    }
}
