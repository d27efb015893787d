using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace HeyDaniSetup.Tests {
    /// <summary>
    /// Moves a file or folder of the user's aside for a test and puts it back afterwards, removing
    /// whatever the test left in its place.
    /// </summary>
    internal sealed class PutBack : IDisposable {
        private readonly string path, aside;

        public PutBack(string path) {
            this.path = path;
            aside = path + ".testsaved";
            if (Directory.Exists(path)) Directory.Move(path, aside);
            else if (File.Exists(path)) File.Move(path, aside);
        }

        public void Dispose() {
            if (Directory.Exists(path)) Directory.Delete(path, true);
            else if (File.Exists(path)) File.Delete(path);
            if (Directory.Exists(aside)) Directory.Move(aside, path);
            else if (File.Exists(aside)) File.Move(aside, path);
        }
    }

    /// <summary>
    /// Keeps the values of an HKCU key and puts the key back as it was afterwards.
    /// </summary>
    internal sealed class RegistryPutBack : IDisposable {
        private readonly string path;
        private readonly Dictionary<string, object> values;

        public RegistryPutBack(string path) {
            this.path = path;
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(path))
                if (k != null) values = k.GetValueNames().ToDictionary(n => n, n => k.GetValue(n));
        }

        public void Dispose() {
            Registry.CurrentUser.DeleteSubKeyTree(path, false);
            if (values == null) return;
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(path))
                foreach (KeyValuePair<string, object> v in values) k.SetValue(v.Key, v.Value);
        }
    }
}
