/*
 * Edits a NormalObject bound as the DataContext. When the normal view setting is on, a combo box
 * value change re-renders the object, except for the Blend box, and then pushes the result to the
 * previewer. Copy and paste move settings between objects through a list kept by this view
 * instance. Make-default writes the current object's properties as the defaults.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;

namespace nDo
{
    /// <summary>
    /// Interaction logic for NormalView.xaml
    /// </summary>
    public partial class NormalView : UserControl
    {
        #region Class variables
        /// <summary>
        /// Holds the settings from the last copy on this view. It stays null until CopyLook runs,
        /// and while it is null PasteLook does nothing.
        /// </summary>
        List<object> m_SettingsObject;
        #endregion

        #region Constructor
        public NormalView()
        {
            // With no argument, the view binds to a new NormalObject built with false.
            NormalObject activeObject = new NormalObject(false);
            this.DataContext = activeObject;
            InitializeComponent();
        }

        public NormalView(NormalObject _normalObject)
        {
            this.DataContext = _normalObject;
            InitializeComponent();
        }
        #endregion

        private void ComboBox_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            if (nDo.Properties.Settings.Default.NormalViewVisibility)
            {
                ComboBox cBox = sender as ComboBox;

                // The Blend box skips re-rendering, but the previewer is still updated after it
                // changes.
                if (cBox.Name != "Blend")
                {
                    dynamic normalObject = cBox.DataContext;
                    normalObject.Render();
                }

                nDo.Data.PreviewerWindow.PropageateToPrevewier();
            }
        }

        private void CopyLook(object sender, RoutedEventArgs e)
        {
            NormalObject activeObject = this.DataContext as NormalObject;
            m_SettingsObject = activeObject.CopySettings();
        }

        private void PasteLook(object sender, RoutedEventArgs e)
        {
            NormalObject activeObject = this.DataContext as NormalObject;

            if (m_SettingsObject != null)
            {
                activeObject.PasteSettings(m_SettingsObject);
                activeObject.Render();

                CWindowFunctions.ReloadUI();
                nDo.Data.PreviewerWindow.PropageateToPrevewier();
            }
        }

        private void MakeDefault(object sender, RoutedEventArgs e)
        {
            NormalObject activeObject = this.DataContext as NormalObject;
            activeObject.OverwriteDefaultProperties();
        }
    }
}
