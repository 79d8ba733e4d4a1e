using System;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;

namespace JalviRel.DeviceInterface
{
    /// <summary>
    /// Carries a setting's new value to the handlers of ValidatingSetting. A handler that sets
    /// Cancel rejects the value.
    /// </summary>
    public class ValidatingSettingEventArgs : CancelEventArgs
    {
        private string m_sPropertyName;
        private object m_Value;

        public ValidatingSettingEventArgs(string propertyName, object value)
        {
            m_sPropertyName = propertyName;
            m_Value = value;
        }

        public string PropertyName
        {
            get { return m_sPropertyName; }
        }

        public object Value
        {
            get { return m_Value; }
        }
    }

    /// <summary>
    /// Base of the settings of every device: change notification, validation, and the XML form
    /// that the host saves.
    /// </summary>
    public class Settings
    {
        #region Events

        public event PropertyChangedEventHandler SettingChanged;

        public event EventHandler<ValidatingSettingEventArgs> ValidatingSetting;

        protected void OnSettingChanged(PropertyChangedEventArgs e)
        {
            if (SettingChanged != null)
            {
                SettingChanged(this, e);
            }
        }

        protected void OnValidatingSetting(ValidatingSettingEventArgs e)
        {
            if (ValidatingSetting != null)
            {
                ValidatingSetting(this, e);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes the settings as XML of the object's own type.
        /// </summary>
        public static string Serialize(Settings settings)
        {
            XmlSerializer serializer = new XmlSerializer(settings.GetType());
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, settings);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Reads settings of the given type back from the XML that Serialize wrote.
        /// </summary>
        public static Settings Deserialize(Type type, string text)
        {
            XmlSerializer serializer = new XmlSerializer(type);
            using (StringReader reader = new StringReader(text))
            {
                return (Settings)serializer.Deserialize(reader);
            }
        }

        #endregion
    }
}
