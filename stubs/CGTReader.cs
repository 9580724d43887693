// Stand-in for the GOLD parser engine's table reader (com.calitha.goldparser), which no package
// registry serves: reads a compiled grammar table in the CGT 1.0 format.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace com.calitha.goldparser
{
	public class CGTReader
	{
		private List<object[]> records = new List<object[]>();

		public CGTReader(Stream stream)
		{
			BinaryReader reader = new BinaryReader(stream);
			ReadString(reader);
			// Each record starts with 'M', then its count of entries.
			while (stream.ReadByte() == 'M')
			{
				object[] entries = new object[reader.ReadUInt16()];
				for (int i = 0; i < entries.Length; i++)
				{
					switch (reader.ReadByte())
					{
						case (byte)'E':
							break;
						case (byte)'S':
							entries[i] = ReadString(reader);
							break;
						case (byte)'I':
							entries[i] = (int)reader.ReadUInt16();
							break;
						default:	// byte or boolean
							entries[i] = (int)reader.ReadByte();
							break;
					}
				}
				records.Add(entries);
			}
		}

		private static string ReadString(BinaryReader reader)
		{
			StringBuilder text = new StringBuilder();
			for (char c = (char)reader.ReadUInt16(); c != 0; c = (char)reader.ReadUInt16())
			{
				text.Append(c);
			}
			return text.ToString();
		}

		public LALRParser CreateNewParser()
		{
			LALRParser parser = new LALRParser();
			foreach (object[] e in records)
			{
				switch ((int)e[0])
				{
					case 'T':
						parser.symbols = new Symbol[(int)e[1]];
						parser.charsets = new string[(int)e[2]];
						parser.rules = new Rule[(int)e[3]];
						parser.dfa = new object[(int)e[4]][];
						parser.lalr = new object[(int)e[5]][];
						break;
					case 'I':
						parser.dfaInit = (int)e[1];
						parser.lalrInit = (int)e[2];
						break;
					case 'S':
						// Entry 2, the symbol's name, is dropped here, whereas the GOLD engine's
						// symbols keep their names.
						parser.symbols[(int)e[1]] = new Symbol((int)e[1], (int)e[3]);
						break;
					case 'C':
						parser.charsets[(int)e[1]] = (string)e[2];
						break;
					case 'R':
						int[] rhs = new int[e.Length - 4];
						for (int i = 0; i < rhs.Length; i++)
						{
							rhs[i] = (int)e[i + 4];
						}
						parser.rules[(int)e[1]] = new Rule((int)e[1], (int)e[2], rhs);
						break;
					case 'D':
						parser.dfa[(int)e[1]] = e;
						break;
					case 'L':
						parser.lalr[(int)e[1]] = e;
						break;
				}
			}
			return parser;
		}
	}
}
