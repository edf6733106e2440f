using System;
using System.Collections.Generic;
using System.Text;
using Infragistics.Shared;

namespace Infragistics.SyntaxParsing.Importing
{
    /// <summary>
    /// Definition of a grammar notation.
    /// </summary>
    public class GrammarNotation
    {
        /// <summary>
        /// Quote symbol default.
        /// Double-quote [ " ].
        /// </summary>
        public const string DefaultQuoteSymbol = "\"";

        /// <summary>
        /// Assignment symbol default.
        /// Equal sign [ = ].
        /// </summary>
        public const string DefaultAssignmentSymbol = "=";

        /// <summary>
        /// End of statement symbol default.
        /// Semicolon [ ; ].
        /// </summary>
        public const string DefaultEndOfStatementSymbol = ";";

        /// <summary>
        /// Alternation Operator symbol default.
        /// Vertical bar [ | ].
        /// </summary>
        public const string DefaultAlternationOperatorSymbol = "|";

        /// <summary>
        /// Concatenation Operator symbol default.
        /// Comma [ , ].
        /// </summary>
        public const string DefaultConcatenationOperatorSymbol = ",";

        /// <summary>
        /// Conjunction Operator symbol default.
        /// Ampersand [ & ].
        /// </summary>
        public const string DefaultConjunctionOperatorSymbol = "&";

        /// <summary>
        /// Negation Operator symbol default.
        /// Minus sign [ - ].
        /// </summary>
        public const string DefaultNegationOperatorSymbol = "-";

        /// <summary>
        /// Repetition Operator symbol default.
        /// Asterisk [ * ].
        /// </summary>
        public const string DefaultRepetitionOperatorSymbol = "*";

        /// <summary>
        /// Repetition construct opening symbol default.
        /// Opening brace [ { ].
        /// </summary>
        public const string DefaultRepetitionBlockOpeningSymbol = "{";

        /// <summary>
        /// Repetition construct closing symbol default.
        /// Closing brace [ } ].
        /// </summary>
        public const string DefaultRepetitionBlockClosingSymbol = "}";

        /// <summary>
        /// Optional construct opening symbol default.
        /// Opening bracket [ [ ].
        /// </summary>
        public const string DefaultOptionalBlockOpeningSymbol = "[";

        /// <summary>
        /// Optional construct closing symbol default.
        /// Closing bracket [ ] ].
        /// </summary>
        public const string DefaultOptionalBlockClosingSymbol = "]";

        /// <summary>
        /// Grouping expression opening symbol default.
        /// Opening parenthesis [ ( ].
        /// </summary>
        public const string DefaultGroupingBlockOpeningSymbol = "(";

        /// <summary>
        /// Grouping expression closing symbol default.
        /// Closing parenthesis [ ) ].
        /// </summary>
        public const string DefaultGroupingBlockClosingSymbol = ")";

        /// <summary>
        /// Comment construct opening symbol default.
        /// "Open-comment" [ (* ].
        /// </summary>
        public const string DefaultCommentBlockOpeningSymbol = "(*";

        /// <summary>
        /// Comment construct closing symbol default.
        /// "Close-comment" [ *) ].
        /// </summary>
        public const string DefaultCommentBlockClosingSymbol = "*)";

        /// <summary>
        /// Special Sequence symbol default.
        /// Question mark [ ? ].
        /// </summary>
        public const string DefaultSpecialSequenceSymbol = "?";

        /// <summary>
        /// Regex construct identifier default.
        /// REGEX
        /// </summary>
        public const string DefaultRegexIdentifier = "REGEX";

        /// <summary>
        /// Start symbol declaration identifier default.
        /// START
        /// </summary>
        public const string DefaultStartSymbolIdentifier = "START";

        /// <summary>
        /// "Ignore case" identifier default.
        /// IGNORE_CASE
        /// NOTE: Only applicable to terminal symbol declarations.
        /// </summary>
        public const string DefaultIgnoreCaseIdentifier = "IGNORE_CASE";

        /// <summary>
        /// Terminal symbol declaration identifier default.
        /// TERMINAL_SYMBOL
        /// </summary>
        public const string DefaultTerminalSymbolDeclarationIdentifier = "TERMINAL_SYMBOL";

        /// <summary>
        /// Grammar Name declaration identifier default.
        /// GRAMMAR_NAME
        /// </summary>
        public const string DefaultGrammarNameIdentifier = "GRAMMAR_NAME";

        /// <summary>
        /// Quote symbol.
        /// Double-quote by default—[ " ].
        /// </summary>
        public virtual string QuoteSymbol { get { return DefaultQuoteSymbol; } }

        /// <summary>
        /// Assignment symbol.
        /// Equal sign by default—[ = ].
        /// </summary>
        public virtual string AssignmentSymbol { get { return DefaultAssignmentSymbol; } }

        /// <summary>
        /// End of statement symbol.
        /// Semicolon by default—[ ; ].
        /// </summary>
        public virtual string EndOfStatementSymbol { get { return DefaultEndOfStatementSymbol; } }

        /// <summary>
        /// Alternation Operator symbol.
        /// Vertical bar by default—[ | ].
        /// </summary>
        public virtual string AlternationOperatorSymbol { get { return DefaultAlternationOperatorSymbol; } }

        /// <summary>
        /// Concatenation Operator symbol.
        /// Comma by default—[ , ].
        /// </summary>
        public virtual string ConcatenationOperatorSymbol { get { return DefaultConcatenationOperatorSymbol; } }

        /// <summary>
        /// Conjunction Operator symbol.
        /// Ampersand by default—[ & ].
        /// </summary>
        public virtual string ConjunctionOperatorSymbol { get { return DefaultConjunctionOperatorSymbol; } }

        /// <summary>
        /// Negation Operator symbol.
        /// Minus sign by default—[ - ].
        /// </summary>
        public virtual string NegationOperatorSymbol { get { return DefaultNegationOperatorSymbol; } }

        /// <summary>
        /// Repetition Operator symbol.
        /// Asterisk by default—[ * ].
        /// </summary>
        public virtual string RepetitionOperatorSymbol { get { return DefaultRepetitionOperatorSymbol; } }

        /// <summary>
        /// Repetition construct opening symbol.
        /// Opening brace by default—[ { ].
        /// </summary>
        public virtual string RepetitionBlockOpeningSymbol { get { return DefaultRepetitionBlockOpeningSymbol; } }

        /// <summary>
        /// Repetition construct closing symbol.
        /// Closing brace by default—[ } ].
        /// </summary>
        public virtual string RepetitionBlockClosingSymbol { get { return DefaultRepetitionBlockClosingSymbol; } }

        /// <summary>
        /// Optional construct opening symbol.
        /// Opening bracket by default—[ [ ].
        /// </summary>
        public virtual string OptionalBlockOpeningSymbol { get { return DefaultOptionalBlockOpeningSymbol; } }

        /// <summary>
        /// Optional construct closing symbol.
        /// Closing bracket by default—[ ] ].
        /// </summary>
        public virtual string OptionalBlockClosingSymbol { get { return DefaultOptionalBlockClosingSymbol; } }

        /// <summary>
        /// Grouping expression opening symbol.
        /// Opening parenthesis by default—[ ( ].
        /// </summary>
        public virtual string GroupingBlockOpeningSymbol { get { return DefaultGroupingBlockOpeningSymbol; } }

        /// <summary>
        /// Grouping expression closing symbol.
        /// Closing parenthesis by default—[ ) ].
        /// </summary>
        public virtual string GroupingBlockClosingSymbol { get { return DefaultGroupingBlockClosingSymbol; } }

        /// <summary>
        /// Comment construct opening symbol.
        /// "Open-comment" by default—[ (* ].
        /// </summary>
        public virtual string CommentBlockOpeningSymbol { get { return DefaultCommentBlockOpeningSymbol; } }

        /// <summary>
        /// Comment construct closing symbol.
        /// "Close-comment" by default—[ *) ].
        /// </summary>
        public virtual string CommentBlockClosingSymbol { get { return DefaultCommentBlockClosingSymbol; } }

        /// <summary>
        /// Special_Sequence symbol.
        /// Question mark by default—[ ? ].
        /// </summary>
        public virtual string SpecialSequenceSymbol { get { return DefaultSpecialSequenceSymbol; } }

        /// <summary>
        /// Regex construct identifier.
        /// </summary>
        public virtual string RegexIdentifier { get { return DefaultRegexIdentifier; } }

        /// <summary>
        /// The identifier used to define the Ignore Case (IgnoreCase) property of a Terminal Symbol Declaration.
        /// Should only be applicable to terminal symbol declarations.
        /// </summary>
        public virtual string IgnoreCaseIdentifier { get { return DefaultIgnoreCaseIdentifier; } }

        /// <summary>
        /// Start symbol declaration identifier.
        /// </summary>
        public virtual string StartSymbolIdentifier { get { return DefaultStartSymbolIdentifier; } }

        /// <summary>
        /// Grammar Name declaration identifier.
        /// </summary>
        public virtual string GrammarNameIdentifier { get { return DefaultGrammarNameIdentifier; } }

        /// <summary>
        /// Terminal Symbol declaration identifier.
        /// </summary>
        public virtual string TerminalSymbolDeclarationIdentifier { get { return DefaultTerminalSymbolDeclarationIdentifier; } }

        #region EBNFDefinition
        /// <summary>
        /// Gets a predefined instance with EBNF rules.
        /// </summary>
        public static EBNFGrammarNotationDefinition EBNFDefinition
        {
            // The instance is owned by EBNFGrammarNotationDefinition; this property only forwards
            // to it, so every caller shares the same object.
            get { return EBNFGrammarNotationDefinition.Instance; }
        }
        #endregion //EBNFDefinition

        #region VerifyPropertyValues
        /// <summary>
        /// Throws on the first pair of properties that return the same string, because the
        /// tokenizer could not tell those two constructs apart. Comparison is ordinal and
        /// case-sensitive, so "REGEX" and "regex" count as distinct.
        /// </summary>
        internal static void VerifyPropertyValues(GrammarNotation definition)
        {
            // Each entry pairs a property name with its current value; the name is only used in
            // the error message.
            List<string[]> properties = new List<string[]>();
            properties.Add(new string[] { "QuoteSymbol", definition.QuoteSymbol });
            properties.Add(new string[] { "AssignmentSymbol", definition.AssignmentSymbol });
            properties.Add(new string[] { "EndOfStatementSymbol", definition.EndOfStatementSymbol });
            properties.Add(new string[] { "AlternationOperatorSymbol", definition.AlternationOperatorSymbol });
            properties.Add(new string[] { "ConcatenationOperatorSymbol", definition.ConcatenationOperatorSymbol });
            properties.Add(new string[] { "ConjunctionOperatorSymbol", definition.ConjunctionOperatorSymbol });
            properties.Add(new string[] { "NegationOperatorSymbol", definition.NegationOperatorSymbol });
            properties.Add(new string[] { "RepetitionOperatorSymbol", definition.RepetitionOperatorSymbol });
            properties.Add(new string[] { "RepetitionBlockOpeningSymbol", definition.RepetitionBlockOpeningSymbol });
            properties.Add(new string[] { "RepetitionBlockClosingSymbol", definition.RepetitionBlockClosingSymbol });
            properties.Add(new string[] { "OptionalBlockOpeningSymbol", definition.OptionalBlockOpeningSymbol });
            properties.Add(new string[] { "OptionalBlockClosingSymbol", definition.OptionalBlockClosingSymbol });
            properties.Add(new string[] { "GroupingBlockOpeningSymbol", definition.GroupingBlockOpeningSymbol });
            properties.Add(new string[] { "GroupingBlockClosingSymbol", definition.GroupingBlockClosingSymbol });
            properties.Add(new string[] { "CommentBlockOpeningSymbol", definition.CommentBlockOpeningSymbol });
            properties.Add(new string[] { "CommentBlockClosingSymbol", definition.CommentBlockClosingSymbol });
            properties.Add(new string[] { "SpecialSequenceSymbol", definition.SpecialSequenceSymbol });
            properties.Add(new string[] { "RegexIdentifier", definition.RegexIdentifier });
            properties.Add(new string[] { "IgnoreCaseIdentifier", definition.IgnoreCaseIdentifier });
            properties.Add(new string[] { "StartSymbolIdentifier", definition.StartSymbolIdentifier });
            properties.Add(new string[] { "GrammarNameIdentifier", definition.GrammarNameIdentifier });
            properties.Add(new string[] { "TerminalSymbolDeclarationIdentifier", definition.TerminalSymbolDeclarationIdentifier });

            // Keyed by value so a repeated value is found in one lookup; the stored name is the
            // first property that used that value.
            Dictionary<string, string> propertyNamesByValue = new Dictionary<string, string>();
            string propName, value;
            object[] args;
            foreach (string[] property in properties)
            {
                propName = property[0];
                value = property[1];
                // With two equal values the message names the later property first and the earlier
                // one last, for example RepetitionOperatorSymbol and CommentBlockOpeningSymbol if
                // both were "*".
                if (propertyNamesByValue.ContainsKey(value))
                {
                    args = new object[] { propName, value, propertyNamesByValue[value] };
                    // An empty string is also a valid key, so two empty values are reported as
                    // duplicates as well. A null value makes ContainsKey throw
                    // ArgumentNullException instead.
                    throw new Exception(SR.GetString("GrammarNotationDefinition_DuplicatePropertyValue", args));
                }

                propertyNamesByValue.Add(value, propName);
            }
        }
        #endregion //VerifyPropertyValues
    }
}
