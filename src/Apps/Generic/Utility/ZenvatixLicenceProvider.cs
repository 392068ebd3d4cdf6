using System;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using Zenvatix.Apps.Generic.Model;
using Zenvatix.LicenceServer;

namespace Zenvatix.Apps.Generic.Utility
{
    /// <summary>
    /// Grants the application its licence, and registers and releases product keys through the
    /// licence server. The licence file is honoured only when the server confirms it for this machine.
    /// </summary>
    public class ZenvatixLicenceProvider : LicenseProvider
    {
        private const string Unlicenced = "Unlicenced";

        /// <summary>
        /// The licence file (key, individual, company: one a line), kept beside the templates folder.
        /// </summary>
        private static string LicenceFilePath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Zenvatix", "Theme Creator", "Licence.txt"); }
        }

        /// <summary>
        /// Grants the demo licence when there is no licence file, the registered licence when the
        /// licence server confirms the file for this machine, and otherwise the demo licence marked
        /// as not valid for this machine.
        /// </summary>
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            if (!File.Exists(LicenceFilePath))
                return new ZenvatixLicence(ZenvatixLicence.LICENCE_TYPE.UNLICENCED, "", Unlicenced, Unlicenced, true);

            string[] licence = ReadLicenceFile();
            string reason;
            if (!LicenceServerClient.Confirm(licence[0], Environment.MachineName, out reason))
                return new ZenvatixLicence(ZenvatixLicence.LICENCE_TYPE.UNLICENCED, "", Unlicenced, Unlicenced, false);

            return new ZenvatixLicence(ZenvatixLicence.LICENCE_TYPE.LICENCED, licence[0], licence[1], licence[2], true);
        }

        /// <summary>
        /// True when the key is five groups of five letters or digits separated by '-'.
        /// </summary>
        public static bool IsWellFormedKey(string key)
        {
            return Regex.IsMatch(key, @"^[A-Za-z0-9]{5}(-[A-Za-z0-9]{5}){4}\z");
        }

        /// <summary>
        /// Asks the licence server to activate the key for this machine and, when it does, writes
        /// the licence file. Otherwise reason holds the server's answer.
        /// </summary>
        public static bool Register(string key, out string reason)
        {
            string individual, company;
            if (!LicenceServerClient.Activate(key, Environment.MachineName, out individual, out company, out reason))
                return false;

            Directory.CreateDirectory(Path.GetDirectoryName(LicenceFilePath));
            File.WriteAllLines(LicenceFilePath, new[] { key, individual, company });
            return true;
        }

        /// <summary>
        /// Asks the licence server to release this machine's key and, when it does, deletes the
        /// licence file. Otherwise reason says why.
        /// </summary>
        public static bool Release(out string reason)
        {
            if (!File.Exists(LicenceFilePath))
            {
                reason = "No product key is registered on this machine.";
                return false;
            }

            if (!LicenceServerClient.Release(ReadLicenceFile()[0], Environment.MachineName, out reason))
                return false;

            File.Delete(LicenceFilePath);
            return true;
        }

        /// <summary>
        /// Reads the licence file as key, individual and company (null for a missing line).
        /// </summary>
        private static string[] ReadLicenceFile()
        {
            string[] lines = File.ReadAllLines(LicenceFilePath);
            Array.Resize(ref lines, 3);
            return lines;
        }
    }
}
