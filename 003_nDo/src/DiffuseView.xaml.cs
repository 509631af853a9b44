using System.Windows;
using System.Windows.Controls;

namespace nDo
{
	/// <summary>
	/// Interaction logic for DiffuseView.xaml
	/// </summary>
	public partial class DiffuseView:UserControl
	{
		public DiffuseView()
		{
			// Loads the markup; without it, LayoutRoot and SliderList remain null.
			InitializeComponent();
		}
	}
}
