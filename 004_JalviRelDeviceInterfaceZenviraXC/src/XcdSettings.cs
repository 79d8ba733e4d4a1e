/*
 * Holds the XCD connection and device settings for the positioner, system box and electrometer
 * roles. Most setters follow the same order: BeforePropertySet raises the validation event and
 * throws if a handler cancels, then the field is assigned, then AfterPropertySet raises a change
 * notification. The IP address is edited through IPAddressConverter and saved to XML as a string
 * through IPAddress_Serialise, while the laser, piezo and electrometer values are kept out of XML.
 */
using JalviRel.ScanDevices;
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Net;

namespace JalviRel.DeviceInterface.ZenviraXCD
{
    public class XcdSettings : Settings, IPositionerSettings, ISystemBoxSettings, IElectrometerSettings
    {
        /// <summary>
        /// IPAddress.None is the default until a value is set, and its text form is
        /// 255.255.255.255.
        /// </summary>
        private IPAddress m_ipAddress = IPAddress.None;
        private double m_nSpeed = 5.0;
        private bool m_bLaserEnabled = false;
        private bool m_bPiezoEnabled = false;
        private EElectrometerModel m_eElectrometerModel;
        private EElectrometerGain m_eElectrometerGain;

        public XcdSettings()
        {
        }


        /// <summary>
        /// Lets a property grid turn typed text into an IPAddress. IPAddress.Parse throws
        /// FormatException for text that is not an address.
        /// </summary>
        public class IPAddressConverter : TypeConverter
        {
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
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
                    return IPAddress.Parse((string)value);
                }
                return base.ConvertFrom(context, culture, value);
            }
        }

        /// <summary>
        /// XmlIgnore keeps the IPAddress object out of XML, and IPAddress_Serialise carries it
        /// instead under the same element name.
        /// </summary>
        [Browsable(true)]
        [XmlIgnore]
        [DisplayName("1. IP Address")]
        [Description("The IP address for the device.")]
        [Category("Communications")]
        [TypeConverter(typeof(IPAddressConverter))]
        public IPAddress IPAddress
        {
            get
            {
                return m_ipAddress;
            }
            set
            {
                string sPropName = "IPAddress";
                // Validation runs before the assignment, so a cancelled change throws and the old
                // address stays in place.
                BeforePropertySet(value, sPropName);
                m_ipAddress = value;
                AfterPropertySet(sPropName);
            }
        }

        /// <summary>
        /// Speed is not marked XmlIgnore, so it takes part in XML serialization, and its default of
        /// 5.0 matches the field's starting value.
        /// </summary>
        [Browsable(false)]
        [Description("The maximum speed in m/s")]
        [DefaultValue(5.0)]
        [Category("Movement")]
        [DisplayName("2. Movement speed")]
        public double Speed
        {
            get
            {
                return m_nSpeed;
            }
            set
            {
                string sPropName = "Speed";
                BeforePropertySet(value, sPropName);
                m_nSpeed = value;
                AfterPropertySet(sPropName);
            }
        }

        [Browsable(false)]
        [XmlElement("IPAddress")]
        public string IPAddress_Serialise
        {
            get
            {
                return m_ipAddress.ToString();
            }
            set
            {
                // Used when XML is loaded. It bypasses BeforePropertySet and AfterPropertySet, so
                // no validation or change event fires, and IPAddress.Parse throws on text that is
                // not an address.
                m_ipAddress = IPAddress.Parse(value);
            }
        }

        private void BeforePropertySet(object value, string sPropertyName)
        {
            ValidatingSettingEventArgs eArgs = new ValidatingSettingEventArgs(sPropertyName, value);
            OnValidatingSetting(eArgs);
            if (eArgs.Cancel)
            {
                // Thrown once a handler sets Cancel, so the calling setter's assignment and change
                // notification never run.
                throw new ArgumentException("This value is not valid for this setting", sPropertyName);
            }
        }

        private void AfterPropertySet(string sPropertyName)
        {
            // Raised only after the field holds the new value, so handlers read the updated
            // setting.
            OnSettingChanged(new PropertyChangedEventArgs(sPropertyName));
        }

        /// <summary>
        /// XmlIgnore here and on the electrometer properties means these values are not saved with
        /// the settings.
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
        /// The ElectrometerModel is read from the XCD controller
        /// It is only available to internal code
        /// </value>
        [XmlIgnore]
        [Browsable(false)]
        public EElectrometerModel ElectrometerModel
        {
            get { return m_eElectrometerModel; }
            // Only code in this assembly can set it, and setting it raises neither the validation
            // event nor the change event used by the other setters.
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
