/*
 * Pull reader for a tag-based settings file read as UTF-7 text: each Read consumes one tag and
 * exposes its name, value, kind and whether it opens a block with children. Three tag forms are
 * recognised: <name=value/> with no children, <name> opening a block and </name> closing it.
 * MoveToElement, MoveToEndElement and Skip are built on Read and act on the current element's
 * properties, so they depend on where the last Read left the scanner. ParseException carries the
 * line and column counted while scanning.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;
using System.Management.Instrumentation;


namespace commonUtils
{
	public class ServerRegistryScanner : IDisposable
	{
		/// <summary>
		/// Element and EndElement are aliases holding the same values as Entity and EndEntity.
		/// </summary>
		public enum ElementTypes
		{
			Entity,
			EndEntity,
			Element = Entity,
			EndElement = EndEntity,
		}

		private enum ReadState
		{
			FindBegin,
			ReadFirstSymbol,
			ReadName,
			ReadValue,
			FindEnd
		}

		private StreamReader reader;
		/// <summary>
		/// Column within the current line, reset at each Read and at each carriage return met
		/// between tags.
		/// </summary>
		private uint position;
		private uint line;
		/// <summary>
		/// Characters consumed since construction; it is never reset.
		/// </summary>
		private long absolutePosition;
		private ElementTypes elementType;

		public long Position
		{
			get
			{
				return this.absolutePosition;
			}
		}
		private string elementName = string.Empty;
		private string elementValue = string.Empty;
		private bool elementHasChildren = true;

		public ServerRegistryScanner(StreamReader reader)
		{
			// Readers whose current encoding is not UTF-7 are refused; the path overload below
			// opens the file with UTF-7 so it passes this check.
			if (reader.CurrentEncoding != Encoding.UTF7)
				throw new Exception("reader.CurrentEncoding is not UTF7");

			this.reader = reader;
			this.position = 0;
			this.line = 0;
			this.absolutePosition = 0;
		}

		public ServerRegistryScanner(string файлСНастройками)
			: this(new StreamReader(файлСНастройками, Encoding.UTF7))
		{
		}

		public void Dispose()
		{
			reader.Close();
		}

		public string ElementName
		{
			get
			{
				return this.elementName;
			}
		}

		public string ElementValue
		{
			get
			{
				return this.elementValue;
			}
		}

		public ElementTypes ElementType
		{
			get
			{
				return elementType;
			}
		}

		public bool ElementHasChildren
		{
			get
			{
				return elementHasChildren;
			}
		}

		/// <summary>
		/// Возвращает true, если элемент прочитан, и false, если элементов больше не осталось
		/// </summary>
		public bool Read()
		{
			// All element state is cleared first, so after a false return the properties hold
			// empty values.
			elementName = string.Empty;
			elementValue = string.Empty;
			elementType = ElementTypes.Entity;
			position = 0;
			elementHasChildren = false;

			bool quotesRead = false;
			ReadState state = ReadState.FindBegin;

			int t = reader.Read();
			while (t != -1)
			{
				var symbol = (char)t;
				position++;
				absolutePosition++;

				switch (state)
				{
					case ReadState.FindBegin:
{
						if (symbol == '\r')
						{
							line++;
							position = 0;
						}
						else if (!char.IsWhiteSpace(symbol) && symbol != '\0')
						{
							// Between tags only whitespace and NUL are allowed; line numbers are
							// counted only here, on carriage returns.
							if (symbol == '<')
								state = ReadState.ReadFirstSymbol;
							else
								throw new ParseException("Expect '<' or whitespace", line, position);
						}
						break;
					}
					case ReadState.ReadFirstSymbol:
						{
							if (symbol == '/')
							{
								elementType = ElementTypes.EndEntity;
								state = ReadState.ReadName;
							}
							else
							{
								elementName += symbol;
								state = ReadState.ReadName;
							}
							break;
						}
					case ReadState.ReadName:
						{
							if (symbol == '=')
							{
								if (elementType == ElementTypes.EndEntity)
									throw new ParseException("Wrong symbol in name", line, position);

								state = ReadState.ReadValue;
							}
							else if (symbol == '/')
							{
								if (elementType == ElementTypes.EndEntity)
									throw new ParseException("Wrong symbol in name", line, position);

								state = ReadState.FindEnd;
							}
							else if (symbol == '>')
							{
								// Both <name> and </name> end here, so both report
								// ElementHasChildren as true.
								elementHasChildren = true;

								return true;
							}
							else
							{
								elementName += symbol;
							}

							break;
						}
					case ReadState.ReadValue:
						{
							if (symbol == '"')
							{
								// Quote characters are kept in the value and only toggle whether
								// '/' ends it, so <a="x/y"/> gives the value "x/y" including its
								// quotes.
								quotesRead = !quotesRead;
							}

							if (symbol == '/' && !quotesRead)
							{
								state = ReadState.FindEnd;
							}
							else
							{
								// перекодировка русских букв
								if (t >= 128)
									symbol = (char)(1024 + (t - 128));

								elementValue += symbol;
							}



							break;
						}
					case ReadState.FindEnd:
						{
							if (symbol == '>')
							{
								return true;
							}

							throw new ParseException("Except '>'", line, position);
						}
				}

				t = reader.Read();
			}

			// End of input is accepted only between tags; inside a tag it throws.
			if (state != ReadState.FindBegin)
				throw new ParseException("Unexepted end of file", line, position);

			return false;
		}

		/// <summary>
		/// Возвращает true, если элемент найден
		/// </summary>
		public bool MoveToElement(string element)
		{
			// Searches only the direct children of the current opening tag: other child blocks are
			// skipped whole, and the search gives up at the closing tag with the current name,
			// leaving the scanner after it.
			if (!ElementHasChildren)
				return false;

			string currentElement = ElementName;
			while (Read())
			{
				if (ElementType != ElementTypes.Entity)
				{
					if (ElementType == ElementTypes.EndEntity && ElementName == currentElement)
						break;
				}
				else
				{
					if (ElementName == element)
						return true;

					Skip();
				}
			}
			return false;
		}

		/// <summary>
		/// Возвращает true, если элемент найден
		/// </summary>
		public bool MoveToEndElement(string element)
		{
			// Standing on the wanted closing tag already counts as found; otherwise blocks opened
			// on the way are skipped whole, so their inner closing tags are not matched.
			if (ElementType == ElementTypes.EndEntity && ElementName == element)
				return true;

			while (Read())
			{
				if (ElementType != ElementTypes.Entity)
				{
					if (ElementName == element)
						return true;
				}
				else
				{
					Skip();
				}
			}
			return false;
		}

		/// <summary>
		/// Пропускает до закрывающего тега
		/// </summary>
		public void Skip()
		{
			// Consumes the rest of the current block, recursing into nested blocks, and stops
			// after the first closing tag at this level; value-only tags have nothing to skip.
			if (!ElementHasChildren)
				return;

			while (Read())
			{
				if (ElementType != ElementTypes.Entity)
				{
					break;
				}
				else
				{
					Skip();
				}
			}
		}
	}

	/// <summary>
	/// Raised by the scanner with the line and column where parsing failed.
	/// </summary>
	public class ParseException : Exception
	{
		private uint line;
		private uint position;

		public uint Line
		{
			get
			{
				return line;
			}
		}

		public uint Position
		{
			get
			{
				return position;
			}
		}

		public ParseException(string message, uint line, uint position)
			: base(message)
		{
			this.line = line;
			this.position = position;
		}
	}
}
