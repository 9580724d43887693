/*
 * Tests evaluate arithmetic lines with MyParser. Most use one static parser loaded from parser.cgt
 * and evaluate its Parse result with Evalf. Others run the program's entry point with the console
 * redirected, or build parsers from a stream and from an embedded resource.
 */
using System;
using System.Globalization;
using System.IO;
using com.calitha.goldparser;
using Xunit;

namespace Interpreter.Tests
{
	public class InterpreterTests
	{
		private static MyParser parser = new MyParser("parser.cgt");

		[Fact]
		public void ShellPrintsEachResultUntilTheEmptyLine()
		{
			StringWriter output = new StringWriter();
			// The empty line ends the session, so the final "5" is never evaluated. The expected
			// output has one prompt per line read, with the error text for "2+".
			Console.SetIn(new StringReader("2+3*4\n2+\n\n5\n"));
			Console.SetOut(output);
			typeof(MyParser).Assembly.EntryPoint.Invoke(null, new object[] {new string[0]});
			Assert.Equal(">14\n>Произошла ошибка компиляции\n>",
				output.ToString().Replace("\r", ""));
		}

		/// <summary>
		/// 8-3-2 giving 3 and 8/4/2 giving 1 show that both operators group from the left.
		/// </summary>
		[Theory]
		[InlineData("2+3*4", 14)]
		[InlineData("(2+3)*4", 20)]
		[InlineData("8-3-2", 3)]
		[InlineData("8/4/2", 1)]
		[InlineData("2*-3", -6)]
		[InlineData(" 1.5 +\t2 ", 3.5)]
		[InlineData("1/0", double.PositiveInfinity)]
		[InlineData("0x1F+1", 32)]
		public void EvaluatesByTheGrammarsRules(string source, double value)
		{
			Assert.Equal(value, parser.Parse(source).Evalf());
		}

		[Fact]
		public void ReadsTheDecimalPointUnderACommaCulture()
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			// This culture's decimal separator is a comma, yet "1.5" must still read as one and a
			// half.
			CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
			try
			{
				Assert.Equal(3.5, parser.Parse("1.5+2").Evalf());
			}
			finally
			{
				// Restoring the culture in finally keeps the change from reaching other tests even
				// when the assertion fails.
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Theory]
		[InlineData("2 $ 3")]
		[InlineData("2+")]
		public void LineThatDoesNotParseGivesNoTree(string source)
		{
			Assert.Null(parser.Parse(source));
		}

		[Fact]
		public void ParserMadeFromAStream()
		{
			using (FileStream stream = File.OpenRead("parser.cgt"))
			{
				Assert.Equal(3.5, new MyParser(stream).Parse("7/2").Evalf());
			}
		}

		[Fact]
		public void ParserMadeFromTheEmbeddedTable()
		{
			Assert.Equal(3, new MyParser("Interpreter.Grammar", "parser").Parse("1+2").Evalf());
		}
	}
}
