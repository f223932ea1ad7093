using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using VideoVBOXSetup.File_Routines;

namespace VideoVBOXSetup.Data_Linked_Elements
{
    /// <summary>
    /// Interaction logic for GaugeProperties.xaml
    /// </summary>
    public partial class GaugeProperties : UserControl
    {
        //Private reference to gauge
        private Gauge gauge;

        public GaugeProperties(Gauge item)
        {
            InitializeComponent();
            gauge = item;
            // The control places itself in row 2 of whatever Grid it is added to.
            Grid.SetRow(this, 2);
            // The XAML bindings (Properties.IsTransparent, MainNeedle.RotationDirection) resolve
            // against the gauge.
            this.DataContext = gauge;
        }

        /// <summary>
        /// Rotates needle by user specified rotation direction
        /// </summary>
        private void RotateNeedle_Click( object sender, RoutedEventArgs e )
        {
            //Rotation direction is determined by the gauge itself
            gauge.RotateNeedle(false);
            e.Handled = true;
        }

        /// <summary>
        /// Centres the live needle between maximum and minimum values
        /// </summary>
        private void CentreNeedle_Click( object sender, RoutedEventArgs e )
        {
            gauge.CentreMainNeedle();
            e.Handled = true;
        }

        /// <summary>
        /// Sets max and min angle of needle via button controls in toolbox
        /// </summary>
        private void SetAngle_Click( object sender, RoutedEventArgs e )
        {
            if (gauge.MainNeedle != null)
            {
                // The same handler serves three buttons, told apart by the Tag strings set in the
                // XAML. Any other Tag throws, so a new button needs its own branch here.
                if ((string)((Button)e.OriginalSource).Tag == "SetMaximum")
                {
                    // For an anticlockwise needle the maximum and minimum swap, so the current
                    // angle is stored on the opposite limit.
                    if (gauge.MainNeedle.RotationDirection == RotationDirections.Clockwise)
                    {
                        gauge.MainNeedle.MaximumAngle = gauge.MainNeedle.RotationAngle;
                    }
                    else
                    {
                        gauge.MainNeedle.MinimumAngle = gauge.MainNeedle.RotationAngle;
                    }
                }
                else if ((string)((Button)e.OriginalSource).Tag == "SetMinimum")
                {
                    if (gauge.MainNeedle.RotationDirection == RotationDirections.Clockwise)
                    {
                        gauge.MainNeedle.MinimumAngle = gauge.MainNeedle.RotationAngle;
                    }
                    else
                    {
                        gauge.MainNeedle.MaximumAngle = gauge.MainNeedle.RotationAngle;
                    }
                }
                else if ((string)((Button)e.OriginalSource).Tag == "ClearMaxMin")
                {
                    gauge.MainNeedle.ResetMinimumAndMaximum();
                }
                else
                {
                    throw new ArgumentOutOfRangeException("SetAngle_Click called by unknown source");
                }
            }
            else
            {
                ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage
                    ((string)Application.Current.Resources["Information"], (string)Application.Current.Resources["LoadNeedleImage"], 3500);
            }

            // The event is marked handled even when only the load-needle message was shown.
            e.Handled = true;
        }

        private void NewNeedle_Click(object sender, RoutedEventArgs e)
        {
            ElementFileRoutines elementFileRoutines = new ElementFileRoutines();
            // The needle is always loaded at the gauge origin (0,0).
            elementFileRoutines.LoadNeedleImage(gauge, new Point(0, 0));
            e.Handled = true;
        }

        /// <summary>
        /// Loads a new background image from file.
        /// </summary>
        private void myExpander_ButtonPressed(object sender, EventArgs e)
        {
            ElementFileRoutines elementFileRoutines = new ElementFileRoutines();

            Size? minSize = null;

            if (gauge.MainNeedle != null)
            {
                Point needleLocation = gauge.MainNeedle.Properties.Location;
                // The background must at least cover the needle's far corner, its location plus
                // its size. Passing null (no needle) leaves the background size unconstrained.
                minSize = new Size(needleLocation.X + gauge.MainNeedle.Properties.Size.Width, gauge.MainNeedle.Properties.Location.Y + gauge.MainNeedle.Properties.Size.Height);
            }

            elementFileRoutines.LoadBackgroundImage(gauge, minSize);
        }

        /// <summary>
        /// Loads a new needle image from file.
        /// </summary>
        private void myExpander_ButtonPressed_LoadNeedle(object sender, EventArgs e)
        {
            ElementFileRoutines elementFileRoutines = new ElementFileRoutines();
            elementFileRoutines.LoadNeedleImage(gauge, new Point(0, 0));
        }

        /// <summary>
        /// Pops up a warning box describing the problem where the background
        /// image is too small to remove transparency
        /// </summary>
        private void CheckBox_PreviewMouseDown( object sender, MouseButtonEventArgs e )
        {
            // Only the click that would clear transparency is checked. With no needle loaded there
            // is nothing to overlap, so the click goes through unchanged.
            if (gauge.Properties.IsTransparent && gauge.MainNeedle != null)
            {
                Size needleSize = new Size(gauge.MainNeedle.Properties.Size.Width + gauge.MainNeedle.Properties.Location.X, gauge.MainNeedle.Properties.Size.Height + gauge.MainNeedle.Properties.Location.Y);
                BitmapImage backgroundImage;

                if (gauge.Properties.BackgroundImageUri != null)
                {
                    backgroundImage = new BitmapImage(gauge.Properties.BackgroundImageUri);
                }
                else
                {
                    // With no background chosen, the built-in default image is measured instead,
                    // so the size check still applies.
                    backgroundImage = new BitmapImage(new Uri("pack://application:,,,/Data_Linked_Elements/Base/newElement.BMP"));
                }

                // Transparency can only be turned off when the background is at least 20 pixels
                // larger than the needle's far corner in both directions. For example, a 100x80
                // needle at (10,5) reaches (110,85), so the background must be at least 130x105
                // pixels. Otherwise the click is swallowed and the box stays checked.
                if (backgroundImage.PixelWidth < needleSize.Width + 20 || backgroundImage.PixelHeight < needleSize.Height + 20)
                {
                    //With the border fill on the background image (+20 on width and height) no lines will be shown 
                    //despite transparency being unchecked.
                    ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage
                        ((string)Application.Current.Resources["Information"], (string)Application.Current.Resources["Unable to remove transparency, background image is too small"]);
                    // Marking the preview event handled stops the CheckBox from toggling, so
                    // IsTransparent stays true.
                    e.Handled = true;
                }
            }
        }

    }

    /// <summary>
    /// This only converts one way; ConvertBack throws, so it must only be used in one-way bindings
    /// such as the FlowDirection binding in the XAML.
    /// </summary>
    public class rotationDirectionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //Converts the direction to a Windows.FlowDirection so the left/right (clockwise/anticlockwise) buttons in the toolbox are displayed correctly
            if ((RotationDirections)value == RotationDirections.Clockwise)
            {
                return FlowDirection.LeftToRight;
            }
            else
            {
                // Any direction other than Clockwise maps to RightToLeft.
                return FlowDirection.RightToLeft;
            }
        }

        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            throw new NotImplementedException();
        }
    }
}
