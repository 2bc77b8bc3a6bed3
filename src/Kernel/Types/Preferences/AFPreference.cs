/*
 * Holds one named preference with its current, default and optional minimum and maximum values,
 * its type and where it is saved to. After construction only Value can change, through SetValue.
 */
using System;

namespace IxlaRia.Kernel.Types.Preferences
{
  [Serializable]
  public class AFPreference
  {
    public string Name { get; private set; }
    public object Value { get; private set; }
    public object MinValue { get; }
    public object MaxValue { get; }
    public object DefaultValue { get; private set; }
    public AFPreferenceType Type { get; private set; }
    public string SaveTo { get; private set; }

    /// <summary>
    /// Copies each field, so object values such as Value and DefaultValue refer to the same
    /// instances as in the source.
    /// </summary>
    internal AFPreference(AFPreference preference)
    {
      Name = preference.Name;
      Value = preference.Value;
      Type = preference.Type;
      SaveTo = preference.SaveTo;
      MinValue = preference.MinValue;
      MaxValue = preference.MaxValue;
      DefaultValue = preference.DefaultValue;
    }

    internal AFPreference(string name, object value, object defaultValue, AFPreferenceType type, string saveTo, object minValue = null, object maxValue = null)
    {
      Name = name;
      Value = value;
      Type = type;
      SaveTo = saveTo;
      MinValue = minValue;
      MaxValue = maxValue;
      DefaultValue = defaultValue;
    }

    internal void SetValue(object value)
    {
      Value = value;
    }
  }
}
