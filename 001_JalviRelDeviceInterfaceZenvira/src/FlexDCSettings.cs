/*
 * Holds the FlexDC positioner's settings for the host's property grid and for the XML the host
 * saves through Settings.Serialize. The setters of the two addresses, Speed, the laser, the piezo
 * and the gain all follow one sequence. BeforePropertySet raises ValidatingSetting and throws if a
 * handler cancels, then the field is stored, then AfterPropertySet raises SettingChanged. The
 * addresses reach the XML only as strings, through the *_Serialise properties, whose setters parse
 * straight into the fields. Speed is written as itself, while the laser, piezo and electrometer
 * values are left out of the XML.
 */
using JalviRel.ScanDevices;
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Net;

namespace JalviRel.DeviceInterface.Zenvira
{
    /// <summary>
    /// Settings of the FlexDC positioner: the addresses of its X-Y and Z controllers, the speed,
    /// and the system box and electrometer outputs. Setters validate first and notify afterwards.
    /// </summary>
    public class FlexDCSettings : Settings, IPositionerSettings, ISystemBoxSettings, IElectrometerSettings
    {
        /// <summary>
        /// IPAddress.None until an address is entered or loaded, so the *_Serialise getters have an
        /// address to print even before configuration.
        /// </summary>
        private IPAddress m_ipAddressXY = IPAddress.None;
        private IPAddress m_ipAddressZ = IPAddress.None;
        /// <summary>
        /// Kept equal to Speed's DefaultValue of 0.005; XmlSerializer leaves the Speed element out
        /// while the value equals it, and on load the field keeps 0.005.
        /// </summary>
        private double m_dSpeed = 0.005;
        private bool m_bLaserEnabled = false;
        private bool m_bPiezoEnabled = false;
        /// <summary>
        /// No initialiser, so these take their enums' first members: None for the model and x1 for
        /// the gain.
        /// </summary>
        private EElectrometerModel m_eElectrometerModel;
        private EElectrometerGain m_eElectrometerGain;

        public FlexDCSettings()
        {
        }

        /// <summary>
        /// Lets the property grid turn typed text into an IPAddress for the two address properties
        /// that name it in their TypeConverter attribute.
        /// </summary>
        public class IPAddressConverter : TypeConverter
        {
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                // Answering yes for string is what lets the grid edit an address as text; other
                // source types go to the base rules.
                if (sourceType == typeof(string))
                {
                    return true;
                }
                return base.CanConvertFrom(context, sourceType);
            }

            public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
            {
                if (value is string)
                {
                    // IPAddress.Parse throws FormatException on text that is not an address, so a
                    // bad entry fails here and the property setter is never reached.
                    return IPAddress.Parse((string)value);
                }
                return base.ConvertFrom(context, culture, value);
            }
        }

        /// <summary>
        /// The address of the X-Y controller. IPAddressXY_Serialise carries it in the XML.
        /// </summary>
        [Browsable(true)]
        [XmlIgnore]
        [DisplayName("IP Address X-Y")]
        [Description("The IP address of the X-Y controller.")]
        [Category("Communications")]
        [TypeConverter(typeof(IPAddressConverter))]
        public IPAddress IPAddressXY
        {
            get
            {
                return m_ipAddressXY;
            }
            set
            {
                string sPropName = "IPAddressXY";
                // Validation comes before the store, so a cancelled value throws while the field
                // and listeners keep the old address.
                BeforePropertySet(value, sPropName);
                m_ipAddressXY = value;
                AfterPropertySet(sPropName);
            }
        }

        /// <summary>
        /// The address of the Z controller. IPAddressZ_Serialise carries it in the XML.
        /// </summary>
        [Browsable(true)]
        [XmlIgnore]
        [DisplayName("IP Address Z")]
        [Description("The IP address of the Z controller.")]
        [Category("Communications")]
        [TypeConverter(typeof(IPAddressConverter))]
        public IPAddress IPAddressZ
        {
            get
            {
                return m_ipAddressZ;
            }
            set
            {
                string sPropName = "IPAddressZ";
                BeforePropertySet(value, sPropName);
                m_ipAddressZ = value;
                AfterPropertySet(sPropName);
            }
        }

        /// <summary>
        /// Hidden from the grid although it carries a display name; having no XmlIgnore, it is
        /// saved in the XML and on load goes through this setter.
        /// </summary>
        [Browsable(false)]
        [Description("The maximum speed in m/s")]
        [DefaultValue(0.005)]
        [Category("Movement")]
        [DisplayName("2. Movement speed")]
        public double Speed
        {
            get
            {
                return m_dSpeed;
            }
            set
            {
                string sPropName = "Speed";
                BeforePropertySet(value, sPropName);
                m_dSpeed = value;
                AfterPropertySet(sPropName);
            }
        }

        /// <summary>
        /// XML form of IPAddressXY. The setter skips validation and SettingChanged, so loading
        /// raises no events.
        /// </summary>
        [Browsable(false)]
        [XmlElement("IPAddressXY")]
        public string IPAddressXY_Serialise
        {
            get
            {
                return m_ipAddressXY.ToString();
            }
            set
            {
                // Assigns the field directly, so the value from the XML is not offered to
                // ValidatingSetting; text that is not an address makes IPAddress.Parse throw
                // during loading.
                m_ipAddressXY = IPAddress.Parse(value);
            }
        }

        /// <summary>
        /// XML form of IPAddressZ, loaded like IPAddressXY_Serialise.
        /// </summary>
        [Browsable(false)]
        [XmlElement("IPAddressZ")]
        public string IPAddressZ_Serialise
        {
            get
            {
                return m_ipAddressZ.ToString();
            }
            set
            {
                m_ipAddressZ = IPAddress.Parse(value);
            }
        }

        private void BeforePropertySet(object value, string sPropertyName)
        {
            ValidatingSettingEventArgs eArgs = new ValidatingSettingEventArgs(sPropertyName, value);
            OnValidatingSetting(eArgs);
            // One handler setting Cancel is enough; with no handlers attached Cancel stays false
            // and every value is accepted.
            if (eArgs.Cancel)
            {
                // The property name becomes the exception's ParamName, so a caller can tell which
                // setting was refused.
                throw new ArgumentException("This value is not valid for this setting", sPropertyName);
            }
        }

        private void AfterPropertySet(string sPropertyName)
        {
            // Raised only after the field holds the new value, so a SettingChanged handler reading
            // the property sees it.
            OnSettingChanged(new PropertyChangedEventArgs(sPropertyName));
        }

        /// <summary>
        /// XmlIgnore keeps this output, like the piezo output and the gain below, out of the saved
        /// settings, so a reload starts them from the field defaults: false, false and x1.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public bool LaserEnabled
        {
            get
            {
                return m_bLaserEnabled;
            }
            set
            {
                string sPropName = "LaserEnabled";
                BeforePropertySet(value, sPropName);
                m_bLaserEnabled = value;
                AfterPropertySet(sPropName);
            }
        }

        [Browsable(false)]
        [XmlIgnore]
        public bool PiezoEnabled
        {
            get
            {
                return m_bPiezoEnabled;
            }
            set
            {
                string sPropName = "PiezoEnabled";
                BeforePropertySet(value, sPropName);
                m_bPiezoEnabled = value;
                AfterPropertySet(sPropName);
            }
        }

        /// <value>
        /// The ElectrometerModel is read from the Z controller by FlexDC, without validation or
        /// change notification.
        /// </value>
        [XmlIgnore]
        [Browsable(false)]
        public EElectrometerModel ElectrometerModel
        {
            get { return m_eElectrometerModel; }
            // Internal, so only code of this assembly sets the model; the host can read it but not
            // change it.
            internal set
            {
                m_eElectrometerModel = value;
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        public EElectrometerGain ElectrometerGain
        {
            get
            {
                return m_eElectrometerGain;
            }
            set
            {
                string sPropName = "ElectrometerGain";
                BeforePropertySet(value, sPropName);
                m_eElectrometerGain = value;
                AfterPropertySet(sPropName);
            }
        }
    }
}
