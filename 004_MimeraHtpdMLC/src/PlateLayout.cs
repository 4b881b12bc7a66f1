/*
 * Holds a plate layout as an XmlDocument and parses it lazily: each public query first calls
 * ParseXml while parseCompleted is false. ParseXml reads the root name attribute, the description,
 * and each factor element with its well children into LayoutFactorItem entries whose wells are
 * sorted. The queries then scan those entries linearly by pattern, placeholder id or row and
 * column. Deserialize copies a "layout" node into a new document. Serialize writes that document
 * back, or an empty "layout" element when there is none.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using System.Text.RegularExpressions;
using System.Xml;

using Mimera.Htpd.XSerializer;

namespace Mimera.Htpd.MLC
{
	public class PlateLayout : IXSerializable
	{
		public PlateLayout()
		{
			factorItems = new List<LayoutFactorItem>();
		}

		/// <summary>
		/// Only stores the document; parsing waits until the first query.
		/// </summary>
		public PlateLayout(XmlDocument document) : this()
		{
			layoutDoc = document;
		}
		
		#region properties
		public string Name
		{
			get
			{
                // With no document, ParseXml returns before setting parseCompleted, so this check
                // runs it again on every access and the value stays null.
                if (!parseCompleted)
                {
                    ParseXml();
                }

				return name;
			}
		}

		public string Description
		{
			get
			{
                if (!parseCompleted)
                {
                    ParseXml();
                }

				return description;
			}
		}
		#endregion properties
		#region public methods
        /// <summary>
        /// Collects each distinct well label across all factors, in factor order and then in each
        /// factor's sorted well order. A well such as "A1" used by two factors appears once.
        /// </summary>
        public string[] GetWells()
        {
            if (!parseCompleted)
            {
                ParseXml();
            }

			List<string> allWells = new List<string>();
            foreach (LayoutFactorItem item in factorItems)
            {
                foreach (LayoutWellItem well in item.Items)
                {
                    if (!allWells.Contains(well.ToString()))
                    {
                        allWells.Add(well.ToString());
                    }
                }
			}

            return allWells.ToArray();
		}

		public bool HaveWell(int row, int column)
		{
			// Maps a zero-based row index to a letter: row 0 gives "A" and row 2 gives "C". The
			// column is passed through unchanged.
			return HaveWell(((char)('A' + row)).ToString(), column);
		}

		public bool HaveWell(string well)
		{
			// Splits a label such as "B12" into row "B" and column 12: the regex rewrites it to
			// "B:12" and Split yields both parts. A label without digits, such as "B", is left
			// unchanged and yields one part, so parts[1] throws IndexOutOfRangeException.
			Regex regex = new Regex(@"^(\D+)(\d{1,})$");
			string[] parts = regex.Replace(well, "$1:$2").Split(':');
			return HaveWell(parts[0], Convert.ToInt32(parts[1], CultureInfo.InvariantCulture));
		}

		public bool HaveWell(string row, int column)
		{
            if (!parseCompleted)
            {
                ParseXml();
            }

            foreach (LayoutFactorItem item in factorItems)
            {
                foreach (LayoutWellItem well in item.Items)
                {
                    // Row match uses string ==, which is ordinal and case-sensitive, so "a" does
                    // not match "A".
                    if (well.Row == row && well.Column == column)
                    {
                        return true;
                    }
                }
			}

            return false;
		}

        /// <summary>
        /// Returns the id of the first factor whose pattern equals the argument exactly, or null.
        /// Factors without a pattern attribute hold "", so they match an empty string.
        /// </summary>
        public int? GetPlaceholderMatchingPattern(string pattern)
        {
            if (!parseCompleted)
            {
                ParseXml();
            }

            foreach (LayoutFactorItem item in factorItems)
            {
                if (string.Equals(item.Pattern, pattern))
                {
                    return item.PlaceholderId;
                }
            }

            return null;
        }

        public bool HasPlaceholderMatchingPattern(string pattern)
        {
            // "0" is accepted without parsing even if no factor declares it. In that case
            // GetPlaceholderMatchingPattern("0") can still return null.
            if (string.Equals(pattern, "0"))
            {
                return true;
            }

            if (!parseCompleted)
            {
                ParseXml();
            }

            foreach (LayoutFactorItem item in factorItems)
            {
                if (string.Equals(item.Pattern, pattern))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the level of one well in a factor with this id, or null when no such factor
        /// holds that well.
        /// </summary>
        public int? GetLevel(int placeholderId, string row, int column)
        {
            if (!parseCompleted)
            {
                ParseXml();
            }

            foreach (LayoutFactorItem item in factorItems)
            {
                if (item.PlaceholderId == placeholderId)
                {
                    foreach (LayoutWellItem well in item.Items)
                    {
                        if (well.Row == row && well.Column == column)
                        {
                            return well.Level;
                        }
                    }
                }
            }
            return null;
        }

        public int? GetLevel(int placeholderId, int row, int column)
        {
            // Same letter mapping as HaveWell(int, int): row 1, column 5 looks up "B" and 5.
            return GetLevel(placeholderId, ((char)('A' + row)).ToString(CultureInfo.InvariantCulture), column);
        }

        public int? GetLevel(int placeholderId, string well)
        {
            // Same label split as HaveWell(string): "C7" becomes row "C" and column 7.
            Regex regex = new Regex(@"^(\D+)(\d{1,})$");
            string[] parts = regex.Replace(well, "$1:$2").Split(':');

            return GetLevel(placeholderId, parts[0], Convert.ToInt32(parts[1], CultureInfo.InvariantCulture));
        }
		#endregion public methods
		#region private
        /// <summary>
        /// Set only after a complete parse. It stays false when there is no document or when an
        /// exception escapes, so later queries retry ParseXml.
        /// </summary>
        private bool parseCompleted;
        /// <summary>
        /// Cleared and refilled by ParseXml instead of being replaced, which is why the field can
        /// be readonly.
        /// </summary>
        private readonly List<LayoutFactorItem> factorItems;
        private string name;
        private string description;
        private XmlDocument layoutDoc;

        /// <summary>
        /// One factor element: its id attribute, its pattern attribute (or ""), and its wells
        /// sorted by row and then by column.
        /// </summary>
        private struct LayoutFactorItem
        {
            public readonly string Pattern;
            public readonly int PlaceholderId;
            public readonly LayoutWellItem[] Items;

            public LayoutFactorItem(int placeholderId, string pattern, LayoutWellItem[] items)
            {
                Pattern = pattern;
                PlaceholderId = placeholderId;
                Items = items;
            }
        }

        private struct LayoutWellItem:IComparable<LayoutWellItem>
        {
            public readonly string Row;
            public readonly int Column;
            public readonly int Level;

            public LayoutWellItem(string row, int column, int level)
            {
                Row = row;
                Column = column;
                Level = level;
            }

            /// <summary>
            /// Label is the row followed by the column, so row "B" with column 3 gives "B3".
            /// GetWells and GetHashCode use this label as the well's identity.
            /// </summary>
            public override string ToString()
            {
                return Row + Column.ToString(CultureInfo.InvariantCulture);
            }

            public override int GetHashCode()
            {
                return ToString().GetHashCode();
            }

			public int CompareTo(LayoutWellItem other)
			{
				// Orders rows case-insensitively, then columns numerically, so "A10" sorts after
				// "A9" rather than after "A1".
				int value = string.Compare(Row, other.Row, StringComparison.OrdinalIgnoreCase);
				if (value != 0)
				{
					return value;
				}

				return Column.CompareTo(other.Column);
			}
		}

		private void ParseXml ()
		{
		    try
		    {
		        if (layoutDoc == null || layoutDoc.DocumentElement == null)
		        {
		            return;
		        }

                name = layoutDoc.DocumentElement.Attributes["name"].Value;

                // "//description" searches the whole document, so the first description element at
                // any depth is used.
                XmlNode node = layoutDoc.DocumentElement.SelectSingleNode("//description");
                description = (node == null) ? "" : node.InnerText;

		        // Factor elements are likewise collected at any depth.
		        XmlNodeList factorNodes = layoutDoc.SelectNodes("//factor");
		        if (factorNodes == null)
		        {
		            return;
		        }

		        // Clears earlier entries so a repeated parse does not duplicate factors.
		        factorItems.Clear();

		        foreach (XmlNode fnode in factorNodes)
		        {
		            XmlAttribute attribute = fnode.Attributes["id"];
		            if (attribute == null)
		            {
		                continue;
		            }

		            // A non-numeric id raises FormatException, which the handler below wraps in
		            // PreconditionException.
		            int placeholdId = int.Parse(attribute.Value, CultureInfo.InvariantCulture);

		            attribute = fnode.Attributes["pattern"];
		            string patternValue = (attribute == null) ? "" : attribute.Value;

		            List<LayoutWellItem> items = new List<LayoutWellItem>();
		            // Because the XPath starts with "//", the search runs from the document root,
		            // not from fnode. It gathers the wells of every factor with this id, so two
		            // factors sharing an id each receive the wells of both.
		            XmlNodeList subNodeList =
		                fnode.SelectNodes("//factor[@id='" + placeholdId.ToString(CultureInfo.InvariantCulture) +
		                                  "']//well");
		            if (subNodeList != null)
		            {
		                foreach (XmlNode subNode in subNodeList)
		                {
		                    // A well missing its row, column or level attribute is skipped without
		                    // error.
		                    attribute = subNode.Attributes["row"];
		                    if (attribute == null)
		                    {
		                        continue;
		                    }
		                    string rowValue = attribute.Value;

		                    attribute = subNode.Attributes["column"];
		                    if (attribute == null)
		                    {
		                        continue;
		                    }
		                    int columnValue = int.Parse(attribute.Value, CultureInfo.InvariantCulture);

		                    attribute = subNode.Attributes["level"];
		                    if (attribute == null)
		                    {
		                        continue;
		                    }
		                    int levelValue = int.Parse(attribute.Value, CultureInfo.InvariantCulture);

		                    items.Add(new LayoutWellItem(rowValue, columnValue, levelValue));
		                }
		            }

					// Sorting relies on LayoutWellItem.CompareTo, which gives row-then-column
					// order.
					items.Sort();
		            factorItems.Add(new LayoutFactorItem(placeholdId, patternValue, items.ToArray()));
		        }

		        // Reached only when the whole parse succeeds. An exception leaves the flag false
		        // and factorItems possibly partly filled.
		        parseCompleted = true;
		    }
		    catch (XmlException e)
		    {
		        // Wrap the orriginal exception inside our own exception
		        throw new PreconditionException("Invalid plate layout", e);
		    }
		    catch (FormatException e)
		    {
		        // Wrap the orriginal exception inside our own exception
		        throw new PreconditionException("Invalid plate layout", e);
		    }
		}
		#endregion private

        #region IXSerializable methods

        public void Serialize(XSerializeWriter writer)
        {
            // Without a document, an empty "layout" element is written so a later Deserialize
            // still finds the expected node name.
            if (layoutDoc == null)
            {
                writer.CreateElement("layout");
                return;
            }

            // Writes the stored XML as it is. The parsed fields are derived from it and are never
            // written back.
            writer.ImportNode(layoutDoc.DocumentElement);
        }

        public void Deserialize(XSerializeReader reader)
        {
            if (!reader.CurrentNode.Name.Equals("layout"))
            {
                throw new XmlException("Wrong type of node");
            }

            // A "layout" node with no children leaves any previously held document in place.
            if (!reader.CurrentNode.HasChildNodes)
            {
                return;
            }

            // The deep import into a new document detaches the layout from the reader's document.
            // The "//" queries in ParseXml then see only this layout.
            XmlDocument tempLayoutDoc = new XmlDocument();
            XmlNode importedLayoutNode = tempLayoutDoc.ImportNode(reader.CurrentNode, true);
            tempLayoutDoc.AppendChild(importedLayoutNode);
            layoutDoc = tempLayoutDoc;
        }
        #endregion IXSerializable methods
    }
}
