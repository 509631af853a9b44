/*
 * Provides a control whose button creates a 512 by 512 document, reloads the interface, then makes
 * sure the previewer window has its context.
 */
using System.Windows;
using System.Windows.Controls;

namespace nDo
{
    public partial class CreateDocumentView : UserControl
    {
        public CreateDocumentView()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            CWindowFunctions.NewDocument(512, 512, "New normal document");
            CWindowFunctions.ReloadUI();
            nDo.Data.PreviewerWindow.EnsurePreviewerContext();
        }
    }
}
