/*
 * Both methods return the object from sculpt to normal editing by selecting a layer, saving the
 * mode on the root layer and reapplying properties; the public variant also wraps this in scaler
 * hiding and group closing.
 */
using EllaLor;
using nDo.Normal;

namespace nDo
{
    public partial class NormalObject
    {
        public void ExitSculptMode2()
        {
            CNormalScaler.Hide();
            // Layers[1] needs at least two layers in the group.
            App.ActiveDocument.ActiveLayer = m_Normal.Layers[1];
            m_EditMode = EEditMode.Normal;
            CNormalRoot.SetRootProperty(m_RootLayer, "editMode", m_EditMode.ToString());

            CNormalCommon.DuplicateNormalElements(m_GUID);
            // The group returned by CloseGroup replaces m_Normal before properties are applied.
            m_Normal = PhotoshopCustomFunctions.CloseGroup(m_Normal);
            ApplyNormalProperties();
            CNormalScaler.Show();
        }
        /// <summary>
        /// Same steps, without touching the scaler or closing the group.
        /// </summary>
        private void ExitSculptModeSimple()
        {
            App.ActiveDocument.ActiveLayer = m_Normal.Layers[1];
            m_EditMode = EEditMode.Normal;
            CNormalRoot.SetRootProperty(m_RootLayer, "editMode", m_EditMode.ToString());

            CNormalCommon.DuplicateNormalElements(m_GUID);
            ApplyNormalProperties();
        }
    }
}
