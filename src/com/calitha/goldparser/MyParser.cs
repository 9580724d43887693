/*
 * Wraps an LALR parser built from a compiled grammar table, read from a file, an embedded resource
 * or a stream, and turns each parse into an expression tree. As terminals are read, TokenReadEvent
 * attaches a Const to number tokens. On each reduction, ReduceEvent either builds a BinExpression
 * or UnExpression from the children's attached objects or passes a single child's object upward.
 * Parse returns the object attached to the accepted root, or null when the parse fails, and any
 * exception during building halts the parse.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using com.calitha.goldparser;
using com.calitha.commons;
using Interpreter.Tree;

namespace com.calitha.goldparser
{
	public class MyParser
	{
		private LALRParser parser;

		public MyParser(string filename)
		{                        
			// The file is opened read-only with shared read and is closed right after Init, so the
			// parser is built entirely inside Init.
			FileStream  gt = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
			Init(gt);
			gt.Close();			
		}

		public MyParser(string baseName, string resourceName)
		{
			Byte[] buffer = ResourceUtil.GetByteArrayResource(
				Assembly.GetExecutingAssembly(), baseName, resourceName);

			MemoryStream stream = new MemoryStream(buffer);
			Init(stream);
			stream.Close();
		}

		/// <summary>
		/// The caller's stream is left open here.
		/// </summary>
		public MyParser(Stream stream)
		{
			Init(stream);
		}

		private void Init(Stream stream)
		{
			CGTReader reader = new CGTReader(stream);
			parser = reader.CreateNewParser();
			// This keeps single-child rules such as <Expression> ::= <Term> reaching ReduceEvent,
			// whose pass-through cases copy the child's object upward.
			parser.TrimReductions = false;
			
			// Add Event Handlers
			parser.StoreTokens = LALRParser.StoreTokensMode.NoUserObject;
			parser.OnReduce += new LALRParser.ReduceHandler(ReduceEvent);
			parser.OnTokenRead += new LALRParser.TokenReadHandler(TokenReadEvent);
			parser.OnAccept += new LALRParser.AcceptHandler(AcceptEvent);
			
			parser.OnTokenError += new LALRParser.TokenErrorHandler(TokenErrorEvent);
			parser.OnParseError += new LALRParser.ParseErrorHandler(ParseErrorEvent);
		}
		

		public TreeNode Parse(string source)
		{
			
			// The result is null unless the input is accepted; the root's UserObject was set by
			// the final reduction.
			NonterminalToken token = parser.Parse(source);
			if(token!=null)
			{
				return (TreeNode)token.UserObject; 
			}
			return null;
			
		}

		private void TokenReadEvent(LALRParser parser, TokenReadEventArgs args)
		{
			try
			{
				args.Token.UserObject = this.CreateObject(args.Token);
			}
			catch(Exception)
			{
				// A literal that fails to convert throws; clearing Continue halts the parse
				// instead of letting the exception escape.
				args.Continue=false;
			}
		}

		private object CreateObject(TerminalToken token)
		{
			switch (token.Symbol.Id)
			{
				case 0 :
					return null;
				case 1 :
					return null;
				case 2 :
					return null;
				case 3 :
					return null;
				case 4 :
					return null;
				case 5 :
					return null;
				case 6 :
					return null;
				case 7 :
					return null;
				case 8 :
					return null;
				case 9 :                // Number
					// InvariantCulture makes '.' the decimal separator whatever the system locale,
					// so "2.5" always reads as 2.5.
					return new Const(Convert.ToDouble(token.Text, CultureInfo.InvariantCulture));
				case 10 :               // Hex
					// The text is parsed as a base-16 integer and then widened to double, so "1F"
					// gives 31.
					return new Const(Convert.ToInt64(token.Text, 16));
				case 11 :
					return null;
				case 12 :
					return null;
				case 13 :
					return null;
				case 14 :
					return null;
					
				default :
					// Any id outside 0 to 14 throws, which TokenReadEvent turns into a halted
					// parse.
					throw new SymbolException("Unknown symbol");
			}
		}		
		
		private void ReduceEvent(LALRParser parser, ReduceEventArgs args)
		{
			try
			{
				// This calls the static NonterminalToken overload, picked by the argument type.
				args.Token.UserObject = CreateObject(args.Token);
			}
			catch(Exception)
			{
				args.Continue=false;
			}
		}
		
		public static object CreateObject(NonterminalToken token)
		{
			switch (token.Rule.Id)
			{
				// Because the rules are left-recursive, operators group to the left: 8-3-2 reduces
				// 8-3 first, giving (8-3)-2 = 3.
				case 0 :    // <Expression> ::= <Expression> '+' <Term>
					return new BinExpression((Expression)token.Tokens[0].UserObject,(Expression)token.Tokens[2].UserObject,OpType.Plus);
				case 1 :    // <Expression> ::= <Expression> '-' <Term>
					return new BinExpression((Expression)token.Tokens[0].UserObject,(Expression)token.Tokens[2].UserObject,OpType.Minus);
				case 2 :    // <Expression> ::= <Term>
					return token.Tokens[0].UserObject;
				case 3 :    // <Term> ::= <Term> '*' <Unary>
					return new BinExpression((Expression)token.Tokens[0].UserObject,(Expression)token.Tokens[2].UserObject,OpType.Mult);
				case 4 :    // <Term> ::= <Term> '/' <Unary>
					return new BinExpression((Expression)token.Tokens[0].UserObject,(Expression)token.Tokens[2].UserObject,OpType.Div);
				case 5 :    // <Term> ::= <Unary>
					return token.Tokens[0].UserObject;
				case 6 :    // <Unary> ::= '-' <Element>
					// The operand is at index 1, just after the '-' token.
					return new UnExpression((Expression)token.Tokens[1].UserObject,OpSign.Minus);
				case 7 :    // <Unary> ::= <Element>
					return token.Tokens[0].UserObject;
				case 8 :
					return token.Tokens[0].UserObject;
				case 9 :
					return token.Tokens[0].UserObject;
				case 10 :   // <Element> ::= '(' <Expression> ')'
					// Parentheses create no node of their own; the inner expression's object sits
					// at index 1, after '('.
					return token.Tokens[1].UserObject;
					
				default :
					throw new RuleException("Unknown rule");
			}
		}
		
		
		private void AcceptEvent(LALRParser parser, AcceptEventArgs args)
		{
		}
		
		private void TokenErrorEvent(LALRParser parser, TokenErrorEventArgs args)
		{
			string msg;
			msg = "Token error with input: '" + args.Token.ToString() + "'";
		}

		private void ParseErrorEvent(LALRParser parser, ParseErrorEventArgs args)
		{
			string msg;
			msg = "Parse error caused by token: '" +
				args.UnexpectedToken.ToString() + "'";
		}
	}
	
	public class SymbolException : ApplicationException
	{
		public SymbolException(string message) : base(message)
		{
		}
	}
	public class RuleException : ApplicationException
	{
		public RuleException(string message) : base(message)
		{
		}
	}
}
