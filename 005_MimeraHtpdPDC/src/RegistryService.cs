/*
 * Keeps per-user settings under HKEY_CURRENT_USER\Software: a most-recently-used list of up to
 * five document paths and a flag for showing the license at startup. The list lives in an MRU
 * subkey as values named "1" to "5", with "1" the newest. Every key on the path is opened writable
 * or created on demand. Saving or removing a document raises the static Updated event.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Win32;

namespace Mimera.Htpd.PDC
{
    public static class RegistryService
    {
        #region Public members

        #region Methods

        /// <summary>
        /// Returns a fixed five-slot array in which slots with no stored value stay null; each
        /// value name must parse as an integer from 1 to 5, which picks the slot.
        /// </summary>
        public static string[] GetLatestDocuments()
        {
            var mruKey = GetBaseMRUKey();
            var MRU = new string[MAXAMOUNT];

            foreach (string valueName in mruKey.GetValueNames())
            {
                var index = Convert.ToInt32(valueName, CultureInfo.InvariantCulture);
                MRU[index - 1] = mruKey.GetValue(valueName).ToString();
            }
            return MRU;
        }

        public static void SaveLastDocument(string path)
        {
            var mruKey = GetBaseMRUKey();
            // The list starts with five entries, so after the insert it holds six and the loop
            // writes only five, dropping the oldest. E.g. stored A,B,C, saving B writes 1=B, 2=A,
            // 3=C.
            var mru = new List<string>(GetLatestDocuments());

            if (mru.Contains(path))
            {
                mru.Remove(path);
            }

            mru.Insert(0, path);

            int elementNr = 1;
            while (elementNr <= ((mru.Count < MAXAMOUNT) ? mru.Count : MAXAMOUNT))
            {
                // Null slots are skipped, leaving any existing value of that name untouched.
                if (mru[elementNr - 1] != null)
                    mruKey.SetValue(elementNr.ToString(CultureInfo.InvariantCulture), mru[elementNr - 1]);

                elementNr++;
            }


            PerformUpdates();
        }

        public static void RemoveDocument(string path)
        {
            var mru = new List<string>(GetLatestDocuments());
            // Values are wiped first so the shorter rewritten list leaves no stale trailing entry.
            ClearAllDocuments();

            foreach (var doc in mru)
            {
                if (doc == path)
                {
                    mru.Remove(doc);
                    // Leaving right after Remove avoids enumerating a modified list, which would
                    // throw.
                    break;
                }
            }
            // Saving from last to first puts the first entry back at "1"; null entries write
            // nothing, and each call raises Updated.
            for (var i = mru.Count - 1; i >= 0; i--)
            {
                SaveLastDocument(mru[i]);
            }
            PerformUpdates();
        }

        #endregion Methods

        #region Events

        public static event EventHandler Updated;

        #endregion Events

        #region Properties

        public static bool ShowLicenseAtStartup
        {
            get
            {
                // A missing value defaults to true.
                return Convert.ToBoolean(GetBaseKey().GetValue("ShowLicenseAtStartup", true), CultureInfo.InvariantCulture);
            }
            set
            {
                GetBaseKey().SetValue("ShowLicenseAtStartup", value);
            }
        }

        #endregion Properties

        #endregion Public members

        #region Private members

        private const string BASEKEY = @"\Software\Mimera\Assist";
        private const int MAXAMOUNT = 5;

        #region Methods

        private static void ClearAllDocuments()
        {
            var mruKey = GetBaseMRUKey();
            foreach (string valueName in mruKey.GetValueNames())
            {
                mruKey.DeleteValue(valueName);
            }
        }

        private static void PerformUpdates()
        {
            if (Updated != null)
                Updated(null, EventArgs.Empty);
        }

        private static RegistryKey GetBaseMRUKey()
        {
            // Splitting on the leading backslash yields an empty element and then "Software",
            // which is opened directly, so the walk starts at index 2.
            var MRUKeyHierarchy = (BASEKEY + @"\MRU").Split('\\');
            var currentKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true);
            for (int i = 2; i < MRUKeyHierarchy.Length; i++)
            {
                currentKey = currentKey.OpenSubKey(MRUKeyHierarchy[i], true) ??
                             currentKey.CreateSubKey(MRUKeyHierarchy[i], RegistryKeyPermissionCheck.ReadWriteSubTree);
            }

            return currentKey;
        }

        private static RegistryKey GetBaseKey()
        {
            var keyHierarchy = BASEKEY.Split('\\');
            var currentKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true);
            for (int i = 2; i < keyHierarchy.Length; i++)
            {
                currentKey = currentKey.OpenSubKey(keyHierarchy[i], true) ??
                             currentKey.CreateSubKey(keyHierarchy[i], RegistryKeyPermissionCheck.ReadWriteSubTree);
            }

            return currentKey;
        }

        #endregion Methods

        #endregion Private members
    }
}
