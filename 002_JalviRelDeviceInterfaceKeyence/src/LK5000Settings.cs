/*
 * Holds the user-editable sensor configuration that LK5000 sends to the device: measurement,
 * reflectivity and peak detection modes, two moving-average filter lengths, and the device
 * address. Every public setter except the XML-only address string first raises a validation event
 * and throws if a handler cancels. It then stores the value and raises SettingChanged with the
 * property name, which LK5000 uses to resend just that setting. In the property grid the address
 * is edited as an IPAddress through a string converter; in XML it is written as plain text.
 */
using System;
using System.Globalization;
using System.Net;
using System.ComponentModel;
using System.Xml.Serialization;

using JalviRel.ScanDevices;


namespace JalviRel.DeviceInterface.Keyence
{
    /// <summary>
    /// Class to hold the settings for an LK5000.
    /// </summary>
	public class LK5000Settings : Settings, ILaserSettings
	{

        #region Inner Classes

        /// <summary>
        /// A TypeConverter to allow the IPAddress to be edited in the Property grid.
        /// </summary>
        public class  IPAddressConverter : TypeConverter
        {
            /// <summary>
            /// Accepts strings in addition to what the base converter allows; ConvertFrom parses
            /// them with IPAddress.Parse, which throws FormatException on text that is not an
            /// address.
            /// </summary>
            public override bool CanConvertFrom( ITypeDescriptorContext context,System.Type sourceType)
            {
                if (sourceType == typeof(string))
                {
                    return true;
                }
                return base.CanConvertFrom( context, sourceType);
            }

            public override object ConvertFrom( ITypeDescriptorContext context,  CultureInfo culture, object value)
            {
                if (value is string)
                {
                    return IPAddress.Parse((string) value);
                }
                return base.ConvertFrom( context, culture, value);
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// The modes start at their enum's default value; the filter lengths start at 256 and 4,
        /// matching their DefaultValue attributes.
        /// </summary>
        private ELaserMeasureMode m_eMeasurementMode;
        private ELaserReflectionMode m_eReflectivityMode;
        private ELaserPeakCalc m_ePeakDetectionMode;
        private ELaserFilerLength m_eFilterLengthStep = ELaserFilerLength._256;
        private ELaserFilerLength m_eFilterLengthSweep = ELaserFilerLength._4;
        /// <summary>
        /// The address stays IPAddress.None until it is set or deserialised.
        /// </summary>
        private IPAddress m_ipAddress = IPAddress.None;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the measurement mode.
        /// </summary>
        [DefaultValue(ELaserMeasureMode.Diffuse)]
        [Category("Sensor"), DisplayName("1. Measurement Mode"),
        Description("Select the type of material."), Browsable(true)]
        public ELaserMeasureMode MeasurementMode
        {
            get { return m_eMeasurementMode; }
            set
            {
                // Validation runs before the field changes, so a cancelled value throws and the
                // old value stays. The change event follows the assignment, so handlers read the
                // new value.
                BeforePropertySet(value, "MeasurementMode");
                m_eMeasurementMode = value;
                AfterPropertySet("MeasurementMode");
            }
        }

        /// <summary>
        /// Gets or sets the Reflectivity mode.
        /// </summary>
        [DefaultValue(ELaserReflectionMode.Diffuse)]
        [Category("Sensor"), DisplayName("2. Reflectivity Mode"),
        Description("The way light reflects from the surface"), Browsable(true)]
        public ELaserReflectionMode ReflectivityMode
        {
            get { return m_eReflectivityMode; }
            set
            {
                BeforePropertySet(value, "ReflectivityMode");
                m_eReflectivityMode = value;
                AfterPropertySet("ReflectivityMode");
            }
        }

        /// <summary>
        /// Gets or sets the peak detection mode.
        /// </summary>
        [DefaultValue(ELaserPeakCalc.Peak_1)]
        [Category("Sensor"), DisplayName("3. Peak Detection Mode"),
        Description("Select the distance to measure."), Browsable(true)]
        public ELaserPeakCalc PeakDetectionMode 
        {
            get { return m_ePeakDetectionMode; }
            set 
            {
                BeforePropertySet(value, "PeakDetectionMode");
                m_ePeakDetectionMode = value; 
                AfterPropertySet("PeakDetectionMode");
            }
        }

        /// <summary>
        /// Gets or sets the filter length in step mode.
        /// </summary>
        [DefaultValue(ELaserFilerLength._256)]
        [Category("Sensor"), DisplayName("4. Filter Length in Step mode (samples)"),
        Description("Select the number of 200 us samples in the filter."), Browsable(true)]
        public ELaserFilerLength FilterLengthStep
        {
            get { return m_eFilterLengthStep; }
            set
            {
                BeforePropertySet(value, "FilterLengthStep");
                m_eFilterLengthStep = value;
                AfterPropertySet("FilterLengthStep");
            }
        }

        /// <summary>
        /// Gets or sets the filter length in sweep mode.
        /// </summary>
        [DefaultValue(ELaserFilerLength._4)]
        [Category("Sensor"), DisplayName("5. Filter Length in Sweep mode (samples)"),
        Description("Select the number of 200 us samples in the filter."), Browsable(true)]
        public ELaserFilerLength FilterLengthSweep
        {
            get { return m_eFilterLengthSweep; }
            set
            {
                BeforePropertySet(value, "FilterLengthSweep");
                m_eFilterLengthSweep = value;
                AfterPropertySet("FilterLengthSweep");
            }
        }

        /// <summary>
        /// Excluded from XML, because IPAddress_Serialise writes the address instead.
        /// </summary>
        [Category("Communications")]
        [DisplayName("1. IP Address")]
        [Description("The IP address for the device.")]
        [Browsable(true)]
        [XmlIgnore]
        [TypeConverter(typeof(IPAddressConverter))]
        public IPAddress IPAddress
        {
            get { return m_ipAddress; }
            set
            {
                BeforePropertySet(value, "IPAddress");
                m_ipAddress = value;
                AfterPropertySet("IPAddress");
            }
        }

        /// <summary>
        /// Carries the address to and from XML under the element name IPAddress. Its setter writes
        /// the field directly, so deserialising raises neither validation nor SettingChanged, and
        /// Parse throws on text that is not an address.
        /// </summary>
        [XmlElement("IPAddress")]
        [Browsable(false)]
        public string IPAddress_Serialise
        {
            get { return m_ipAddress.ToString(); }
            set { m_ipAddress = IPAddress.Parse(value); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Raized when any device settings is about to change.
        /// </summary>
        /// <param name="value">The new vlaue for the proerpty.</param>
        /// <param name="sPropertyName">The name of the property to change.</param>
        private void BeforePropertySet(object value, string sPropertyName)
        {
            // A validating handler can set Cancel to reject the new value, which becomes an
            // ArgumentException naming the property.
            ValidatingSettingEventArgs e = new ValidatingSettingEventArgs(sPropertyName, value);
            OnValidatingSetting(e);
            if (e.Cancel)
            {
                throw new ArgumentException("This value is not valid for this setting", sPropertyName);
            }

        }

        /// <summary>
        /// Raizes the event that a device settings has changed.
        /// </summary>
        /// <param name="sPropertyName">The name of the property that has changed.</param>
        private void AfterPropertySet(string sPropertyName)
        {
            // LK5000.Settings_SettingChanged matches this property name to choose which device
            // call to resend.
            OnSettingChanged(new PropertyChangedEventArgs(sPropertyName));
        }

        #endregion
    }
}
