/*
 * Code-behind for an options view: a mouse-up toggles the no-edge-bevel checkbox, and a click
 * turns tiling off while the saved NoEdgeBevel setting is on.
 */
using System.Windows.Input;

namespace nDo
{
	/// <summary>
	/// Interaction logic for NoBevelOptionsView.xaml
	/// </summary>
	public partial class NoBevelOptionsView
	{
		public NoBevelOptionsView()
		{
			InitializeComponent();
		}

        private void NoEdgeBevel_PreviewMouseUp(object sender, MouseButtonEventArgs e) {
            NoEdgeBevelCheckBox.IsChecked = !NoEdgeBevelCheckBox.IsChecked;
        }

        private void NoEdgeBevelCheckBox_Click(object sender, System.Windows.RoutedEventArgs e) {
            // Reads the stored setting rather than the checkbox, so IsTileable is cleared only if
            // NoEdgeBevel is true when the click runs.
            if (Properties.Settings.Default.NoEdgeBevel) {
                Properties.Settings.Default.IsTileable = false;
            }
        }
    }
}
