/*
 * Reads the symbol class tag's list of character id and class name pairs into a dictionary keyed
 * by name.
 */
using System.Collections.Generic;

using Zenvatix.Libs.SWF.Utils;

namespace Zenvatix.Libs.SWF.Tags
{
    public class SymbolClassTag : BaseTag
    {
        /// <summary>
        /// Class name to character id.
        /// </summary>
        public Dictionary<string, ushort> SymList { get; } = new Dictionary<string, ushort>();

        public SymbolClassTag() :
            base()
        {
            this._tagCode = (int)TagCodeEnum.SymbolClass;
        }

        public override void ReadData(byte version, BufferedBinaryReader binaryReader)
        {
            RecordHeader recordHeader = new RecordHeader();
            recordHeader.ReadData(binaryReader);

            ushort numSymbols = binaryReader.ReadUInt16();
            for (int i = 0; i < numSymbols; i++)
            {
                ushort id = binaryReader.ReadUInt16();
                // The id comes before its name in each record, and a repeated name keeps the last
                // id read.
                SymList[binaryReader.ReadString()] = id;
            }
        }
    }
}
