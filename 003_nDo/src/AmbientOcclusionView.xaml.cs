/*
 * WPF control bound to an AmbientOcclusionObject (new with false, or passed in) that re-renders it
 * when a bound combo box updates its source, then refreshes the previewer.
 */
using nDo.AmbientOcclusion;

namespace nDo {
    /// <summary>
    /// Interaction logic for AmbientOcclusionView.xaml
    /// </summary>
    public partial class AmbientOcclusionView : System.Windows.Controls.UserControl {

        public AmbientOcclusionView()
        {
            this.DataContext = new AmbientOcclusionObject(false);
            InitializeComponent();
        }

        public AmbientOcclusionView(AmbientOcclusionObject _aoObject)
        {
            this.DataContext = _aoObject;
            InitializeComponent();
        }

        private void ComboBox_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            var source = sender as System.Windows.Controls.ComboBox;

            // The combo box named Blend skips rendering, but every combo box still reaches the
            // previewer call below.
            if (source.Name != "Blend")
            {
                // Render is looked up at run time on the combo box's data context.
                dynamic target = source.DataContext;
                target.Render();
            }

            nDo.Data.PreviewerWindow.PropageateToPrevewier();
        }
    }
}
