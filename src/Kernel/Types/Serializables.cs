/*
 * Holds settings data: a string list preloaded with two save targets, a serializable record for
 * one setting, and enums naming the settings and their value kinds. A setting's value, bounds and
 * default are typed as object, so SettingType is what tells readers how to interpret them.
 */
using System.Collections.Generic;
using System;

namespace IxlaRia.Kernel.Types
{
    public class AFSaveOptionCollection : List<string>
    {
        /// <summary>
        /// A new collection always starts with "File" then "User", in that order; being a List,
        /// later Add calls can append duplicates.
        /// </summary>
        public AFSaveOptionCollection() 
        {
            Add("File");
            Add("User");
        }
    }

    [Serializable]
    public class AFUserSetting
    {
        public string Name { get; private set; }
        public object Value { get; set; }
        public object MinValue { get; set; }
        public object MaxValue { get; set; }
        public object DefaultValue { get; set; }
        public SettingType Type { get; private set; }
        public string SaveTo { get; set; }
        /// <summary>
        /// Being internal, instances can only be created inside this assembly; min and max are
        /// optional and stay null when omitted.
        /// </summary>
        internal AFUserSetting(string name, object value, object defaultValue, SettingType type, string saveTo, object minValue = null, object maxValue = null)
        {
            Name = name;
            Value = value;
            Type = type;
            SaveTo = saveTo;
            MinValue = minValue;
            MaxValue = maxValue;
            DefaultValue = defaultValue;
        }
    }

    public enum Setting
    {
        APITransparency,
        ButtonHoldTimeOut,
        CSVDelimiter,
        DataGridGridlineColor,
        DataGridAlternatingRowColor,
        FilterWindowTransparency,
        SelectionForegroundColor,
        SyncFilter
    }

    public enum SettingType
    {
        Boolean,
        Char,
        Colour,
        Double,
        Integer,
        String
    }
}
