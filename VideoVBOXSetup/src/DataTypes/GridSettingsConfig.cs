using System.ComponentModel;

namespace VideoVBOXSetup.DataTypes
{
    /// <summary>
    /// Graph grid display settings. By default the grid is shown with spacing 10.
    /// </summary>
    internal class GridSettingsConfig : INotifyPropertyChanged
    {
        #region Private fields

        /// <summary>
        /// Grid spacing, defaults to 10
        /// </summary>
        private uint gridSpacing = 10;

        /// <summary>
        /// Flag for configuring whether or not to show the graph grid
        /// </summary>
        private bool showGrid = true;

        #endregion

        #region Properties

        /// <summary>
        /// Grid Spacing
        /// </summary>
        public uint GridSpacing
        {
            get
            {
                return gridSpacing;
            }

            set
            {
                // uint rules out negative spacing, but zero is still accepted.
                if (gridSpacing != value)
                {
                    gridSpacing = value;
                    OnNotify("GridSpacing");
                }
            }
        }

        /// <summary>
        /// Show Grid
        /// </summary>
        public bool ShowGrid
        {
            get
            {
                return showGrid;
            }

            set
            {
                // PropertyChanged fires only when the value actually changes.
                if (showGrid != value)
                {
                    showGrid = value;
                    OnNotify("ShowGrid");
                }
            }
        }
        #endregion

        #region Functions

        /// <summary>
        /// Event to indicate that a value has changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Method to check if a property changed and invoke event if property exists
        /// </summary>
        /// <param name="propertyName">Name of property that has changed</param>
        private void OnNotify(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
