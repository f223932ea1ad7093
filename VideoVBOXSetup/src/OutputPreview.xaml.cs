/*
 * Window that shows a preview BitmapImage, with an optional crop rectangle and an optional white
 * grid over the image. Setting BMP to a different image raises PropertyChanged and then queues
 * GetNewImage on the dispatcher, until the window starts closing. While IsCropping is true,
 * pressing the left button stores StartPoint and dragging updates EndPoint. Each change calls
 * InvalidateVisual, and OnRender then places the rectangle in imageGrid, clamped to the size of
 * previewImage. SetStartEndPoint sets the same two points from code.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.ComponentModel;

namespace VideoVBOXSetup
{
    public partial class OutputPreview : Window, INotifyPropertyChanged
    {
        public event EventHandler GetNewImage;
        bool isClosing = false;
        /// <summary>
        /// Becomes true when Closing fires and is never reset, so GetNewImage stops for good once
        /// closing has begun.
        /// </summary>
        public bool IsClosing
        {
            get { return isClosing; }
        }

        private BitmapImage bmp = null;
        public BitmapImage BMP
        {
            get
            {
                return bmp;
            }
            set
            {
                // Compares references, so setting the same BitmapImage again neither notifies nor
                // raises GetNewImage.
                if (bmp != value)
                {
                    bmp = value;
                    OnNotify("BMP");
                    if ((!isClosing) && (GetNewImage != null))
                    {
                        updateImageSource del = delegate()
                        {
                            GetNewImage(this, new EventArgs());
                        };
                        // BeginInvoke runs the handler after the setter has returned, so a handler
                        // that sets BMP again doesn't call back into the setter while it is still
                        // running.
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, del);
                    }
                }
            }
        }
        private delegate void updateImageSource();

        public OutputPreview()
        {
            InitializeComponent();
            this.StartPoint = null;
            this.EndPoint = null;
            // The Preview event reaches imageGrid before its children can handle the press, so a
            // new crop starts wherever the button goes down.
            imageGrid.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(previewImage_PreviewMouseLeftButtonDown);
            imageGrid.MouseMove += new MouseEventHandler(previewImage_MouseMove);
            this.Closing += new CancelEventHandler(OutputPreview_Closing);
        }

        void previewImage_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsCropping)
            {
                this.StartPoint = e.GetPosition(this);
                // Clearing EndPoint hides the old rectangle until the mouse moves with the button
                // held.
                this.EndPoint = null;
                InvalidateVisual();
            }
        }

        void previewImage_MouseMove(object sender, MouseEventArgs e)
        {
            if (IsCropping)
            {
                if ((this.StartPoint.HasValue) && (e.LeftButton == MouseButtonState.Pressed))
                {
                    this.EndPoint = e.GetPosition(this);
                    InvalidateVisual();
                }
            }
        }

        void OutputPreview_Closing(object sender, CancelEventArgs e)
        {
            isClosing = true;
        }

        private bool isCropping = false;
        /// <summary>
        /// Turning it on creates the rectangle and camera label once and adds them to imageGrid;
        /// Tag must be non-null by then, as its text goes into the label. Turning it off removes
        /// and drops both, while StartPoint and EndPoint keep their values.
        /// </summary>
        public bool IsCropping { 
            get
            {
                return isCropping;
            }
            set
            {
                isCropping = value;
                if (isCropping) //create rectangle
                {
                    if (rect == null)
                    {
                        rect = new Rectangle();
                        imageGrid.Children.Add(rect);
                        cameraText = new TextBlock();

                        cameraText = new TextBlock();

                        cameraText.HorizontalAlignment = HorizontalAlignment.Right;
                        cameraText.VerticalAlignment = VerticalAlignment.Bottom;
                        cameraText.Margin = new Thickness(10.0);
                        cameraText.FontSize = 16.0;
                        cameraText.FontWeight = FontWeights.Bold;
                        cameraText.Text = (string)Application.Current.Resources["Camera"] + " " + this.Tag.ToString();
                        imageGrid.Children.Add(cameraText);
                    }
                }
                else //destroy rectangle
                {
                    if (rect != null)
                    {
                        if (imageGrid.Children.IndexOf(rect) != -1)
                        {
                            imageGrid.Children.Remove(rect);
                        }
                        rect = null;
                        if (imageGrid.Children.IndexOf(cameraText) != -1)
                        {
                            imageGrid.Children.Remove(cameraText);
                        }
                        cameraText = null;
                    }
                }
            }
        }

        private Rectangle rect = null;
        private TextBlock cameraText = null;

        /// <summary>
        /// Both points are in window coordinates and stay null until a press, a drag or
        /// SetStartEndPoint sets them.
        /// </summary>
        public Nullable<Point> StartPoint { get; private set; }
        public Nullable<Point> EndPoint { get; private set; }

        /// <summary>
        /// The parameter hides the rect field, so every use of rect in this method refers to the
        /// argument.
        /// </summary>
        public void SetStartEndPoint(Rect rect)
        {
            this.StartPoint = new Point(rect.Left, rect.Top);
            this.EndPoint = new Point(rect.Right, rect.Bottom);
            InvalidateVisual();
        }

        /// <summary>
        /// OnRender only positions and sizes the rectangle; InvalidateVisual in the mouse handlers
        /// and SetStartEndPoint is what gets it run.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (IsCropping)
            {
                double width;
                if ((StartPoint.HasValue) && (EndPoint.HasValue))
                {
                    rect.Stroke = Brushes.Red;
                    rect.StrokeThickness = 2.0;
                    rect.HorizontalAlignment = HorizontalAlignment.Left;
                    rect.VerticalAlignment = VerticalAlignment.Top;
                    // The top-left corner takes the smaller X and smaller Y, so a drag in any
                    // direction works. Start (100, 80) and end (40, 120) give a margin of (40,
                    // 80), a width of 60 and a height of 40.
                    rect.Margin = new Thickness(StartPoint.Value.X < EndPoint.Value.X ? StartPoint.Value.X : EndPoint.Value.X, StartPoint.Value.Y < EndPoint.Value.Y ? StartPoint.Value.Y : EndPoint.Value.Y, 0, 0);
                    width = Math.Abs(StartPoint.Value.X - EndPoint.Value.X);
                    // With previewImage.Width 320 and a left margin of 300, a width of 60 is cut
                    // to 20. If previewImage.Width is unset it is NaN, the test is false and
                    // nothing is cut.
                    if (width + rect.Margin.Left > previewImage.Width)
                    {
                        width = previewImage.Width - rect.Margin.Left;
                    }
                    rect.Width = width;
                    width = Math.Abs(StartPoint.Value.Y - EndPoint.Value.Y);
                    if (width + rect.Margin.Top > previewImage.Height)
                    {
                        width = previewImage.Height - rect.Margin.Top;
                    }
                    rect.Height = width;
                }
            }
        }

        /// <summary>
        /// Each call adds a new set of lines and doesn't remove lines from earlier calls.
        /// gridSpacing must be above zero, or j never grows and the loop never ends.
        /// </summary>
        internal void DrawGrid(uint gridSpacing)
        {
            // Starting at 0.5 centres each one-unit line on a pixel. A spacing of 50 on a width of
            // 200 gives lines at 0.5, 50.5, 100.5 and 150.5.
            for (double j = 0.5; j < this.previewImage.Width; j += gridSpacing)
            {
                Line l = new Line();
                l.SetValue(Line.X1Property, j);
                l.SetValue(Line.Y1Property, 0.0);
                l.SetValue(Line.X2Property, j);
                l.SetValue(Line.Y2Property, this.previewImage.Height);
                l.Stroke = new SolidColorBrush(Colors.White);
                l.StrokeThickness = 1.0;
                l.Focusable = false;
                l.IsHitTestVisible = false;
                // Index 1 puts each line just above previewImage (child 0) and below the crop
                // rectangle and camera text. Lines take no hit tests, so cropping still receives the mouse.
                this.imageGrid.Children.Insert(1, l);
            }
            for (double j = 0.5; j < this.previewImage.Height; j += gridSpacing)
            {
                Line l = new Line();
                l.SetValue(Line.X1Property, 0.0);
                l.SetValue(Line.Y1Property, j);
                l.SetValue(Line.X2Property, this.previewImage.Width);
                l.SetValue(Line.Y2Property, j);
                l.Stroke = new SolidColorBrush(Colors.White);
                l.StrokeThickness = 1.0;
                l.Focusable = false;
                l.IsHitTestVisible = false;
                // Horizontal lines go in at index 1 too, so they sit above the vertical lines
                // drawn earlier.
                this.imageGrid.Children.Insert(1, l);
            }
        }

        #region IPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised by the BMP setter with the name "BMP" so that bindings to it refresh.
        /// </summary>
        private void OnNotify(string PropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }
        #endregion

    }
}
