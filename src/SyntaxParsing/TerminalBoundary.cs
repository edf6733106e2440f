using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Infragistics.SyntaxParsing
{
    /// <summary>
    /// Determines what text forms a complete token and hence can be serialized into a token type.
    /// </summary>
    public class TerminalBoundary
    {
        private Grammar grammar;
        private string pattern;
        private Regex regex;
        private List<TerminalSymbol> terminalSymbols;

        #region Constructor

        /// <summary>
        /// The pattern is not checked here as the setter checks it. The regex is compiled lazily on
        /// first use.
        /// </summary>
        internal TerminalBoundary(Grammar grammar, string pattern)
        {
            this.grammar = grammar;
            this.pattern = pattern;
        }

        #endregion Constructor

        #region Public Properties

        #region Enabled

        private bool enabled = true;

        /// <summary>
        /// <b>true</b> if boundary is enabled; otherwise, <b>false</b>.
        /// </summary>
        public bool Enabled
        {
            // Reads as disabled when switched off, or when neither a pattern nor terminal symbols
            // are set. An empty boundary therefore never restricts input.
            get
            {
                if (this.enabled == false)
                    return this.enabled;

                if (string.IsNullOrEmpty(this.pattern) == false)
                    return true;

                if (HasTerminalSymbols)
                    return true;

                return false;
            }
            set
            {
                // The check goes through the grammar; with no grammar, no check is made.
                this.VerifyPropertySet("Enabled");

                this.enabled = value;
            }
        }

        #endregion Enabled

        #region Pattern

        /// <summary>
        /// A pattern to restrict the set of characters that correspond to a valid terminal token for its type. The value of this property defaults to <c>string.Empty</c>.
        /// </summary>
        public string Pattern
        {
            get
            {
                if (string.IsNullOrEmpty(this.pattern)) 
                    return string.Empty;

                return this.pattern;
            }
            set
            {
                if (value != this.pattern)
                {
                    this.VerifyPropertySet("Pattern");

                    this.regex = null;

                    // Checked and compiled before storing, so an invalid pattern throws and the
                    // previous pattern stays in place.
                    if (string.IsNullOrEmpty(value) == false)
                        TerminalSymbol.VerifyRegex(value, TerminalSymbolComparison.RegularExpression, out this.regex);

                    this.pattern = value;
                }
            }
        }

        internal Regex Regex
        {
            get
            {
                if (string.IsNullOrEmpty(this.pattern))
                    return null;

                // Recompiled lazily after the setter or InitializeFrom clears it.
                if (this.regex == null)
                    this.regex = new Regex(this.pattern);

                return this.regex;
            }
        }

        #endregion Pattern

        #region TerminalSymbols

        /// <summary>
        /// A set of terminal symbols to restrict the set of characters that correspond to a valid terminal token for its type. The value of this property defaults to empty set.
        /// </summary>
        public IEnumerable<TerminalSymbol> TerminalSymbols
        {
            get { return this.TerminalSymbolList; }
        }

        internal List<TerminalSymbol> TerminalSymbolList
        {
            get
            {
                if (this.terminalSymbols == null)
                    this.terminalSymbols = new List<TerminalSymbol>();

                return this.terminalSymbols;
            }
        }

        internal bool HasTerminalSymbols
        {
            get { return this.terminalSymbols != null && this.terminalSymbols.Count > 0; }
        }

        #endregion TerminalSymbols

        #endregion Public Properties

        #region Internal Properties

        /// <summary>
        /// True when any setting differs from its default: disabled, a pattern, or terminal
        /// symbols.
        /// </summary>
        internal bool ShouldSerialize
        {
            get { return this.enabled != true || string.IsNullOrEmpty(this.pattern) != true || this.HasTerminalSymbols != false; }
        }

        #endregion Internal Properties

        #region Public Methods

        /// <summary>
        /// Adds a terminal symbol to restrict the set of characters that correspond to a valid terminal token for its type.
        /// </summary>
        /// <param name="terminalSymbol">the terminal symbol to restrict the set by</param>
        public void AddTerminalSymbol(TerminalSymbol terminalSymbol)
        {
            this.VerifyPropertySet("TerminalSymbols");

            if (terminalSymbol == null)
            {
                throw new ArgumentNullException("terminalSymbol");
            }

            if (terminalSymbol.Grammar != this.grammar)
            {
                throw new Exception(Shared.SR.GetString("TerminalBoundary_Exception_DifferentGrammar", terminalSymbol));
            }

            List<TerminalSymbol> terminalSymbols = this.TerminalSymbolList;
            // Re-adding a symbol moves it to the end of the list instead of duplicating it.
            if (terminalSymbols.Contains(terminalSymbol))
            {
                terminalSymbols.Remove(terminalSymbol);
            }

            terminalSymbols.Add(terminalSymbol);
        }

        /// <summary>
        /// Removes all terminal symbols which were previously added to restrict the set of characters
        /// that correspond to a valid terminal token for its type.
        /// </summary>
        public void ClearTerminalSymbols()
        {
            this.VerifyPropertySet("TerminalSymbols");

            if (this.terminalSymbols == null)
            {
                return;
            }

            this.TerminalSymbolList.Clear();
        }
        #endregion Public Methods

        #region Private Methods

        private void VerifyPropertySet(string propertyName)
        {
            if (this.grammar != null)
            {
                Utilities.VerifyPropertySet(this.grammar, propertyName);
            }
        }

        #endregion Private Methods

        #region Validation

        /// <summary>
        /// Returns an indication whether given input is valid.
        /// </summary>
        /// <param name="input">Value to be tested.</param>
        /// <returns><b>true</b> if <paramref name="input"/> is valid; otherwise, <b>false</b>.</returns>
        public bool Validate(string input)
        {
            return this.ValidateHelper(input, null);
        }

        /// <summary>
        /// A pattern takes precedence over terminal symbols. The match must start at index 0 but
        /// may end before the input does, so "[a-z]+" accepts "ab1".
        /// </summary>
        internal bool ValidateHelper(string input, TerminalSymbol caller)
        {
            if (this.Enabled == false)
                return true;

            if (string.IsNullOrEmpty(this.pattern) == false)
            {
                Regex regex = this.Regex;
                Match match = regex.Match(input);
                
                return match.Success && match.Index == 0;
            }

            if (this.terminalSymbols != null)
            {
                string unmatchedSection;

                foreach (TerminalSymbol terminalSymbol in this.terminalSymbols)
                {
                    // Skips the caller so a symbol's boundary is not satisfied by that same
                    // symbol.
                    if (caller == null || terminalSymbol.Equals(caller) == false)
                    {
                        unmatchedSection = null;
                        TerminalSymbolParseResult result = terminalSymbol.ParseHelper(input, null, false, out unmatchedSection);
                        if (result != TerminalSymbolParseResult.NoMatch)
                            return true;
                    }
                }
                // Symbols were set but none matched, so the input fails.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Tries the symbol's boundary, then its group's, then the grammar's, then the grammar
        /// default. The first one with settings decides, and with no grammar the input is accepted.
        /// </summary>
        internal static bool Validate(string input, TerminalRule rule, TerminalSymbol terminalSymbol, Grammar grammar)
        {
            // First check the input against any TerminalBoundary associated
            // with the terminalSymbol's regular expression, if any
            if (terminalSymbol != null &&
                terminalSymbol.HasBoundary &&
                terminalSymbol.Boundary.ShouldSerialize)
            {
                return terminalSymbol.Boundary.ValidateHelper(input, terminalSymbol);
            }

            SymbolGroup group = terminalSymbol != null ? terminalSymbol.Group : null;

            if (group != null &&
                group.HasTerminalBoundary &&
                group.TerminalBoundary.ShouldSerialize)
            {
                return group.TerminalBoundary.ValidateHelper(input, terminalSymbol);
            }

            if (grammar != null)
            {
                TerminalBoundary boundary = grammar.HasTerminalBoundary ? grammar.TerminalBoundary : null;
                if (boundary != null && boundary.ShouldSerialize)
                {
                    return boundary.ValidateHelper(input, terminalSymbol);
                }

                return grammar.ValidateDefaultTerminalBoundary(input, terminalSymbol);
            }

            return true;
        }

        #endregion Validation

        #region Methods (Internal)

        /// <summary>
        /// Symbols are looked up in the destination collection by the source symbol's Name, so an
        /// entry under that key must already exist there. The cached regex is reset to match the
        /// copied pattern.
        /// </summary>
        internal void InitializeFrom(TerminalBoundary source, Grammar destinationGrammar)
        {
            this.enabled = source.enabled;
            this.pattern = source.pattern;
            if (source.HasTerminalSymbols)
            {
                TerminalSymbolsCollection terminalSymbols = destinationGrammar.TerminalSymbols;
                List<TerminalSymbol> sourceTerminalSymbols = source.TerminalSymbolList;
                foreach (TerminalSymbol sourceTerminalSymbol in sourceTerminalSymbols)
                {
                    TerminalSymbol terminalSymbol = terminalSymbols[sourceTerminalSymbol.Name];
                    this.TerminalSymbolList.Add(terminalSymbol);
                }
            }

            this.regex = null;
        }

        #endregion Methods (Internal)
    }
}
