/*
 * Dialog that takes a theme name, creates a folder with that name under the Themes directory in
 * local application data, and makes it the current theme. The new name is added to
 * ThemeDirectories and set as CurrentTheme on the shared currentSceneProperties resource. The text
 * box blocks some keystrokes while typing. Enter confirms the dialog only while OKButton is
 * enabled. The dialog closes after OK in every case, whether the folder was made, already existed
 * or failed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;

namespace VideoVBOXSetup.File_Routines
{
    /// <summary>
    /// Interaction logic for CreateThemeDialog.xaml
    /// </summary>
    public partial class CreateThemeDialog : Window
    {
        public CreateThemeDialog()
        {
            InitializeComponent();
            // The window keeps its default icon when no icon image is returned.
            ImageSource icon = Window1.SetIconImage();
            if (icon != null)
            {
                this.Icon = icon;
            }
            themeName.Focus(); //create cursor in box, needed for the keyboard shortcuts
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // The text is appended to the path as typed, so the blocked keys in themeName_KeyDown
            // are the only filtering of the name.
            string newThemePath = themeName.Text;
            string filePath = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            filePath += (@"\Melmevo\VBHD\Themes\" + newThemePath); 
            // If a folder of that name already exists, the theme is neither added nor selected,
            // and the dialog closes without a message.
            if (!Directory.Exists(filePath))
            {
                try
                {
                    Directory.CreateDirectory(filePath);
                    SceneProperties currentSceneProperties = (SceneProperties)(Application.Current.Resources["currentSceneProperties"]);
                    // A new list is built and assigned instead of adding to the current one, so
                    // the change passes through the ThemeDirectories setter.
                    List<string> newDirs = new List<string>(currentSceneProperties.ThemeDirectories);
                    newDirs.Add(newThemePath);
                    currentSceneProperties.ThemeDirectories = new List<string>(newDirs);
                    currentSceneProperties.CurrentTheme = newThemePath;
                }
                catch (Exception ex)
                {
                    ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Error"], ex.Message);
                }
            }
            this.Close();
        }

        private void themeName_KeyDown(object sender, KeyEventArgs e)
        {
            bool isShift = ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift);
            // The test is on physical keys, not characters, so the characters blocked depend on
            // the keyboard layout, and text pasted into the box isn't checked here.
            if ((e.Key == Key.Oem5) || (e.Key == Key.Oem2) || (e.Key == Key.Oem1) || (e.Key == Key.Oem7) 
                || (e.Key == Key.Oem2) || (e.Key == Key.Multiply) || (e.Key == Key.Divide) || (e.Key == Key.OemPeriod) || (e.Key == Key.OemComma) || (e.Key == Key.Oem8)
                || ((isShift) && ((e.Key == Key.D2) || (e.Key == Key.D8))))
            {
                e.Handled = true; //don't want people to be able to type in the illegal filename characters
            }
        }

        private void themeName_KeyUp(object sender, KeyEventArgs e)
        {
            if (OKButton.IsEnabled)
            {
                // In WPF Key.Return and Key.Enter are the same value, so this is one key.
                if ((e.Key == Key.Return) || (e.Key == Key.Enter))
                {
                    // Calls the click handler directly, which creates the folder and closes the
                    // dialog just as a click on OK does.
                    OK_Click(null, new RoutedEventArgs());
                }
            }
        }
    }
}
