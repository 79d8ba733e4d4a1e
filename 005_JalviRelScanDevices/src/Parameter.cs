using System;
using System.Collections.Generic;

namespace JalviRel.ScanDevices
{
    /// <summary>
    /// A quantity of a device with a set point and the values read back. The device keeps the
    /// dictionary of values and updates it in place while holding a lock on this parameter.
    /// </summary>
    public class Parameter
    {
        #region Inner Classes

        public class ValidatingSetPointEventArgs : EventArgs
        {
            private double m_dSetPoint;

            public ValidatingSetPointEventArgs(double setPoint)
            {
                m_dSetPoint = setPoint;
            }

            /// <summary>
            /// The set point about to be stored.
            /// </summary>
            public double SetPoint
            {
                get { return m_dSetPoint; }
            }
        }

        #endregion

        #region Fields

        private string m_sQuantity;
        private string m_sUnits;
        private double m_dMin;
        private double m_dMax;
        private Dictionary<string, double> m_Values;
        private double m_dSetPoint;
        private bool m_bIsAtSetPoint;

        #endregion

        public Parameter(string quantity, string units, double min, double max, Dictionary<string, double> values)
        {
            m_sQuantity = quantity;
            m_sUnits = units;
            m_dMin = min;
            m_dMax = max;
            m_Values = values;
        }

        #region Properties

        public string Quantity
        {
            get { return m_sQuantity; }
        }

        public string Units
        {
            get { return m_sUnits; }
        }

        public double Min
        {
            get { return m_dMin; }
        }

        public double Max
        {
            get { return m_dMax; }
        }

        /// <summary>
        /// The dictionary given to the constructor, not a copy.
        /// </summary>
        public Dictionary<string, double> Values
        {
            get { return m_Values; }
        }

        /// <summary>
        /// ValidatingSetPoint is raised before the value is stored, and SetPointChanged after it,
        /// with IsAtSetPoint cleared until the device reports the set point reached.
        /// </summary>
        public double SetPoint
        {
            get { return m_dSetPoint; }
            set
            {
                OnValidatingSetPoint(new ValidatingSetPointEventArgs(value));
                m_dSetPoint = value;
                m_bIsAtSetPoint = false;
                OnSetPointChanged(EventArgs.Empty);
            }
        }

        public bool IsAtSetPoint
        {
            get { return m_bIsAtSetPoint; }
        }

        #endregion

        #region Methods

        public void SetPointHasNowBeenReached()
        {
            m_bIsAtSetPoint = true;
        }

        #endregion

        #region Events

        public event EventHandler<ValidatingSetPointEventArgs> ValidatingSetPoint;

        public event EventHandler SetPointChanged;

        protected void OnValidatingSetPoint(ValidatingSetPointEventArgs e)
        {
            if (ValidatingSetPoint != null)
            {
                ValidatingSetPoint(this, e);
            }
        }

        protected void OnSetPointChanged(EventArgs e)
        {
            if (SetPointChanged != null)
            {
                SetPointChanged(this, e);
            }
        }

        #endregion
    }
}
