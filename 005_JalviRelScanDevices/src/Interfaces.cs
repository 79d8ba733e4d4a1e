using System;
using System.Collections.Generic;

namespace JalviRel.ScanDevices
{
    /// <summary>
    /// A device that the scanning host loads as a plug-in, connects to and reads values from.
    /// </summary>
    public interface IDeviceController
    {
        string Name { get; }

        string Description { get; }

        /// <summary>
        /// The settings object of the device, edited by the host in a property grid.
        /// </summary>
        object Settings { get; }

        string SerialisedSettings { get; set; }

        ParameterCollection Parameters { get; }

        void Connect();

        void Disconnect();

        bool IsConnected { get; }

        /// <summary>
        /// Raised when the values of the parameters have been refreshed.
        /// </summary>
        event EventHandler NewValues;

        /// <summary>
        /// Raised when a parameter has reached its set point.
        /// </summary>
        event EventHandler SetPointReached;
    }

    /// <summary>
    /// A device that moves axes and can be homed and halted.
    /// </summary>
    public interface IPositioner
    {
        bool IsHomingDone { get; }

        void DoHoming();

        void Halt();
    }

    /// <summary>
    /// A device that gives trigger pulses while it moves.
    /// </summary>
    public interface ITriggerSource
    {
        ETriggerMode TriggerMode { get; set; }

        double TriggerStart { get; set; }

        double TriggerEnd { get; set; }

        double TriggerStep { get; set; }

        int TriggerCount { get; }
    }

    /// <summary>
    /// A device that identifies itself and holds the host's licence data.
    /// </summary>
    public interface ILicenseData
    {
        UInt64 GetUnitID();

        byte[] GetLicenseData();

        void StoreLicenseData(byte[] LicenseData);
    }

    /// <summary>
    /// An object that reports errors that happen away from the host's calls.
    /// </summary>
    public interface IDeviceError
    {
        event EventHandler<DeviceErrorEventArgs> DeviceErrorOccurred;
    }

    /// <summary>
    /// A device that can be found on the network.
    /// </summary>
    public interface IDeviceSearch
    {
        /// <summary>
        /// Returns the addresses found, each with a text to show.
        /// </summary>
        IDictionary<string, string> Search();

        void SetAddress(string Address);
    }

    /// <summary>
    /// A laser sensor that shows the light reaching its detector.
    /// </summary>
    public interface ILaser
    {
        int[] GetLightProfile();
    }

    /// <summary>
    /// A device that stores results by itself and hands them over at the end.
    /// </summary>
    public interface IDataStorage
    {
        void DataStorageStart(ETriggerMode triggerMode, double interval, int length);

        void DataStorageStop();

        void DataStorageClear();

        float[] DataStorageGetData();

        int DataStorageCount { get; }

        bool DataStorageStopped { get; }

        event EventHandler DataStorageFinished;
    }

    /// <summary>
    /// Marks the settings of a laser sensor.
    /// </summary>
    public interface ILaserSettings
    {
    }

    /// <summary>
    /// Marks the settings of a positioner.
    /// </summary>
    public interface IPositionerSettings
    {
    }

    /// <summary>
    /// Marks the settings of a system box (laser and piezo outputs).
    /// </summary>
    public interface ISystemBoxSettings
    {
    }

    /// <summary>
    /// Marks the settings of an electrometer.
    /// </summary>
    public interface IElectrometerSettings
    {
    }
}
