/*
 * Pull reader for a tag-based settings file. Each Read consumes characters up to the end of the
 * next tag and exposes its name, value, kind and child flag, which stay valid until the next Read.
 * Tags take the forms <name>, <name=value/>, <name/> and </name>. A name closed by '>' marks a
 * parent, while '/' closes a leaf. MoveToElement, MoveToEndElement and Skip navigate through Read
 * and call Skip recursively to pass whole subtrees, so each depends on the state left by the
 * latest Read.
 */
using System;
using System.IO;
using System.Text;

namespace ВидеоКлиент.Логика.ServerRegistry
{
	public class ServerRegistryScanner : IDisposable
	{
		#region ReadState
		enum ReadState
		{
			FindBegin,
			ReadFirstSymbol,
			ReadName,
			ReadValue,
			FindEnd,
		};
		#endregion


		public ServerRegistryScanner(string файлСНастройками)
		{
			reader = new StreamReader(файлСНастройками, Encoding.UTF7);
			position = 0;
			line = 0;
		}


		public void Dispose()
		{
			reader.Close();
		}


		public string ElementName { get { return elementName; } }
		public string ElementValue { get { return elementValue; } }
		public ElementTypes ElementType { get { return elementType; } }
		public bool ElementHasChildren { get { return elementHasChildren; } }

		private StreamReader reader;

		private uint position, line;

		#region ElementTypes
		public enum ElementTypes
		{
			Entity,
			EndEntity,
		};
		#endregion

		private ElementTypes elementType;

		private string elementName = string.Empty, elementValue = string.Empty;
		private bool elementHasChildren = true;

		public bool Read()
		{
			elementName = string.Empty;
			elementValue = string.Empty;
			elementType = ElementTypes.Entity;
			position = 0;
			elementHasChildren = false;
			bool mode = false;


			ReadState state = ReadState.FindBegin;

			int property = reader.Read();
			while (property != -1)
			{
				char ch = (char)property;
				position++;

				switch (state)
				{

				case ReadState.FindBegin:
					// Only '\r' moves the line counter and resets position; '\n' is passed over as
					// whitespace.
					if (ch == Convert.ToChar("\r"))
					{
						line++;
						position = 0;
					}
					else if (!char.IsWhiteSpace(ch))
					{
						if (ch == '<')
						{
							state = ReadState.ReadFirstSymbol;
						}
						else
						{
							throw new ParseException("Expect '<' or whitespace", line, position);
						}
					}
					break;

				// The first character after '<' always goes into the name unless it is '/', even
				// when it is '=' or '>'.
				case ReadState.ReadFirstSymbol:
					if (ch == '/')
					{
						elementType = ElementTypes.EndEntity;
						state = ReadState.ReadName;
					}
					else
					{
						elementName += ch.ToString();
						state = ReadState.ReadName;
					}
					break;

				case ReadState.ReadName:
					if (ch == '=')
					{
						if (elementType == ElementTypes.EndEntity)
						{
							throw new ParseException("Wrong symbol in name", line, position);
						}
						state = ReadState.ReadValue;
					}
					else if (ch == '/')
					{
						if (elementType == ElementTypes.EndEntity)
						{
							throw new ParseException("Wrong symbol in name", line, position);
						}
						state = ReadState.FindEnd;
					}
					else if (ch == '>')
					{
						// Both <camera> and </camera> end here, and both set ElementHasChildren.
						elementHasChildren = true;
						return true;
					}
					else
					{
						elementName += ch.ToString();
					}
					break;
				case ReadState.ReadValue:
					{
						// mode flips on each double quote, so a '/' inside quotes stays part of
						// the value. The quotes themselves are kept in elementValue.
						if (ch == '"')
						{
							mode = !mode;
						}

						if ((ch == '/') && !mode)
						{
							state = ReadState.FindEnd;
						}
						else
						{
							// Codes of 128 and above are moved up by 896 (1024 - 128), so 200
							// becomes 1096.
							if (property >= 128)
							{
								ch = (char)(1024 + (property - 128));
							}
							elementValue += ch.ToString();
						}
					}
					break;

				case ReadState.FindEnd:
					if (ch == '>')
					{
						return true;
					}
					else
					{
						throw new ParseException("Exept '>'", line, position);
					}
				}
				property = reader.Read();
			}
			// Input may end only between tags; running out inside a tag throws.
			if (state != ReadState.FindBegin)
			{
				throw new ParseException("Unexepted end of file", line, position);
			}
			return false;
		}

		public bool MoveToElement(string element)
		{
			// Searches only the direct children of the current parent. Children that do not match
			// are skipped whole, and this parent's end tag stops the search with false.
			if (!ElementHasChildren)
			{
				return false;
			}
			// Saved here because Read overwrites ElementName, and it is needed to recognise this
			// parent's end tag.
			string elementName = ElementName;
			while (Read())
			{
				if (ElementType == ElementTypes.Entity)
				{
					if (ElementName == element)
					{
						return true;
					}
					else
					{
						Skip();
					}
				}
				else if (ElementType == ElementTypes.EndEntity
					&& ElementName == elementName)
				{
					break;
				}
			}
			return false;
		}

		public bool MoveToEndElement(string element)
		{
			// Returns true at once if the current tag is already that end tag. Otherwise, nested
			// subtrees are skipped, and other end tags are passed over until one with this name
			// appears.
			if (ElementType == ElementTypes.EndEntity
				&& ElementName == element)
			{
				return true;
			}
			while (Read())
			{
				if (ElementType == ElementTypes.Entity)
				{
					Skip();
				}
				else if (ElementName == element)
				{
					return true;
				}
			}
			return false;
		}

		public void Skip()
		{
			// A leaf has nothing to skip. For a parent, nested parents are skipped recursively,
			// and the first end tag reached at this level closes it.
			if (!ElementHasChildren)
			{
				return;
			}
			while (Read())
			{
				if (ElementType == ElementTypes.Entity)
				{
					Skip();
				}
				else
				{
					break;
				}
			}
		}
	}
}
