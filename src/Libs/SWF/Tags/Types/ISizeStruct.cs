using System.Xml;
using Zenvatix.Libs.SWF.Utils;

namespace Zenvatix.Libs.SWF.Tags.Types
{
    /// <summary>
    /// Interface serves to get size of structure in bytes. Size in bytes is 
    /// is necessary for exporting in binary format. 
    /// In some cases set binary size may be obligatory.
    /// 'Start' and 'End' point are used to calculate binary size, 
    /// it is used if you haven't any info about size in bytes.   
    /// </summary>
    public interface ISizeStruct
    {
        /// <summary>
        /// Size of struct in bytes
        /// </summary>
        long BinarySize { get; }

        /// <summary>
        /// Set the binary structure start point. 
        /// Used to calculate binary size in bytes. Set by Reader automatically.
        /// </summary>
        void SetStartPoint(BufferedBinaryReader reader);

        /// <summary>
        /// Set the binary structure end point. 
        /// Used to calculate binary size in bytes. Set by Reader automatically.
        /// </summary>
        void SetEndPoint(BufferedBinaryReader reader);

        /// <summary>
        /// Utility method used while struct serialisation.
        /// </summary>
        void SerializeBinarySize(XmlWriter xmlWriter);
    }
}
