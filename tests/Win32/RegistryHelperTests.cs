/*
 * Each test instance creates its own uniquely named subkey under HKEY_CURRENT_USER, and xUnit
 * builds a new instance for each test, so every test starts with an empty key. Dispose deletes
 * that subkey tree afterwards. The tests check that RegistryHelper's typed setters and getters
 * round-trip their values, and that its getters fall back to the supplied default.
 */
using System;
using System.Globalization;
using System.Threading;
using Microsoft.Win32;
using ObsaDex.Win32;
using Xunit;

namespace ObsaDex.Tests.Win32
{
    public class RegistryHelperTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID keeps keys from separate runs or instances from clashing.
        /// </summary>
        private readonly string path = @"Software\ObsaDex.Tests." + Guid.NewGuid().ToString("N");
        private readonly RegistryKey key;

        public RegistryHelperTests() => key = Registry.CurrentUser.CreateSubKey(path);

        public void Dispose()
        {
            // The open handle is closed first, then the subkey and everything beneath it is
            // removed.
            key.Dispose();
            Registry.CurrentUser.DeleteSubKeyTree(path);
        }

        [Fact]
        public void TypedValuesRoundTripAndDoublesAreStoredAsInvariantStrings()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // German formatting uses a comma as the decimal separator, so a culture-sensitive
            // write would store "1,5".
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                RegistryHelper.SetIntValue(key, "int", 42);
                RegistryHelper.SetDoubleValue(key, "double", 1.5);
                RegistryHelper.SetValue(key, "text", "hello");

                Assert.Equal(42, RegistryHelper.GetIntValue(key, "int", 0));
                // Reading the raw value shows the double was stored as the invariant string "1.5".
                Assert.Equal("1.5", key.GetValue("double"));
                Assert.Equal(1.5, RegistryHelper.GetDoubleValue(key, "double", 0));
                Assert.Equal("hello", RegistryHelper.GetValue(key, "text", null));
            }
            finally
            {
                // Restoring the culture in finally keeps later tests on this thread unaffected.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void NullKeyMissingOrUnconvertibleValueGivesTheDefault()
        {
            // "abc" parses as neither an int nor a double, which the unconvertible cases below
            // need.
            key.SetValue("text", "abc");

            Assert.Equal("none", RegistryHelper.GetValue(null, "text", "none"));
            Assert.Equal(7, RegistryHelper.GetIntValue(null, "text", 7));
            Assert.Equal(2.5, RegistryHelper.GetDoubleValue(null, "text", 2.5));

            Assert.Equal("none", RegistryHelper.GetValue(key, "missing", "none"));
            Assert.Equal(7, RegistryHelper.GetIntValue(key, "missing", 7));
            Assert.Equal(2.5, RegistryHelper.GetDoubleValue(key, "missing", 2.5));

            // A value that exists but cannot be converted yields the default, not an exception.
            Assert.Equal(7, RegistryHelper.GetIntValue(key, "text", 7));
            Assert.Equal(2.5, RegistryHelper.GetDoubleValue(key, "text", 2.5));
        }
    }
}
