using System.ComponentModel;

namespace Zenvatix.Apps.Generic.Model
{
    /// <summary>
    /// The licence granted by ZenvatixLicenceProvider: the demo (unlicenced) licence, or a licence
    /// the licence server has confirmed for this machine.
    /// </summary>
    public class ZenvatixLicence : License
    {
        /// <summary>
        /// Kinds of licence.
        /// </summary>
        public enum LICENCE_TYPE
        {
            UNLICENCED,
            LICENCED
        }

        private readonly string _licenseKey;
        private readonly bool _validForThisMachine;

        internal ZenvatixLicence(LICENCE_TYPE type, string licenseKey, string individual, string company, bool validForThisMachine)
        {
            Type = type;
            _licenseKey = licenseKey;
            LicencedIndividual = individual;
            LicencedCompany = company;
            _validForThisMachine = validForThisMachine;
        }

        /// <summary>
        /// The kind of licence.
        /// </summary>
        public LICENCE_TYPE Type { get; private set; }

        /// <summary>
        /// The person the licence is registered to ("Unlicenced" in demo mode).
        /// </summary>
        public string LicencedIndividual { get; private set; }

        /// <summary>
        /// The company the licence is registered to ("Unlicenced" in demo mode).
        /// </summary>
        public string LicencedCompany { get; private set; }

        /// <summary>
        /// The registered product key (empty in demo mode).
        /// </summary>
        public override string LicenseKey
        {
            get { return _licenseKey; }
        }

        /// <summary>
        /// True when the program runs in demo mode.
        /// </summary>
        public bool IsUnlicenced()
        {
            return Type == LICENCE_TYPE.UNLICENCED;
        }

        /// <summary>
        /// False when a licence file exists that the licence server did not confirm for this machine.
        /// </summary>
        public bool IsValidForThisMachine()
        {
            return _validForThisMachine;
        }

        /// <summary>
        /// The licence holds nothing to release.
        /// </summary>
        public override void Dispose()
        {
        }
    }
}
