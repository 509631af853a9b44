/*
 * Code-behind for an options panel with three check boxes, two of which exclude each other:
 * turning on either the tileable or the no-edge-bevel option clears the other. Click handlers run
 * after a check box has toggled itself, while the mouse-up handlers toggle the box in code first
 * and then apply the same rule.
 */
namespace nDo {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Interaction logic for PhotographOptionsView.xaml
    /// </summary>
    public partial class PhotographOptionsView : UserControl {
        public PhotographOptionsView() {
            this.InitializeComponent();
        }

        /// <summary>
        /// If no-edge-bevel was on, tileable must have been off, so this click turned tileable on
        /// and no-edge-bevel becomes false.
        /// </summary>
        private void IsTileableCheckBox_Click(object sender, RoutedEventArgs e) {
            if (NoEdgeBevelCheckBox.IsChecked.Value) {
                NoEdgeBevelCheckBox.IsChecked = !IsTileableCheckBox.IsChecked;
            }
        }
        private void NoEdgeBevelCheckBox_Click(object sender, RoutedEventArgs e) {
            if (IsTileableCheckBox.IsChecked.Value) {
                IsTileableCheckBox.IsChecked = !NoEdgeBevelCheckBox.IsChecked;
            }
        }
        /// <summary>
        /// Flips the check box in code, then applies the same exclusion as the click handler.
        /// </summary>
        private void IsTileable_PreviewMouseUp(object sender, MouseButtonEventArgs e) {
            IsTileableCheckBox.IsChecked = !IsTileableCheckBox.IsChecked;
            if (NoEdgeBevelCheckBox.IsChecked.Value) {
                NoEdgeBevelCheckBox.IsChecked = !IsTileableCheckBox.IsChecked;
            }
        }
        private void NoEdgeBevel_PreviewMouseUp(object sender, MouseButtonEventArgs e) {
            NoEdgeBevelCheckBox.IsChecked = !NoEdgeBevelCheckBox.IsChecked;
            if (IsTileableCheckBox.IsChecked.Value) {
                IsTileableCheckBox.IsChecked = !NoEdgeBevelCheckBox.IsChecked;
            }
        }
        /// <summary>
        /// This option has no exclusion rule, so the handler only flips it.
        /// </summary>
        private void PreProcess_PreviewMouseUp(object sender, MouseButtonEventArgs e) {
            PreProcessCheckBox.IsChecked = !PreProcessCheckBox.IsChecked;
        }
    }
}
