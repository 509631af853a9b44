using System.Windows.Controls;

namespace nDo
{
    /// <summary>
    /// Lists the layers of a layer set; the owner fills LayoutRoot with an ObservableLayerSet.
    /// </summary>
    public partial class LayerSetView : UserControl
    {
        public LayerSetView()
        {
            InitializeComponent();
        }
    }
}
