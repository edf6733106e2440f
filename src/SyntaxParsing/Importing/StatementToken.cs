/*
 * Defines the base token for grammar statements and the static scanner that splits statement text
 * into tokens. Scan tries whitespace, comments, special sequences, terminal literals, operators
 * and symbol references in that order, consuming matched text from the front of input and
 * advancing charPos. ParseOperator uses ParseGroup to find a balanced bracket span and may rescan
 * it straight away as an OperationGroup. PopulateSyntaxRulesCollection later walks the finished
 * token tree and adds the matching rule for each symbol or group. The IsOperator, IsOperand and
 * GetArity helpers classify token types.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;


namespace Infragistics.SyntaxParsing.Importing
{
    /// <summary>
    /// 
    /// </summary>
    public abstract class StatementToken : TokenBase
    {
        #region Private

        /// <summary>
        /// Set only by the statement constructor, and preferred by GetLineNumber over the importer
        /// field.
        /// </summary>
        private GrammarStatement statement;
        /// <summary>
        /// Set by the importer constructor. Statement-built tokens leave it null unless
        /// InitializeImporter is called.
        /// </summary>
        internal GrammarImporter importer;

        #endregion Private

        /// <summary>
        /// 
        /// </summary>
        public abstract StatementTokenType TokenType
        {
            get;
        }

        /// <summary>
        /// Used by tokens that live outside any statement, such as comments and special sequences.
        /// </summary>
        internal StatementToken(GrammarImporter importer, String text, Int32 characterPosition)
            : base(characterPosition, text)
        {
            this.InitializeImporter(importer); 
        }

        internal StatementToken(GrammarStatement statement, String text, Int32 characterPosition)
            : base(characterPosition, text)
        {
            this.statement = statement;
        }

        internal void InitializeImporter(GrammarImporter importer)
        {
            this.importer = importer;
        }

        /// <summary>
        /// Only group tokens return a list, while leaf tokens return null.
        /// </summary>
        internal virtual List<StatementToken> GetTokenList()
        {
            return null;
        }

		/// <summary>
		/// 
		/// </summary>
		internal virtual void GetTokenTextInfo(GrammarImporter importer, out String tokenText, out Int32 extraCharsBefore, out Int32 extraCharsAfter)
		{
			// Leaf tokens report their text as is, with nothing added on either side.
			tokenText = base.Text;
			extraCharsBefore = extraCharsAfter = 0;
		}

        #region Public

		/// <summary>
		/// 
		/// </summary>
		public virtual Boolean HasTokens
        {
            get { return false; }
        }

        /// <summary>
        /// Creates the collection for the symbol's NonTerminalRule, then fills it recursively from
        /// the token tree.
        /// </summary>
        internal static SyntaxRulesCollection ToSyntaxRulesCollection(GrammarImporter importer, NonTerminalSymbol nonTerminalSymbol, List<StatementToken> tokens)
        {
			NonTerminalRule nonTerminalRule = nonTerminalSymbol.NonTerminalRule;
            SyntaxRulesCollection rules = new SyntaxRulesCollection(nonTerminalRule);
            PopulateSyntaxRulesCollection(importer, rules, tokens);
            return rules;
        }

		/// <summary>
		/// Each symbol or group token adds one rule to collection in list order. Group tokens
		/// recurse into the new rule's own Rules collection.
		/// </summary>
		private static void PopulateSyntaxRulesCollection(GrammarImporter importer, SyntaxRulesCollection collection, List<StatementToken> tokens)
        {
            SyntaxRuleBase ruleBase = null;

            for (Int32 i = 0; i < tokens.Count; i++)
            {
                StatementToken token = tokens[i];

                switch (token.TokenType)
                {
                    // Each symbol token is registered with importer.AddTokenForRule, which ties
                    // the rule to its source token.
                    case StatementTokenType.TerminalSymbol:
                    case StatementTokenType.NonTerminalSymbol:
                        SymbolToken symbolToken = token as SymbolToken;
                        Symbol symbol = symbolToken.Symbol;

                        if (symbol is TerminalSymbol)
                        {
                            ruleBase = collection.AddTerminalRule(symbol as TerminalSymbol);
                        }
                        else if (symbol is NonTerminalSymbol)
                        {
                            NonTerminalRule nonTerminalRule = collection.AddNonTerminalRule(symbol as NonTerminalSymbol);
                            ruleBase = nonTerminalRule;
                        }

                        if (ruleBase != null)
                        {
							importer.AddTokenForRule(ruleBase, token);
                        }
                        break;

                    // Group tokens are not passed to AddTokenForRule here; only their nested
                    // symbol tokens are.
                    case StatementTokenType.AlternationGroup:
                        AlternationRule alternationRule = collection.AddAlternationRule();
                        ruleBase = alternationRule;

                        PopulateSyntaxRulesCollection(importer, alternationRule.Rules, token.GetTokenList());
                        break;

                    case StatementTokenType.ConcatenationGroup:
                        ConcatenationRule concatenationRule = collection.AddConcatenationRule();
                        ruleBase = concatenationRule;

                        PopulateSyntaxRulesCollection(importer, concatenationRule.Rules, token.GetTokenList());
                        break;

                    case StatementTokenType.ConjunctionGroup:
                        ConjunctionRule conjunctionRule = collection.AddConjunctionRule();
                        ruleBase = conjunctionRule;

                        PopulateSyntaxRulesCollection(importer, conjunctionRule.Rules, token.GetTokenList());
                        break;

                    case StatementTokenType.NegationGroup:
                        NegationRule negationRule = collection.AddNegationRule();
                        ruleBase = negationRule;

                        PopulateSyntaxRulesCollection(importer, negationRule.Rules, token.GetTokenList());
                        break;

                    case StatementTokenType.OptionalGroup:
                        OptionalRule optionalRule = collection.AddOptionalRule();
                        ruleBase = optionalRule;

                        PopulateSyntaxRulesCollection(importer, optionalRule.Rules, token.GetTokenList());
                        break;

                    // The repetition bounds are copied from the token, so a null Maximum is passed
                    // through as null.
                    case StatementTokenType.RepetitionGroup:
                        RepetitionGroup repetitionToken = token as RepetitionGroup;
                        RepetitionRule repetitionRule = collection.AddRepetitionRule(repetitionToken.Minimum, repetitionToken.Maximum);
                        ruleBase = repetitionRule;

                        PopulateSyntaxRulesCollection(importer, repetitionRule.Rules, token.GetTokenList());
                        // Token types without a case, including operators and plain Group, add no
                        // rule.
                        break;
                }
            }
        }

        #endregion Public

        #region Static Methods

        /// <summary>
        /// Passes a null importer to the full overload.
        /// </summary>
        internal static StatementToken Create(GrammarStatement statement, StatementTokenType tokenType, String value, Int32 charPos)
        {
            return Create(statement, null, tokenType, value, charPos);
        }

        /// <summary>
        /// Only operator, assignment, whitespace and group types are built here. Symbol tokens are
        /// built elsewhere with their Symbol.
        /// </summary>
        internal static StatementToken Create(GrammarStatement statement, GrammarImporter importer, StatementTokenType tokenType, String value, Int32 charPos)
        {
            switch (tokenType)
            {
                case StatementTokenType.AlternationOperator:
                    return new AlternationOperator(statement, value, charPos);

                case StatementTokenType.ConcatenationOperator:
                    return new ConcatenationOperator(statement, value, charPos);

                case StatementTokenType.ConjunctionOperator:
                    return new ConjunctionOperator(statement, value, charPos);

                case StatementTokenType.NegationOperator:
                    return new NegationOperator(statement, value, charPos);

				case StatementTokenType.Assignment:
					return new AssignmentToken(statement, value, charPos);

                case StatementTokenType.Whitespace:
                    // Whitespace reads statement.Importer, so statement must not be null for this
                    // type.
                    return new WhitespaceToken(statement.Importer, value, charPos);

                case StatementTokenType.SyntacticFactor:
                    return new SyntacticFactor(statement, value, charPos);

				case StatementTokenType.Group:
					return new OperationGroup(statement, value, charPos);

				case StatementTokenType.OptionalGroup:
					return new OptionalGroup(statement, value, charPos);

				case StatementTokenType.RepetitionGroup:
					return new RepetitionGroup(statement, value, charPos);

                default:
                    // Symbol, comment and special-sequence types fall here and return null.
                    return null;
            }
        }

        /// <summary>
        /// The count is returned so callers can advance and consume in one line. A count longer
        /// than text throws ArgumentOutOfRangeException from Substring.
        /// </summary>
        internal static Int32 Consume(ref String text, Int32 chars)
        {
            text = text.Substring(chars);
            return chars;
        }

        /// <summary>
        /// This returns true with one token when something matched, and input and charPos are then
        /// advanced past it. It returns false with a null token on empty input or when nothing
        /// matches.
        /// </summary>
        internal static Boolean Scan(GrammarImporter importer, NonTerminalSymbolDeclarationStatement statement, Boolean processGroups, ref String input, ref Int32 charPos, out StatementToken token)
        {
            token = null;
            if (input.Length == 0)
            {
                return false;
            }

            GrammarNotation notation = importer.Notation;
            String quote = notation.QuoteSymbol;

            // Leading whitespace is skipped first so that every parser below sees the next real
            // character, and its length is added to charPos.
            charPos += importer.HandleWhitespace(ref input, charPos, out token);

            // The order of these attempts decides which reading wins when the same text could
            // start more than one kind of token.
            token = importer.ParseComment(ref input, ref charPos);
            if (token != null)
            {
                return true;
            }

            token = importer.ParseSpecialSequence(ref input, ref charPos);
            if (token != null)
            {
                return true;
            }

            // Quoted literals are tried before operators and references, so a quoted operator
            // symbol is read as a terminal.
            token = importer.ParseTerminalSymbol(statement, importer.RegexQuotes, quote, importer.Grammar.TerminalSymbols, ref input, ref charPos);
            if (token != null)
            {
                return true;
            }

            token = ParseOperator(importer, statement, processGroups, ref input, ref charPos);
            if (token != null)
            {
                return true;
            }

            // Bare names are tried last, after all operator symbols have been ruled out.
            token = ParseSymbolReference(importer, statement, ref input, ref charPos);
            if (token != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// On a match, only terminal and non-terminal references make a token, and only then are
        /// input and charPos advanced by the matched length. Any other type leaves both unchanged
        /// and returns null.
        /// </summary>
        private static StatementToken ParseSymbolReference(GrammarImporter importer, NonTerminalSymbolDeclarationStatement statement, ref String input, ref Int32 charPos)
        {
            StatementTokenType tokenType;
            String match;
            Symbol symbol;

            tokenType = StatementTokenType.None;
            match = null;
            symbol = null;
            StatementToken token = null;
            if (importer.StartsWithSymbolReference(input, out match, out symbol, out tokenType))
            {
                switch (tokenType)
                {
                    case StatementTokenType.TerminalSymbol:
                        token = new TerminalSymbolToken(statement, match, symbol as TerminalSymbol, charPos, true);
                        break;

                    case StatementTokenType.NonTerminalSymbol:
                        token = new NonTerminalSymbolToken(statement, match, symbol as NonTerminalSymbol, charPos);
                        break;
                }

                if (token != null)
                {
                    input = input.Substring(match.Length);
                    charPos += match.Length;
                }
            }

            return token;
        }

        /// <summary>
        /// Operators are tried in the order that the Operators dictionary enumerates its keys, and
        /// the first key that starts the input wins. Group openers return a single OperationGroup
        /// covering the whole bracketed span.
        /// </summary>
        internal static StatementToken ParseOperator(GrammarImporter importer, NonTerminalSymbolDeclarationStatement statement, Boolean processGroup, ref String input, ref Int32 charPos)
        {
            GrammarNotation notation = importer.Notation;
            Dictionary<String, StatementTokenType> operators = importer.Operators;
            StatementToken token = null;
            StatementTokenType tokenType = StatementTokenType.None;
            String groupText;
            String groupClose;
            String match = null;

            // This call does not pass charPos, unlike the one in Scan.
            charPos += importer.HandleWhitespace(ref input);

			foreach (String op in operators.Keys)
			{
				// The repetition symbol is first offered to ParseRepetitionOperator. If that
				// returns null, the plain prefix test below still runs for it.
				if (op.Equals(notation.RepetitionOperatorSymbol))
				{
					token = importer.ParseRepetitionOperator(ref input, ref charPos);
					if (token != null)
					{
						return token;
					}
				}

				if (input.StartsWith(op))
				{
					tokenType = operators[op];
					switch (tokenType)
					{
						case StatementTokenType.Group:
						case StatementTokenType.OptionalGroup:
						case StatementTokenType.RepetitionGroup:
							// Each opener is paired with the closing symbol from the notation for
							// its own group kind.
							groupClose = tokenType == StatementTokenType.RepetitionGroup ? notation.RepetitionBlockClosingSymbol :
										 tokenType == StatementTokenType.OptionalGroup ? notation.OptionalBlockClosingSymbol :
										 notation.GroupingBlockClosingSymbol;

							Int32 endBlockCharPos = 0;
							// groupText holds the whole balanced span including both brackets, or
							// is empty when no matching close exists.
							groupText = ParseGroup(op, groupClose, input, out endBlockCharPos);
							if (!String.IsNullOrEmpty(groupText))
							{
								// This strips the opening and closing symbols. Example: op "(" and
								// groupText "(a | b )" give "a | b" after TrimEnd.
								match = groupText.Substring(op.Length, groupText.Length - (op.Length + groupClose.Length));
								match = match.TrimEnd();

								// Example: charPos 10 with a one-character opener puts the group
								// text at 11. For groupText "(a|b)", charPos ends at 15.
								Int32 groupCharPos = charPos + op.Length;

								token = Create(statement, tokenType, match, groupCharPos);
								// The whole span, brackets included, is removed from input even
								// though the match text was trimmed.
								input = input.Substring(groupText.Length);

								var groupToken = token as OperationGroup;
								Int32 innerCharPos = charPos + op.Length;
								// With processGroup false the group stays untokenized, with
								// Tokenized false, so a later OperationGroup.Scan can fill it.
								if (processGroup)
								{
									groupToken.Scan(importer, statement, innerCharPos, processGroup);
								}

								charPos += groupText.Length;
								return groupToken;
							}
							else
							{
								// The mismatch is logged and the loop moves on to the next
								// operator, so another key may still match this input.
								importer.LogError(charPos + endBlockCharPos, ImportErrorReason.GroupingSymbolMismatch, groupText);
								break;
							}

						// Non-group operators consume exactly their own symbol text.
						default:
							token = Create(statement, tokenType, op, charPos);
							charPos += Consume(ref input, op.Length);
							return token;
					}
				}
			}

            // Null means no operator starts the input, or only an unbalanced group was found.
            return null;
        }

        /// <summary>
        /// Grows a prefix of input one close symbol at a time until the count of open symbols in
        /// the prefix equals the count of close symbols. Example: "(a (b)) c" first takes "(a (b)",
        /// with 2 opens and 1 close, then "(a (b))", with 2 opens and 2 closes, which is returned.
        /// On failure the result is empty and charPos is the index of the last character taken in,
        /// or -1 when no close symbol occurs.
        /// </summary>
        private static String ParseGroup(String open, String close, String input, out Int32 charPos)
        {
            // if '(' we need to confirm we have matching ')' before we lose the match
            charPos = 0;
            // Escaping lets symbols with regex meaning, such as "(" or "[", be matched literally.
            Regex reOpen = new Regex(Regex.Escape(open));
            Regex reClose = new Regex(Regex.Escape(close));

            // Input not starting with the opener returns empty, with charPos 0.
            if (!input.StartsWith(open))
            {
                return String.Empty;
            }

            // Close matches are found across the whole input, so closers inside quoted text are
            // counted too.
            var closeMatch = reClose.Match(input);
            var matchString = new StringBuilder();
            Int32 matchingClosings = 0;
            Int32 currentIndex = 0;
            Boolean complete = false;
            while(closeMatch.Success)
            {
                matchingClosings++;
                // Takes text up to and including the whole close match.
                var usableString = input.Substring(currentIndex, closeMatch.Index - currentIndex + closeMatch.Length);
                currentIndex = closeMatch.Index + closeMatch.Length;
                matchString.Append(usableString);

                // Opens are recounted over the whole prefix on each pass rather than only over the
                // new piece.
                Int32 matchCount = 0;
                for (var openMatch = reOpen.Match(matchString.ToString()); openMatch.Success; openMatch = openMatch.NextMatch())
                {
                    matchCount++;
                }

                // Stops at the first close where the counts balance, so trailing text after the
                // group is left in input.
                if (matchCount == matchingClosings)
                {
                    complete = true;
                    break;
                }

                closeMatch = closeMatch.NextMatch();
            }

            // Only an incomplete match reports a non-zero offset, which ParseOperator adds to
            // charPos in its error.
            charPos = complete ? 0 : (matchString.ToString().Length - 1);
            return complete ? matchString.ToString() : String.Empty;
        }

        #endregion Static Methods

        /// <summary>
        /// Example: an alternation operator with text "|" prints as AlternationOperator ('|').
        /// </summary>
        public override String ToString()
        {
            return String.Format("{0} ('{1}')", this.TokenType, this.Text);
        }

        internal Boolean IsOperator()
        {
            return StatementToken.IsOperator(this);
        }

        /// <summary>
        /// A null token is neither an operator nor an operand.
        /// </summary>
        internal static Boolean IsOperator(StatementToken token)
        {
            return token != null && IsOperator(token.TokenType);
        }

        /// <summary>
        /// SyntacticFactor counts as an operator here, alongside the four logical operators.
        /// </summary>
        internal static Boolean IsOperator(StatementTokenType tokenType)
        {
            return tokenType == StatementTokenType.AlternationOperator ||
                   tokenType == StatementTokenType.ConcatenationOperator ||
                   tokenType == StatementTokenType.ConjunctionOperator ||
                   tokenType == StatementTokenType.NegationOperator ||
                   tokenType == StatementTokenType.SyntacticFactor;
        }

        internal Boolean IsOperand()
        {
            return StatementToken.IsOperand(this);
        }

        internal static Boolean IsOperand(StatementToken token)
        {
            return token != null && IsOperand(token.TokenType);
        }

        /// <summary>
        /// Symbols and every group kind count as operands, so a whole group stands as one value.
        /// </summary>
        internal static Boolean IsOperand(StatementTokenType tokenType)
        {
            return tokenType == StatementTokenType.AlternationGroup ||
                   tokenType == StatementTokenType.ConcatenationGroup ||
                   tokenType == StatementTokenType.ConjunctionGroup ||
                   tokenType == StatementTokenType.Group ||
                   tokenType == StatementTokenType.NegationGroup ||
                   tokenType == StatementTokenType.OptionalGroup ||
                   tokenType == StatementTokenType.RepetitionGroup ||
                   tokenType == StatementTokenType.TerminalSymbol ||
                   tokenType == StatementTokenType.NonTerminalSymbol;
        }

        /// <summary>
        /// A null token has arity None.
        /// </summary>
        internal static Int32 GetArity(StatementToken token)
        {
            return token != null ? GetArity(token.TokenType) : (int)StatementTokenArity.None;
        }

        /// <summary>
        /// Negation and syntactic factor take one operand; alternation, concatenation and
        /// conjunction take two; every other type returns None.
        /// </summary>
        internal static Int32 GetArity(StatementTokenType tokenType)
        {
            switch (tokenType)
            {
                case StatementTokenType.NegationOperator:
                case StatementTokenType.SyntacticFactor:
                    return (int)StatementTokenArity.Unary;

                case StatementTokenType.AlternationOperator:
                case StatementTokenType.ConcatenationOperator:
                case StatementTokenType.ConjunctionOperator:
                    return (int)StatementTokenArity.Binary;

                default:
                    break;
            }

            return (int)StatementTokenArity.None;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="characterPosition"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        protected override Int32 GetLineNumber(Int32 characterPosition, out Int32 column)
        {
            // The statement's importer is preferred; the importer field is used only when there is
            // no statement. With neither, line and column are 0.
            column = 0;
            GrammarImporter lineImporter = this.statement != null ? this.statement.Importer : importer;
            if (lineImporter == null)
            {
                return 0;
            }

            return lineImporter.GetLineNumber(characterPosition, out column);
        }

        /// <summary>
        /// The checks run grouping, then repetition, then optional, so if one opener is a prefix of
        /// another, the earlier one wins.
        /// </summary>
        internal static Boolean StartsWithGroupOpeningSymbol(GrammarImporter importer, String input, out String symbol)
		{
            symbol = null;
            GrammarNotation notation = importer.Notation;
			if (input.StartsWith(notation.GroupingBlockOpeningSymbol))
			{
                symbol = notation.GroupingBlockOpeningSymbol;
				return true;
			}
			else if (input.StartsWith(notation.RepetitionBlockOpeningSymbol))
			{
                symbol = notation.RepetitionBlockOpeningSymbol;
				return true;
			}
			else if (input.StartsWith(notation.OptionalBlockOpeningSymbol))
			{
                symbol = notation.OptionalBlockOpeningSymbol;
				return true;
			}

			return false;
		}

        /// <summary>
        /// Closers are checked in the same order as openers.
        /// </summary>
        internal static Boolean StartsWithGroupClosingSymbol(GrammarImporter importer, String input, out String symbol)
		{
            symbol = null;
            GrammarNotation notation = importer.Notation;
			if (input.StartsWith(notation.GroupingBlockClosingSymbol))
			{
                symbol = notation.GroupingBlockClosingSymbol;
				return true;
			}
			else if (input.StartsWith(notation.RepetitionBlockClosingSymbol))
			{
                symbol = notation.RepetitionBlockClosingSymbol;
				return true;
			}
			else if (input.StartsWith(notation.OptionalBlockClosingSymbol))
			{
                symbol = notation.OptionalBlockClosingSymbol;
				return true;
			}

			return false;
		}

		internal GrammarStatement Statement
		{
			get { return this.statement; }
        }
	}
}
