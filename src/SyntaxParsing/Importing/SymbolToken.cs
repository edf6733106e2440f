/*
 * Defines tokens tied to a grammar Symbol, plus two tokens that belong to the importer rather than
 * to a statement: comment blocks and special sequences. SymbolToken picks its type from the kind
 * of symbol it holds, while the subclasses fix it. GetTokenTextInfo rebuilds a terminal's quoted
 * source form. SpecialSequence turns its raw text into a SpecialSequenceType, then replaces its
 * Text with a canonical form built from the importer's notation. Its static ToString rebuilds that
 * same form from a type.
 */
using System;


namespace Infragistics.SyntaxParsing.Importing
{
    /// <summary>
    /// 
    /// </summary>
    public class SymbolToken : StatementToken
    {
		#region Private

        /// <summary>
        /// StatementToken.PopulateSyntaxRulesCollection reads this symbol to choose between a
        /// terminal rule and a non-terminal rule.
        /// </summary>
        private Symbol symbol;
        private Int32 charPos = -1;

        #endregion Private

        internal SymbolToken(GrammarStatement statement, String value, Symbol symbol, Int32 charPos)
            : base(statement, value, charPos)
        {
            this.symbol = symbol;
            this.charPos = charPos;
        }

        /// <summary>
        /// 
        /// </summary>
        public override StatementTokenType TokenType
        {
            // Any symbol that is not a NonTerminalSymbol, including null, reports TerminalSymbol.
            get { return this.symbol is NonTerminalSymbol ? StatementTokenType.NonTerminalSymbol : StatementTokenType.TerminalSymbol; }
        }

        /// <summary>
        /// 
        /// </summary>
        public Symbol Symbol
        {
            get { return this.symbol; }
        }

		/// <summary>
		/// 
		/// </summary>
		internal override void GetTokenTextInfo(GrammarImporter importer, out String tokenText, out Int32 extraCharsBefore, out Int32 extraCharsAfter)
		{
			tokenText = base.Text;
			extraCharsBefore = extraCharsAfter = 0;

			// Terminals report their value wrapped in the notation's quote symbol, not the stored
			// token text.
			TerminalSymbol terminalSymbol = this.symbol as TerminalSymbol;
			if (terminalSymbol != null)
			{
				// Without an importer or notation, the base text is kept with zero extras.
				GrammarNotation notation = importer != null ? importer.Notation : null;
				if (notation != null)
				{
					String quoteSymbol = notation.QuoteSymbol;
					// Example: quote symbol "\"" and value abc give "\"abc\"", with 1 extra
					// character before and 1 after.
					tokenText = String.Format("{0}{1}{0}", quoteSymbol, terminalSymbol.Value);
					extraCharsBefore = quoteSymbol.Length;
					extraCharsAfter = quoteSymbol.Length;
				}
			}
			else
			{
				// Non-terminals fall back to the plain text with no extras.
				base.GetTokenTextInfo(importer, out tokenText, out extraCharsBefore, out extraCharsAfter);
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public override String ToString()
        {
            // Terminals print their value, and everything else prints the non-terminal's name.
            TerminalSymbol terminalSymbol = this.symbol as TerminalSymbol;
            NonTerminalSymbol nonTerminalSymbol = this.symbol as NonTerminalSymbol;

            return terminalSymbol == null ?
                String.Format("NonTerminalSymbol ('{0}')", nonTerminalSymbol.Name) :
                String.Format("TerminalSymbol ('{0}')", terminalSymbol.Value);
        }
    }

    /// <summary>
    /// 
    /// </summary>
    public class NonTerminalSymbolToken : SymbolToken
    {
        internal NonTerminalSymbolToken(GrammarStatement statement, String value, NonTerminalSymbol symbol, Int32 charPos)
            : base(statement, value, symbol, charPos)
        { }

        /// <summary>
        /// 
        /// </summary>
        public override StatementTokenType TokenType
        {
            // This type is fixed rather than taken from the symbol, so it holds even if the stored
            // symbol is of another kind.
            get { return StatementTokenType.NonTerminalSymbol; }
        }

        /// <summary>
        /// 
        /// </summary>
        public NonTerminalSymbol NonTerminalSymbol
        {
            // This is null if the stored symbol is not a NonTerminalSymbol.
            get { return this.Symbol as NonTerminalSymbol; }
        }
    }

    /// <summary>
    /// 
    /// </summary>
    public class TerminalSymbolToken : SymbolToken
    {
		#region Private

        /// <summary>
        /// This is true only for tokens built by StatementToken.ParseSymbolReference, which passes
        /// true.
        /// </summary>
        private Boolean fromReference = false;

        #endregion Private

        /// <summary>
        /// This overload marks the token as not coming from a reference.
        /// </summary>
        internal TerminalSymbolToken(GrammarStatement statement, String value, TerminalSymbol symbol, Int32 charPos)
            : this(statement, value, symbol, charPos, false)
        { }

        internal TerminalSymbolToken(GrammarStatement statement, String value, TerminalSymbol symbol, Int32 charPos, Boolean fromReference)
            : base(statement, value, symbol, charPos)
        {
            this.fromReference = fromReference;
        }

        /// <summary>
        /// 
        /// </summary>
        public override StatementTokenType TokenType
        {
            get { return StatementTokenType.TerminalSymbol; }
        }

        /// <summary>
        /// 
        /// </summary>
        public TerminalSymbol TerminalSymbol
        {
            get { return this.Symbol as TerminalSymbol; }
        }

        /// <summary>
        /// 
        /// </summary>
        public Boolean FromReference
        {
            get { return this.fromReference; }
        }
    }

    /// <summary>
    /// 
    /// </summary>
    public class CommentBlock : StatementToken
    {
        /// <summary>
        /// Built with the importer rather than a statement, so line lookups go through the importer
        /// field.
        /// </summary>
        internal CommentBlock(GrammarImporter importer, String text, Int32 charPos)
            : base(importer, text, charPos)
        { }

        /// <summary>
        /// 
        /// </summary>
        public override StatementTokenType TokenType
        {
            get { return StatementTokenType.CommentBlock; }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="characterPosition"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        protected override Int32 GetLineNumber(Int32 characterPosition, out Int32 column)
        {
            // Without an importer, line and column are both 0.
            column = 0;
            if (this.importer == null)
            {
                return 0;
            }

            return this.importer.GetLineNumber(characterPosition, out column);
        }
    }

    /// <summary>
    /// 
    /// </summary>
    public class SpecialSequence : StatementToken
    {
        /// <summary>
        /// This is fixed in the constructor from the raw text and never changed afterwards.
        /// </summary>
        private SpecialSequenceType type;

        internal SpecialSequence(GrammarImporter importer, String text, Int32 charPos)
            : base(importer, text, charPos)
        {
            String tokenText = text;
            // Parse reads this.importer, so the importer must already be set by the base
            // constructor before this line runs.
            this.type = SpecialSequence.Parse(this.importer, text, out tokenText);
            // Text is replaced with the canonical form on a match. An unknown sequence keeps its
            // raw text.
            this.Text = tokenText;
        }

        /// <summary>
        /// 
        /// </summary>
        public override StatementTokenType TokenType
        {
            get { return StatementTokenType.SpecialSequence; }
        }

        /// <summary>
        /// 
        /// </summary>
        public SpecialSequenceType SpecialSequenceType
        {
            get { return this.type; }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="importer"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        public static SpecialSequenceType Parse(GrammarImporter importer, String text)
        {
            // This public overload drops the canonical text and returns only the type.
            String result = null;
            return Parse(importer, text, out result);
        }

        internal static SpecialSequenceType Parse(GrammarImporter importer, String text, out String tokenText)
        {
            // The raw text is kept as the output unless an identifier matches.
            tokenText = text;

            // A null importer or empty text gives Unknown.
            if (importer == null || String.IsNullOrEmpty(text))
            {
                return SpecialSequenceType.Unknown;
            }

            GrammarNotation notation = importer.Notation;
            // Every occurrence of the delimiter is removed, not just the outer pair, before the
            // text is trimmed.
            text = text.Replace(notation.SpecialSequenceSymbol, String.Empty);
            text = text.Trim();

            // This builds a format template with the delimiter around a {0} slot. Example:
            // delimiter "?" gives "?{0}?".
            String format = String.Format("{0}{1}{2}", notation.SpecialSequenceSymbol, "{0}", notation.SpecialSequenceSymbol);

            // Matching ignores case. Example: with delimiter "?" and identifier "regex", "? REGEX
            // ?" becomes "REGEX", which matches and yields "?regex?". The rewritten text uses the
            // notation's casing.
            if (text.Equals(notation.RegexIdentifier, StringComparison.InvariantCultureIgnoreCase))
            {
                tokenText = String.Format(format, notation.RegexIdentifier);
                return SpecialSequenceType.TerminalSymbolRegex;
            }

            if (text.Equals(notation.IgnoreCaseIdentifier, StringComparison.InvariantCultureIgnoreCase))
            {
                tokenText = String.Format(format, notation.IgnoreCaseIdentifier);
                return SpecialSequenceType.TerminalSymbolLiteralIgnoreCase;
            }

            if (text.Equals(notation.StartSymbolIdentifier, StringComparison.InvariantCultureIgnoreCase))
            {
                tokenText = String.Format(format, notation.StartSymbolIdentifier);
                return SpecialSequenceType.StartSymbol;
            }

            if (text.Equals(notation.TerminalSymbolDeclarationIdentifier, StringComparison.InvariantCultureIgnoreCase))
            {
                tokenText = String.Format(format, notation.TerminalSymbolDeclarationIdentifier);
                return SpecialSequenceType.TerminalSymbolDeclaration;
            }

            if (text.Equals(notation.GrammarNameIdentifier, StringComparison.InvariantCultureIgnoreCase))
            {
                tokenText = String.Format(format, notation.GrammarNameIdentifier);
                return SpecialSequenceType.GrammarName;
            }

            // This is reached when the text matches none of the five identifiers.
            return SpecialSequenceType.Unknown;
        }

        /// <summary>
        /// Builds full representation of the special sequence constinting of the starting and ending symbols and identifier name
        /// using the syntax specified in the current grammar notation.
        /// </summary>
        /// <param name="importer">GrammarImporter being used.</param>
        /// <param name="value">SpecialSequenceType to stringify.</param>
        /// <returns>Full special sequence string.</returns>
        public static String ToString(GrammarImporter importer, SpecialSequenceType value)
        {
            // A null importer or Unknown gives an empty string.
            if (importer == null || value == SpecialSequenceType.Unknown)
            {
                return String.Empty;
            }

            String identifier = null;
            GrammarNotation notation = importer.Notation;
            switch (value)
            {
                case SpecialSequenceType.GrammarName:
                    identifier = notation.GrammarNameIdentifier;
                    break;

                case SpecialSequenceType.StartSymbol:
                    identifier = notation.StartSymbolIdentifier;
                    break;

                case SpecialSequenceType.TerminalSymbolDeclaration:
                    identifier = notation.TerminalSymbolDeclarationIdentifier;
                    break;

                case SpecialSequenceType.TerminalSymbolLiteralIgnoreCase:
                    identifier = notation.IgnoreCaseIdentifier;
                    break;

                case SpecialSequenceType.TerminalSymbolRegex:
                    identifier = notation.RegexIdentifier;
                    break;

                default:
                    return String.Empty;
            }

            // The output has the same shape that Parse gives a matching sequence, so the two
            // round-trip.
            return String.Format("{0}{1}{0}", notation.SpecialSequenceSymbol, identifier);
        }
    }
}
