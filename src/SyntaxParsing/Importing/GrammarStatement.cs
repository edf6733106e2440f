using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Infragistics.SyntaxParsing.Importing
{
    /// <summary>
    /// Base class for statements in an EBNF grammar.
    /// </summary>
    public abstract class GrammarStatement
    {
        #region Private Members
        private GrammarImporter importer;
        private string text;
        /// <summary>
        /// Set directly by derived statements; non-terminal statements look up their symbol in the
        /// grammar by this key.
        /// </summary>
        internal string key;
        private int charPos = 0;
        internal List<StatementToken> _tokens = new List<StatementToken>();
        #endregion //Private Members

        #region Constructor
        /// <summary>
        /// charPos is the offset of the statement's text within the whole importer input. Token and
        /// error positions are built from it.
        /// </summary>
        internal GrammarStatement(GrammarImporter importer, string text, int charPos)
        {
            this.importer = importer;
            this.text = text;
            this.charPos = charPos;
        } 
        #endregion //Constructor

        #region Internal Properties
        internal GrammarImporter Importer { get { return this.importer; } }
        internal List<StatementToken> TokenList { get { return _tokens; } set { _tokens = value; } }
        /// <summary>
        /// Identifies the statement. It returns an empty string until a declaration has been
        /// attached.
        /// </summary>
        internal abstract string Key { get; }
        #endregion //Internal Properties

        #region Public Properties
        /// <summary>
        /// Returns the text of the grammar statement.
        /// </summary>
        public string Text { get { return this.text; } internal set { this.text = value; } }

        /// <summary>
        /// Returns the character position within the grammar input where the statement was defined.
        /// </summary>
        public int CharacterPosition { get { return charPos; } }
        #endregion //Public Properties

        #region Tokens
        /// <summary>
        /// Returns a read-only collection of all the tokens contained within this statement.
        /// </summary>
        public ReadOnlyCollection<StatementToken> Tokens { get { return _tokens.AsReadOnly(); } }

        internal virtual void Tokenize()
        {
            throw new Exception("Get rid of this");
        } 
        #endregion //Tokens

        #region ToString
        /// <summary>
        /// Returns the text of the grammar statement.
        /// </summary>
        /// <returns>The text of the grammar statement.</returns>
        public override string ToString()
        {
            return this.Text;
        } 
        #endregion //ToString

        #region StatementTokenHandler
        internal delegate void StatementTokenHandler(StatementToken token);
        #endregion //StatementTokenHandler

        #region Recurse
        /// <summary>
        /// Visits tokens depth-first in pre-order, so a group is handed to the handler before any
        /// of its children.
        /// </summary>
        internal void Recurse(StatementTokenHandler handler)
        {
            this.Recurse(this.TokenList, handler);
        }

        private void Recurse(List<StatementToken> list, StatementTokenHandler handler)
        {
            foreach (StatementToken token in list)
            {
                handler(token);

                // Recursion depth follows the nesting depth of the groups.
                if (token.HasTokens) Recurse(token.GetTokenList(), handler);
            }
        }
        #endregion //Recurse

        #region DeclarationToken
        /// <summary>
        /// Gets a <see cref="SymbolToken"/> that represents a declaration within this grammar statement.
        /// </summary>
        internal virtual SymbolToken DeclarationToken
        {
            get { return null; }
        }
        #endregion //DeclarationToken

    }
}
