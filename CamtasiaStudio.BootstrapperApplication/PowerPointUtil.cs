/*
 * Reports whether PowerPoint is installed by probing the local machine registry. It looks for
 * Office InstallRoot keys for several versions in both the 32-bit and 64-bit views, and for the
 * App Paths entry of the executable, and either finding is enough.
 */
using System;
using Microsoft.Win32;

using NeverTranslateNS;

namespace CSBA
{
    //PowerPointUtil class is currently only checks for the full PowerPointInstall not any of the PowerPoint Add-Ins that tend to be left when Full Installs are removed
    public static class PowerPointUtil
    {        
        public static bool IsPPTInstalled()
        {
            bool installed = false;

            string[] pptVersionsNumbers = new string[] { NeverTranslateClass.NeverTranslate("11.0"), NeverTranslateClass.NeverTranslate("12.0"), NeverTranslateClass.NeverTranslate("14.0"), NeverTranslateClass.NeverTranslate("15.0"), NeverTranslateClass.NeverTranslate("16.0") };

            foreach (string versionNumber in pptVersionsNumbers)
            {
                string path = String.Format(NeverTranslateClass.NeverTranslate(@"SOFTWARE\Microsoft\Office\{0}\PowerPoint\InstallRoot"), versionNumber);

                // Both views are checked so the key is found whichever bitness the install and
                // this process have.
                RegistryView[] views = { RegistryView.Registry32, RegistryView.Registry64 };
                foreach (RegistryView view in views)
                {
                    using (RegistryKey regkey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view).OpenSubKey(path))
                    {
                        if (regkey != null)
                        {
                            installed = true;
                            // This leaves only the view loop, and the version loop keeps going
                            // with installed already true.
                            break;
                        }
                    }
                }
            }

            // GetValue yields null when the key or value is absent, and a present Path value
            // counts as installed on its own.
            string strAppPath = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\PowerPnt.exe", NeverTranslateClass.NeverTranslate("Path"), null);

            return (strAppPath != null || installed);
        }
    }
}
