/*
 * Puts the object into sculpt mode: it leaves zip mode if the root layer records it, removes its
 * helper layers, stores the new mode on the root layer and selects a sublayer with a front bevel.
 */
namespace nDo

{

    public partial class NormalObject

    {

        public void EnterSculptMode2()

        {
            if (nDo.Normal.CNormalRoot.GetRootProperty(m_RootLayer, "editMode") == "Zip")
            { ExitZipMode();
                m_Normal = App.ActiveDocument.ActiveLayer;
            }

            string[] helperLayerNames;
            // Helper names are the digits 0 to 3 prefixed to the GUID string.
            helperLayerNames = new string[4] { (0 + (string)m_GUID), (1 + (string)m_GUID), (2 + (string)m_GUID), (3 + (string)m_GUID) };
            EllaLor.PhotoshopCustomFunctions.DeleteLayersByName(helperLayerNames);


            m_EditMode = nDo.EEditMode.Sculpt;
            nDo.Normal.CNormalRoot.SetRootProperty(m_RootLayer, "editMode", m_EditMode.ToString());
            App.ActiveDocument.ActiveLayer = m_Normal.Layers[1];
            SetDirectionalBevel(ENormalDirection.Front);
        }
    }
}
