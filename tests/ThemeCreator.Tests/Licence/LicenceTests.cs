/*
 * Checks the licence provider through the .NET LicenseManager, which finds ZenvatixLicenceProvider
 * from the attribute on this class and asks it for a ZenvatixLicence. The tests expect that a
 * missing licence file, or one written by hand at the per-user application data path, yields an
 * unlicensed demo licence. Register and Release must fail with a reason that names the licence
 * server, and a key must be five groups of five letters or digits to count as well formed.
 */
using System;
using System.ComponentModel;
using System.IO;
using Xunit;
using Zenvatix.Apps.Generic.Model;
using Zenvatix.Apps.Generic.Utility;

namespace ThemeCreator.Tests.Licence
{
    /// <summary>
    /// LicenseManager.Validate reads this attribute on the type passed to it to choose the
    /// provider.
    /// </summary>
    [LicenseProvider(typeof(ZenvatixLicenceProvider))]
    public class LicenceTests
    {
        // Where the provider keeps the licence file on this machine.
        static readonly string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Zenvatix", "Theme Creator", "Licence.txt");

        /// <summary>
        /// The cast throws InvalidCastException if the provider returns any other License type.
        /// </summary>
        ZenvatixLicence Validate() => (ZenvatixLicence)LicenseManager.Validate(typeof(LicenceTests), this);

        [Fact]
        public void NoLicenceFile_GrantsDemoLicenceValidForThisMachine()
        {
            // This is a precondition: a licence file left on the machine fails this test before it
            // can validate.
            Assert.False(File.Exists(FilePath));
            var licence = Validate();
            Assert.True(licence.IsUnlicenced());
            Assert.Equal(ZenvatixLicence.LICENCE_TYPE.UNLICENCED, licence.Type);
            Assert.True(licence.IsValidForThisMachine());
            Assert.Equal("Unlicenced", licence.LicencedIndividual);
            Assert.Equal("Unlicenced", licence.LicencedCompany);
        }

        [Fact]
        public void HandWrittenLicenceFile_IsNotHonouredNorReleased()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            // A well-formed key with two more lines, written by hand rather than issued, so the
            // provider must not honour it.
            File.WriteAllLines(FilePath, new[] { "ABCDE-12345-FGHIJ-67890-KLMNO", "Jane Doe", "Example Ltd" });
            try
            {
                var licence = Validate();
                Assert.True(licence.IsUnlicenced());
                Assert.False(licence.IsValidForThisMachine());
                Assert.Equal("Unlicenced", licence.LicencedCompany);
                // Release is refused, and the line after the reason check shows that it leaves the
                // file in place.
                Assert.False(ZenvatixLicenceProvider.Release(out var reason));
                Assert.Contains("licence server", reason);
                Assert.True(File.Exists(FilePath));
            }
            finally
            {
                // The file is removed even on failure so that tests expecting no file still pass
                // when they run later.
                File.Delete(FilePath);
            }
        }

        [Fact]
        public void Register_IsRefusedWithServerReasonAndWritesNoFile()
        {
            Assert.False(ZenvatixLicenceProvider.Register("ABCDE-12345-FGHIJ-67890-KLMNO", out var reason));
            Assert.Contains("licence server", reason);
            Assert.False(File.Exists(FilePath));
            Assert.True(Validate().IsUnlicenced());
        }

        /// <summary>
        /// Lower-case letters are accepted, four groups are rejected, and a '!' inside a group is
        /// rejected.
        /// </summary>
        [Theory]
        [InlineData("ABCDE-12345-fghij-67890-KLMNO", true)]
        [InlineData("ABCDE-12345-FGHIJ-67890", false)]
        [InlineData("ABCDE-12345-FGHIJ-67890-KLM!O", false)]
        public void IsWellFormedKey_FiveGroupsOfFiveLettersOrDigits(string key, bool expected)
        {
            Assert.Equal(expected, ZenvatixLicenceProvider.IsWellFormedKey(key));
        }
    }
}
