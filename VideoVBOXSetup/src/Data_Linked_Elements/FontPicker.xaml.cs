/*
 * A colour and font choosing control that keeps Colour as a dependency property and raises
 * PropertyChanged for Colour and PreviewFont. The colour button opens the Windows Forms colour
 * dialog, filled from the current scene's shared custom colour list. Any new custom colours are
 * merged back into that list and the chosen colour is written to Colour. Callers can hide the
 * italic and monospace options through two Visibility pass-through properties.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Ink;



namespace VideoVBOXSetup.Data_Linked_Elements
{
    public partial class FontPicker : UserControl, INotifyPropertyChanged
    {
        private FontFamily previewFont;
        /// <summary>
        /// Registered with no default metadata, so Colour starts as default(Color) until something
        /// sets it.
        /// </summary>
        public static readonly DependencyProperty ColourProperty = DependencyProperty.Register("Colour", typeof(Color),
                                                                                               typeof(FontPicker));
        public Color Colour 
        {
            get
            {
                return (Color)GetValue(ColourProperty);
            }
            set
            {
                // Bindings and styles write through SetValue directly and skip this setter, so
                // OnNotify fires only when code assigns Colour through the property.
                SetValue(ColourProperty, value);
                OnNotify("Colour");
            }
        }

        public FontFamily PreviewFont { get { return previewFont; } 
                                        set
                                        {
                                            if (previewFont != value)
                                            {
                                                previewFont = value;
                                                OnNotify("PreviewFont");
                                            }
                                        }     
                                        }

        public Visibility ItalicVisible
        {
            // Forwards to the Italic element from the XAML, so it can only be used after
            // InitializeComponent has run; MonospaceVisible works the same way on MonoSpaced.
            get { return Italic.Visibility; }
            set { Italic.Visibility = value; }
        }

        public Visibility MonospaceVisible
        {
            get { return MonoSpaced.Visibility; }
            set { MonoSpaced.Visibility = value; }
        }
      
        public FontPicker()
        {
            InitializeComponent();
        }

        private void textColour_Click(object sender, RoutedEventArgs e)
        {
            SceneProperties sp = (SceneProperties)Application.Current.Resources["currentSceneProperties"];

            System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();
            // The dialog is filled from the scene-wide list, so custom colours picked in one
            // picker are offered again in the others.
            colorDialog.CustomColors = sp.CustomColours.ToArray();
            colorDialog.Color = System.Drawing.Color.FromArgb(Colour.A, Colour.R, Colour.G, Colour.B);
            
            if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                foreach (int argb in colorDialog.CustomColors)
                {
                    // Entries equal to 0xFFFFFF are skipped, as are values already in the list, so
                    // pressing OK repeatedly adds no duplicates.
                    if (argb != 0xFFFFFF && sp.CustomColours.IndexOf(argb) == -1)
                    {
                        sp.CustomColours.Add(argb);
                    }
                }
                // Pure black is never stored: choosing (A,0,0,0) yields (A,2,2,2), a near-black
                // that keeps the dialog's alpha.
                if (colorDialog.Color.R == 0 && colorDialog.Color.G == 0 && colorDialog.Color.B == 0)
                {
                    Colour = Color.FromArgb(colorDialog.Color.A, 2, 2, 2);
                }
                else
                {
                    Colour = Color.FromArgb(colorDialog.Color.A, colorDialog.Color.R, colorDialog.Color.G, colorDialog.Color.B);
                }
            }
            e.Handled = true;
        }

        private void fonts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        #region "Handles updating notify events"

        /*
 * Notify events
 */
        public event PropertyChangedEventHandler PropertyChanged;

        void OnNotify(string PropertyName)
        {
            // Raising the event with no subscribers would throw, hence the null check.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }

        #endregion


        #region Event handlers

        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            // Asks the enclosing scroll container to scroll so the newly expanded content is
            // visible.
            theContent.BringIntoView();
        }

        #endregion
    }
}
