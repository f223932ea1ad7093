/*
 * Code-behind for the properties panel of a DoubleBarGraph, which holds one horizontal and one
 * vertical DoubleBar. The constructor makes the graph the DataContext before InitializeComponent
 * so that the XAML bindings resolve. It then sets a flag that stops the vertical fill-direction
 * handler from reacting until construction is done. The colour buttons open a Windows Forms colour
 * dialog, keep its custom colours in the shared scene properties, and apply the chosen colour
 * through DoubleBar.ChangeColour. Other handlers reload the background image and recheck bar
 * positions, filter the fill directions offered for the vertical bar, and can block the
 * transparency checkbox.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace VideoVBOXSetup.Data_Linked_Elements
{
  public partial class DoubleBarGraphProperties : UserControl, INotifyPropertyChanged
  {
    private DoubleBarGraph _doubleBarGraph;
    /// <summary>
    /// Points at the horizontal positive bar and is exposed with change notification.
    /// </summary>
    private BarGraph _horizontalProperties;

    public DoubleBarGraph doubleBarGraph
    {
      get
      {
        return _doubleBarGraph;
      }

      set
      {
        if (_doubleBarGraph != value)
        {
          _doubleBarGraph = value;
          OnNotify("doubleBarGraph");
        }
      }
    }

    public BarGraph horizontalProperties
    {
      get
      {
        return _horizontalProperties;
      }

      set
      {
        if (_horizontalProperties != value)
        {
          _horizontalProperties = value;
          OnNotify("horizontalProperties");
        }
      }
    }

    /// <summary>
    /// These assignments happen before the PropertyChanged event has any handlers, so their
    /// notifications go nowhere. Grid.SetRow only has an effect once the panel is added to a Grid.
    /// </summary>
    public DoubleBarGraphProperties(DoubleBarGraph item)
    {
      doubleBarGraph = item;
      horizontalProperties = doubleBarGraph.HorizontalBar.PositiveBar;
      this.DataContext = doubleBarGraph;
      InitializeComponent();
      Grid.SetRow(this, 2);
      // This is set last, so selection changes raised while InitializeComponent applies bindings
      // do not swap the vertical bars.
      initialised = true;
    }

    /// <summary>
    /// The button's Tag tells which bar's colour is changed. An unrecognised tag falls through to
    /// the vertical negative bar with black as the starting colour.
    /// </summary>
    private void barColour_Click(object sender, RoutedEventArgs e)
    {
      bool isPositive = false;
      bool isHorizontal = false;
      Color startingColour = Colors.Black;
      // The cast to Button throws when the click's original source is not a Button.
      if ((string)((Button)e.OriginalSource).Tag == "positiveHorizontalBarColour")
      {
        isPositive = true;
        isHorizontal = true;
        startingColour = doubleBarGraph.HorizontalBar.PositiveBar.Colour;
      }
      else if ((string)((Button)e.OriginalSource).Tag == "positiveVerticalBarColour")
      {
        isPositive = true;
        isHorizontal = false;
        startingColour = doubleBarGraph.VerticalBar.PositiveBar.Colour;
      }
      else if ((string)((Button)e.OriginalSource).Tag == "negativeHorizontalBarColour")
      {
        isPositive = false;
        isHorizontal = true;
        startingColour = doubleBarGraph.HorizontalBar.NegativeBar.Colour;
      }
      else if ((string)((Button)e.OriginalSource).Tag == "negativeVerticalBarColour")
      {
        isPositive = false;
        isHorizontal = false;
        startingColour = doubleBarGraph.VerticalBar.NegativeBar.Colour;
      }
      // The scene properties are read from the application resources under the key
      // "currentSceneProperties". Any change to their custom colours is seen by every panel that
      // reads them.
      SceneProperties currentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];

      System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();
      // Custom colours are written back to the scene only when the dialog returns OK. Choices made
      // in a cancelled dialog are dropped.
      colorDialog.CustomColors = currentSceneProperties.CustomColours.ToArray();
      colorDialog.Color = System.Drawing.Color.FromArgb(startingColour.A, startingColour.R, startingColour.G, startingColour.B);
      Color colorToSet;
      if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
        currentSceneProperties.CustomColours = new List<int>(colorDialog.CustomColors);

        // Pure black is replaced with (2, 2, 2) and the same alpha, so picking R=0, G=0, B=0 never
        // sets exact black. Every other colour is passed through unchanged.
        if (colorDialog.Color.R == 0 && colorDialog.Color.G == 0 && colorDialog.Color.B == 0)
          colorToSet = Color.FromArgb(colorDialog.Color.A, 2, 2, 2);
        else
          colorToSet = Color.FromArgb(colorDialog.Color.A, colorDialog.Color.R, colorDialog.Color.G, colorDialog.Color.B);

        if (isHorizontal)
          doubleBarGraph.HorizontalBar.ChangeColour(colorToSet, isPositive);
        else
          doubleBarGraph.VerticalBar.ChangeColour(colorToSet, isPositive);

      }
      // The click is marked handled whether or not the dialog was confirmed, so it does not route
      // any further.
      e.Handled = true;
    }

    /// <summary>
    /// The graph size and all four bar locations are copied before the background image is loaded.
    /// CheckBarPosition then receives the values from before the load.
    /// </summary>
    private void myExpander_ButtonPressed(object sender, EventArgs e)
    {
      Size tempSize = new Size(doubleBarGraph.Properties.Size.Width, doubleBarGraph.Properties.Size.Height);
      Point tempNegativeHorizontalBarLocation = new Point(doubleBarGraph.HorizontalBar.NegativeBar.Properties.Location.X, doubleBarGraph.HorizontalBar.NegativeBar.Properties.Location.Y);
      Point tempPositiveHorizontalBarLocation = new Point(doubleBarGraph.HorizontalBar.PositiveBar.Properties.Location.X, doubleBarGraph.HorizontalBar.PositiveBar.Properties.Location.Y);
      Point tempNegativeVerticalBarLocation = new Point(doubleBarGraph.VerticalBar.NegativeBar.Properties.Location.X, doubleBarGraph.VerticalBar.NegativeBar.Properties.Location.Y);
      Point tempPositiveVerticalBarLocation = new Point(doubleBarGraph.VerticalBar.PositiveBar.Properties.Location.X, doubleBarGraph.VerticalBar.PositiveBar.Properties.Location.Y);

      File_Routines.ElementFileRoutines efr = new VideoVBOXSetup.File_Routines.ElementFileRoutines();

      efr.LoadBackgroundImage(doubleBarGraph);

      BarGraph.CheckBarPosition(doubleBarGraph, doubleBarGraph.HorizontalBar.NegativeBar, tempSize, tempNegativeHorizontalBarLocation);
      BarGraph.CheckBarPosition(doubleBarGraph, doubleBarGraph.HorizontalBar.PositiveBar, tempSize, tempPositiveHorizontalBarLocation);

      BarGraph.CheckBarPosition(doubleBarGraph, doubleBarGraph.VerticalBar.NegativeBar, tempSize, tempNegativeVerticalBarLocation);
      BarGraph.CheckBarPosition(doubleBarGraph, doubleBarGraph.VerticalBar.PositiveBar, tempSize, tempPositiveVerticalBarLocation);
    }




    public event PropertyChangedEventHandler PropertyChanged;

    private void OnNotify(string PropertyName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
      }
    }

    private bool initialised;

    /// <summary>
    /// Only the two vertical directions pass this filter, so the vertical fill-direction list
    /// offers just TopToBottom and BottomToTop.
    /// </summary>
    private void VerticalFillDirections_Filter(object sender, FilterEventArgs e)
    {
      e.Accepted = ((FillDirections)e.Item == FillDirections.TopToBottom || (FillDirections)e.Item == FillDirections.BottomToTop);
    }

    /// <summary>
    /// After construction, each selection change calls SwapBars, which trades the bars' ends and
    /// fill directions. Choosing the other vertical direction therefore flips the bar layout.
    /// </summary>
    private void VerticalFillDirection_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (initialised)
        doubleBarGraph.VerticalBar.SwapBars();
    }


    /// <summary>
    /// This acts only while the graph is transparent. The mouse-down is swallowed, leaving the
    /// checkbox as it is, when any of the four CanTransparencyBeRemoved calls returns true. The ||
    /// stops at the first call that returns true.
    /// </summary>
    private void CheckBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      if (doubleBarGraph.Properties.IsTransparent)
      {
        e.Handled = (DataLinkedElement.CanTransparencyBeRemoved(doubleBarGraph.HorizontalBar.NegativeBar, doubleBarGraph.Properties.BackgroundImageUri, 0, true) ||
                     DataLinkedElement.CanTransparencyBeRemoved(doubleBarGraph.HorizontalBar.PositiveBar, doubleBarGraph.Properties.BackgroundImageUri, 0, true) ||
                     DataLinkedElement.CanTransparencyBeRemoved(doubleBarGraph.VerticalBar.NegativeBar, doubleBarGraph.Properties.BackgroundImageUri, 0, true) ||
                     DataLinkedElement.CanTransparencyBeRemoved(doubleBarGraph.VerticalBar.PositiveBar, doubleBarGraph.Properties.BackgroundImageUri, 0, true));
      }
    }
  }
}
