// Stand-in for the GOLD parser engine (com.calitha.goldparser), which no package registry serves:
// tokenizes with a grammar table's DFA, parses with its LALR actions and raises the parser's events.
using System;
using System.Collections.Generic;

namespace com.calitha.goldparser
{
	public class Symbol
	{
		public int Id;
		public int Kind;	// 0 nonterminal, 2 whitespace, 3 end of file, 7 error
		public Symbol(int Id, int Kind)
		{
			this.Id=Id;
			this.Kind=Kind;
		}
	}

	public class Rule
	{
		public int Id;
		public int Head;
		public int[] Rhs;
		public Rule(int Id, int Head, int[] Rhs)
		{
			this.Id=Id;
			this.Head=Head;
			this.Rhs=Rhs;
		}
	}

	public class Token
	{
		public object UserObject;
	}

	public class TerminalToken:Token
	{
		public Symbol Symbol;
		public string Text;
		public TerminalToken(Symbol Symbol, string Text)
		{
			this.Symbol=Symbol;
			this.Text=Text;
		}
	}

	public class NonterminalToken:Token
	{
		public Rule Rule;
		public Token[] Tokens;
		public NonterminalToken(Rule Rule, Token[] Tokens)
		{
			this.Rule=Rule;
			this.Tokens=Tokens;
		}
	}

	public class TokenReadEventArgs:EventArgs
	{
		public TerminalToken Token;
		public bool Continue=true;
		public TokenReadEventArgs(TerminalToken Token)
		{
			this.Token=Token;
		}
	}

	public class ReduceEventArgs:EventArgs
	{
		public NonterminalToken Token;
		public bool Continue=true;
		public ReduceEventArgs(NonterminalToken Token)
		{
			this.Token=Token;
		}
	}

	public class AcceptEventArgs:EventArgs
	{
	}

	public class TokenErrorEventArgs:EventArgs
	{
		public TerminalToken Token;
		public TokenErrorEventArgs(TerminalToken Token)
		{
			this.Token=Token;
		}
	}

	public class ParseErrorEventArgs:EventArgs
	{
		public TerminalToken UnexpectedToken;
		public ParseErrorEventArgs(TerminalToken UnexpectedToken)
		{
			this.UnexpectedToken=UnexpectedToken;
		}
	}

	public class LALRParser
	{
		public enum StoreTokensMode {Always, NoUserObject};
		public delegate void TokenReadHandler(LALRParser parser, TokenReadEventArgs args);
		public delegate void ReduceHandler(LALRParser parser, ReduceEventArgs args);
		public delegate void AcceptHandler(LALRParser parser, AcceptEventArgs args);
		public delegate void TokenErrorHandler(LALRParser parser, TokenErrorEventArgs args);
		public delegate void ParseErrorHandler(LALRParser parser, ParseErrorEventArgs args);
		public event TokenReadHandler OnTokenRead;
		public event ReduceHandler OnReduce;
		public event AcceptHandler OnAccept;
		public event TokenErrorHandler OnTokenError;
		public event ParseErrorHandler OnParseError;

		/// <summary>
		/// When true, a rule whose right-hand side is one nonterminal is not reduced: its child stands
		/// for the head.
		/// </summary>
		public bool TrimReductions;
		/// <summary>
		/// NoUserObject drops a reduction's child tokens once its handler has given it an object.
		/// </summary>
		public StoreTokensMode StoreTokens;

		// Filled by CGTReader: DFA and LALR states are the table's records as read.
		internal Symbol[] symbols;
		internal string[] charsets;
		internal Rule[] rules;
		internal object[][] dfa;
		internal object[][] lalr;
		internal int dfaInit;
		internal int lalrInit;

		/// <summary>
		/// Returns the accepted token, or null after a token or parse error or when a handler
		/// stopped the parse.
		/// </summary>
		public NonterminalToken Parse(string source)
		{
			Stack<int> states = new Stack<int>();
			Stack<Token> tokens = new Stack<Token>();
			states.Push(lalrInit);
			int position = 0;
			TerminalToken input = null;
			while (true)
			{
				while (input == null)
				{
					input = ReadToken(source, ref position);
					if (input.Symbol.Kind == 7)
					{
						OnTokenError?.Invoke(this, new TokenErrorEventArgs(input));
						return null;
					}
					if (input.Symbol.Kind == 2)
					{
						input = null;
						continue;
					}
					TokenReadEventArgs read = new TokenReadEventArgs(input);
					OnTokenRead?.Invoke(this, read);
					if (!read.Continue)
						return null;
				}
				int[] action = Action(states.Peek(), input.Symbol.Id);
				if (action == null)
				{
					OnParseError?.Invoke(this, new ParseErrorEventArgs(input));
					return null;
				}
				switch (action[0])
				{
					case 1:		// shift
						states.Push(action[1]);
						tokens.Push(input);
						input = null;
						break;
					case 2:		// reduce
						Rule rule = rules[action[1]];
						Token head;
						if (TrimReductions && rule.Rhs.Length == 1 && symbols[rule.Rhs[0]].Kind == 0)
						{
							states.Pop();
							head = tokens.Pop();
						}
						else
						{
							Token[] children = new Token[rule.Rhs.Length];
							for (int i = children.Length - 1; i >= 0; i--)
							{
								states.Pop();
								children[i] = tokens.Pop();
							}
							NonterminalToken reduced = new NonterminalToken(rule, children);
							ReduceEventArgs reduce = new ReduceEventArgs(reduced);
							OnReduce?.Invoke(this, reduce);
							if (!reduce.Continue)
								return null;
							if (StoreTokens == StoreTokensMode.NoUserObject && reduced.UserObject != null)
								reduced.Tokens = new Token[0];
							head = reduced;
						}
						states.Push(Action(states.Peek(), rule.Head)[1]);
						tokens.Push(head);
						break;
					case 4:		// accept
						OnAccept?.Invoke(this, new AcceptEventArgs());
						return (NonterminalToken)tokens.Peek();
				}
			}
		}

		/// <summary>
		/// Returns {action, target} for the symbol in an LALR state, or null when it has none.
		/// </summary>
		private int[] Action(int state, int symbol)
		{
			object[] record = lalr[state];
			for (int i = 3; i < record.Length; i += 4)
			{
				if ((int)record[i] == symbol)
					return new int[] {(int)record[i + 1], (int)record[i + 2]};
			}
			return null;
		}

		/// <summary>
		/// Reads the longest token at the position; the end-of-file token at the end of the source,
		/// and an error token holding one character when no token matches.
		/// </summary>
		private TerminalToken ReadToken(string source, ref int position)
		{
			Symbol symbol = null;
			int end = position;
			for (int i = position, state = dfaInit; state >= 0; i++)
			{
				object[] record = dfa[state];
				if ((int)record[2] == 1)
				{
					symbol = symbols[(int)record[3]];
					end = i;
				}
				state = -1;
				for (int k = 5; i < source.Length && k < record.Length; k += 3)
				{
					if (charsets[(int)record[k]].IndexOf(source[i]) >= 0)
						state = (int)record[k + 1];
				}
			}
			if (symbol == null)
			{
				int kind = position < source.Length ? 7 : 3;
				symbol = Array.Find(symbols, s => s.Kind == kind);
				end = Math.Min(position + 1, source.Length);
			}
			string text = source.Substring(position, end - position);
			position = end;
			return new TerminalToken(symbol, text);
		}
	}
}
