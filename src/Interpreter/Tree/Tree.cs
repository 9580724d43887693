/*
 * Arithmetic expression trees that evaluate to a double through recursive Evalf calls. A Const
 * returns its stored value, a BinExpression evaluates Left and then Right and combines them by
 * OperationType, and an UnExpression passes its operand through or negates it. The base TreeNode
 * returns 0, and so does any operator value the switches do not match.
 */
using System;

namespace Interpreter.Tree{
	public class TreeNode
	{
		public virtual double Evalf()
		{
			return 0;		
		}
	}
	public class Expression:TreeNode
	{
	}

	public class Const:Expression
	{
		private Double Val;
		public Const(Double Val)
		{
			this.Val=Val;
		}
		public override double Evalf()
		{
			return Val;
		}

	}
	public enum OpType {Plus, Minus, Mult, Div};
	public class BinExpression:Expression
	{
		public Expression Left;
		public Expression Right;
		public OpType OperationType;
		public BinExpression(Expression Left, Expression Right, OpType OperationType)
		{
			this.Left=Left;
			this.Right=Right;
			this.OperationType=OperationType;
		}
		/// <summary>
		/// Children are evaluated left before right: 2*(3+4) evaluates 2, then 3+4=7, giving 14.
		/// </summary>
		public override double Evalf()
		{
			switch(this.OperationType)
			{
				case OpType.Plus:
				{
					return Left.Evalf()+Right.Evalf();
				}
				case OpType.Minus:
				{
					return Left.Evalf()-Right.Evalf();
				}
				case OpType.Mult:
				{
					return Left.Evalf()*Right.Evalf();
				}
				case OpType.Div:
				{
					// This is double division, so 1/0 gives positive infinity and 0/0 gives NaN
					// instead of throwing.
					return Left.Evalf()/Right.Evalf();
				}
				default:return 0;
			}
		}
	}
	public enum OpSign {Plus,Minus};
	public class UnExpression:Expression
	{
		public Expression Expr;
		public OpSign Sign;
		public UnExpression(Expression Expr, OpSign Sign)
		{
			this.Expr=Expr;
			this.Sign=Sign;
		}
		public override double Evalf()
		{
			switch(this.Sign)
			{
				case OpSign.Plus:
				{
					return Expr.Evalf();
				}
				case OpSign.Minus:
				{
					return -Expr.Evalf();
				}
				default:return 0;
			}

		}
	}

}
