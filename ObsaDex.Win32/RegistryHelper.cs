/*
 * Reads and writes registry values, falling back to the caller's default when the key is null, the
 * value is missing or conversion fails. Doubles are stored as invariant-culture strings and parsed
 * back with the same culture, while ints are stored as DWORDs and read back by unboxing.
 */
using System.Globalization;
using Microsoft.Win32;

namespace ObsaDex.Win32
{
    public class RegistryHelper
    {
        public static object GetValue(RegistryKey key, string name, object defaultValue)
        {
            if (key == null)
            {
                return defaultValue;
            }

            object value = key.GetValue(name, defaultValue);
            // A value that comes back null still yields the default.
            if (value == null)
            {
                return defaultValue;
            }
            return value;
        }

        public static void SetValue(RegistryKey key, string name, object value)
        {
            key.SetValue(name, value);
        }

        public static double GetDoubleValue(RegistryKey key, string name, double defaultValue)
        {
            try
            {
                return System.Convert.ToDouble(GetValue(key, name, defaultValue), CultureInfo.InvariantCulture);
            }
            catch (System.Exception)
            {
                return defaultValue;
            }
        }

        public static int GetIntValue(RegistryKey key, string name, int defaultValue)
        {
            try
            {
                // This is a direct unboxing cast, so a value stored as a string or any non-int
                // type throws and returns the default instead of being parsed.
                return (int) GetValue(key, name, defaultValue);
            }
            catch (System.Exception)
            {
                return defaultValue;
            }
        }

        public static void SetDoubleValue(RegistryKey key, string name, double value)
        {
            key.SetValue(name, value.ToString(CultureInfo.InvariantCulture), RegistryValueKind.String);
        }

        public static void SetIntValue(RegistryKey key, string name, int value)
        {
            key.SetValue(name, value, RegistryValueKind.DWord);
        }
    }
}
