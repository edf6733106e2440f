/*
 * Holds a terminal symbol declaration, set through the internal setter, and uses it both as the
 * source of Key and as DeclarationToken. Tokenize is overridden to do nothing instead of running
 * the base version.
 */
using System;

namespace Infragistics.SyntaxParsing.Importing
{
    public class TerminalSymbolDeclarationStatement : GrammarStatement
    {
        private TerminalSymbolDeclaration tsDeclaration;

        internal TerminalSymbolDeclarationStatement(GrammarImporter importer, string text, int charPos)
            : base(importer, text, charPos)
        {
        }

        public TerminalSymbolDeclaration TerminalSymbolDeclaration { get { return tsDeclaration; } internal set { this.tsDeclaration = value; } }

        /// <summary>
        /// Key is the declaration's Text, or empty while no declaration is set.
        /// </summary>
        internal override string Key { get { return tsDeclaration != null ? tsDeclaration.Text : String.Empty; } }

        internal override void Tokenize()
        {
            // Do nothing here...
        }

        /// <summary>
        /// Gets a <see cref="SymbolToken"/> that represents a declaration within this grammar statement.
        /// </summary>
        internal override SymbolToken DeclarationToken
        {
            get
            {
                return this.TerminalSymbolDeclaration;
            }
        }
    }
}
