/*
 * Replaces placeholders in the string properties of an AutoProfilerSettings object graph with
 * configured values. The constructor builds a dictionary keyed by upper-cased configuration keys.
 * ReplaceStringValuesInAutoprofilerConfiguration walks the settings object by reflection and
 * passes every non-empty string to ReplaceSingleString. That method delegates the matching to
 * TextReplacementHelper, using a regular expression from clsHelper.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using cyravik.AutoProfiler.Logic.Helper;
using cyravik.Contract.Configuration.AutoProfiler;

namespace cyravik.AutoProfiler.Logic.Configuration
{
  public class StringValueReplacer
  {
    private Dictionary<string, string> _cfgDictionary;

    public StringValueReplacer(List<AutoProfilerConfigurationValue> cfgValues)
    {
      _cfgDictionary = new Dictionary<string, string>();
      // create internal dictionary for faster data access
      if (cfgValues != null && cfgValues.Count > 0)
      {
        foreach (AutoProfilerConfigurationValue cfgValue in cfgValues)
        {
          // Keys are upper-cased, so keys that differ only in case collide and the later value
          // wins. A null CfgKey throws here.
          _cfgDictionary[cfgValue.CfgKey.ToUpper()] = cfgValue.CfgValue;
        }
      }
    }

    public void ReplaceStringValuesInAutoprofilerConfiguration(AutoProfilerSettings apSettings)
    {
      // Starts at depth 0 with a limit of 5, so nested objects are visited at most five levels
      // below the settings object.
      ReplaceValues(apSettings, 0, 5);
    }

    /// <summary>
    /// Collects the public properties along the type chain. For each readable, non-indexed property
    /// with a non-null value, it replaces strings in place, descends into generic lists element by
    /// element, or recurses into types whose namespace starts with cyravik. Other property types
    /// are skipped.
    /// </summary>
    private void ReplaceValues(object o, int lvl, int maxLvl)
    {
      Type type = o.GetType();
      List<PropertyInfo> props = new List<PropertyInfo>();
      while (type != typeof(object))
      {
        props.AddRange(type.GetProperties());
        type = type.BaseType;
      }
      foreach (PropertyInfo p in props)
      {
        if (p.CanRead && p.GetIndexParameters().Length == 0)
        {
          var typeInfo = p.PropertyType.GetTypeInfo();
          object curVal = p.GetValue(o, null);
          if (curVal == null) continue;
          if (typeInfo == typeof(String)) // Strings => replace
          {
            string value = ((string)p.GetValue(o, null));
            if (!string.IsNullOrEmpty(value))
            {
              string newValue = ReplaceSingleString(value);
              // The setter is called only when the replacement actually changed the text.
              if (value != newValue) p.SetValue(o, newValue, null);
            }
          }
          else if (curVal is System.Collections.IList && typeInfo.IsGenericType)
          {
            // collections, go for each element
            if (curVal != null)
            {
              foreach (object item in curVal as System.Collections.IList)
              {
                if (lvl < maxLvl) ReplaceValues(item, lvl + 1, 5);
              }
            }
          }
          else if (typeInfo.Namespace.StartsWith("cyravik."))
          {
            // recursive in own objects
            if (lvl < maxLvl) ReplaceValues(curVal, lvl + 1, 5);
          }
        }
      }
    }

    public string ReplaceSingleString(string stringValue)
    {
      if (!string.IsNullOrEmpty(stringValue))
      {
        // A null or empty input skips the helper and returns an empty string, so null never comes
        // back from this method.
        return TextReplacementHelper.GetStringReplacementResult(stringValue, clsHelper.InternalValueReplacerRegexString, _cfgDictionary, null, false);
      }
      return "";
    } 
  }
}
