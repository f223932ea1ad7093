/*
 * Window that lists the functions from MathsChannel.AvailableFunctions for the user to pick from.
 * Initialize copies them into a bindable collection before InitializeComponent, so the XAML
 * bindings find the list already filled. Double-clicking a list entry turns the entry's Usage text
 * into an insertable form and raises MathsFunctionSelected with it. The window stays open until
 * its button closes it.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace VideoVBOXSetup
{
    /// <summary>
    /// Interaction logic for MathsFunctionsHelp.xaml
    /// </summary>
    public partial class MathsFunctionsHelp : Window, INotifyPropertyChanged
    {
        #region Events
        public event EventHandler<MathsFunctionSelectedEventArgs> MathsFunctionSelected;
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Private Fields
        private ObservableCollection<MathsFunctionDefinition> availableMathsFunctions;
        #endregion Private Fields

        #region Public Properties

        public ObservableCollection<MathsFunctionDefinition> AvailableMathsFunctions
        {
            get
            {
                return availableMathsFunctions;
            }
            set
            {
                if (availableMathsFunctions != value)
                {
                    availableMathsFunctions = value;
                    OnNotify("AvailableMathsFunctions");
                }
            }
        }
        #endregion Public Properties

        #region Constructors
        public MathsFunctionsHelp(): base()
        {
            Initialize(null);
        }
        public MathsFunctionsHelp(Window parent) : base()
        {
            Initialize(parent);
        }
        #region Private Methods
        private void Initialize(Window parent)
        {            
            if (parent != null)
            {
                // An owned window stays above its owner and is closed with it.
                this.Owner = parent;
            }
            this.AvailableMathsFunctions = new ObservableCollection<MathsFunctionDefinition>();
            foreach (MathsFunctionDefinition function in MathsChannel.AvailableFunctions)
            {
                this.AvailableMathsFunctions.Add(function);
            }

            this.InitializeComponent();
        }
        #endregion
        #endregion

        #region Private Methods
        private void OnNotify(string PropertyName)
        {
            // Raising only when a handler is attached avoids invoking a null delegate.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }
        #endregion
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicks with no selected item, such as on empty list space, are ignored.
            if (((System.Windows.Controls.ListBox)sender).SelectedItem != null)
            {
                string mathsFunction = ((MathsFunctionDefinition)((System.Windows.Controls.ListBox)sender).SelectedItem).Usage;
                // Removes the character right after the first "(x", which is the x, and then the
                // first 'y' anywhere in the text; for example "max(x,y)" becomes "max(,y)" and
                // then "max(,)".
                if (mathsFunction.IndexOf("(x") != -1)
                {
                    mathsFunction = mathsFunction.Remove(mathsFunction.IndexOf("(x")+1,1);
                }

                if (mathsFunction.IndexOf('y') != -1)
                {
                    mathsFunction = mathsFunction.Remove(mathsFunction.IndexOf('y'),1);
                }

                if (MathsFunctionSelected != null)
                {
                    MathsFunctionSelected(this, new MathsFunctionSelectedEventArgs(mathsFunction));
                }                    
            }
        }
    }
}
