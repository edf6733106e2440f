/*
 * Holds the text between a pair of brackets in a rule body and turns it into a list of child
 * tokens. Scan passes the group's text and its tokens list by reference to
 * NonTerminalSymbolDeclarationStatement.ScanHelper, then recurses into every child OperationGroup,
 * so nested brackets are tokenized depth first. Transform drops a redundant outer group whose only
 * child is a typed group. CreateGroup builds the empty typed group for an operator token type, or
 * a RepetitionGroup around the first operand when a syntactic factor is applied. GetTokenList
 * exposes the same list that StatementToken.PopulateSyntaxRulesCollection walks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;


namespace Infragistics.SyntaxParsing.Importing
{
	/// <summary>
	/// 
	/// </summary>
	public class OperationGroup : StatementToken
	{
		#region Constants

        private const String patternFormat = "{0}(.*?){1}";

		#endregion Constants

		#region Member Variables

		/// <summary>
		/// Set only once Scan has produced at least one token, so an empty result is rescanned on
		/// the next call.
		/// </summary>
		private Boolean tokenized = false;
		/// <summary>
		/// Shared by reference with ScanHelper, and by CreateGroup, which may give a new
		/// RepetitionGroup the very same list instance.
		/// </summary>
		private List<StatementToken> tokens = new List<StatementToken>();
        /// <summary>
        /// Kept as a field here so that Transform can copy the outer group's position onto the
        /// inner group it returns.
        /// </summary>
        private Int32 charPos = -1;

		#endregion Member Variables

		internal OperationGroup(GrammarStatement statement, String value, Int32 charPos)
            : base(statement, value, charPos)
        {
            this.charPos = charPos;
        }

		/// <summary>
		/// OptionalGroup and RepetitionGroup also return true.
		/// </summary>
		internal virtual Boolean ShouldValidate
		{
			get { return true; }
		}

		/// <summary>
		/// OptionalGroup and RepetitionGroup return false.
		/// </summary>
		internal virtual Boolean CanTransform
		{
			get { return true; }
		}

		internal Boolean Tokenized
		{
			get { return this.tokenized; }
			set { this.tokenized = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        public override StatementTokenType TokenType
        {
            get { return StatementTokenType.Group; }
        }

        /// <summary>
        /// 
        /// </summary>
        public override Boolean HasTokens
        {
            // The null check matters because CreateGroup can assign another group's list to this
            // field.
            get { return this.tokens != null && this.tokens.Count > 0; }
        }

        /// <summary>
        /// 
        /// </summary>
        public ReadOnlyCollection<StatementToken> Tokens
        {
            // Callers get a read-only view, while internal code still edits the list through
            // GetTokenList.
            get { return this.tokens.AsReadOnly(); }
        }

        /// <summary>
        /// initialCharPos is the offset of the group's inner text, and it is passed unchanged to
        /// every nested child.
        /// </summary>
        internal void Scan(GrammarImporter importer, NonTerminalSymbolDeclarationStatement statement, Int32 initialCharPos, Boolean processGroups)
        {
            // A group tokenized on an earlier call keeps its list, and the loop below still walks
            // its children.
            if (!this.Tokenized)
            {
                GrammarNotation notation = importer.Notation;
                String content = this.Text;

                // notation.EndOfStatementSymbol is passed as the end marker for the group's own
                // text.
                NonTerminalSymbolDeclarationStatement.ScanHelper(statement, initialCharPos, content, importer, notation.EndOfStatementSymbol, processGroups, ref this.tokens);
            }

            // An empty group stops here, before Tokenized is set and before any recursion.
            if (this.tokens == null || this.tokens.Count == 0)
            { 
                return; 
            }

            this.Tokenized = true;
            // Children are always scanned with processGroups true, whatever this call received, so
            // every depth of nesting is processed.
            foreach (StatementToken token in this.tokens)
            {
                OperationGroup child = token as OperationGroup;
                if (child != null)
                {
                    child.Scan(importer, statement, initialCharPos, true);
                }
			}
		}

        /// <summary>
        /// For example, a group holding a single AlternationGroup returns that AlternationGroup. A
        /// group holding two tokens, or a single plain Group, is returned unchanged.
        /// </summary>
        internal static OperationGroup Transform(OperationGroup group)
        {
            // if there's only one thing in the tokenList and it is an operation group
            // just return it as we don't need an extra group
            if (group.TokenType != StatementTokenType.Group || group.tokens == null || group.tokens.Count != 1)
            {
                return group;
            }

            OperationGroup innerGroup = group.tokens[0] as OperationGroup;
            // A plain Group child is not unwrapped, so nested plain parentheses stay as they are.
            if (innerGroup == null || innerGroup.TokenType == StatementTokenType.Group)
            {
                return group;
            }

            // The inner group takes over the outer group's position, so its reported location
            // starts at the outer bracket content.
            innerGroup.charPos = group.charPos;
            return innerGroup;
        }

        /// <summary>
        /// replacement is the operand list for a syntactic factor, and it is changed only in the
        /// RepetitionGroup and OptionalGroup branches. info is read as a nullable int factor;
        /// anything that is not a boxed int counts as no factor.
        /// </summary>
        internal static OperationGroup CreateGroup(List<StatementToken> replacement, NonTerminalSymbolDeclarationStatement statement, StatementTokenType tokenType, Object info)
        {
            // Every group built here gets position 0 and null text.
            Int32 charPos = 0;

            switch(tokenType)
            {
                case StatementTokenType.AlternationOperator:
                    return new AlternationGroup(statement, null, charPos);

                case StatementTokenType.ConcatenationOperator:
                    return new ConcatenationGroup(statement, null, charPos);

                case StatementTokenType.ConjunctionOperator:
                    return new ConjunctionGroup(statement, null, charPos);

                case StatementTokenType.NegationOperator:
                    return new NegationGroup(statement, null, charPos);

                case StatementTokenType.SyntacticFactor:
					// An empty replacement list falls through to the null return at the end.
					StatementToken toRepeat = replacement.Count > 0 ? replacement[0] : null;
                    if (toRepeat != null)
                    {
                        Int32? factor = info as Int32?;

                        Int32 min = 0;
                        Int32? max = 0;

                        var repeat = toRepeat.TokenType;
                        OperationGroup op = null;
                        RepetitionGroup repGroup = null;
                        switch (repeat)
                        {
                            // Example: a symbol or plain group with factor 3 gets min 3 and max 3,
                            // while with no factor it gets min 1 and max null. The operand stays
                            // in replacement, and the returned group is empty.
                            case StatementTokenType.TerminalSymbol:
                            case StatementTokenType.NonTerminalSymbol:
                            case StatementTokenType.Group:
                            case StatementTokenType.AlternationGroup:
                            case StatementTokenType.ConcatenationGroup:
                            case StatementTokenType.ConjunctionGroup:
                            case StatementTokenType.NegationGroup:
                                min = factor.HasValue ? factor.Value : 1;
                                max = !factor.HasValue ? (Int32?)null : factor.Value;
                                repGroup = new RepetitionGroup(statement, null, charPos);
                                repGroup.SetMinMax(min, max);
                                return repGroup;

                            // Example: factor 2 applied to a repetition group gives min 2 and max
                            // null. The new group takes over the old group's children, and the old
                            // group is removed from replacement.
                            case StatementTokenType.RepetitionGroup:
                                min = factor.HasValue ? factor.Value : 1;
                                max = null;
                                op = toRepeat as RepetitionGroup;
                                break;

                            // Example: factor 4 applied to an optional group gives min 0 and max
                            // 4, or max 1 when there is no factor.
                            case StatementTokenType.OptionalGroup:
                                min = 0;
                                max = factor.HasValue ? factor.Value : 1;
                                op = toRepeat as OptionalGroup;
                                break;

                            // Any other operand type, such as an operator or a
                            // RepetitionGroup-free special token, yields no group.
                            default:
                                return null;
                        }
                        if (op != null)
                        {
                            repGroup = new RepetitionGroup(statement, null, charPos);
                            repGroup.SetMinMax(min, max);
                            // This assigns the same list instance, not a copy, so both groups
                            // share one child list.
                            repGroup.tokens = op.tokens;
                            // The operand is removed from the list because its children now live
                            // inside the new repetition group.
                            replacement.RemoveAt(0);
                            return repGroup;
                        }
                    }
                    break;

                default:
                    break;
            }

            // Plain operator types are handled above, so null here means a factor with no usable
            // operand, or a token type with no group form.
            return null;
        }
		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		internal override List<StatementToken> GetTokenList()
		{
			// This returns the live list, not a copy, so edits by callers change this group.
			return this.tokens;
		}

        /// <summary>
        /// Both outputs stay null when the group, and every group nested in it, contains no symbol
        /// token.
        /// </summary>
        private void GetSymbols(out SymbolToken first, out SymbolToken last)
        {
            first = last = null;
            GetSymbols(this.tokens, ref first, ref last);
        }

        /// <summary>
        /// Walks depth first in list order: first keeps the earliest symbol found, and last is
        /// overwritten by each later one.
        /// </summary>
        private static void GetSymbols(List<StatementToken> tokens, ref SymbolToken first, ref SymbolToken last)
        {
            foreach (StatementToken token in tokens)
            {
                SymbolToken symbolToken = token as SymbolToken;
                if (symbolToken != null)
                {
                    if (first == null)
                    {
                        first = symbolToken;
                    }
                    last = symbolToken;
                }
                // Recursion reaches any token that reports HasTokens, which includes nested groups
                // but also symbols, if they ever override it.
                if (token.HasTokens)
                {
                    GetSymbols(token.GetTokenList(), ref first, ref last);
                }
            }
        }
	}
}
