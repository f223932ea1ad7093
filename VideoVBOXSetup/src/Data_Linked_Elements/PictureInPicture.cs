/*
 * An editable rectangle standing for one camera's picture-in-picture area, labelled with its
 * camera number and first sized to a third of the scene's video size. Turning IsCropped on asks
 * for confirmation, resets the crop to the full frame and then opens an OutputPreview dialog where
 * the user drags the crop area. A second confirmation appears first when the scene's COM port can
 * be selected. The dragged size is snapped to multiples of PixelAlignment, and declining or
 * cancelling a new crop queues IsCropped back to false. OnRender draws the border colour by crop
 * state, and selection passes a PiPProperties panel out through DLESelectionChange.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Drawing.Imaging;
using VideoVBOXSetup.Data_Linked_Elements.Controls;
using VideoVBOXSetup.Helpers;


namespace VideoVBOXSetup.Data_Linked_Elements
{
    public class PictureInPicture : DataLinkedElement
    {
        /// <summary>
        /// Set at construction or through SetCameraNumber, both of which also write the label text.
        /// </summary>
        private uint cameraNumber;
        /// <summary>
        /// Crop width and height are rounded to multiples of this value in CropImage.
        /// </summary>
        public static readonly int PixelAlignment = 4;

        public event EventHandler<DLESelectedEventArgs> DLESelectionChange;

        public uint CameraNumber { get { return cameraNumber; } }

        /// <summary>
        /// Turning the flag on calls Resize.DoResize before listeners are notified; turning it off
        /// leaves the size alone.
        /// </summary>
        public override bool MaintainAspectRatio 
        { 
            get { return maintainAspectRatio; }
            set
            {
                maintainAspectRatio = value;
                if (maintainAspectRatio)
                {
                    Resize.DoResize(this, HorizontalAlignment, VerticalAlignment, null);
                }
                OnNotify("MaintainAspectRatio");
            }
        }

        /// <summary>
        /// The plain inverse of IsCropped; the IsCropped setter raises its change notification.
        /// </summary>
        public bool CanChangeAspectRatio { get { return !IsCropped; } }

        public Rect CroppedRectangle
        {
            get { return croppedRectangle; }
            // Raises no change notification.
            set { croppedRectangle = value; }
        }

        public Size MaximumSize
        {
            get 
            {
                // When cropped, the largest size is the crop rectangle's; otherwise it is the full
                // video frame of the current scene.
                if (IsCropped)
                {
                    return new Size(CroppedRectangle.Width, CroppedRectangle.Height);
                }
                SceneProperties sp = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
                return new Size(sp.Video.Width, sp.Video.Height);
            }
        }

        public bool IsCropped
        {
            get { return isCropped; }
            set
            {
                if (isCropped != value)
                {
                    bool mustAlter = true;
                    // Only switching on needs confirmation, a warning-style Yes/No; switching off
                    // always goes ahead.
                    if (value)
                    {
                        mustAlter = ((InformationMessage)Application.Current.Resources["InformationMessage"]).
                            InputQuery((string)Application.Current.Resources["Confirmation"], (string)Application.Current.Resources["PiPCroppingOnlyInV3_1"] + Environment.NewLine +
                                                                                               (string)Application.Current.Resources["V3_1FirmwareQuery"] + Environment.NewLine + Environment.NewLine +
                                                                                "(" + (string)Application.Current.Resources["CheckFirmwareHelp"] + ")",
                                                                                 true, // will be a warning message
                                                    InformationMessageButton.YesNo);
                    }
                    if (mustAlter)
                    {
                        isCropped = value;
                        // Every accepted change, on or off, resets the crop to the full video
                        // frame at the origin before the crop dialog can narrow it.
                        CroppedRectangle = new Rect(new Point(0, 0), new Size(((SceneProperties)Application.Current.Resources["currentSceneProperties"]).Video.Width,
                                                                    ((SceneProperties)Application.Current.Resources["currentSceneProperties"]).Video.Height));

                        // Dispatcher.Invoke on the owning thread runs IsCroppedChanged at once, so
                        // the crop dialog is shown and closed before the notifications below fire.
                        Dispatcher.Invoke((Action)delegate { IsCroppedChanged(); });

                        OnNotify("IsCropped");
                        OnNotify("IsCroppedVisibility");
                        OnNotify("CanChangeAspectRatio");
                    }
                    else
                    {
                        // invoke an update notify to make sure that IsCropped is set to false
                        Dispatcher.BeginInvoke((Action<string>)OnNotify, "IsCropped");
                    }
                }
            }
        }

        /// <summary>
        /// Derived from IsCropped and refreshed by the explicit notification in the IsCropped
        /// setter.
        /// </summary>
        public Visibility IsCroppedVisibility { get { return IsCropped ? Visibility.Visible : Visibility.Collapsed; } }

        public PictureInPicture(uint cameraNumber, bool autoSelectItem, bool makeEditable) :
            base(autoSelectItem, makeEditable)
        {
            InitialisePictureInPicture(cameraNumber);
        }

        public PictureInPicture(uint cameraNumber, bool autoSelectItem, bool makeEditable, Point location) :
            base(autoSelectItem, makeEditable, location)
        {
            InitialisePictureInPicture(cameraNumber);
        }

        private void InitialisePictureInPicture(uint cameraNumber)
        {
            this.cameraNumber = cameraNumber;
            // The label is anchored bottom-right with a 10-pixel margin inside container, reading
            // the Camera resource text, a space and the number.
            cameraText = new TextBlock();
            cameraText.HorizontalAlignment = HorizontalAlignment.Right;
            cameraText.VerticalAlignment = VerticalAlignment.Bottom;
            cameraText.Margin = new Thickness(10);
            cameraText.FontSize = 16.0;
            cameraText.FontWeight = FontWeights.Bold;
            cameraText.Text = Application.Current.Resources["Camera"] + " " + cameraNumber.ToString();
            container.Children.Add(cameraText);
            SetBackgroundImage(string.Empty);

            SceneProperties sp = (SceneProperties)Application.Current.Resources["currentSceneProperties"];

            // A third of the video size, not rounded: 640×480 gives about 213.33×160.
            Width = sp.Video.Width / 3.0;
            Height = sp.Video.Height / 3.0;

            Properties.IsModified = false; //avoid a save message when first loading

        }

        public bool FlipHorizontal
        {
            get { return flipHorizontal; }
            set
            {
                // Notifies even when the value is unchanged.
                flipHorizontal = value;
                OnNotify("FlipHorizontal");
            }
        }

        public bool FlipVertical
        {
            get { return flipVertical; }
            set
            {
                flipVertical = value;
                OnNotify("FlipVertical");
            }
        }

        public void SetCameraNumber(uint cameraNumber)
        {
            this.cameraNumber = cameraNumber;
            // Rebuilt in the same format as at construction so the label matches the new number.
            cameraText.Text = Application.Current.Resources["Camera"] + " " + cameraNumber.ToString();
        }

        private TextBlock cameraText;

        // we need to have two bits of varibles, so we can detect if the cropping was actualy carried out
        // if the user did not have the correct setting and then pressed ok it will remove the crop.
        private Rect croppedRectangle;
        /// <summary>
        /// Backing field that SetIsCropped(bool, Rect) writes directly, with no prompt and no
        /// dialog.
        /// </summary>
        private bool isCropped;

        private delegate void CheckPipCroppingAllowed();

        private void IsCroppedChanged()
        {
            // Only a change to cropped does work here; a change to uncropped just resizes and
            // redraws.
            if (isCropped)
            {
                if (CheckForUnitAndCrop())
                {
                    CropImage(false);
                }
                else
                {
                    // Queued rather than called, so the reset through IsCropped runs after the
                    // current setter has finished. That pass skips the prompt and only resizes.
                    Dispatcher.BeginInvoke((Action<bool>)SetIsCropped, false);
                }
            }

            Resize.DoResize(this, this.HorizontalAlignment, this.VerticalAlignment, null);
            // Redraws so OnRender picks up the border colour for the new state.
            InvalidateVisual();
        }

        private void SetIsCropped(bool value)
        {
            IsCropped = value;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Pen myPen;
            // Width and Height are the element's own size, so the border outlines the whole
            // element.
            Rect myRect = new Rect(new Point(0, 0), new Point(Width, Height));
            if (IsCropped)
            {
                // BlueViolet marks a cropped area and green an uncropped one, both 3 pixels wide
                // over a transparent fill.
                myPen = new Pen(new SolidColorBrush(Colors.BlueViolet), 3);
            }
            else
            {
                myPen = new Pen(new SolidColorBrush(Colors.Green), 3);
            }
            drawingContext.DrawRectangle(new SolidColorBrush(Colors.Transparent), myPen, myRect);
        }

        private PiPProperties propertiesControl;

        public override void SelectItem()
        {
            // Unlike Gauge, the parameterless base SelectItem is used here; the panel is built
            // only if the item ends up selected.
            base.SelectItem();

            if (IsSelected)
            {
                propertiesControl = new PiPProperties(this);
                if (DLESelectionChange != null)
                {
                    DLESelectionChange(this, new DLESelectedEventArgs(propertiesControl, SelectionType.selected));
                }
            }
        }

        public override void DeSelectItem(bool DeSelectThis)
        {
            base.DeSelectItem(DeSelectThis);

            // Raised only when asked to deselect this element and the base call cleared
            // IsSelected, carrying the panel from the matching selection.
            if (DeSelectThis && !IsSelected)
            {
                if (DLESelectionChange != null)
                {
                    DLESelectionChange(this, new DLESelectedEventArgs(propertiesControl, SelectionType.deselected));
                }
                propertiesControl = null;
            }
        }

        public override object Clone()
        {
            PictureInPicture clone = new PictureInPicture(CameraNumber, false, false);
            
            clone.FlipHorizontal = FlipHorizontal;
            clone.FlipVertical = FlipVertical;

            // Copies crop state through SetIsCropped(bool, Rect), so the clone neither prompts nor
            // opens the crop dialog as the IsCropped setter would.
            clone.SetIsCropped(isCropped, croppedRectangle);

            Clone(clone);

            return clone;
        }

        public void SetIsCropped(bool isCropped, Rect rect)
        {
            this.isCropped = isCropped;
            // A new rectangle built from the given one's position and size.
            croppedRectangle = new Rect(new Point(rect.Left, rect.Top), new Size(rect.Width, rect.Height));
        }

        private void CropImage(bool edit)
        {
            string filename = string.Empty;

            SceneProperties sp = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            // A screenshot is only fetched when the scene's COM port can be selected; otherwise
            // the preview opens with no image.
            if (HelperFunctions.SelectMelmevoCOMPort(sp.ComPort, false))
            {
                //just ask for a shot if we are logging
                filename = Window1.GetScreenShot(sp.ComPort);
            }
            OutputPreview preview = new OutputPreview();
            preview.Tag = CameraNumber;
            preview.IsCropping = true;
            if (!string.IsNullOrEmpty(filename))
            {
                preview.BMP = new BitmapImage(new Uri(filename));
            }
            // graphicsdevices.bmp uses actual 640 x 480 screenshots so we need to patch for video size
            preview.previewImage.Width = sp.Video.Width; ;
            preview.previewImage.Height = sp.Video.Height;
            preview.previewImage.Stretch = Stretch.Fill;

            // The window adds the border on both sides of the image. Its height adds one border,
            // the caption bar and the buttons panel with its top and bottom margins. For example,
            // 640 wide with a 4-pixel border gives a 648-wide window.
            preview.Width = preview.previewImage.Width + (2 * SystemParameters.BorderWidth);
            preview.Height = preview.previewImage.Height + SystemParameters.BorderWidth + SystemParameters.CaptionHeight + preview.buttonsPanel.Height + preview.buttonsPanel.Margin.Top + preview.buttonsPanel.Margin.Bottom;

            // Refresh fetches a new screenshot into the same captured filename and swaps the image
            // only when a non-empty name came back.
            preview.refresh.Click += delegate(object s, RoutedEventArgs e)
            {
                if (HelperFunctions.SelectMelmevoCOMPort(sp.ComPort, false))
                {
                    //just ask for a shot if we are logging
                    filename = Window1.GetScreenShot(((SceneProperties)Application.Current.Resources["currentSceneProperties"]).ComPort);
                    if (filename != string.Empty)
                    {
                        preview.BMP = new BitmapImage(new Uri(filename));
                    }
                }
            };

            preview.cancel.Click += delegate(object s, RoutedEventArgs e)
            {
                // For a new crop, cancelling queues IsCropped back to false; when editing, the
                // previous rectangle is kept.
                if (!edit)
                {
                    Dispatcher.BeginInvoke((Action<bool>)SetIsCropped, false);
                }
                preview.Close();
            };

            preview.ok.Click += delegate(object s, RoutedEventArgs e)
            {
                // ensure that we have a start and end point
                if (preview.StartPoint != null && preview.EndPoint != null)
                {
                    // Absolute differences let the drag go in any direction.
                    double height = Math.Abs(preview.StartPoint.Value.Y - preview.EndPoint.Value.Y);
                    double width = Math.Abs(preview.StartPoint.Value.X - preview.EndPoint.Value.X);

                    // Video must be a certain width
                    height = height + (PixelAlignment / 2);
                    // PixelAlignment / 2 is integer division, giving 2. For example, a 50-pixel
                    // drag gives 52, minus 52 % 4, which is 52; under 2 pixels gives 0.
                    height = height - (height % PixelAlignment);
                    height = (int)height;

                    // Width is rounded to the nearest multiple of PixelAlignment the same way,
                    // with halves rounding up: 101 gives 100, and 102 gives 104.
                    width = width + (PixelAlignment / 2);
                    width = width - (width % PixelAlignment);
                    width = (int)width;

                    // The top-left corner is the smaller X and the smaller Y of the two points;
                    // only the size is snapped, not the position.
                    CroppedRectangle = new Rect(new Point(preview.StartPoint.Value.X < preview.EndPoint.Value.X ? preview.StartPoint.Value.X : preview.EndPoint.Value.X,
                                                 preview.StartPoint.Value.Y < preview.EndPoint.Value.Y ? preview.StartPoint.Value.Y : preview.EndPoint.Value.Y),
                                                 new Size(width, height));
                }
                else if (!edit)
                {
                    // Without a completed drag, a new crop is undone, while an edit keeps its old
                    // rectangle.
                    Dispatcher.BeginInvoke((Action<bool>)SetIsCropped, false);
                }
                preview.Close();
            };
            if (edit)
            {
                // In edit mode the dialog opens with the current crop already marked.
                preview.SetStartEndPoint(CroppedRectangle);
            }
            if (sp.GridSettings.ShowGrid)
            {
                preview.DrawGrid(sp.GridSettings.GridSpacing);
            }
            // Modal: returns only once the dialog has closed, so any resize after CropImage sees
            // the final rectangle.
            preview.ShowDialog();

            preview = null;
        }

        private bool CanEditCrop(object param)
        {
            // Enables the EditCrop command only while cropped.
            return IsCropped;
        }

        private void ExecuteEditCrop(object param)
        {
            if (CheckForUnitAndCrop())
            {
                // Reopens the dialog in edit mode, where cancelling keeps the existing crop, and
                // then resizes.
                CropImage(true);
                Resize.DoResize(this, this.HorizontalAlignment, this.VerticalAlignment, null);
            }
        }

        private bool CheckForUnitAndCrop()
        {
            bool canCrop = true;

            SceneProperties sp = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            // The camera-fitting OK/Cancel prompt appears only when the COM port can be selected;
            // otherwise cropping goes ahead without asking.
            if (HelperFunctions.SelectMelmevoCOMPort(sp.ComPort, false))
            {
                canCrop = ((InformationMessage)Application.Current.Resources["InformationMessage"]).
                    InputQuery((string)Application.Current.Resources["Information"],
                                   string.Format("{0} {1} {2}", (string)Application.Current.Resources["PleaseEnsureCamera"], CameraNumber, (string)Application.Current.Resources["FittedToCam1"]),
                                  false, // not a warning
                    InformationMessageButton.OKCancel);
            }

            return canCrop;
        }

        /// <summary>
        /// A new TestCommand is built on each read, wired to ExecuteEditCrop and CanEditCrop.
        /// </summary>
        public ICommand EditCrop { get { return new TestCommand(ExecuteEditCrop, CanEditCrop); } }

        // 2 properties to allow 2 way binding of a check box
        private bool flipHorizontal;
        private bool flipVertical;
    }
}
