using System;
using com.calitha.goldparser;
using Interpreter.Tree;

namespace Interpreter
{
	class InterpreterShell
	{
		[STAThread]
		static void Main(string[] args)
		{
			// ReadLine returns null at end of input; that or an empty line ends the session.
			MyParser p = new MyParser("parser.cgt");
			string s = "";
			TreeNode tr = null;
			do
			{
				Console.Write(">");
				s = Console.ReadLine();
				if (s == null || s == "")
					break;
				tr = p.Parse(s);
				if (tr != null)
					Console.WriteLine(tr.Evalf());
				else
					Console.WriteLine("Произошла ошибка компиляции");
			}while(s != "");
		}
	}
}
