/*
 * Holds three bounded integer camera values: setting (0–2), slope (30–100) and offset (0–12800).
 * It reads and writes them as attributes of a gamma XML element and reports changes to listeners.
 * Choosing a preset overwrites all three values in place by copying from a newly built default
 * instance. Listeners are attached through SubscribeToPropertyChangedEvent.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Windows;
using System.ComponentModel;
namespace VideoVBOXSetup
{
	/// <summary>Camera settings</summary>
	public class Gamma : IXmlSerializable, INotifyPropertyChanged
	{
		/// <summary>
		/// Passes plain values to the main constructor, so the copy gets its own range-bounded
		/// objects and its own slope hook.
		/// </summary>
		internal Gamma(Gamma gamma) : this( gamma.setting.Value, gamma.slope.Value, gamma.offset.Value ) { }
		#region Fields
		/// <summary>DSP master gamma and colour</summary>
		private Int32WithRange setting = new Int32WithRange( );
		/// <summary>master slope</summary>
		private Int32WithRange slope = new Int32WithRange( );
		/// <summary>master offset</summary>
		private Int32WithRange offset = new Int32WithRange( );
		private GammaPreset preset;
		#endregion Fields
		internal Gamma( int setting, int slope, int offset )
		{
			this.setting = new Int32WithRange( setting, 0, 2, 1 );
			this.slope = new Int32WithRange( slope, 30, 100, 1 );
			this.offset = new Int32WithRange( offset, 0, 12800, 1 );
			// Slope changes are raised again on this object under a fixed property name,
			// separately from the per-value events.
			this.slope.PropertyChanged += ( object s, PropertyChangedEventArgs e ) => OnNotify( "VboxHdProperty_0x52" );
		}
		#region Properties
		public Int32WithRange Setting { get { return setting; } set { setting = value; } }
		public Int32WithRange Slope { get { return slope; } set { slope = value; OnNotify( "Slope" ); } }
		public Int32WithRange Offset { get { return offset; } set { offset = value; } }
		public GammaPreset Preset
		{
			get { return preset; }
			set
			{
				if ( value != preset )
				{
					preset = value;
					// Starts from Default so that an unrecognised preset, after the message box,
					// still resets to setting 2, slope 48, offset 9500.
					Gamma presetGamma = Default;
					switch ( preset )
					{
						case GammaPreset.Default:
							presetGamma = Default;
							break;
						default:
							MessageBox.Show( string.Format( "Gamma.Preset, unrecognised GammaPreset - {0}", preset ) );
							break;
					}
					// Writes into the existing value objects instead of replacing them, so
					// handlers already attached to them stay attached.
					presetGamma.CopyTo( this );
				}
			}
		}
		/// <summary>
		/// Builds a new instance on every read, so changing the result never alters later defaults.
		/// </summary>
		internal static Gamma Default { get { return new Gamma( 2, 48, 9500 ); } }
		#endregion Properties
		#region IXmlSerializable Members
		public System.Xml.Schema.XmlSchema GetSchema( )
		{
			return null;
		}
		public void ReadXml( XmlReader reader )
		{
			reader.MoveToContent( );
			// A missing or non-numeric attribute leaves the current value unchanged; for example,
			// slope="abc" keeps the existing slope.
			string value = reader.GetAttribute( "setting" ) ?? string.Empty;
			int temp;
			if ( int.TryParse( value, out temp ) ) setting.Value = temp;
			value = reader.GetAttribute( "slope" ) ?? string.Empty;
			if ( int.TryParse( value, out temp ) ) slope.Value = temp;
			value = reader.GetAttribute( "offset" ) ?? string.Empty;
			if ( int.TryParse( value, out temp ) ) offset.Value = temp;
			// Moves past the gamma element, whose values are all in its attributes.
			reader.Skip( );
		}
		public void WriteXml( XmlWriter writer )
		{
			writer.WriteStartElement( "gamma" );
			writer.WriteAttributeString( "setting", setting.ToString( ) );
			writer.WriteAttributeString( "slope", slope.ToString( ) );
			writer.WriteAttributeString( "offset", offset.ToString( ) );
			writer.WriteEndElement( );
		}
		internal void CopyTo( Gamma copy )
		{
			Setting.CopyTo( copy.Setting );
			Slope.CopyTo( copy.Slope );
			Offset.CopyTo( copy.Offset );
		}
		#endregion
		#region INotifyPropertyChanged Members
		/// <summary>
		/// Hooks the value objects held at call time as well as this object's event, so a handler
		/// gets each slope change twice: once from the slope object and once under the fixed name.
		/// </summary>
		internal void SubscribeToPropertyChangedEvent( PropertyChangedEventHandler onPropertyChanged )
		{
			offset.PropertyChanged += onPropertyChanged;
			setting.PropertyChanged += onPropertyChanged;
			slope.PropertyChanged += onPropertyChanged;
			PropertyChanged += onPropertyChanged;
		}
		public event PropertyChangedEventHandler PropertyChanged;
		private void OnNotify( string PropertyName )
		{
			if ( PropertyChanged != null )
			{
				PropertyChanged( this, new PropertyChangedEventArgs( PropertyName ) );
			}
		}
		#endregion
	}
}
