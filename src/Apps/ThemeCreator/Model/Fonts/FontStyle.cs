/*
 * Describes one bold/italic variant of a face and the file it came from. The two flags drive the
 * display names, the derived style flags and the sort order. Because of that order, a SortedSet
 * holds at most one style per bold/italic combination.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenvatix.Apps.ThemeCreator.Model.Fonts
{
	public class FontStyle : IComparable
	{
        // Critical File properties
        public string FilePath { get; set; }
		public string Family { get; set; }
		public string SubFamily { get; set; }
		/// <summary>
		/// Example: family "Foo Sans", bold and italic, gives "Foo Sans Bold Italic";
		/// SyntheticClassName then strips spaces, hyphens and underscores to give
		/// "FooSansBoldItalic".
		/// </summary>
		public string FullyQualifiedName { get { return this.Family + (this.IsBold ? " Bold" : "") + (this.IsItalic ? " Italic" : ""); } }
		public string SyntheticClassName { get { return this.FullyQualifiedName.Replace(" ", "").Replace("-", "").Replace("_", ""); } }

		/// <summary>
		/// The four IsStyle checks are mutually exclusive, so exactly one label applies, and bold
		/// italic is the case left over.
		/// </summary>
		public string StyleName
		{
			get
			{
				if (IsStyleRegular)
				{
					return "Regular";
				}
				if (IsStyleItalic)
				{
					return "Italic";
				}
				if (IsStyleBold)
				{
					return "Bold";
				}
				return "Bold Italic";
			}
		}

		public bool IsStyleRegular { get { return (!IsItalic && !IsBold); } }

		private bool _isBold;
		public bool IsBold { get { return _isBold; } set { _isBold = value; } }
		public string Bold { get { return IsBold ? "Bold" : "Regular"; } }
		public bool IsStyleBold { get { return (!IsItalic && IsBold); } }

		private bool _isItalic;
		public bool IsItalic { get { return _isItalic; } set { _isItalic = value; } }
		public string Italic { get { return IsItalic ? "Italic" : "Regular"; } }
		public bool IsStyleItalic { get { return (IsItalic && !IsBold); } }

		public bool IsStyleBoldItalic { get { return (IsItalic && IsBold); } }

		public bool IsInstalled { get; set; }

		public SortedSet<FontUnicodeLanguage> SupportedUnicodeRanges { get; set; }

		#region Constructors

		public FontStyle()
		{
			FilePath = string.Empty;
			Family = string.Empty;
			SubFamily = string.Empty;
			IsBold = false;
			IsItalic = false;
			IsInstalled = false;
            SupportedUnicodeRanges = new SortedSet<FontUnicodeLanguage>();
		}

		public FontStyle(string path, string family, string subfamily, bool isBold, bool isItalic) : this()
		{
            FilePath = path;
			Family = family;
			SubFamily = subfamily;
			this.IsBold = isBold;
			this.IsItalic = isItalic;
		}


		#endregion

		/// <summary>
		/// Copies the range entries into the clone's own set, so adding to or removing from one set
		/// leaves the other unchanged.
		/// </summary>
		public FontStyle Clone()
		{
			FontStyle clone = new FontStyle();
            clone.FilePath = FilePath;
			clone.Family = this.Family;		
			clone.SubFamily = this.SubFamily;		
			clone.IsBold = this.IsBold;				
			clone.IsItalic = this.IsItalic;	
			clone.IsInstalled = this.IsInstalled;
            foreach (var r in this.SupportedUnicodeRanges)
            {
                clone.SupportedUnicodeRanges.Add(r);
            }
			return clone;
		}

		/// <summary>
		/// Ranks regular 0, bold 1, italic 2 and bold italic 3, so styles with equal flags compare
		/// equal. Example: bold (1) against italic (2) returns -1. Any non-FontStyle argument makes
		/// this instance sort first.
		/// </summary>
		public int CompareTo(object obj)
		{
			FontStyle font = obj as FontStyle;
			if (font == null)
			{
				return -1;
			}
			else
			{
				// This returns a field from smallest (regular,regular) to largest (bold, italic)
				int thisValue = (IsBold ? 1 : 0) + (IsItalic ? 2 : 0);
				int objValue = (font.IsBold ? 1 : 0) + (font.IsItalic ? 2 : 0);
				return thisValue - objValue;
			}
		}

		public override string ToString()
		{
			return "(" + (this.IsBold ? "Bold" : "Regular") + "," + (this.IsItalic ? "Italic" : "Regular") + ")";
		}
	}
}
