/*
 * Reads a TrueType or OpenType file from disk and keeps its naming, bold/italic flags and Unicode
 * coverage bits. ReadFontDetails checks the header version, walks the table directory and hands
 * the 'name' and 'OS/2' tables to GetFontNames and GetFontMetrics, which fill this object's
 * properties. All multi-byte values are big-endian in the file and pass through ReadAndSwap before
 * conversion. The property getters substitute fallbacks for empty values, so callers such as
 * FontCollection always see some text.
 */
using Zenvatix.Apps.ThemeCreator.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Zenvatix.Apps.ThemeCreator.Model.Fonts
{	
	public class FontInfo
	{
        private string _family;
        private string _subFamily;
        private string _preferredFamily;
        private string _preferredSubFamily;
        private string _sampleText;
        /// <summary>
        /// Set to true as soon as the file opens, before any parsing, so it stays true even when
        /// parsing later fails.
        /// </summary>
        private bool _isInstalled;

        #region parameters
        public string FilePath { get; set; }
        /// <summary>
        /// The default constructor stores an empty string, so until the name table supplies ID 1
        /// this reads back as "Font Family Error".
        /// </summary>
        public string Family { 
            get
            {
                if (string.IsNullOrEmpty(_family))
                {
                    return "Font Family Error";
                }
                else
                {
                    return _family;
                }
            }
            set
            {
                _family = value;
            }
        }
        public string SubFamily { 
            get
            {
                if (string.IsNullOrEmpty(_subFamily))
                {
                    return "Regular";
                }
                else
                {
                    return _subFamily;
                }
            }
            set
            {
                _subFamily = value;
            }
        }
        public string FullName { get; set; }
        /// <summary>
        /// Falls back to Family when no typographic family name (ID 16) was read; FontCollection
        /// groups by this value. Example: ID 1 "Foo Light" with ID 16 "Foo" groups under "Foo";
        /// without ID 16 it groups under "Foo Light".
        /// </summary>
        public string PreferredFamily { 
            get
            {
                if (string.IsNullOrEmpty(_preferredFamily))
                {
                    return this.Family;
                }
                else
                {
                    return _preferredFamily;
                }
            }
            set
            {
                _preferredFamily = value;
            }
        }
        /// <summary>
        /// Falls back to SubFamily, which itself falls back to "Regular".
        /// </summary>
        public string PreferredSubFamily {
            get
            {
                if (string.IsNullOrEmpty(_preferredSubFamily))
                {
                    return this.SubFamily;
                }
                else
                {
                    return _preferredSubFamily;
                }
            }
            set
            {
                _preferredSubFamily = value;
            }
        }
        public bool IsBold { get; set; }
        public bool IsItalic { get; set; }
        /// <summary>
        /// The default constructor stores a pangram here; a name record with ID 19 replaces it.
        /// </summary>
        public string SampleText {
            get
            {
                if (string.IsNullOrEmpty(_sampleText))
                {
                    return "Sample Text";
                }
                else
                {
                    return _sampleText;
                }
            }
            set
            {
                _sampleText = value;
            }
        }
        /// <summary>
        /// Copied from the four 32-bit OS/2 Unicode range masks; EnumerateSupportedUnicodeRanges
        /// tests their bits.
        /// </summary>
        public ulong UnicodeRange1 { get; set; }
        public ulong UnicodeRange2 { get; set; }
        public ulong UnicodeRange3 { get; set; }
        public ulong UnicodeRange4 { get; set; }
        public bool IsInstalled { get { return _isInstalled; } }
        #endregion

        #region TrueType File Definitions
        //Structure and value definitions for the font file. This object will contain the relevent information about a 
        //TrueType Font file
        public enum PlatformId : int
        { //platformID
            Unicode = 0,
            Macintosh = 1,   // deprecated
            ISO = 2,         // deprecated
            Windows = 3,
            Custom = 4
        }
        /// <summary>
        /// Name IDs as stored in name records; ID 15 has no member, and ordering by value is what
        /// lets GetFontNames skip IDs above SampleText.
        /// </summary>
        public enum NameId : int
        {
            Copyright = 0,
            FontFamilyName = 1,
            FontSubfamilyName = 2,
            UniqueFontId = 3,
            FullFontName = 4,
            Version = 5,
            PostScriptName = 6,
            Trademark = 7,
            Manufacturer = 8,
            Designer = 9,
            Description = 10,
            VendorUrl = 11,
            DesignerUrl = 12,
            Licence = 13,
            LicenceUrl = 14,
            TypographicFamilyName = 16,
            TypographicSubfamilyName = 17,
            CompatibleNameMac = 18,
            SampleText = 19,
            PostScriptCid = 20,
            WwsFamilyName = 21,
            WwsSubfamilyName = 22,
            LightBkgPalette = 23,
            DarkBkgPalette = 24,
            VarPostScriptPrefix = 25
        }
        /// <summary>
        /// The first twelve bytes of the file, read as six big-endian ushorts in this order; only
        /// the versions and the table count are used.
        /// </summary>
        public struct TT_OFFSET_TABLE
        {
            public ushort uMajorVersion;
            public ushort uMinorVersion;
            public ushort uNumOfTables;
            public ushort uSearchRange;
            public ushort uEntrySelector;
            public ushort uRangeShift;
        }
        /// <summary>
        /// One 16-byte directory entry; Initialize must run before the tag is read, because the
        /// array is otherwise null.
        /// </summary>
        public struct TT_TABLE_DIRECTORY
        {
            public byte[] szTag;            //table name
            public uint uCheckSum;          //Check sum
            public uint uOffset;            //Offset from beginning of file
            public uint uLength;            //length of the table in bytes

            public void Initialize()
            {
                szTag = new byte[4];
            }
        }
        public struct TT_NAME_TABLE_HEADER
        {
            public ushort uFSelector;   //format selector. Always 0
            public ushort uNRCount;     //Name Records count
            public ushort uStorageOffset;//Offset for start of string storage from begining of table
        }
        /// <summary>
        /// One 12-byte name record; the string offset counts from the start of the table's string
        /// storage, not from the table itself.
        /// </summary>
        public struct TT_NAME_RECORD
        {
            public PlatformId uPlatformID;
            public ushort uEncodingID;
            public ushort uLanguageID;
            public NameId uNameID;
            public ushort uStringLength;
            public ushort uStringOffset;
        }
        /// <summary>
        /// Field order follows the OS/2 table layout; GetFontMetrics fills fields only up to
        /// fsSelection and leaves the rest at zero. Initialize allocates the panose and vendor
        /// arrays that fs.Read fills.
        /// </summary>
        public struct TT_OS2_RECORD
        {
            public ushort version;        // 0x0001 - more or less agrees with Apple docs.
            public short xAvgCharWidth;
            public ushort usWeightClass;
            public ushort usWidthClass;
            public ushort fsType;
            public short ySubscriptXSize;
            public short ySubscriptYSize;
            public short ySubscriptXOffset;
            public short ySubscriptYOffset;
            public short ySuperscriptXSize;
            public short ySuperscriptYSize;
            public short ySuperscriptXOffset;
            public short ySuperscriptYOffset;
            public short yStrikeoutSize;
            public short yStrikeoutPosition;
            public short sFamilyClass;
            public byte[] panose;
            public ulong ulUnicodeRange1;
            public ulong ulUnicodeRange2;
            public ulong ulUnicodeRange3;
            public ulong ulUnicodeRange4;
            public byte[] achVendID;
            public ushort fsSelection;
            public ushort usFirstCharIndex;
            public ushort usLastCharIndex;

            // **** Extensions to original Apple *.ttf specification proposed by Microsoft ****
            public short sTypoAscender;
            public short sTypoDescender;
            public short sTypoLineGap;
            public ushort usWinAscent;
            public ushort usWinDescent;
            public ulong ulCodePageRange1;
            public ulong ulCodePageRange2;
            public short sxHeight;
            public short sCapHeight;
            public ushort usDefaultChar;
            public ushort usBreakChar;
            public ushort usMaxContext;

            public void Initialize()
            {
                panose = new byte[10];
                achVendID = new byte[4];
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Assigning empty strings makes every defaulting getter report its fallback until a file
        /// supplies real names.
        /// </summary>
        public FontInfo()
        {
            Family = string.Empty;
            SubFamily = string.Empty;
            FullName = string.Empty;
            PreferredFamily = string.Empty;
            PreferredSubFamily = string.Empty;
            IsBold = false;
            IsItalic = false;
            SampleText = "The Quick Brown Fox Jumped Over the Lazy Dog";
            UnicodeRange1 = 0;
            UnicodeRange2 = 0;
            UnicodeRange3 = 0;
            UnicodeRange4 = 0;
            _isInstalled = false;
        }

        /// <summary>
        /// On failure the family becomes "Error!: " plus the file name, and PreferredFamily follows
        /// it unless a typographic family name was already read.
        /// </summary>
        public FontInfo(string fontPath) : this()
        {
            if (!ReadFontDetails(fontPath))
            {
                this.Family = "Error!: " + System.IO.Path.GetFileName(fontPath);
            }
        }
        #endregion


        public override string ToString()
        {
            return this.Family + " (SubFam:" + SubFamily + ") | Fullname: " + FullName +
                " | PreferredFamily: " + PreferredFamily + " (SubFam:" + PreferredSubFamily + ") [ " +
                (IsBold ? "Bold" : "Regular") + ", " + (IsItalic ? "Italic" : "Regular") + " ]";
        }

        /// <summary>
        /// Any of bits 0–3 of UnicodeRange1 marks Latin, and any of bits 16–24 of UnicodeRange2
        /// marks CJK. Example: UnicodeRange1 = 0x201 sets bits 0 and 9, giving Latin and Cyrillic.
        /// </summary>
        public SortedSet<FontUnicodeLanguage> EnumerateSupportedUnicodeRanges()
        {
            SortedSet<FontUnicodeLanguage> supportedRanges = new SortedSet<FontUnicodeLanguage>();
            //Latin
            if ((UnicodeRange1 & (1 << 0)) != 0 || (UnicodeRange1 & (1 << 1)) != 0 || (UnicodeRange1 & (1 << 2)) != 0 || (UnicodeRange1 & (1 << 3)) != 0)
            {
                supportedRanges.Add(FontUnicodeLanguage.Latin);
            }
            //Cyrillic
            if ((UnicodeRange1 & (1 << 9)) != 0)
            {
                supportedRanges.Add(FontUnicodeLanguage.Cyrillic);
            }
            //Arabic
            if ((UnicodeRange1 & (1 << 13)) != 0)
            {
                supportedRanges.Add(FontUnicodeLanguage.Arabic);
            }
            //Hebrew
            if ((UnicodeRange1 & (1 << 11)) != 0)
            {
                supportedRanges.Add(FontUnicodeLanguage.Hebrew);
            }
            //CJK
            if ((UnicodeRange2 & (1 << 16)) != 0 || (UnicodeRange2 & (1 << 17)) != 0 || (UnicodeRange2 & (1 << 18)) != 0 || (UnicodeRange2 & (1 << 19)) != 0 || (UnicodeRange2 & (1 << 20)) != 0 || (UnicodeRange2 & (1 << 21)) != 0 || (UnicodeRange2 & (1 << 22)) != 0 || (UnicodeRange2 & (1 << 23)) != 0 || (UnicodeRange2 & (1 << 24)) != 0) 
            {
                supportedRanges.Add(FontUnicodeLanguage.CJK);
            }
            return supportedRanges;
        }

        /// <summary>
        /// Returns true only when both the 'name' and 'OS/2' tables were found; any exception, such
        /// as a missing or locked file, yields false. FileShare.ReadWrite lets the file open even
        /// while another process has it open for writing.
        /// </summary>
        private bool ReadFontDetails(string fontPath)
		{
			// Table tags are four ASCII bytes, decoded with this encoding before comparing.
			string ENCODE_TYPE = "UTF-8";
			try
			{
				using (FileStream fs = new FileStream(fontPath, FileMode.Open,FileAccess.Read,FileShare.ReadWrite))
				{
					// Set before the version check, so they remain set even when this method
					// returns false.
					this.FilePath = fontPath;
					this._isInstalled = true;

					TT_OFFSET_TABLE ttOffsetTable = new TT_OFFSET_TABLE();
					//Read offset table from top of the file. This contains file format version info and number of tables
					ttOffsetTable.uMajorVersion = this.ReadUShort(fs);                      //Should be 1 or "OT"
					ttOffsetTable.uMinorVersion = this.ReadUShort(fs);                      //Should be 0 or "TO"
					ttOffsetTable.uNumOfTables = this.ReadUShort(fs);
					ttOffsetTable.uSearchRange = this.ReadUShort(fs);
					ttOffsetTable.uEntrySelector = this.ReadUShort(fs);
					ttOffsetTable.uRangeShift = this.ReadUShort(fs);

					//check is this is a true type font and the version is 1.0
					if (ttOffsetTable.uMajorVersion != 1 || ttOffsetTable.uMinorVersion != 0)
					{
						if (ttOffsetTable.uMajorVersion != 0x4F54 || ttOffsetTable.uMinorVersion != 0x544F) //"OTTO"
						{ 
							return false;
						}
					}

					TT_TABLE_DIRECTORY tblDir = new TT_TABLE_DIRECTORY();

					Boolean nameTableFound = false;
					Boolean os2TableFound = false;

					tblDir.Initialize();
					for (int i = 0; i < ttOffsetTable.uNumOfTables; i++)
					{
						// Each pass reads one 16-byte entry: a four-byte tag, then checksum,
						// offset and length.
						fs.Read(tblDir.szTag, 0, tblDir.szTag.Length);
						tblDir.uCheckSum = this.ReadULong(fs);
						tblDir.uOffset = this.ReadULong(fs);
						tblDir.uLength = this.ReadULong(fs);
						// Both table readers seek elsewhere in the file, so the position after
						// this entry is saved to resume the directory walk.
						long savePos = fs.Position;

						//Convert szTag to a string
						string tag = Encoding.GetEncoding(ENCODE_TYPE).GetString(tblDir.szTag);

						if (tag.CompareTo("OS/2") == 0)
						{
							os2TableFound = this.GetFontMetrics(fs, tblDir.uOffset);
						}

						if (tag.CompareTo("name") == 0)
						{
							nameTableFound = this.GetFontNames(fs, tblDir.uOffset);
						}
						if (nameTableFound && os2TableFound)
						{
							break; // already read needed tables then ignore and close the file 
						}
						fs.Seek(savePos, SeekOrigin.Begin);	//resume reading the table directory
					}
					// A file lacking either table counts as failed, even though fields from the
					// other table may already be filled.
					if (!(nameTableFound && os2TableFound))
					{
						return false;
					}
					return true;
				}
			}
			catch (Exception)
			{
				return false;
			}

		}

		/// <summary>
		/// The string for a record lies at table offset + storage offset + string offset; for
		/// example 1000 + 200 + 36 = byte 1236. Later English records overwrite earlier ones with
		/// the same ID, so the last one read wins. Always returns true once the table is reached.
		/// </summary>
		private bool GetFontNames(FileStream fs, uint tblOffset)
		{
			string strName = string.Empty;
			TT_NAME_TABLE_HEADER ttNTHeader;
			TT_NAME_RECORD ttRecord;

			//Read the name table
			fs.Seek(tblOffset, SeekOrigin.Begin);

			ttNTHeader = new TT_NAME_TABLE_HEADER();
			ttNTHeader.uFSelector = this.ReadUShort(fs);
			ttNTHeader.uNRCount = this.ReadUShort(fs);
			ttNTHeader.uStorageOffset = this.ReadUShort(fs);

			ttRecord = new TT_NAME_RECORD();
			// Records are sorted by platform before name ID, so a record with an ID beyond
			// SampleText (19) is passed over and the next platform's records are still read.
			for (int i = 0; i < ttNTHeader.uNRCount; i++)
			{
				ttRecord.uPlatformID = (PlatformId)this.ReadUShort(fs);
				ttRecord.uEncodingID = this.ReadUShort(fs);
				ttRecord.uLanguageID = this.ReadUShort(fs);
				ttRecord.uNameID = (NameId)this.ReadUShort(fs);
				ttRecord.uStringLength = this.ReadUShort(fs);
				ttRecord.uStringOffset = this.ReadUShort(fs);

				if (ttRecord.uNameID > NameId.SampleText)
				{
					continue;
				}
				// Saved before jumping to the string data, so the next 12-byte record is read from
				// the right place.
				long savePos = fs.Position;
				fs.Seek(tblOffset + ttRecord.uStringOffset + ttNTHeader.uStorageOffset, SeekOrigin.Begin);
				// Zero-length strings are skipped and the matching property keeps its current
				// value.
				if (ttRecord.uStringLength > 0)
				{
					//Check for string. Check the Platform ID in the Name record of the TrueType font
					//file and that the LangID = English (US)
					byte[] nameByteArray = new byte[ttRecord.uStringLength];
					fs.Read(nameByteArray, 0, ttRecord.uStringLength);
					if (IsEnglish(ttRecord.uPlatformID, ttRecord.uLanguageID)) // English
					{
						strName = CalcEncoding(ttRecord.uPlatformID, ttRecord.uEncodingID).GetString(nameByteArray);
						//read the name string and update the font info
						switch (ttRecord.uNameID)
						{
							case NameId.UniqueFontId :
								break;
							case NameId.CompatibleNameMac :
								break;
							case NameId.FontFamilyName : 
								Family = strName; 
								break;
							case NameId.FontSubfamilyName :
								SubFamily = strName; 
								break;
							case NameId.FullFontName :
									FullName = strName; 
								break;
							case NameId.TypographicFamilyName : 
								PreferredFamily = strName; 
								break;
							case NameId.TypographicSubfamilyName :
								PreferredSubFamily = strName; 
								break;
							case NameId.SampleText : 
								SampleText = strName; 
								break;
							default :
								break;
						}
					}
				}
				//Move to next name record
				fs.Seek(savePos, SeekOrigin.Begin);
			}
			return true;
		}

		/// <summary>
		/// Unicode-platform records pass for any language ID, and Macintosh records only for
		/// language 0. On Windows the low byte holds the primary language, so 0x0409 &amp; 0xFF =
		/// 0x09 passes and 0x040C &amp; 0xFF = 0x0C fails.
		/// </summary>
		private bool IsEnglish(PlatformId platId, ushort langId)
		{
			switch (platId)
			{
				case PlatformId.Unicode:
					return true;
				case PlatformId.Macintosh:
					return (langId == 0); // only accept universal english
				case PlatformId.Windows:
					return ((langId & 0xFF) == 0x09); // only accept low bit [xxxx] for any USA english version
				case PlatformId.ISO:
				default:
					return false;
			}
		}

		/// <summary>
		/// Unicode and Windows strings are UTF-16 big-endian. Mac strings are decoded as UTF-8,
		/// which matches only for ASCII text.
		/// </summary>
		private System.Text.Encoding CalcEncoding(PlatformId platId, ushort encId)
		{
			switch (platId)
			{
				case PlatformId.Unicode:
					return Encoding.BigEndianUnicode;
				case PlatformId.Macintosh:
					return Encoding.UTF8;
				case PlatformId.Windows:
					return Encoding.BigEndianUnicode;
				case PlatformId.ISO:
				default:
					return Encoding.UTF8;
			}
		}

		/// <summary>
		/// Reads fields in file order from the table start; fsSelection sits at byte 62 (2+2+2+2+2,
		/// then 22 bytes of shorts, 10 of panose, 16 of ranges and 4 of vendor ID). Always returns
		/// true.
		/// </summary>
		private bool GetFontMetrics(FileStream fs, uint tblOffset)
		{

			TT_OS2_RECORD os2Header = new TT_OS2_RECORD();

			fs.Seek(tblOffset, SeekOrigin.Begin);
			os2Header = new TT_OS2_RECORD();
			os2Header.Initialize();
			os2Header.version = this.ReadUShort(fs);               // 0x0001 - more or less agrees with Apple docs.
			os2Header.xAvgCharWidth = (Int16)this.ReadUShort(fs);
			os2Header.usWeightClass = this.ReadUShort(fs);
			os2Header.usWidthClass = this.ReadUShort(fs);
			os2Header.fsType = this.ReadUShort(fs);
			os2Header.ySubscriptXSize = (Int16)this.ReadUShort(fs);
			os2Header.ySubscriptYSize = (Int16)this.ReadUShort(fs);
			os2Header.ySubscriptXOffset = (Int16)this.ReadUShort(fs);
			os2Header.ySubscriptYOffset = (Int16)this.ReadUShort(fs);
			os2Header.ySuperscriptXSize = (Int16)this.ReadUShort(fs);
			os2Header.ySuperscriptYSize = (Int16)this.ReadUShort(fs);
			os2Header.ySuperscriptXOffset = (Int16)this.ReadUShort(fs);
			os2Header.ySuperscriptYOffset = (Int16)this.ReadUShort(fs);
			os2Header.yStrikeoutSize = (Int16)this.ReadUShort(fs);
			os2Header.yStrikeoutPosition = (Int16)this.ReadUShort(fs);
			os2Header.sFamilyClass = (Int16)this.ReadUShort(fs);
			fs.Read(os2Header.panose, 0, os2Header.panose.Length);
			os2Header.ulUnicodeRange1 = this.ReadULong(fs);
			os2Header.ulUnicodeRange2 = this.ReadULong(fs);
			os2Header.ulUnicodeRange3 = this.ReadULong(fs);
			os2Header.ulUnicodeRange4 = this.ReadULong(fs);
			fs.Read(os2Header.achVendID, 0, os2Header.achVendID.Length);      //4-character identifer for the vendeor-----
			os2Header.fsSelection = this.ReadUShort(fs);           // 2-byte bit field containing information concerning the nature of the font patterns
			// Bit 0 of fsSelection marks italic and bit 5 marks bold; for example 0x0021 sets
			// both.
			this.IsItalic = (os2Header.fsSelection & 0x0001) != 0;
			this.IsBold = (os2Header.fsSelection & 0x0020) != 0;
            this.UnicodeRange1 = os2Header.ulUnicodeRange1;
            this.UnicodeRange2 = os2Header.ulUnicodeRange2;
            this.UnicodeRange3 = os2Header.ulUnicodeRange3;
            this.UnicodeRange4 = os2Header.ulUnicodeRange4;
            return true;
		}

		private ushort ReadChar(FileStream fs, int characters)
		{
			byte[] shortArray = new byte[Convert.ToByte(new String[characters].Length)];
			shortArray = this.ReadAndSwap(fs, shortArray.Length);
			return BitConverter.ToUInt16(shortArray, 0);
		}
		private ushort ReadByte(FileStream fs)
		{
			byte[] bArray = new byte[11];
			bArray = this.ReadAndSwap(fs, bArray.Length);
			return BitConverter.ToUInt16(bArray, 0);
		}
		/// <summary>
		/// Reverses the two big-endian bytes so that BitConverter, which is little-endian on
		/// Windows, returns the file value; for example bytes 00 01 give 1.
		/// </summary>
		private ushort ReadUShort(FileStream fs)
		{
			byte[] shortArray = new byte[2];
			shortArray = this.ReadAndSwap(fs, shortArray.Length);
			return BitConverter.ToUInt16(shortArray, 0);
		}
		/// <summary>
		/// Reads a 32-bit value the same way; for example bytes 00 01 00 00 give 0x00010000.
		/// </summary>
		private uint ReadULong(FileStream fs)
		{
			byte[] bytes = new byte[4];
			bytes = this.ReadAndSwap(fs, bytes.Length);
			return BitConverter.ToUInt32(bytes, 0);
		}
		/// <summary>
		/// fs.Read may return fewer bytes at the end of the file; any bytes it did not fill stay
		/// zero before the reversal.
		/// </summary>
		private byte[] ReadAndSwap(FileStream fs, int size)
		{
			byte[] bArray = new byte[size];
			fs.Read(bArray, 0, bArray.Length);
			Array.Reverse(bArray);
			return bArray;
		}
	}
}
