using System;
using System.ComponentModel;
using VideoVBOXSetup;

namespace Melmevo.Utilities.Video
{
    /// <summary>
    /// The video the unit records: its format (which sets the picture size), its quality and
    /// whether it records without a camera.
    /// </summary>
    public class VideoSettings : INotifyPropertyChanged
    {
        private videoFormat format = videoFormat.PAL;
        private videoQuality quality = videoQuality.High;
        private bool noCameraNoVideo;

        /// <summary>
        /// Occurs when a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Occurs after the format, and so the picture size, has changed.
        /// </summary>
        public event EventHandler FormatChanged;

        /// <summary>
        /// Gets or sets the video format.
        /// </summary>
        public videoFormat Format
        {
            get
            {
                return format;
            }
            set
            {
                if (format != value)
                {
                    format = value;
                    OnNotify("Format");
                    OnNotify("Width");
                    OnNotify("Height");
                    if (FormatChanged != null)
                    {
                        FormatChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the video quality.
        /// </summary>
        public videoQuality Quality
        {
            get
            {
                return quality;
            }
            set
            {
                if (quality != value)
                {
                    quality = value;
                    OnNotify("Quality");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether nothing is recorded while no camera is connected.
        /// </summary>
        public bool NoCameraNoVideo
        {
            get
            {
                return noCameraNoVideo;
            }
            set
            {
                if (noCameraNoVideo != value)
                {
                    noCameraNoVideo = value;
                    OnNotify("NoCameraNoVideo");
                }
            }
        }

        /// <summary>
        /// Gets the picture width of the format in pixels: 1280 for HD, 720 for PAL and NTSC.
        /// </summary>
        public double Width
        {
            get { return format == videoFormat.HD ? 1280 : 720; }
        }

        /// <summary>
        /// Gets the picture height of the format in pixels: 720 for HD, 480 for NTSC, 576 for PAL.
        /// </summary>
        public double Height
        {
            get
            {
                switch (format)
                {
                    case videoFormat.HD:
                        return 720;
                    case videoFormat.NTSC:
                        return 480;
                    default:
                        return 576;
                }
            }
        }

        private void OnNotify(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
