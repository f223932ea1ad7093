/*
 * Lets the user choose how to get a circuit: from the circuit database or manually. After the
 * window closes, the caller reads Action and CircuitName. Both keep their starting values, None
 * and empty, if the window closes without a choice or the database returns no file.
 * StartFinishDataBaseSetup relabels the texts and title for the start/finish line case.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;


namespace VideoVBOXSetup.Data_Linked_Elements
{
    /// <summary>
    /// Interaction logic for TrackmapWizard.xaml
    /// </summary>
    public partial class TrackmapWizard : Window
    {
        public enum Actions { None, LoadFromDataBase, LoadManually };

        public Actions Action
        {
            get { return action; }
            private set { action = value; }
        }
        Actions action = Actions.None;

        public string CircuitName
        {
            get { return circuitName; }
            private set { circuitName = value; }
        }
        string circuitName = string.Empty;

        public TrackmapWizard()
        {
            InitializeComponent();

            ImageSource icon = Window1.SetIconImage();

            if (icon != null)
            {
                this.Icon = icon;
            }
        }

        public void StartFinishDataBaseSetup()
        {
            DataBaseText.Text = (string)Application.Current.Resources["Select s/f line from Database"];
            ManualText.Text = (string)Application.Current.Resources["Load s/f line manually"];
            Title = (string)Application.Current.Resources["Start/finish database"];
        }

        void DataBaseButton_Click(object sender, RoutedEventArgs e)
        {
            string databaseFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), 
                @"Melmevo\CIR files");

            // Without the database folder, an information message is shown and the wizard stays
            // open with Action unchanged.
            if (!Directory.Exists(databaseFolder))
            {
                InformationMessage informationMessage = (InformationMessage)Application.Current.Resources["InformationMessage"];

                informationMessage.ShowInformationMessage((string)Application.Current.Resources["Information"],
                    (string)Application.Current.Resources["CIRDatabaseNotFound"]);
                return;
            }
            
            TrackmapDatabase trackmapDatabase = new TrackmapDatabase();

                trackmapDatabase.ShowDialog();

                // An empty name means the database window closed without confirming a file. The
                // wizard then closes anyway with Action still None.
                if (!string.IsNullOrEmpty(trackmapDatabase.CircuitName))
                {
                    //Run database and set the result in the action property
                    Action = Actions.LoadFromDataBase;
                    //If file name is not empty then return the chosen file name
                    CircuitName = trackmapDatabase.CircuitName;
                }

            Close();
        }

        private void ManualButton_Click(object sender, RoutedEventArgs e)
        {
            Action = Actions.LoadManually;
            Close();
        }
    }
}
