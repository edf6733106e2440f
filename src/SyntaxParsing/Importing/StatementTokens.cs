/*
 * Defines the simplest StatementToken subclasses. Each passes construction to the base class and
 * reports a fixed TokenType; LiteralStringToken also keeps a separate value and WhitespaceToken
 * marks itself as whitespace. Most are tied to a GrammarStatement, while WhitespaceToken and
 * UnrecognizedContentToken are built from the GrammarImporter.
 */
namespace Infragistics.SyntaxParsing.Importing
{
    #region AssignmentToken Class

    public class AssignmentToken : StatementToken
    {
        internal AssignmentToken(GrammarStatement statement, string text, int charPos)
            : base(statement, text, charPos) { }

        public override StatementTokenType TokenType
        {
            get { return StatementTokenType.Assignment; }
        }
    }
    #endregion //AssignmentToken Class

    #region EndOfStatementToken Class

    public class EndOfStatementToken : StatementToken
    {
        internal EndOfStatementToken(GrammarStatement statement, string text, int charPos)
            : base(statement, text, charPos) { }

        public override StatementTokenType TokenType
        {
            get { return StatementTokenType.EndOfStatement; }
        }
    }
    #endregion //EndOfStatementToken Class

    #region IdentifierToken Class

    /// <summary>
    /// Internal and reporting None, so it has no StatementTokenType of its own; only a runtime type
    /// test tells it apart from UnrecognizedContentToken.
    /// </summary>
    internal class IdentifierToken : StatementToken
    {
        internal IdentifierToken(GrammarStatement statement, string text, int charPos)
            : base(statement, text, charPos) { }

        public override StatementTokenType TokenType
        {
            get { return StatementTokenType.None; }
        }
    }
    #endregion //IdentifierToken Class

    #region LiteralStringToken Class

    public class LiteralStringToken : StatementToken
    {
        /// <summary>
        /// Kept apart from the token text given to the base constructor, so the two can differ.
        /// </summary>
        private string value;

        internal LiteralStringToken(GrammarStatement statement, string text, string value, int charPos)
            : base(statement, text, charPos)
        {
            this.value = value;
        }

        public override StatementTokenType TokenType
        {
            get { return StatementTokenType.LiteralString; }
        }

        /// <summary>
        /// Only code inside this assembly can read the value.
        /// </summary>
        internal string Value
        {
            get { return this.value; }
        }
    }
    #endregion //LiteralStringToken Class

    #region WhitespaceToken Class

    public class WhitespaceToken : StatementToken
    {
        /// <summary>
        /// Built from the importer rather than a statement, through the base class's importer
        /// overload.
        /// </summary>
        internal WhitespaceToken(GrammarImporter importer, string text, int charPos)
            : base(importer, text, charPos) { }

        public override StatementTokenType TokenType
        {
            get { return StatementTokenType.Whitespace; }
        }

        /// <summary>
        /// The only class in this file that overrides IsWhitespace.
        /// </summary>
        public override bool IsWhitespace
        {
            get { return true; }
        }
    }
    #endregion //WhitespaceToken Class

    #region BlockSymbol Class

    public class BlockSymbol : StatementToken
    {
        internal BlockSymbol(GrammarStatement statement, string text, int charPos)
            : base(statement, text, charPos) { }

        public override StatementTokenType TokenType
        {
            get { return StatementTokenType.BlockSymbol; }
        }
    }
    #endregion //BlockSymbol Class

    #region UnrecognizedContentToken Class

    public class UnrecognizedContentToken : StatementToken
    {
        /// <summary>
        /// Built from the importer like WhitespaceToken, and reports None, the same value as
        /// IdentifierToken.
        /// </summary>
        internal UnrecognizedContentToken(GrammarImporter importer, string text, int charPos)
            : base(importer, text, charPos) { }

        public override StatementTokenType TokenType
        {
            get { return StatementTokenType.None; }
        }
    }
    #endregion //UnrecognizedContentToken Class
}
