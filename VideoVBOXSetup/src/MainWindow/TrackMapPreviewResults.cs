using System.Windows;

namespace VideoVBOXSetup.MainWindow
{
    /// <summary>
    /// A circuit worked out for its preview: the track's size and its points, in metres from the
    /// track's top-left corner.
    /// </summary>
    public class TrackMapPreviewResults
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TrackMapPreviewResults"/> class.
        /// </summary>
        /// <param name="trackSize">The track's width (X) and height (Y) in metres.</param>
        /// <param name="offset">The border kept around the track in the preview, in pixels.</param>
        /// <param name="points">The track's points in metres.</param>
        public TrackMapPreviewResults(Point trackSize, int offset, Point[] points)
        {
            TrackSize = trackSize;
            Offset = offset;
            Points = points;
        }

        /// <summary>
        /// Gets the track's width (X) and height (Y) in metres.
        /// </summary>
        public Point TrackSize { get; private set; }

        /// <summary>
        /// Gets the border kept around the track in the preview, in pixels.
        /// </summary>
        public int Offset { get; private set; }

        /// <summary>
        /// Gets the track's points in metres.
        /// </summary>
        public Point[] Points { get; private set; }
    }
}
