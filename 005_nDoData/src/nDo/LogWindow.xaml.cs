/*
 * WPF window code-behind whose only logic is loading its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace nDo
{
    public partial class LogWindow : Window
    {
        public LogWindow()
        {
            // Builds the controls declared in the XAML markup.
            InitializeComponent();
        }
    }
}
