using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VideoVBOXSetup.File_Routines
{
    /// <summary>
    /// Interaction logic for DeleteThemeDialog.xaml
    /// </summary>
    public partial class DeleteThemeDialog : Window
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="DeleteThemeDialog"/> class.
        /// </summary>
        public DeleteThemeDialog()
        {
            InitializeComponent();
            ImageSource icon = Window1.SetIconImage();
            if (icon != null)
            {
                Icon = icon;
            }
            selectedTheme.Focus();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            Close();

            bool? userClicked = ((InformationMessage)Application.Current.Resources["InformationMessage"]).InputQuery((string)Application.Current.Resources["Confirmation"], (string)Application.Current.Resources["DeleteThemeQuery"] + Environment.NewLine + (string)Application.Current.Resources["ContinueQuestion"], false, InformationMessageButton.YesNo);

            // Only an explicit Yes proceeds; No or a null result skips deletion.
            if (userClicked == true)
            {
                string themesFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Melmevo\VBHD\Themes\");

                // The folder name is the combo box text, so it must match the theme directory
                // exactly.
                themesFolder = Path.Combine(themesFolder, selectedTheme.Text);

                if (Directory.Exists(themesFolder))
                {
                    try
                    {
                        // Work on a copy so the stored list is only replaced by assignment after
                        // the delete succeeds.
                        List<string> temporaryStringList = new List<string>(((SceneProperties)Application.Current.Resources["currentSceneProperties"]).ThemeDirectories);

                        // A theme being deleted cannot stay current, so another is chosen first:
                        // the second entry if this theme is first in the list, otherwise the
                        // first. With only one theme the index lookup throws, and the catch shows
                        // the error and leaves the folder and list unchanged.
                        if (string.Equals(((SceneProperties)Application.Current.Resources["currentSceneProperties"]).CurrentTheme, selectedTheme.Text))
                        {
                            ((SceneProperties)Application.Current.Resources["currentSceneProperties"]).CurrentTheme = temporaryStringList.IndexOf(selectedTheme.Text) == 0 ? temporaryStringList[1] : temporaryStringList[0];
                        }

                        // Deletion happens before the name is removed, so a failed delete leaves
                        // the list still naming the folder.
                        Directory.Delete(themesFolder, true);

                        temporaryStringList.Remove(selectedTheme.Text);

                        ((SceneProperties)Application.Current.Resources["currentSceneProperties"]).ThemeDirectories = new List<string>(temporaryStringList);
                    }
                    catch (Exception ex)
                    {
                        ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Error"], ex.Message);
                    }
                }
            }

            Close();
        }
    }
}
