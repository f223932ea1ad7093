/*
 * Provides the maths channel editor window: the user builds an equation in a text box from
 * function templates picked in a help window and data-source tokens such as 'G3' picked from
 * tabbed lists, and OK checks it before saving. On OK, function names are lower-cased, tokens are
 * put in canonical case and counted, the user gives a test value for each distinct token, and
 * these values are substituted in. MathsChannel.EvaluateExpression is then applied until a number
 * remains. If that works and the user accepts the shown results, the channel's equation, formatted
 * equation and data sources are replaced, and module inputs have their Log flags updated. Two
 * one-way converters hide module tabs and build the "'TAGn' - name" labels that the insert buttons
 * cut back to a token.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using VideoVBOXSetup.Data_Linked_Elements;
using Melmevo.Comms.LowLevel;
using System.ComponentModel;
using Melmevo.DataTypes.CAN;
using System.Text.RegularExpressions;
using System.Threading;
using VideoVBOXSetup.File_Routines;
using System.Globalization;

namespace VideoVBOXSetup
{
    /// <summary>
    /// Interaction logic for MathsChannelSetup.xaml
    /// </summary>
    public partial class MathsChannelSetup : Window,INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the most recent help window; each click on info replaces it with a new one.
        /// </summary>
        MathsFunctionsHelp mfh;
        MathsChannel channel;

        public MathsChannel Channel
        {
            get { return channel; }
            // The setter is private, so only Initialize assigns the channel. PropertyChanged is
            // raised only when a different instance is set.
            private set 
            {

                if (channel != value)
                {
                    channel = value;
                    OnNotify("Channel");
                }
            }
        }

        /// <summary>
        /// Focus is set once the content has rendered, so typing goes straight into the equation
        /// box.
        /// </summary>
        private void root_ContentRendered(object sender, EventArgs e)
        {
            Keyboard.Focus(theEquation);
        }

        public MathsChannelSetup(MathsChannel channel)
        {
            Initialize(channel);
        }

        public MathsChannelSetup()
        {
            Initialize(null);
        }

        /// <summary>
        /// Both constructors run this. A null channel yields a new MathsChannel with an empty
        /// equation box; otherwise the channel's equation is copied into the box. The icon is set
        /// only when SetIconImage returns one.
        /// </summary>
        private void Initialize(MathsChannel channel)
        {
            InitializeComponent();
            ImageSource imageSource = Window1.SetIconImage();
            if (imageSource != null)
            {
                Icon = imageSource;
            }
            if (channel != null)
            {
                Channel = channel;
                theEquation.Text = Channel.Equation;
            }
            else
            {
                this.Channel = new MathsChannel();
            }

        }

        /// <summary>
        /// Event to signal to the host application that a property
        /// has changed.  This event is used to update the UI.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Signals that a property has changed...
        /// </summary>
        /// <param name="PropertyName">The property that has changed</param>
        private void OnNotify(string PropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }

        private void info_Click(object sender, RoutedEventArgs e)
        {
            mfh = new MathsFunctionsHelp();
            mfh.Owner = this;
            // Opens the help window without blocking. Each chosen function is inserted at the
            // caret, and the caret is placed just after its first '('. For example, inserting
            // "abs(x)" at position 5 puts the caret at 5 + 3 + 1 = 9. With no '(', IndexOf gives
            // -1 and the caret stays at the insertion point.
            mfh.MathsFunctionSelected += delegate(object o, MathsFunctionSelectedEventArgs ea)
            {
                int position = theEquation.SelectionStart;
                theEquation.Text = theEquation.Text.Insert(position, ea.MathsFunction);
                theEquation.SelectionStart = position + ea.MathsFunction.IndexOf('(') + 1;
                theEquation.Focus();

            };
            mfh.Show();
        }

        private void DataSourceButton_Click(object sender, RoutedEventArgs e)
        {
            // The button text has the form "'G3' - Speed", as built by
            // SelectedDataSourceTextConverter. IndexOf("' - ") finds the closing quote, and the +1
            // keeps it, giving "'G3'". If the separator is missing, the length is 0 and nothing is
            // inserted.
            string textToInsert = ((TextBlock)((Button)sender).Content).Text.Substring(0, ((TextBlock)((Button)sender).Content).Text.IndexOf("' - ") + 1);

            int position = theEquation.SelectionStart;
            theEquation.Text = theEquation.Text.Insert(position, textToInsert);

            theEquation.SelectionStart = position + textToInsert.Length;
            theEquation.Focus();
        }

        private void CANViewSource_Filter(object sender, FilterEventArgs e)
        {
            e.Accepted = ((newFullCAN)e.Item).IsValid;
        }

        /// <summary>
        /// Tells the user that the formula, shown below the message, cannot be worked out.
        /// </summary>
        private static void ShowFormulaError(string equation)
        {
            ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Information"], (string)Application.Current.Resources["There is an error in the formula."] + System.Environment.NewLine + (string)Application.Current.Resources["Please check equation and test values."] + System.Environment.NewLine + System.Environment.NewLine + equation);
        }

        private void ok_Click(object sender, RoutedEventArgs e)
        {
            CultureInfo currentCulture = CultureInfo.CurrentCulture;
            StringBuilder sb = new StringBuilder();
            // Builds an alternation of every function name, such as "abs|sin", and lower-cases
            // each case-insensitive match throughout the text.
            foreach (MathsFunctionDefinition mfd in MathsChannel.AvailableFunctions)
            {
                sb.Append(string.Format("{0}|", mfd.Name));
            }
            Regex re = new Regex(sb.Remove(sb.Length - 1, 1).ToString(), RegexOptions.IgnoreCase);
            MatchCollection mc = re.Matches(theEquation.Text);
            foreach (Match m in mc)
            {
                theEquation.Text = theEquation.Text.Replace(m.ToString(), m.ToString().ToLower());
            }
            sb = new StringBuilder();
            // Each tab whose content is a ListBox adds a token pattern from its Tag. A tag "G"
            // gives 'G[0-9]+([0-9]*)', which matches 'G12' or 'g12'.
            foreach (UIElement ti in DataSourceTabControl.Items)
            {
                if (ti is TabItem)
                {
                    if (((TabItem)ti).Content is ListBox)
                    {
                        sb.Append("'");
                        sb.Append(((ListBox)((TabItem)ti).Content).Tag.ToString());
                        sb.Append("[0-9]+([0-9]*)'");
                        sb.Append('|');
                    }
                }
            }
            int Limit = 10;  //No More than 10 Data Sources Allowed
            sb = sb.Remove(sb.Length - 1, 1);
            re = new Regex(sb.ToString(), RegexOptions.IgnoreCase);
            mc = re.Matches(theEquation.Text);

            // Count includes repeats, so 'G1' used twice counts as two toward the limit of 10.
            if (mc.Count > Limit)
            {
                ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Information"], (string)Application.Current.Resources["The number of datasources in use exceeds the maximum number allowed."] + System.Environment.NewLine + string.Format((string)Application.Current.Resources["Maximum number allowed is"] + " {0}", Limit));
                return;
            }
            string temp;
            foreach (Match m in mc)
            {
                // Canonical case is upper case, except the uIM prefix. For example, 'uim3' becomes
                // 'UIM3' and then 'uIM3'. Replace changes every occurrence of the token, not only
                // this match.
                if (m.ToString().ToUpper().StartsWith("'UIM"))
                {
                    temp = m.ToString().ToUpper();
                    temp = temp.Replace("UIM", "uIM");
                    theEquation.Text = theEquation.Text.Replace(m.ToString(), temp);
                }
                else
                {
                    theEquation.Text = theEquation.Text.Replace(m.ToString(), m.ToString().ToUpper());
                }
            }

            // All spaces are removed so that tokens and numbers sit next to the symbols matched
            // later.
            string s = theEquation.Text;
            while (s.IndexOf(' ') >= 0)
            {
                s = s.Remove(s.IndexOf(' '), 1);
            }
            // This regex is case-sensitive. It still matches because the tokens are now in the
            // case of their tab tags.
            re = new Regex(sb.ToString());
            mc = re.Matches(s);

            List<double> dataSourceValues = new List<double>(mc.Count);
            List<string> matchesDone = new List<string>(mc.Count);
            List<string> dataSourcesStrings = new List<string>(mc.Count);
            int i;

            // matchesDone, dataSourceValues and dataSourcesStrings each gain one entry per token
            // occurrence, so index j refers to the same token in all of them. A repeated token
            // reuses the entry found at index i.
            for (int j = 0; j < mc.Count; j++)
            {
                i = matchesDone.IndexOf(mc[j].ToString());
                if (i == -1)
                {
                    InputQueryDialog IQ = new InputQueryDialog();
                    string target = string.Empty;
                    // The prefix is chosen in this order: G, C, MIM, uIM, DB. It must equal a
                    // tab's Tag so that the matching list is found.
                    if (mc[j].ToString().StartsWith("'G"))
                    {
                        target = "G";
                    }
                    else if (mc[j].ToString().StartsWith("'C"))
                    {
                        target = "C";
                    }
                    else if (mc[j].ToString().StartsWith("'MIM"))
                    {
                        target = "MIM";
                    }
                    else if (mc[j].ToString().StartsWith("'uIM"))
                    {
                        target = "uIM";
                    }
                    else if (mc[j].ToString().StartsWith("'DB"))
                    {
                        target = "DB";
                    }

                    // Extracts the number between the prefix and the closing quote. For example,
                    // "'MIM3'" gives IndexOf("MIM") = 1, then 1 + 3 = 4, then "3'", then "3".
                    temp = mc[j].ToString().Substring(mc[j].ToString().IndexOf(target) + target.Length);
                    temp = temp.Substring(0, temp.IndexOf("'"));

                    foreach (TabItem ti in DataSourceTabControl.Items)
                    {
                        if (((string)((ListBox)ti.Content).Tag == target))
                        {
                            // A number past the end of the tab's list names no source.
                            if (int.Parse(temp) >= ((ListBox)ti.Content).Items.Count)
                            {
                                ShowFormulaError(theEquation.Text);
                                return;
                            }
                            // The display name depends on what the list holds: plain text, a
                            // module channel's Name, or a CAN input's Name.
                            if (((ListBox)ti.Content).Items[int.Parse(temp)] is string)
                            {
                                dataSourcesStrings.Add((string)((ListBox)ti.Content).Items[int.Parse(temp)]);
                            }
                            else if (((ListBox)ti.Content).Items[int.Parse(temp)] is MIM01Channel)
                            {
                                dataSourcesStrings.Add(((MIM01Channel)((ListBox)ti.Content).Items[int.Parse(temp)]).Name);
                            }
                            else if (((ListBox)ti.Content).Items[int.Parse(temp)] is newFullCAN)
                            {
                                dataSourcesStrings.Add(((CANData)((newFullCAN)((ListBox)ti.Content).Items[int.Parse(temp)])).Name);
                            }
                            IQ.labeledit.LabelText = mc[j].ToString() + " - " + dataSourcesStrings[dataSourcesStrings.Count - 1];
                            break;
                        }
                    }
                    // The dialog is modal, so a value is captured for each distinct token before
                    // the loop moves on.
                    IQ.ShowDialog();

                    Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
                    dataSourceValues.Add(IQ.Value);
                    Thread.CurrentThread.CurrentCulture = currentCulture;
                }
                else
                {
                    dataSourceValues.Add(dataSourceValues[i]);
                    dataSourcesStrings.Add(dataSourcesStrings[i]);
                }
                matchesDone.Add(mc[j].ToString());
            }

            // en-GB stays in force through the substitution and the parse loop, so a value of 3.5
            // is written as "3.5" and TryParse reads it back.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
            for (int j = 0; j < matchesDone.Count; j++)
            {
                // For example, "'G1'*2" with the value 3.5 becomes "3.5*2". Later entries for a
                // repeated token find nothing left to replace.
                s = s.Replace(matchesDone[j], dataSourceValues[j].ToString());
            }

            sb = new StringBuilder();
            sb.Append(MathsChannel.MathsFunctionsRegEx);
            sb.Append('|');         
            sb.Append(MathsChannel.StandardSymbolsRegEx);
            re = new Regex(sb.ToString(), RegexOptions.IgnoreCase);
            mc = re.Matches(s);
            sb.Length = 0;

            // Walks s in step with each recognized function or symbol. Characters of s that do not
            // match the next expected character are copied into sb, with a line break after each
            // such run, and any tail after the last match is appended.
            int pos = 0;

            sb.Length = 0;
            StringBuilder report = new StringBuilder();
            bool doneFix = false;
            foreach (Match m in mc)
            {
                report.AppendLine(m.ToString());
                for (int j = 0; j < m.ToString().Length; j++)
                {
                    while (s[pos] != m.ToString()[j])
                    {
                        sb.Append(s[pos++]);
                        doneFix = true;
                    }
                    pos++;
                }
                if (doneFix)
                {
                    sb.AppendLine();
                    doneFix = false;
                }
            }
            while (pos < s.Length)
            {
                sb.Append(s[pos++]);
            }


            // Evaluation is repeated until the text parses as a number, EvaluateExpression returns
            // false, or a pass changes nothing. solvable remains true on exit only when the text
            // parsed into answer; every other exit leads to the error message.
            string equation = s;
            string test = equation;
            double answer = default(double);
            bool solvable = true;
            while (solvable && !(double.TryParse(equation, out answer)))
            {
                solvable = MathsChannel.EvaluateExpression(ref equation);
                if (equation == test)
                {
                    solvable = false;
                }
                test = equation;
            }

            // The user's culture returns before any text is built for display.
            Thread.CurrentThread.CurrentCulture = currentCulture;
            if (solvable)
            {
                // The match list collected during the walk is discarded; the report now lists
                // sources and the result.
                report.Length = 0;

                SceneProperties sp = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
                string theSource = string.Empty;
                // Before the sources are replaced, each old MIM or uIM source stops logging unless
                // some child layer still uses it as its source. A non-string entry leaves
                // theSource as it was on the previous pass. Any index or parse failure is ignored.
                for (int j = 0; j < Channel.DataSources.Count; j++)
                {
                    bool usedByLayer = false;
                    if (Channel.DataSources[j] is string)
                    {
                        theSource = (string)Channel.DataSources[j];
                    }
                    if (theSource.StartsWith("'MIM") || theSource.ToUpper().StartsWith("'UIM"))
                    {
                        try
                        {
                            // Removes the quote and the three-letter prefix, then the closing
                            // quote. For example, "'MIM3'" gives "3".
                            temp = theSource.Remove(0, 4);
                            temp = temp.Remove(temp.Length - 1);

                            object source;
                            if (theSource.ToUpper().StartsWith("'MIM"))
                            {
                                source = sp.CAN.MIM01Inputs[int.Parse(temp)];
                            }
                            else
                            {
                                source = sp.CAN.MicroInputs[int.Parse(temp)];
                                
                            }
                            foreach (ChildLayer cl in sp.ChildLayers)
                            {
                                if (cl.Child.SelectedSource == source)
                                {
                                    usedByLayer = true;
                                    break;
                                }
                            }
                            if (!usedByLayer)
                            {
                                if (theSource.ToUpper().StartsWith("'MIM"))
                                {
                                    sp.CAN.MIM01Inputs[int.Parse(temp)].Log = false;
                                }
                                else
                                {
                                    sp.CAN.MicroInputs[int.Parse(temp)].Log = false;
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                // Logging is switched off for old sources before it is switched on for new ones,
                // so a source used both before and after ends up logged.
                Channel.DataSources.Clear();
                foreach (string t in matchesDone)
                {
                    if (t.StartsWith("'C"))
                    {
                        // For CAN tokens, "'C4'" reduces to "4", and the input object itself is
                        // stored rather than the token text. The number is the position in the
                        // CAN tab, which lists only the valid inputs.
                        temp = t.Remove(0, 2);
                        temp = temp.Remove(temp.Length - 1);
                        Channel.DataSources.Add(sp.CAN.Inputs.Where(input => input.IsValid).ElementAt(int.Parse(temp)));
                    }
                    else
                    {
                        Channel.DataSources.Add(t);
                    }
                    // Each MIM or uIM source the new equation uses is marked for logging.
                    if (t.ToUpper().StartsWith("'MIM") || t.ToUpper().StartsWith("'UIM"))
                    {
                        temp = t.Remove(0, 4);
                        temp = temp.Remove(temp.Length - 1);
                        if (t.ToUpper().StartsWith("'MIM"))
                        {
                            sp.CAN.MIM01Inputs[int.Parse(temp)].Log = true;
                        }
                        else
                        {
                            sp.CAN.MicroInputs[int.Parse(temp)].Log = true;
                        }
                    }
                }

                // Entries are taken from the front of the lists. A token is reported only at its
                // last occurrence, so each one appears once. For example, ['G1','C0','G1'] reports
                // C0 and then G1.
                while (matchesDone.Count > 0)
                {
                    temp = matchesDone[0];
                    matchesDone.RemoveAt(0);
                    if (matchesDone.IndexOf(temp) == -1)
                    {
                        report.AppendLine(string.Format("{0} - {1} = {2}", temp, dataSourcesStrings[0], dataSourceValues[0]));
                    }
                    dataSourceValues.RemoveAt(0);
                    dataSourcesStrings.RemoveAt(0);
                }
                report.AppendLine();
                // The result is shown with a format chosen by GetFormatString for its value.
                report.AppendLine(string.Format("{0} = {1}", theEquation.Text, answer.ToString(MathsChannel.GetFormatString(answer))));

                if (MessageBox.Show(report.ToString() + Environment.NewLine + Environment.NewLine + (string)Application.Current.Resources["Is result OK?"], (string)Application.Current.Resources["Confirmation"], MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    Channel.Equation = theEquation.Text;
                    // A temporary ValueText that points at this channel lets the shared save
                    // routine produce the formatted equation.
                    ValueText vt = new ValueText(false, false);
                    vt.Tag = "DummyElementForMathsChannelOnly";
                    vt.ElementParameterType = ElementParameterTypes.MathsChannel;
                    vt.SelectedSource = Channel;
                    Channel.FormattedEquation = SharedSaveRoutines.GetSourceString(vt, null);
                    vt = null;

                    //make sure functions are in lower case in the equation
                    report = new StringBuilder();
                    foreach (MathsFunctionDefinition mfd in MathsChannel.AvailableFunctions)
                    {
                        report.Append(string.Format("{0}|", mfd.Name));
                    }
                    re = new Regex(report.Remove(report.Length - 1, 1).ToString(), RegexOptions.IgnoreCase);
                    mc = re.Matches(Channel.Equation);
                    foreach (Match m in mc)
                    {
                        Channel.Equation = Channel.Equation.Replace(m.ToString(), m.ToString().ToLower());
                    }

                    // Setting DialogResult closes a window opened with ShowDialog and returns true
                    // to the caller.
                    DialogResult = true;
                }
            }
            else
            {
                // The message shows the partly reduced text with values filled in, not the text
                // the user typed.
                ShowFormulaError(equation);
            }
        }
    }

    internal class ModuleTabPageVisibleConverter : IMultiValueConverter
    {
        /// <summary>
        /// values[0] must be the ObservableCollection of child layers. Parameter "MIM" looks for
        /// Micro layers, while "uIM" and any other value look for MIM01 layers. The tab is
        /// collapsed as soon as any layer has that element type; otherwise it stays visible.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility v = Visibility.Visible;
            if (v == Visibility.Visible)
            {
                ElementParameterTypes ept = ElementParameterTypes.MIM01;  //default to MIM
                switch ((string)parameter)
                {
                    case "MIM":
                        ept = ElementParameterTypes.Micro;
                        break;
                    case "uIM":
                        ept = ElementParameterTypes.MIM01;
                        break;
                    default:
                        break;
                }
                foreach (ChildLayer cl in (ObservableCollection< ChildLayer>)values[0])
                {
                    if (cl.Child.ElementParameterType == ept)
                    {
                        v = Visibility.Collapsed;
                        break;
                    }
                }
            }
            return v;
        }

        /// <summary>
        /// The conversion is one-way; converting back always throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    internal class SelectedDataSourceTextConverter : IMultiValueConverter
    {
        /// <summary>
        /// values[0] is the item, values[1] the tab tag and values[2] the list's items. The text is
        /// "'TAGn' - name", where n is the item's index. For example, tag "G", index 2 and item
        /// "Speed" give "'G2' - Speed".
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = string.Empty;
            switch ((string)values[1])
            {
                case "MIM":
                case "uIM":
                    result = string.Format("'{0}{1}' - {2}", values[1], ((System.Windows.Controls.ItemCollection)values[2]).IndexOf(values[0]), ((MIM01Channel)(values[0])).Name);
                    break;
                case "C":
                    result = string.Format("'{0}{1}' - {2}", values[1], ((System.Windows.Controls.ItemCollection)values[2]).IndexOf(values[0]), ((CANData)(newFullCAN)(values[0])).Name);
                    break;
                default:
                    result = string.Format("'{0}{1}' - {2}", values[1], ((System.Windows.Controls.ItemCollection)values[2]).IndexOf(values[0]), values[0]);
                    break;
            }
            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
