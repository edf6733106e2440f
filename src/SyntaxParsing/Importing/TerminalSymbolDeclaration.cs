/*
 * Wraps a terminal symbol at the point where it is declared, reporting its own declaration type
 * instead of TerminalSymbol.
 */
using System;


namespace Infragistics.SyntaxParsing.Importing
{
    public class TerminalSymbolDeclaration : TerminalSymbolToken
    {
        /// <summary>
        /// The text and symbol parameters come in the reverse order to the base constructor.
        /// </summary>
        internal TerminalSymbolDeclaration(GrammarStatement statement, TerminalSymbol symbol, String text, Int32 charPos)
            : base(statement, text, symbol, charPos)
        { }

		/// <summary>
		/// 
		/// </summary>
		public override StatementTokenType TokenType
        {
            get { return StatementTokenType.TerminalSymbolDeclaration; }
        }
    }
}
