using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.ComponentModel;
using System.IO;
using Zenvatix.Apps.ThemeCreator.UI.Dialogs;
using System.Xml.Serialization;
using System.Drawing.Imaging;
using Zenvatix.Apps.Generic.Model;
using Zenvatix.Apps.ThemeCreator.Model.Fonts;

namespace Zenvatix.Apps.ThemeCreator.Model {
    /// <summary>
    /// Singleton instance of shared data
    /// </summary>
    public class CoreDataSingleton {
        private ZenvatixLicence _activeLicence = null;
        private IEventAggregator _eventAggregator = null;
        private static CoreDataSingleton _instance = null;
        private FontCollection _installedFonts = new FontCollection();
        private Task _installedFontsBuild;
        public List<ThemeControl> InstalledControls = new List<ThemeControl>();

        /// <summary>
        /// Generic List of available fonts on the local system. Waits for the background build to
        /// end, so no reader sees the set while it is being filled.
        /// </summary>
        public FontCollection InstalledFonts {
            get {
                // WaitAny, unlike Wait, does not rethrow a failed build's exception.
                Task.WaitAny(_installedFontsBuild);
                return _installedFonts;
            }
        }

        /// <summary>
        /// The currently loaded theme
        /// </summary>
        public Theme ThemeContext { get; set; } = null;

        /// <summary>
        /// Filepath of currently loaded theme
        /// </summary>
        public string ThemeContextFilePath { get; set; } = null;

        /// <summary>
        /// filepath of the theme, without the filename, referenced as a basedirectory for relative path lookups.
        /// </summary>
        public string ThemeContextDirectory {
            get {
                // This is null while ThemeContextFilePath is null, because GetDirectoryName
                // returns null for a null path.
                return Path.GetDirectoryName(ThemeContextFilePath);
            }
        }

        /// <summary>
        /// Active licence, validated through the LicenseManager on first access.
        /// </summary>
        public ZenvatixLicence ActiveLicence {
            get {
                // Validate throws when no licence can be granted. The field then stays null, so
                // the next access validates again instead of caching a failure.
                if (_activeLicence == null) {
                    _activeLicence = (ZenvatixLicence)LicenseManager.Validate(typeof(MainWindow), this);
                }
                return _activeLicence;
            }
            set {
                _activeLicence = value;
            }
        }
        
        /// <summary>
        /// Simple PubSub event aggregator for communication between different views/modules (such as properties and editor).
        /// </summary>
        public IEventAggregator EventAggregator {
            get {
                if (_eventAggregator == null) {
                    // One aggregator is shared by every publisher and subscriber for the life of
                    // the singleton.
                    _eventAggregator = new EventAggregator();
                }
                return _eventAggregator;
            }
        }

        /// <summary>
        /// Gets the application version using the assembly reflection
        /// </summary>
        public String AppVersion {
            get {
                // ProductVersion comes from the version resource of the running assembly. If it is
                // not in x.y.z.w form, DecomposeVersion reads it as 0.0.0.0.
                System.Diagnostics.FileVersionInfo fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
                return fvi.ProductVersion;
            }
        }

        /// <summary>
        /// Compare the current app version with a provided version string x.y.z.w.
        /// </summary>
        /// <param name="ver"></param>
        /// <returns></returns>
        public int CompareAppVersionTo(string ver) {
            int aMaj, aMin, aBld, aRev;
            DecomposeVersion(AppVersion, out aMaj, out aMin, out aBld, out aRev);
            int bMaj, bMin, bBld, bRev;
            DecomposeVersion(ver, out bMaj, out bMin, out bBld, out bRev);
            if (aMaj.CompareTo(bMaj) == 0) {
                if (aMin.CompareTo(bMin) == 0) {
                    if (aBld.CompareTo(bBld) == 0) {
                        return aRev.CompareTo(bRev);
                    } else {
                        return aBld.CompareTo(bBld);
                    }
                } else {
                    return aMin.CompareTo(bMin);
                }
            } else {
                return aMaj.CompareTo(bMaj);
            }
        }

        /// <summary>
        /// Reads the newest version number from the text file at the address and returns it when
        /// it is newer than this version. No answer, or no newer version, gives null.
        /// </summary>
        public string GetNewerAppVersion(string address) {
            try {
                using (var client = new System.Net.WebClient()) {
                    // Trim drops the trailing newline a text file usually ends with. Only
                    // WebException is caught here, so other failures reach the caller.
                    string latest = client.DownloadString(address).Trim();
                    return (CompareAppVersionTo(latest) < 0) ? latest : null;
                }
            }
            catch (System.Net.WebException) {
                return null;
            }
        }

        private static void DecomposeVersion(string ver, out int maj, out int min, out int bld, out int rev) {
            System.Text.RegularExpressions.Regex rgVer = new System.Text.RegularExpressions.Regex(@"(\d+)\.(\d+)\.(\d+)\.(\d+)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            System.Text.RegularExpressions.Match mVer = rgVer.Match(ver);
            if (mVer.Success) {
                // A group too large for Int32 makes Convert throw, and the whole version then
                // reads as zeros.
                try {
                    maj = Convert.ToInt32(mVer.Groups[1].Value);
                    min = Convert.ToInt32(mVer.Groups[2].Value);
                    bld = Convert.ToInt32(mVer.Groups[3].Value);
                    rev = Convert.ToInt32(mVer.Groups[4].Value);
                }
                catch (Exception) {
                    maj = 0;
                    min = 0;
                    bld = 0;
                    rev = 0;
                }
            }
            else {
                maj = 0;
                min = 0;
                bld = 0;
                rev = 0;
            }
        }

        /// <summary>
        /// Private CTor for Singleton framework, builds the list of installed fonts in the background.
        /// </summary>
        private CoreDataSingleton() {
            // The build starts at construction so that the InstalledFonts getter only waits for
            // whatever part of it is still running.
            _installedFontsBuild = Task.Factory.StartNew(() => {
                _installedFonts.BuildInstalledFonts();
            });
        }

        /// <summary>
        /// Created on first access, and creating it starts the background font build. Later
        /// accesses return that same instance.
        /// </summary>
        public static CoreDataSingleton Instance {
            get {
                if (_instance == null) {
                    _instance = new CoreDataSingleton();
                }
                return _instance;
            }
        }
    }
}
