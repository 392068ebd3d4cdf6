using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Serialization;

namespace Zenvatix.Apps.ThemeCreator.Model
{
    /// <summary>
    /// A manager for taking fingerprints of either files or xml objects
    /// </summary>
    public class ThemeFingerprint
    {
        #region Private Variables

        /// <summary>
        /// Empty when the hash failed or was never taken; two empty fingerprints compare equal.
        /// </summary>
        private byte[] _fingerprint;

        #endregion // Private Variables

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ThemeFingerprint"/> class.
        /// </summary>
        public ThemeFingerprint()
        {
            Initialise();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ThemeFingerprint"/> class.
        /// </summary>
        /// <param name="theme">The theme object.</param>
        public ThemeFingerprint(Theme theme)
        {
            // Hashes the serialised XML, so any change to a serialised property changes the
            // fingerprint while non-serialised state does not.
            DoFingerprint(theme);
        }

        #endregion // Constructor

        #region Equality Overrides

        /// <summary>
        /// Override for equals operator
        /// </summary>
        /// <param name="fp1"></param>
        /// <param name="fp2"></param>
        /// <returns></returns>
        public static bool operator ==(ThemeFingerprint fp1, ThemeFingerprint fp2)
        {
            // Dereferences both operands without a null check, so comparing against a null
            // fingerprint throws.
            if (fp1._fingerprint.Length != fp2._fingerprint.Length)
                return false;

            // Byte-by-byte comparison of the hashes, since arrays compared with == would only
            // match by reference.
            for (int i = 0; i < fp1._fingerprint.Length; i++)
            {
                if (fp1._fingerprint[i] != fp2._fingerprint[i])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Override for equals method
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            ThemeFingerprint otherFingerprintObject = obj as ThemeFingerprint;              // Cast the object as a fingerprint
            // The ReferenceEquals check avoids calling the overloaded == with null, which would
            // throw.
            return !ReferenceEquals(otherFingerprintObject, null) && this == otherFingerprintObject;         // If object is of a compatible type, then compare using the == override above
        }

        /// <summary>
        /// Override for hash code method
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Based on the object reference rather than the hash bytes, so equal fingerprints can
            // give different hash codes and should not be used as dictionary keys.
            return base.GetHashCode();
        }

        /// <summary>
        /// Not equals operator override
        /// </summary>
        /// <param name="fp1"></param>
        /// <param name="fp2"></param>
        /// <returns></returns>
        public static bool operator !=(ThemeFingerprint fp1, ThemeFingerprint fp2)
        {
            return !(fp1 == fp2);
        }
        /// <summary>
        /// Assign a fingerprint
        /// </summary>
        /// <param name="fp1"></param>
        public void Assign(ThemeFingerprint fp1)
        {
            // Shares the same byte array rather than copying it; neither side changes the array in
            // place, only replaces it.
            this._fingerprint = fp1._fingerprint;
        }

        #endregion // Overrides
        #region Private Methods

        /// <summary>
        /// Initialise a zero fingerprint
        /// </summary>
        private void Initialise()
        {
            _fingerprint = new byte[0];
        }

        /// <summary>
        /// Take a theme fingerprint by doing an SHA256 hash of its serialised XML string
        /// </summary>
        /// <param name="theme">The theme object.</param>
        private void DoFingerprint(Theme theme)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(Theme));
            Stream memoryStream = new MemoryStream();
            XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);

            SHA256 sha256 = SHA256.Create();

            try
            {
                xmlSerializer.Serialize(xmlTextWriter, theme);
                // Rewinds to the start so the hash covers the whole serialised document rather
                // than reading from its end.
                memoryStream.Seek(0, SeekOrigin.Begin);
                // SHA-256 gives 32 bytes, so any successful fingerprint has length 32 and never
                // equals an empty one.
                _fingerprint = sha256.ComputeHash(memoryStream);
            }
            catch (System.Exception)
            {
                // A failed serialise gives the empty fingerprint, so two themes that both fail to
                // serialise compare as unchanged.
                Initialise();
            }
            finally
            {
                // Closing the writer also closes the memory stream.
                xmlTextWriter.Close();
                sha256.Dispose();
            }
        }

        #endregion // Private Methods
    }
}
