/*
 * Combines two BarGraph instances into one bar that is centred on zero, with a negative half and a
 * positive half. Setting TestValue splits the value by its sign: the bar on that side receives it,
 * and the other bar is set back to its zero state. The constructor puts the bars at opposite ends
 * of the given size with fill directions that run apart from each other. It also forwards some of
 * the bars' property changes as notifications prefixed with "DoubleBar.". SwapBars exchanges their
 * places, ChangeColour recolours one bar, and Clone copies the settings together with clones of
 * both bars.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Melmevo.Maths;
using System.ComponentModel;
using System.Windows.Controls;

namespace VideoVBOXSetup.Data_Linked_Elements
{
  public class DoubleBar : INotifyPropertyChanged, ICloneable
  {
    private bool isElementEnabled;

    /// <summary>
    /// The setter pushes the value to both bars, so it needs both bars to exist. Because the value
    /// is forwarded only when it changes, the constructor's first set to true is what enables the
    /// bars.
    /// </summary>
    public bool IsElementEnabled
    {
      get
      {
        return isElementEnabled;
      }

      set
      {
        if (isElementEnabled != value)
        {
          isElementEnabled = value;
          negativeBar.IsElementEnabled = value;
          positiveBar.IsElementEnabled = value;
          OnNotify("IsElementEnabled");

        }
      }
    }

    /// <summary>
    /// Lower end of the range. By default it is -2, which gives the negative bar a range of 0 to 2.
    /// </summary>
    private double minimum = -2;

    public double Minimum
    {
      get
      {
        return minimum;
      }

      set
      {
        if (minimum != value)
        {
          minimum = value;
          OnNotify("Minimum");
        }
      }
    }

    private double maximum = 2;

    public double Maximum
    {
      get
      {
        return maximum;
      }

      set
      {
        if (maximum != value)
        {
          maximum = value;
          OnNotify("Maximum");
        }
      }
    }


    private double testValue;

    /// <summary>
    /// The setter always stores the value and notifies, even when the value is unchanged. A null
    /// bar is skipped. With the defaults of -2 and 2, a value of 0.8 passes (-2, 0, -2) to the
    /// negative bar and (0, 2, 0.8) to the positive bar. A value of -1.5 passes (0, 2, 1.5) to the
    /// negative bar, so that bar works with positive magnitudes, and (0, 2, 0) to the positive bar.
    /// </summary>
    public double TestValue
    {
      get
      {
        return testValue;
      }
      set
      {

        testValue = value;
        OnNotify("TestValue");
        switch (MathsFunctions.Compare(value, 0))
        {
          case ValueIs.Equal:
            if (negativeBar != null)
              negativeBar.SetTestValue(Minimum, 0, Minimum);
            if (positiveBar != null)
              positiveBar.SetTestValue(0, Maximum, 0);
            break;
          case ValueIs.IsGreaterThan:
            if (negativeBar != null)
              negativeBar.SetTestValue(Minimum, 0, Minimum);
            if (positiveBar != null)
              positiveBar.SetTestValue(0, Maximum, value);
            break;
          case ValueIs.IsLessThan:
            if (negativeBar != null)
              negativeBar.SetTestValue(0, -Minimum, -value);
            if (positiveBar != null)
              positiveBar.SetTestValue(0, Maximum, 0);
            break;
          // When the comparison returns any other result, neither bar is updated.
          default:
            break;

        }

      }
    }

    private Color negativeColour;

    /// <summary>
    /// This setter only stores the colour and notifies. ChangeColour is what sets a bar's own
    /// Colour.
    /// </summary>
    public Color NegativeColour
    {
      get
      {
        return negativeColour;
      }

      set
      {
        if (negativeColour != value)
        {
          negativeColour = value;
          OnNotify("NegativeColour");
        }
      }

    }

    private Color positiveColour;

    public Color PositiveColour
    {
      get
      {
        return positiveColour;
      }

      set
      {
        if (positiveColour != value)
        {
          positiveColour = value;
          OnNotify("PositiveColour");
        }
      }
    }

    private BarGraph negativeBar;
    private BarGraph positiveBar;

    public BarGraph NegativeBar
    {
      get
      {
        return negativeBar;
      }
    }

    public BarGraph PositiveBar
    {
      get
      {
        return positiveBar;
      }
    }

    /// <summary>
    /// Swaps the two bars' positions and fill directions, so the bars trade ends. Each bar keeps
    /// its negative or positive role, which means TestValue still feeds the same bars.
    /// </summary>
    public void SwapBars()
    {
      Point tempLocation = new Point(DataLinkedElement.GetLeft(PositiveBar), DataLinkedElement.GetTop(PositiveBar)); ;

      DataLinkedElement.SetLeft(PositiveBar, DataLinkedElement.GetLeft(NegativeBar));
      DataLinkedElement.SetTop(PositiveBar, DataLinkedElement.GetTop(NegativeBar));

      DataLinkedElement.SetLeft(NegativeBar, tempLocation.X);
      DataLinkedElement.SetTop(NegativeBar, tempLocation.Y);

      FillDirections temp = PositiveBar.FillDirection;
      PositiveBar.FillDirection = NegativeBar.FillDirection;
      NegativeBar.FillDirection = temp;
    }


    /// <summary>
    /// Both bars are built with the same arguments, so they share one size. For a horizontal bar
    /// 200 wide and 40 high, with bars 10 high, each bar's top is (int)(20 - 5) = 15. The negative
    /// bar stays at left 0, and the positive bar moves to 200 minus its own width. In the vertical
    /// case the bars are centred across the width, and the positive bar is placed at the bottom.
    /// </summary>
    public DoubleBar(Orientation orientation, Size size)
    {

      negativeBar = new BarGraph(orientation, false, false, true);
      positiveBar = new BarGraph(orientation, false, false, true);
      switch (orientation)
      {
        case Orientation.Horizontal:
          DataLinkedElement.SetTop(negativeBar, (int)((size.Height / 2) - (negativeBar.Height / 2)));
          DataLinkedElement.SetTop(positiveBar, (int)((size.Height / 2) - (positiveBar.Height / 2)));
          DataLinkedElement.SetLeft(positiveBar, size.Width - positiveBar.Width);
          negativeBar.FillDirection = FillDirections.RightToLeft;
          positiveBar.FillDirection = FillDirections.LeftToRight;
          break;
        case Orientation.Vertical:
          DataLinkedElement.SetLeft(positiveBar, (int)((size.Width / 2) - (positiveBar.Width / 2)));
          DataLinkedElement.SetLeft(negativeBar, (int)((size.Width / 2) - (negativeBar.Width / 2)));
          DataLinkedElement.SetTop(positiveBar, size.Height - negativeBar.Height);
          negativeBar.FillDirection = FillDirections.BottomToTop;
          positiveBar.FillDirection = FillDirections.TopToBottom;
          break;
      }

      // This runs after the bars are created, because the setter writes to both of them.
      IsElementEnabled = true;

      PositiveBar.PropertyChanged += BarGraph_PropertyChanged;
      NegativeBar.PropertyChanged += BarGraph_PropertyChanged;

    }

    /// <summary>
    /// Passes on only source and parameter-type changes. A bar's "BarGraph.SelectedSource" change
    /// is re-raised as "DoubleBar.BarGraph.SelectedSource".
    /// </summary>
    private void BarGraph_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "BarGraph.SelectedSource" || e.PropertyName == "BarGraph.ElementParameterType")
      {
        OnNotify("DoubleBar." + e.PropertyName);
      }
    }

    /// <summary>
    /// The switch covers both bool values, so the default branch never runs.
    /// </summary>
    public void ChangeColour(Color newColour, bool isPositive)
    {
      const bool POSITIVE = true, NEGATIVE = false;

      switch (isPositive)
      {
        case NEGATIVE:
          NegativeBar.Colour = newColour;
          break;
        case POSITIVE:
          PositiveBar.Colour = newColour;
          break;
        default:
          break;
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnNotify(string PropertyName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
      }
    }

    /// <summary>
    /// The object initialiser assigns in the order it is written. IsElementEnabled is therefore
    /// applied to the constructor's bars before they are replaced, and each cloned bar keeps
    /// whatever state BarGraph.Clone gives it. TestValue is not copied.
    /// </summary>
    public object Clone()
    {
      // The bars built by this constructor are replaced by clones of this instance's bars. The
      // orientation and empty size passed here only affect the bars that are discarded. The
      // clones' changes are passed on as the discarded bars' were.
      DoubleBar clone = new DoubleBar(Orientation.Horizontal, new Size())
      {
        IsElementEnabled = this.IsElementEnabled,
        Minimum = this.Minimum,
        Maximum = this.Maximum,
        NegativeColour = this.NegativeColour,
        PositiveColour = this.PositiveColour,
        negativeBar = (BarGraph)this.NegativeBar.Clone(),
        positiveBar = (BarGraph)this.PositiveBar.Clone()
      };
      clone.PositiveBar.PropertyChanged += clone.BarGraph_PropertyChanged;
      clone.NegativeBar.PropertyChanged += clone.BarGraph_PropertyChanged;
      return clone;
    }
  }

}
