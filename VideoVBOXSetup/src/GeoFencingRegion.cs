using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using VideoVBOXSetup.Helpers;
using System.Windows;
using Melmevo.Maths;

namespace VideoVBOXSetup
{
    /// <summary>
    /// Class to hold the Geofencing regions
    /// </summary>
    public class GeoFencingRegion : INotifyPropertyChanged
    {
        #region Events
        /// <summary>
        /// Event to indicate geo fencing region needs to be removed
        /// </summary>
        internal event EventHandler RemoveRegion;

        /// <summary>
        /// Event to indicate that a value has changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Private fields
        /// <summary>
        /// Name of this region
        /// </summary>
        private string name;

        /// <summary>
        /// Clear this region
        /// </summary>
        private ICommand clearRegion;
        #endregion

        #region Functions
        /// <summary>
        /// Method to check if a property changed and invoke event if property exists
        /// </summary>
        /// <param name="PropertyName">Name of property that has changed</param>
        private void OnNotify(string PropertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Contructor that adds name and points
        /// </summary>
        internal GeoFencingRegion(string name, List<Point> points)
        {
            // Name goes through its setter, so PropertyChanged fires only if a handler is already
            // attached.
            Name = name;
            Points = new List<Point>(points.Count);
            foreach (Point newPoint in points)
            {
                Points.Add(new Point(newPoint.X, newPoint.Y));
            }
        }         
        #endregion

        #region Properties
        /// <summary>
        /// Name of this region
        /// </summary>
        public string Name 
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    OnNotify("Name");
                }
            }
        }

        /// <summary>
        /// Points that apply to this region
        /// </summary>
        public List<Point> Points { get; private set; }

        /// <summary>
        /// Command to Clear Region
        /// </summary>
        public ICommand ClearRegion
        {
            // The command is created on first read and reused after that.
            get { return clearRegion ?? (clearRegion = new TestCommand(ExecuteClearRegion, CanExecuteClearRegion)); }
            set { clearRegion = value; }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Command to clear this region
        /// </summary>
        public bool CanExecuteClearRegion(object param)
        {
            return true;
        }

        /// <summary>
        /// Command to clear this region
        /// </summary>
        public void ExecuteClearRegion(object param)
        {
            if (RemoveRegion != null)
                RemoveRegion(this, EventArgs.Empty);
        }
        #endregion
    }
}
