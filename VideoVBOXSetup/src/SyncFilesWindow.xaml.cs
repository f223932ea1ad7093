/*
 * Shows a window whose content is defined entirely in its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace VideoVBOXSetup
{
    /// <summary>
    /// Interaction logic for SyncFilesWindow.xaml
    /// </summary>
    public partial class SyncFilesWindow : Window
    {
        public SyncFilesWindow()
        {
            InitializeComponent();
        }
    }
}
