/*
 * Holds one camera's settings as range objects, reads and writes them as a "vvbhdcamera" XML
 * element, copies them to another instance and saves them as CAMERA.CFG. Both constructors build
 * every value object with the same fixed ranges and then attach one caller-supplied handler. That
 * handler is attached to each value object's PropertyChanged event and also to this class's own
 * event. ReadXml updates the existing objects in place, so the handlers attached at construction
 * keep firing. Any change to target luma also raises "VboxHdProperty_0x50" on this class, and
 * CopyTo raises extra notifications when exposure or target luma differ.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;
using Enumeration.Localization;

namespace VideoVBOXSetup
{
    /// <summary>
    /// A class to represent VideoVBOXHD camera settings
    /// </summary>
    public class VBoxHDCameraSettings : IXmlSerializable, INotifyPropertyChanged
    {
        /// <summary>
        /// The VideoVBOXHD camera type
        /// </summary>
        private VBoxHDCameraType cameraType;
        /// <summary>
        /// The position within the camera
        /// </summary>
        private Int32WithRange position = new Int32WithRange();
        /// <summary>
        /// The exposure value
        /// </summary>
        private Exposure exposureValue = new Exposure();
        /// <summary>
        /// The colour gain value
        /// </summary>
        private Int32WithRange colourGain = new Int32WithRange();
        /// <summary>
        /// The test mode value
        /// </summary>
        private Int32WithRange testMode = new Int32WithRange();
        /// <summary>
        /// The test colour
        /// </summary>
        private RedGreenBlue testRGB;
        /// <summary>
        /// The black level pedestal
        /// </summary>
        private Int32WithRange dataPedestal = new Int32WithRange();
        /// <summary>
        /// The target luma value for auto exposure mode
        /// </summary>
        private Int32WithRange targetLuma = new Int32WithRange();
        /// <summary>
        /// The orientation value
        /// </summary>
        private Int32WithRange rotateValue = new Int32WithRange();
        /// <summary>
        /// The additional black offset correction
        /// </summary>
        private Int32WithRange blackOffset = new Int32WithRange();

        /// <summary>
        /// Constructor to return camera setttings with default settings
        /// </summary>
        /// <param name="OnPropertyChanged">PropertyChanged event handler</param>
        internal VBoxHDCameraSettings(PropertyChangedEventHandler OnPropertyChanged)
        {
            // These ranges replace the field initializers and must match those in the other
            // constructor. This constructor never sets cameraType, so it keeps the enum's default
            // value.
            position = new Int32WithRange(0, 0, 1, 1);
            exposureValue = new Exposure(0, 0, 798, 1);
            colourGain = new Int32WithRange(0, 1, 4, 1);
            testMode = new Int32WithRange(0, 0, 2, 1);
            testRGB = new RedGreenBlue(0, 0, 0);
            dataPedestal = new Int32WithRange(0, 0, 4095, 1);
            targetLuma = new Int32WithRange(130, 0, 255, 1);
            rotateValue = new Int32WithRange(0, 0, 1, 1);
            blackOffset = new Int32WithRange(0, -128, 127, 1);
            // Subscription comes last because it attaches to the objects just created; running it
            // earlier would attach to the instances from the field initializers, which are thrown
            // away.
            SubscribeToPropertyChangedEvent(OnPropertyChanged);
        }

        /// <summary>
        /// Constructor to return specified camera settings
        /// </summary>
        /// <param name="OnPropertyChanged">PropertyChanged event handler</param>
        /// <param name="type">An enumerated type representing the VideoVBOXHD camera type</param>
        /// <param name="position">The position within the camera</param>
        /// <param name="exposure">The exposure value</param>
        /// <param name="colourGain">The colour gain value</param>
        /// <param name="testMode">The test mode value</param>
        /// <param name="testRgb">The test colour</param>
        /// <param name="dataPedestal">The data pedestal value</param>
        /// <param name="targetLuma">The target luma value</param>
        /// <param name="rotateValue">The rotation value</param>
        /// <param name="blackOffset">The black offset value</param>
        internal VBoxHDCameraSettings(PropertyChangedEventHandler OnPropertyChanged, VBoxHDCameraType type, int position, int exposure, int colourGain, int testMode, RedGreenBlue testRgb, int dataPedestal, int targetLuma, int rotateValue, int blackOffset)
        {
            // The ranges here repeat those of the default constructor, so a range change must be
            // made in both places.
            this.cameraType = type;
            this.position = new Int32WithRange(position, 0, 1, 1);
            this.exposureValue = new Exposure(exposure, 0, 798, 1);
            this.colourGain = new Int32WithRange(colourGain, 1, 4, 1);
            this.testMode = new Int32WithRange(testMode, 0, 2, 1);
            // A new RedGreenBlue is built from the component values instead of storing testRgb
            // itself. A null testRgb throws NullReferenceException here, before any handler is
            // attached.
            this.testRGB = new RedGreenBlue(testRgb.Red.Value, testRgb.Green.Value, testRgb.Blue.Value);
            this.dataPedestal = new Int32WithRange(dataPedestal, 0, 4095, 1);
            this.targetLuma = new Int32WithRange(targetLuma, 0, 255, 1);
            this.rotateValue = new Int32WithRange(rotateValue, 0, 1, 1);
            this.blackOffset = new Int32WithRange(blackOffset, -128, 127, 1);
            SubscribeToPropertyChangedEvent(OnPropertyChanged);
        }

        /// <summary>
        /// The camera positon
        /// </summary>
        public Int32WithRange Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
            }
        }

        /// <summary>
        /// The exposure value
        /// </summary>
        public Exposure ExposureValue
        {
            get
            {
                return exposureValue;
            }
            set
            {
                // Besides ExposureValue, IsAutoExposure is raised so anything bound to it re-reads
                // it after the exposure object is replaced.
                exposureValue = value;
                OnNotify("ExposureValue");
                OnNotify("IsAutoExposure");
            }
        }

        /// <summary>
        /// An enmerated type representing the VideoVBOXHD camera type
        /// </summary>
        public VBoxHDCameraType CameraType
        {
            get
            {
                return cameraType;
            }
            set
            {
                cameraType = value;
            }
        }

        /// <summary>
        /// The colour gain
        /// </summary>
        public Int32WithRange ColourGain
        {
            get
            {
                return colourGain;
            }
            set
            {
                colourGain = value;
            }
        }

        /// <summary>
        /// The test mode
        /// </summary>
        public Int32WithRange TestMode
        {
            get
            {
                return testMode;
            }
            set
            {
                testMode = value;
            }
        }

        /// <summary>
        /// The test colour
        /// </summary>
        public RedGreenBlue TestRGB
        {
            get
            {
                return testRGB;
            }
            set
            {
                testRGB = value;
            }
        }

        /// <summary>
        /// The data pedestal
        /// </summary>
        public Int32WithRange DataPedestal
        {
            get
            {
                return dataPedestal;
            }
            set
            {
                dataPedestal = value;
            }
        }

        /// <summary>
        /// The target luma value
        /// </summary>
        public Int32WithRange TargetLuma
        {
            get
            {
                return targetLuma;
            }
            set
            {
                targetLuma = value;
                // Only TargetLuma is raised, through this class's event; it is used by the setter
                // call in CopyTo.
                OnNotify("TargetLuma");
            }
        }

        /// <summary>
        /// The rotate value
        /// </summary>
        public Int32WithRange RotateValue
        {
            get
            {
                return rotateValue;
            }
            set
            {
                rotateValue = value;
            }
        }

        /// <summary>
        /// The black offset
        /// </summary>
        public Int32WithRange BlackOffset
        {
            get
            {
                return blackOffset;
            }
            set
            {
                blackOffset = value;
            }
        }

        #region IXmlSerializable Members
        public XmlSchema GetSchema()
        {
            // No schema is supplied, which is the usual return for IXmlSerializable.
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            string PropertyValue;
            int value;
            // IsEmptyElement has to be captured now, because ReadStartElement moves the reader off
            // the start tag. For an empty element there are no children and no end tag to read.
            bool isEmptyElement = reader.IsEmptyElement;
            // The attributes are read while the reader is still on the start tag. A missing
            // attribute becomes an empty string, TryParse fails, and position keeps its value.
            PropertyValue = reader.GetAttribute("position") ?? string.Empty;
            if (Int32.TryParse(PropertyValue, out value))
            {
                position.Value = value;
            }
            PropertyValue = reader.GetAttribute("type") ?? string.Empty;
            // The attribute is matched against the same localized strings that WriteXml produces
            // with ConvertToString. With no match CameraType is unchanged; if two names matched,
            // the last one would win.
            foreach (KeyValuePair<Enum, string> pair in ResourceEnumConverter.GetValues(typeof(VBoxHDCameraType)))
            {
                if (String.Equals(pair.Value, PropertyValue))
                {
                    CameraType = (VBoxHDCameraType)pair.Key;
                }
            }
            // ReadStartElement requires the reader to be on an element start and consumes it. The
            // reader then moves to the first child.
            reader.ReadStartElement();
            if (!isEmptyElement)
            {
                // MoveToContent skips whitespace and comments, and the loop ends at the first node
                // that is not an element, normally the closing tag. Children are matched by name,
                // so they may come in any order and unknown names are ignored.
                while (reader.MoveToContent() == XmlNodeType.Element)
                {
                    switch (reader.LocalName)
                    {
                        case "exposure":
                            reader.MoveToContent();
                            PropertyValue = reader.GetAttribute("value") ?? string.Empty;
                            if (int.TryParse(PropertyValue, out value))
                            {
                                // Values are assigned to the existing objects rather than
                                // replacing them, so the handlers attached in the constructor see
                                // these changes.
                                exposureValue.Value = value;
                            }
                            break;
                        case "colgain":
                            reader.MoveToContent();
                            PropertyValue = reader.GetAttribute("value") ?? string.Empty;
                            if (int.TryParse(PropertyValue, out value))
                            {
                                colourGain.Value = value;
                            }
                            break;
                        case "test":
                            reader.MoveToContent();
                            PropertyValue = reader.GetAttribute("mode") ?? string.Empty;
                            if (Int32.TryParse(PropertyValue, out value))
                            {
                                testMode.Value = value;
                            }
                            PropertyValue = reader.GetAttribute("rgb") ?? string.Empty;
                            RedGreenBlue colour;
                            // When the "rgb" string cannot be parsed, testRGB is left as it was.
                            // On success, Set updates the existing object, so its subscriptions
                            // remain.
                            if (RedGreenBlue.FromSettingsFileString(PropertyValue, out colour))
                            {
                                testRGB.Set(colour);
                            }
                            break;
                        case "data_pedestal":
                            reader.MoveToContent();
                            PropertyValue = reader.GetAttribute("value") ?? string.Empty;
                            if (int.TryParse(PropertyValue, out value))
                            {
                                dataPedestal.Value = value;
                            }
                            break;
                        case "target_luma":
                            reader.MoveToContent();
                            PropertyValue = reader.GetAttribute("value") ?? string.Empty;
                            if (int.TryParse(PropertyValue, out value))
                            {
                                targetLuma.Value = value;
                            }
                            break;
                        case "rotate":
                            reader.MoveToContent();
                            PropertyValue = reader.GetAttribute("value") ?? string.Empty;
                            if (int.TryParse(PropertyValue, out value))
                            {
                                rotateValue.Value = value;
                            }
                            break;
                        case "black_offset":
                            reader.MoveToContent();
                            PropertyValue = reader.GetAttribute("value") ?? string.Empty;
                            if (int.TryParse(PropertyValue, out value))
                            {
                                blackOffset.Value = value;
                            }
                            break;
                    }
                    // Read advances one node, which steps past an empty child element to whatever
                    // follows it.
                    reader.Read();
                }
                // ReadEndElement consumes the closing vvbhdcamera tag. It is only called for a
                // non-empty element, since an empty one has no end tag.
                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            // The comment is written before the start tag, so in SaveSettings it sits at document
            // level just ahead of the vvbhdcamera element.
            writer.WriteComment(string.Format("This section specifies the configuration for a VideoVBoxHD {0} camera connected to channel {1}", ResourceEnumConverter.ConvertToString(cameraType), position));
            writer.WriteStartElement("vvbhdcamera");
            // Each attribute and child element name written here must match the name ReadXml looks
            // for, or the value is silently skipped on reading.
            writer.WriteAttributeString("position", position.ToString());
            writer.WriteAttributeString("type", ResourceEnumConverter.ConvertToString(cameraType));
            //Exposure
            writer.WriteStartElement("exposure");
            writer.WriteAttributeString("value", exposureValue.ToString());
            writer.WriteEndElement();
            //Colour Gain
            writer.WriteStartElement("colgain");
            writer.WriteAttributeString("value", colourGain.ToString());
            writer.WriteEndElement();
            //Colour test
            writer.WriteStartElement("test");
            writer.WriteAttributeString("mode", testMode.ToString());
            // ToSettingsFileString produces the format that FromSettingsFileString parses in
            // ReadXml.
            writer.WriteAttributeString("rgb", testRGB.ToSettingsFileString());
            writer.WriteEndElement();
            //Data Pedestal
            writer.WriteStartElement("data_pedestal");
            writer.WriteAttributeString("value", dataPedestal.ToString());
            writer.WriteEndElement();
            //Target Luma
            writer.WriteStartElement("target_luma");
            writer.WriteAttributeString("value", targetLuma.ToString());
            writer.WriteEndElement();
            //Rotate
            writer.WriteStartElement("rotate");
            writer.WriteAttributeString("value", rotateValue.ToString());
            writer.WriteEndElement();
            //Black offset
            writer.WriteStartElement("black_offset");
            writer.WriteAttributeString("value", blackOffset.ToString());
            writer.WriteEndElement();
            //Camera Settings
            writer.WriteEndElement();
        }
        #endregion

        /// <summary>
        /// A method to copy the current data to another object
        /// </summary>
        /// <param name="copy">The object to copy the data to</param>
        public void CopyTo(VBoxHDCameraSettings copy)
        {
            // Both flags are computed before any assignment. Once the assignments run, copy holds
            // this object's values and the comparison would always find them equal.
            bool changeExposure = (copy.exposureValue.Value != this.exposureValue.Value);
            bool changeTargetLuma = (copy.targetLuma.Value != this.targetLuma.Value);
            copy.position = position;
            copy.cameraType = cameraType;
            copy.blackOffset = blackOffset;
            copy.colourGain = colourGain;
            copy.dataPedestal = dataPedestal;
            // ExposureValue and TargetLuma go through their setters, so copy raises its own
            // notifications for them. The other fields are assigned directly and raise nothing on
            // copy.
            copy.ExposureValue = exposureValue;
            copy.rotateValue = rotateValue;
            copy.TargetLuma = targetLuma;
            copy.testMode = testMode;
            copy.testRGB = testRGB;
            if (changeExposure)
            {
                // This notification and the one below are raised on this instance's
                // PropertyChanged, not on copy's. They fire only for values that differed before
                // the copy.
                OnNotify("VboxHdProperty_0x51");
            }
            if (changeTargetLuma)
            {
                OnNotify("VboxHdProperty_0x50");
            }
        }

        /// <summary>
        /// Writes these settings into saveDir as CAMERA.CFG, the unit's vvbhdcamera section, beside
        /// the other settings files of an HD scene.
        /// </summary>
        /// <param name="saveDir">The folder the scene's settings files are written to.</param>
        /// <param name="sceneProperties">The scene the settings belong to.</param>
        internal void SaveSettings(string saveDir, SceneProperties sceneProperties)
        {
            // XmlWriter.Create with a path creates the file or overwrites an existing one.
            // Disposal at the end of the using block flushes and closes it.
            using (XmlWriter writer = XmlWriter.Create(System.IO.Path.Combine(saveDir, "CAMERA.CFG"), new XmlWriterSettings { Indent = true }))
            {
                // WriteStartDocument emits the XML declaration, and WriteXml then writes the
                // comment and the single root element.
                writer.WriteStartDocument();
                WriteXml(writer);
                writer.WriteEndDocument();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A method to subscribe to the observable property of this class
        /// </summary>
        /// <param name="OnPropertyChanged">PropertyChanged event handler</param>
        private void SubscribeToPropertyChangedEvent(PropertyChangedEventHandler OnPropertyChanged)
        {
            // The handler is attached to each value object, so it receives that object's own
            // property names with the value object as sender.
            this.position.PropertyChanged += OnPropertyChanged;
            this.exposureValue.PropertyChanged += OnPropertyChanged;
            this.colourGain.PropertyChanged += OnPropertyChanged;
            this.testMode.PropertyChanged += OnPropertyChanged;
            // RedGreenBlue attaches the handler through its own method rather than a single event.
            this.testRGB.SubscribeToPropertyChangedEvent(OnPropertyChanged);
            this.dataPedestal.PropertyChanged += OnPropertyChanged;
            this.targetLuma.PropertyChanged += OnPropertyChanged;
            this.rotateValue.PropertyChanged += OnPropertyChanged;
            this.blackOffset.PropertyChanged += OnPropertyChanged;
            // The handler also receives the notifications raised through OnNotify, with this
            // settings object as sender.
            this.PropertyChanged += OnPropertyChanged;
            // Any property change on targetLuma, whether from ReadXml or a binding, is re-raised
            // here as "VboxHdProperty_0x50". Handlers run in the order they were attached, so this
            // lambda runs after the handler attached to targetLuma above.
            this.targetLuma.PropertyChanged += (s, e) =>
            {
                this.OnNotify("VboxHdProperty_0x50");
            };
        }

        /// <summary>
        /// A method to call the OnNotify event
        /// </summary>
        /// <param name="PropertyName">Name of changed property</param>
        private void OnNotify(string PropertyName)
        {
            // When no handler is attached the notification is dropped and nothing is raised.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }


    }
}
