using System;

namespace DeviceDriverLib
{
    public enum DeviceResultStatus
    {
        NotDefined,
        Completed,
        Failed
    }

    public enum E_ValueType
    {
        Double
    }

    /// <summary>
    /// A single value or a set of values (one per cycle); the drivers use both pairs of names.
    /// </summary>
    public enum E_ValueDimension
    {
        OnlyValue = 0,
        None = OnlyValue,
        SetValues = 1,
        One = SetValues
    }

    /// <summary>
    /// A block of the device: a plate or a rotor.
    /// </summary>
    public class DeviceUnit
    {
        public string Name { get; set; }

        public int Capacity { get; set; }

        public int ColumnCount { get; set; }

        public int RowCount { get; set; }
    }

    public class DeviceChannel
    {
        public DeviceChannel(string name, string designation)
        {
            Name = name;
            Designation = designation;
        }

        /// <summary>
        /// The channel's name in the instrument's files (a fluor on Cfx96).
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The channel's colour name ("Green", "Yellow", ...).
        /// </summary>
        public string Designation { get; }
    }

    public class DeviceMeasuredValueDescription
    {
        public DeviceMeasuredValueDescription(string displayName, string name, E_ValueType valueType, E_ValueDimension dimension, bool flag1, bool flag2)
        {
            DisplayName = displayName;
            Name = name;
            ValueType = valueType;
            Dimension = dimension;
            Flag1 = flag1;
            Flag2 = flag2;
        }

        public string DisplayName { get; }

        /// <summary>
        /// The value's key in ChannelContext.Values or RunInfo.RunValues.
        /// </summary>
        public string Name { get; }

        public E_ValueType ValueType { get; }

        public E_ValueDimension Dimension { get; }

        /// <summary>
        /// False only for the run's threshold.
        /// </summary>
        public bool Flag1 { get; }

        public bool Flag2 { get; }
    }

    /// <summary>
    /// Thrown when the driver cannot start; the program shows Message under Caption.
    /// </summary>
    public class DriverInitializationException : Exception
    {
        public DriverInitializationException(string message, string caption)
            : base(message)
        {
            Caption = caption;
        }

        public string Caption { get; }
    }

    /// <summary>
    /// The calculation settings editor: SettingsString in, edited SettingsString out.
    /// </summary>
    public interface ICalculationSettings
    {
        /// <summary>
        /// Null keeps the current settings; text that does not read gives the defaults.
        /// </summary>
        string SettingsString { get; set; }

        bool IsDefaultSettings { get; }
    }

    /// <summary>
    /// The analysis template editor; FilePath is what StartRun gets as its template.
    /// </summary>
    public interface IAnalisysTemplateEdit
    {
        string Name { get; set; }

        string FilePath { get; set; }

        bool NeedSaveFile { get; }

        bool CanSave();
    }
}
