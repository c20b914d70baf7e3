using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.Specialized;
using System.IO;
using System.Text.RegularExpressions;
using System.Security.Permissions;
using System.Collections;

namespace Pelvitia.COBOL.Tools.Configuration
{
	/// <summary>
	/// Class for managing private profiles.
	/// </summary>
	[Serializable]
	public sealed class PrivateProfile : Dictionary<string, NameValueCollection>
	{
		/// <summary>
		/// Set to true if sections are case sensitive.
		/// </summary>
		private bool caseSensitiveSections;

		/// <summary>
		/// Set to true if keys are case sensitive.
		/// </summary>
		private bool caseSensitiveKeys;

		/// <summary>
		/// All sections.
		/// </summary>
		private string[] allSections;

		/// <summary>
		/// Default section
		/// </summary>
		public const string DefaultSection = "$$$Default$$$";

		/// <summary>
		/// Create private profiles.
		/// </summary>
		/// <param name="caseSensitiveSections">Set to true if sections are case sensitive.</param>
		/// <param name="caseSensitiveKeys">Set to true if keys are case sensitive.</param>
		public PrivateProfile(bool caseSensitiveSections, bool caseSensitiveKeys) : base(GetEqualityComparer(caseSensitiveSections))
		{
			// Section-name case sensitivity is fixed here by the dictionary comparer passed to
			// base; this flag only changes the regex options used in Open.
			this.caseSensitiveSections = caseSensitiveSections;
			// Key case sensitivity is applied when each section's NameValueCollection is created
			// in CreateCollection.
			this.caseSensitiveKeys = caseSensitiveKeys;
		}

		/// <summary>
		/// Indexer
		/// </summary>
		/// <param name="section">Section name.</param>
		/// <returns>NameValueCollection for specified section.</returns>
		new public NameValueCollection this[string section]
		{
			get
			{
				return base[section];
			}
		}

		/// <summary>
		/// Determines whether the PrivateProfile contains the specified section.
		/// </summary>
		/// <param name="section">Section name.</param>
		/// <returns>true if the specified section exists; otherwise, false.</returns>
		public bool Contains(string section)
		{
			return ContainsKey(section);
		}

		/// <summary>
		/// Gets all sections.
		/// </summary>
		public string[] Sections
		{
			get
			{
				// The key list is cached on first read and reset only by Open, so adding or
				// removing sections directly leaves this array unchanged.
				if (allSections == null)
				{
                    List<string> list = new List<string>(this.Keys);
					allSections = list.ToArray();
				}
				return allSections;
			}
		}

		/// <summary>
		/// Class for managing a section collection.
		/// </summary>
		public sealed class SectionsCollection : System.Collections.CollectionBase
		{
			/// <summary>
			/// Creates new objects of SectionsCollection.
			/// </summary>
			/// <param name="collection">Collection to copy</param>
			public SectionsCollection(ICollection collection)
			{
				foreach (object o in collection)
				{
					List.Add(o);
				}
			}

			/// <summary>
			/// Indexer.
			/// </summary>
			/// <param name="index">Index of the section to retrieve.</param>
			/// <returns>Section at specified index.</returns>
			public string this[int index]
			{
				get
				{
					return (string)List[index];
				}
			}

			/// <summary>
			/// Gets the section at a specified index.
			/// </summary>
			/// <param name="index">Index of the section to retrieve.</param>
			/// <returns>Section at specified index.</returns>
			public string Get(int index)
			{
				return (string)List[index];
			}
		}

		/// <summary>
		/// Gets the appropriate equality comparer for a string, specifying whether the string is case sensitive.
		/// </summary>
		/// <param name="caseSensitive">True if the string should be case sensitive; otherwise, false.</param>
		/// <returns>The appropriate equality comparer for the string.</returns>
		private static StringComparer GetEqualityComparer(bool caseSensitive)
		{
			if (caseSensitive)
			{
				// Comparison is culture-sensitive, so whether two names match can depend on the
				// current thread culture.
				return StringComparer.CurrentCulture;
			}
			else
			{
				return StringComparer.CurrentCultureIgnoreCase;
			}
		}

		/// <summary>
		/// Create a new collection, with the appropriate equality comparer for the key.
		/// </summary>
		/// <returns>A new NameValueCollection</returns>
		private NameValueCollection CreateCollection()
		{
			return new NameValueCollection(GetEqualityComparer(caseSensitiveKeys));
		}

		/// <summary>
		/// Opens a file as private profile.
		/// </summary>
		/// <param name="fileName">Name of the profile file to open.</param>
		public void Open(string fileName)
		{
			// by default current profile should be removed
			StreamReader streamReader = null;
			try
			{
				Clear();
				allSections = null;
				// Encoding.Default is used unless a byte order mark is found, because
				// detectEncodingFromByteOrderMarks is true.
				streamReader = new StreamReader(fileName, Encoding.Default, true);
				// indicate default section;
				string strSectionName = PrivateProfile.DefaultSection;
				// Lines before the first section header are collected under DefaultSection, so
				// callers must skip that name when they walk Sections.
				NameValueCollection col = CreateCollection();
				// add default section to collection.
				Add(strSectionName, col);
				// flag for comparison to specify case.
				RegexOptions rop = RegexOptions.None;
				if (!caseSensitiveSections)
				{
					rop = rop | RegexOptions.IgnoreCase;
				}

				// The greedy ".*" takes everything up to the last ']' on the line; "[A] x ]" gives
				// "A] x" after trimming.
				Regex reSectionDef = new Regex(@"^\s*\[.*\]", rop);
				// A line counts as a comment only when its first non-blank character is ';'. A ';'
				// later in a line stays part of the value.
				Regex reComment = new Regex(@"^\s*;");
				Regex reValueDef = new Regex(@"^\s*.*=.*$");

				String line;
				while ((line = streamReader.ReadLine()) != null)
				{
					if (!reComment.IsMatch(line))
					{
						if (reSectionDef.IsMatch(line))
						{
							// Add the collection to this profile	
							strSectionName = reSectionDef.Match(line).Value;
							strSectionName = strSectionName.Trim();
							// Trim removes every leading '[' and trailing ']' along with the
							// spaces, so "[[X]]" gives "X".
							strSectionName = strSectionName.Trim(new char[] { '[', ']' });
							if (!ContainsKey(strSectionName))
							{
								col = CreateCollection();
								// add collection to this profile
								Add(strSectionName, col);
							}
							else
							{
								// A repeated section header sets col to null, so its values are
								// skipped and the first occurrence wins.
								col = null;
							}
						}
						else if ((col != null) && (reValueDef.IsMatch(line)))
						{
							string strKey = null;
							string strValue = null;

							// split the name value pair
							string[] nameValuePair = reValueDef.Match(line).Value.Split(new char[] { '=' });
							// get the entry key and trim of leading and trailing spaces
							strKey = nameValuePair[0].Trim();
							// Only the first '=' divides key and value, so "A=b=c" stores "b=c".
							// The value is not trimmed and keeps its spaces.
							strValue = String.Join("=", nameValuePair, 1, nameValuePair.Length - 1);
							// add the entry if not exist
							if (!(col[strKey] != null))
							{
								// If a key repeats, only its first value is kept; a later line
								// with the same key is ignored.
								col.Add(strKey, strValue);
							}
						}
					}
				}
			}
			finally
			{
				if (streamReader != null)
				{
					streamReader.Close();
				}
			}
		}
	}
}
