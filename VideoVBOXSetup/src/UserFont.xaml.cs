/*
 * Opens a small window that shows the text passed to its constructor; its button closes the
 * window.
 */
using System.Windows;
using System.Windows.Controls;

namespace VideoVBOXSetup
{
    /// <summary>
    /// Interaction logic for UserFont.xaml
    /// </summary>
    public partial class UserFont : Window
    {
        public UserFont(string data)
        {
            this.InitializeComponent();
            userText.Text = data;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

    }
}
