using System;

namespace EllaLor
{
    /// <summary>
    /// A modal message box; the window is built in ShowDialog, so the class loads where WPF does not.
    /// A text naming an image file shows that image from the program's resources, as its XAML image paths resolve.
    /// </summary>
    public class CEHModalDialog
    {
        private string m_Text;
        private string m_Caption;
        private bool m_IsError;

        public CEHModalDialog(string Text, string Caption, bool IsError)
        {
            m_Text = Text;
            m_Caption = Caption;
            m_IsError = IsError;
        }

        public CEHModalDialog(string Text, string Caption) : this(Text, Caption, false)
        {
        }

        public bool? ShowDialog()
        {
            if (m_Text.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
            {
                var Image = new System.Windows.Controls.Image();
                Image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(new Uri("pack://application:,,,/"), m_Text));
                var Dialog = new System.Windows.Window();
                Dialog.Title = m_Caption;
                Dialog.Content = Image;
                Dialog.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
                Dialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                return Dialog.ShowDialog();
            }
            System.Windows.MessageBox.Show(m_Text, m_Caption, System.Windows.MessageBoxButton.OK, m_IsError ? System.Windows.MessageBoxImage.Error : System.Windows.MessageBoxImage.Information);
            return true;
        }
    }
}
