// Stand-in for the welnodor library's RegistryEditorBase, written from this program's calls: reads
// and writes the values of one key under HKEY_CURRENT_USER. Where there is no registry (not Windows)
// every call throws PlatformNotSupportedException.
using System;
using System.Globalization;
using Microsoft.Win32;

namespace welnodor.Maintenance
{
    public class RegistryEditorBase
    {
        private readonly string _subKeyPath;

        /// <param name="subKeyPath">The key below HKEY_CURRENT_USER, e.g. Software\Maker\Tool.</param>
        public RegistryEditorBase(string subKeyPath)
        {
            _subKeyPath = subKeyPath;
        }

        /// <summary>The value as a number, or null when the key or value is missing or not a number.</summary>
        public int? GetInt32(string name)
        {
            using (var key = CurrentUser.OpenSubKey(_subKeyPath))
            {
                var value = key?.GetValue(name);
                if (value is int number)
                    return number;
                if (value != null && int.TryParse(value.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var parsed))
                    return parsed;
                return null;
            }
        }

        /// <summary>The value as text, or <paramref name="defaultValue"/> when the key or value is missing.</summary>
        public string GetString(string name, string defaultValue)
        {
            using (var key = CurrentUser.OpenSubKey(_subKeyPath))
            {
                var value = key?.GetValue(name);
                return value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : defaultValue;
            }
        }

        public void SetInt32(string name, int value)
        {
            SetValue(name, value, RegistryValueKind.DWord);
        }

        /// <summary>Null is written as an empty string.</summary>
        public void SetString(string name, string value)
        {
            SetValue(name, value ?? "", RegistryValueKind.String);
        }

        /// <summary>Written as a DWORD, 1 or 0.</summary>
        public void SetBoolean(string name, bool value)
        {
            SetValue(name, value ? 1 : 0, RegistryValueKind.DWord);
        }

        private static RegistryKey CurrentUser
        {
            get
            {
                if (!OperatingSystem.IsWindows())
                    throw new PlatformNotSupportedException("There is no registry on this system.");
                return Registry.CurrentUser;
            }
        }

        private void SetValue(string name, object value, RegistryValueKind kind)
        {
            using (var key = CurrentUser.CreateSubKey(_subKeyPath))
                key.SetValue(name, value, kind);
        }
    }
}
