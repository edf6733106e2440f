/*
 * Wraps a non-terminal symbol at the point where it is declared, reusing the symbol's name as
 * token text and reporting its own declaration token type.
 */
using System;


namespace Infragistics.SyntaxParsing.Importing
{
    public class NonTerminalSymbolDeclaration : NonTerminalSymbolToken
    {
        /// <summary>
        /// A null symbol gives null token text, so the null check stops the name lookup from
        /// throwing here.
        /// </summary>
        internal NonTerminalSymbolDeclaration(GrammarStatement statement, NonTerminalSymbol symbol, Int32 charPos)
            : base(statement, symbol != null ? symbol.Name : null, symbol, charPos)
        { }

        public override StatementTokenType TokenType
        {
            get { return StatementTokenType.NonTerminalSymbolDeclaration; }
        }
    }
}
