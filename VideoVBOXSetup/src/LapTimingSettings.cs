/*
 * Holds a scene's lap-timing options and sends their change notifications to the handler passed to
 * the constructor. The options are gate width, counts of start and finish line crossings to
 * ignore, a beep-at-speed sub-object and the collection of split positions. The clear, load and
 * save commands are created lazily and do not work on this instance. They work on the LapTiming of
 * the SceneProperties stored in application resources under "currentSceneProperties". Load either
 * redraws track map layers after a database choice, or reads a split file whose result arrives
 * later through the SplitFileStatusComplete event. Save writes start/finish, finish and split
 * sections to a text file in a fixed layout.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Threading;
using VideoVBOXSetup.Data_Linked_Elements;
using VideoVBOXSetup.Helpers;
using Melmevo.DataTypes;
using Microsoft.Win32;
using Melmevo.FileRoutines;
using System.Windows;
using Enumeration.Localization;

namespace VideoVBOXSetup
{
    class LapTimingSettings : INotifyPropertyChanged
    {
        #region Constructors

        /// <summary>
        /// Reading BeepAtSpeed here creates that instance and hooks its notifications to the same
        /// handler, so the handler receives property names from both objects.
        /// </summary>
        public LapTimingSettings(PropertyChangedEventHandler onPropertyChanged)
        {
            PropertyChanged += onPropertyChanged;
            BeepAtSpeed.PropertyChanged += onPropertyChanged;
        }

        #endregion

        #region Fields

        private BeepAtSpeedSettings beepAtSpeed;

        private ICommand clearSplits;

        /// <summary>
        /// Starts at 25.0; the GateWidth setter pulls any assigned value back into
        /// GateWidthMinimum..GateWidthMaximum, but only after a dispatcher pass.
        /// </summary>
        private double gateWidth = 25.0;

        /// <summary>
        /// These bounds are not checked when a value is assigned; only the check queued by the
        /// GateWidth setter applies them.
        /// </summary>
        public readonly double GateWidthMaximum = 100.0;

        public readonly double GateWidthMinimum = 1.1;

        private uint ignoreFinishLineCount;

        private uint ignoreStartLineCount;

        private ICommand loadSplits;

        private ICommand saveSplits;

        private Splits splits;

        #endregion

        #region Properties

        public BeepAtSpeedSettings BeepAtSpeed
        {
            // Created on first read, so the getter never returns null unless null was assigned and
            // then read again, which recreates it.
            get { return beepAtSpeed ?? (beepAtSpeed = new BeepAtSpeedSettings()); }
            set
            {
                if (beepAtSpeed != value)
                {
                    beepAtSpeed = value;
                    OnNotify("BeepAtSpeed");
                }
            }
        }

        public ICommand ClearSplits
        {
            get
            {
                // Built from this class's Execute/CanExecute pair on first read; the setter lets a
                // caller swap in a different command.
                return clearSplits ?? (clearSplits = new TestCommand(ExecuteClearSplits, CanExecuteClearSplits));
            }
            set
            {
                clearSplits = value;
            }
        }

        public double GateWidth
        {
            get { return gateWidth; }
            set
            {
                if (gateWidth != value)
                {
                    gateWidth = value;
                    OnNotify("GateWidth");

                    // The value is stored and announced first, and the range check runs later on
                    // the current thread's dispatcher. For example, setting 150 briefly exposes
                    // 150, then the queued check assigns 100. That re-enters this setter, notifies
                    // again and queues another check, which finds nothing to change. Setting 0.5
                    // ends at 1.1 in the same way.
                    Dispatcher.CurrentDispatcher.BeginInvoke(
                        new CheckValueRange(
                            delegate
                            {
                                if (GateWidth > GateWidthMaximum)
                                {
                                    GateWidth = GateWidthMaximum;
                                }
                                if (GateWidth < GateWidthMinimum)
                                {
                                    GateWidth = GateWidthMinimum;
                                }
                            }));
                }
            }
        }

        public uint IgnoreFinishLineCount
        {
            get { return ignoreFinishLineCount; }
            set
            {
                if (ignoreFinishLineCount != value)
                {
                    ignoreFinishLineCount = value;
                    OnNotify("IgnoreFinishLineCount");
                }
            }
        }

        public uint IgnoreStartLineCount
        {
            get { return ignoreStartLineCount; }
            set
            {
                if (ignoreStartLineCount != value)
                {
                    ignoreStartLineCount = value;
                    OnNotify("IgnoreStartLineCount");
                }
            }
        }

        public ICommand LoadSplits
        {
            get
            {
                return loadSplits ?? (loadSplits = new TestCommand(ExecuteLoadSplits, CanExecuteLoadSplits));
            }
            set
            {
                loadSplits = value;
            }
        }

        public ICommand SaveSplits
        {
            get
            {
                return saveSplits ?? (saveSplits = new TestCommand(ExecuteSaveSplits, CanExecuteSaveSplits));
            }
            set
            {
                saveSplits = value;
            }
        }

        public Splits Splits
        {
            // Lazily created, so binding to Splits always yields a collection even before any is
            // loaded.
            get { return splits ?? (splits = new Splits()); }
            set
            {
                if (value != splits)
                {
                    splits = value;
                    OnNotify("Splits");
                }
            }
        }

        #endregion

        #region Delegates

        /// <summary>
        /// BeginInvoke takes a Delegate, so the anonymous method in GateWidth needs this concrete
        /// delegate type to convert to.
        /// </summary>
        private delegate void CheckValueRange();

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Methods

        public bool CanExecuteClearSplits(object param)
        {
            return true;
        }

        public bool CanExecuteLoadSplits(object param)
        {
            return true;
        }

        public bool CanExecuteSaveSplits(object param)
        {
            // Checks the current scene's splits, not this instance's. Any entry counts, whatever
            // its type, so a lone start line is enough to enable saving.
            return ((SceneProperties)Application.Current.Resources["currentSceneProperties"]).LapTiming.Splits.Count > 0;
        }

        public void ExecuteClearSplits(object param)
        {
            SceneProperties currentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            // Assigning a new empty collection, rather than clearing the old one, goes through the
            // Splits setter and raises a "Splits" notification on the scene's LapTiming.
            currentSceneProperties.LapTiming.Splits = new Splits();
        }

        public void ExecuteLoadSplits(object param)
        {
            TrackmapWizard trackmapWizard = new TrackmapWizard();
            // The wizard is prepared for start/finish database setup before it is shown modally.
            // Its Action is read only after the dialog closes.
            trackmapWizard.StartFinishDataBaseSetup();
            trackmapWizard.ShowDialog();

            // Actions other than the two handled here leave the splits unchanged.
            switch (trackmapWizard.Action)
            {
                case TrackmapWizard.Actions.LoadFromDataBase:
                    {
                        // Every child layer whose Child is a TrackMap is told to redraw; other
                        // layers are skipped.
                        foreach (ChildLayer item in ((SceneProperties)Application.Current.Resources["currentSceneProperties"]).ChildLayers)
                        {
                            if (item.Child is TrackMap)
                            {
                                ((TrackMap)item.Child).ForceRedraw();
                            }
                        }
                        break;
                    }
                case TrackmapWizard.Actions.LoadManually:
                    {
                        FileRoutines file = new FileRoutines();
                        // The handler is attached before LoadSplitFile so the completion event
                        // cannot be missed. The loaded splits are applied in
                        // file_SplitFileStatusComplete, not here.
                        file.SplitFileStatusComplete += file_SplitFileStatusComplete;
                        file.LoadSplitFile();

                        break;
                    }
            }
        }

        public void ExecuteSaveSplits(object param)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            // The filter text comes from the "SPLFileFilter" application resource. AddExtension
            // with DefaultExt appends ".SPL" when the user types a name without an extension.
            dlg.Filter = (string)Application.Current.Resources["SPLFileFilter"];
            dlg.DefaultExt = ".SPL";
            dlg.AddExtension = true;
            bool? result = dlg.ShowDialog();
            if (result.Value)
            {
                SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
                // StreamWriter on a path creates the file or overwrites an existing one. Disposing
                // it at the end of the using block flushes and closes it.
                using (System.IO.TextWriter tw = new System.IO.StreamWriter(dlg.FileName))
                {
                    //Header
                    tw.WriteLine("Start finish line and splits data file");
                    tw.WriteLine(string.Format("File created on {0} at {1}", DateTime.Now.ToShortDateString(), DateTime.Now.ToLongTimeString()));
                    tw.WriteLine();

                    //Start Finish Line
                    tw.Write("[Start finish");
                    // Only the first Start entry is written because of the break below. Any later
                    // Start entries are ignored.
                    bool startCreated = false;
                    foreach (splitPositionInformation item in sceneProperties.LapTiming.Splits)
                    {
                        if (item.Type == splitType.Start)
                        {
                            startCreated = true;
                            // The name is appended only when it is non-empty and differs from the
                            // localized text for the type. For example, a Start item named "Pit
                            // exit" gives "[Start finish ¬ Pit exit]", while one left at its
                            // default name gives "[Start finish]".
                            if ((item.Name != string.Empty) && (item.Name != ResourceEnumConverter.ConvertToString(item.Type)))
                            {
                                tw.WriteLine(string.Format(" ¬ {0}]", item.Name));
                            }
                            else
                            {
                                tw.WriteLine("]");
                            }

                            // The longitude is negated before it is cast and formatted. The file
                            // therefore stores longitudes with the opposite sign to the item. The
                            // line holds longitude, latitude, then the second "Minus10" point in
                            // the same order.
                            longitude x = (longitude)(-item.X_Longitude);
                            longitude x10 = (longitude)(-item.X_LongitudeMinus10);

                            tw.WriteLine(string.Format("{0} {1} {2} {3}", x.ToString(LatLongFormat.deg_min_sec_point), item.Y_Latitude.ToString(LatLongFormat.deg_min_sec_point), x10.ToString(LatLongFormat.deg_min_sec_point), item.Y_LatitudeMinus10.ToString(LatLongFormat.deg_min_sec_point)));
                            tw.WriteLine();
                            break;
                        }
                    }

                    // Like the finish section below, the start finish section gets a row of
                    // zeros when the scene has no start finish line.
                    if (!startCreated)
                    {
                        tw.WriteLine("]");
                        tw.WriteLine("0.00000 0.00000 0.00000 0.00000");
                        tw.WriteLine();
                    }

                    //Finish line
                    tw.Write("[finish");
                    // Same scheme as the start/finish section: the first Finish entry only, and a
                    // zero row if there is none.
                    bool finishCreated = false;
                    foreach (splitPositionInformation item in sceneProperties.LapTiming.Splits)
                    {
                        if (item.Type == splitType.Finish)
                        {
                            finishCreated = true;
                            if ((item.Name != string.Empty) && (item.Name != ResourceEnumConverter.ConvertToString(item.Type)))
                            {
                                tw.WriteLine(string.Format(" ¬ {0}]", item.Name));
                            }
                            else
                            {
                                tw.WriteLine("]");
                            }

                            longitude x = (longitude)(-item.X_Longitude);
                            longitude x10 = (longitude)(-item.X_LongitudeMinus10);

                            tw.WriteLine(string.Format("{0} {1} {2} {3}", x.ToString(LatLongFormat.deg_min_sec_point), item.Y_Latitude.ToString(LatLongFormat.deg_min_sec_point), x10.ToString(LatLongFormat.deg_min_sec_point), item.Y_LatitudeMinus10.ToString(LatLongFormat.deg_min_sec_point)));
                            tw.WriteLine();
                            break;
                        }
                    }

                    if (!finishCreated)
                    {
                        tw.WriteLine("]");
                        tw.WriteLine("0.00000 0.00000 0.00000 0.00000");
                        tw.WriteLine();
                    }

                    // Numbering starts at 1 and counts only Split entries, in collection order.
                    // Start and finish entries are written above and do not take a number.
                    int numberOfSplits = 1;
                    foreach (splitPositionInformation item in sceneProperties.LapTiming.Splits)
                    {
                        if (item.Type == splitType.Split)
                        {
                            tw.Write(string.Format("[split {0}", numberOfSplits));
                            if ((item.Name != string.Empty) && (item.Name != ResourceEnumConverter.ConvertToString(item.Type)))
                            {
                                tw.WriteLine(string.Format(" ¬ {0}]", item.Name));
                            }
                            else
                            {
                                tw.WriteLine("]");
                            }

                            longitude x = (longitude)(-item.X_Longitude);
                            longitude x10 = (longitude)(-item.X_LongitudeMinus10);

                            tw.WriteLine(string.Format("{0} {1} {2} {3}", x.ToString(LatLongFormat.deg_min_sec_point), item.Y_Latitude.ToString(LatLongFormat.deg_min_sec_point), x10.ToString(LatLongFormat.deg_min_sec_point), item.Y_LatitudeMinus10.ToString(LatLongFormat.deg_min_sec_point)));
                            tw.WriteLine();
                            numberOfSplits++;
                        }
                    }

                    // Pads the file with zero rows up to section 20. For example, with 3 splits,
                    // sections 1 to 3 hold data and sections 4 to 20 hold zeros. With 20 or more
                    // splits, no padding is written and every split is kept.
                    while (numberOfSplits < 21)
                    {
                        tw.WriteLine(string.Format("[split {0}]", numberOfSplits));
                        tw.WriteLine("0.00000 0.00000 0.00000 0.00000");
                        tw.WriteLine();
                        numberOfSplits++;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the existing Splits object rather than replacing it, so this object's Splits
        /// setter raises no notification. GateWidth and BeepAtSpeed keep their values.
        /// </summary>
        internal void Reset()
        {
            Splits.Clear();
            IgnoreStartLineCount = 0;
            IgnoreFinishLineCount = 0;
        }

        /// <summary>
        /// Only a FileStatus.OK result is applied, and it goes to the current scene's LapTiming
        /// through its Splits setter. Any other result leaves the splits as they were.
        /// </summary>
        void file_SplitFileStatusComplete(object sender, SplitFileStatusCompleteEventArgs e)
        {
            switch (e.Info.Result)
            {
                case FileStatus.OK:
                    {
                        SceneProperties currentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
                        currentSceneProperties.LapTiming.Splits = e.Splits;
                        break;
                    }
            }
        }

        void OnNotify(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
