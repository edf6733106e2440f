using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using Infragistics.Shared;

namespace Infragistics.SyntaxParsing
{
	/// <summary>
	/// Represents the symbol (or token) that serves as terminal symbol for a <see cref="Grammar"/>.
	/// </summary>
	/// <remarks>
	/// <para>Use the <b>TerminalSymbol</b> class to created the token or symbol that will be used as <b>terminal symbol</b> for a <see cref="Grammar"/>. 
	/// A <b>terminal symbol</b> is a unit in your language&apos;s grammar that is a result of the lexical parsing. These tokens represent leaf nodes within the grammar and are not reduced any further. Some examples of a terminal symbol include language keywords, operators, punctuation, identifiers, comments, literals, etc.</para>
	/// <para>The value of a terminal symbol is compared to a string in order to determine if a match occurs. 
	/// The way the value is compared is determined by the value assigned to the <see cref="Comparison"/> property, and the comparison typically is usually either a literal comparison, a case insensitive comparison, or a pattern (regular expression) comparison.</para>
	/// <para>Some terminal symbols require a case sensitive comparison with an exact match, 
	/// while others can accept either upper or lowercase. 
	/// Similarly, some terminal symbols require an exact comparison while others can be more flexibile and match a pattern. 
	/// For example, both a line comment starting by &quot;//&quot; and a boolean &quot;true&quot; token both need an exact case sensitive match, so their <see cref="Comparison"/> property value should be set to <see cref="TerminalSymbolComparison.Literal"/>. 
	/// However, a boolean term should accept words like &quot;true&quot;, &quot;True&quot;, and &quot;TRUE&quot;
	/// and so it should be set to <see cref="TerminalSymbolComparison.LiteralIgnoreCase"/>. 
	/// And finally, in order to accept any number as a terminal symbol, the <see cref="Comparison"/> value should be set to <see cref="TerminalSymbolComparison.RegularExpression"/>, and the regular expression pattern should be provided (e.g., something like <b>&quot;^[0-9]$&quot;</b>).</para>
	/// <para>A terminal symbol can have a <see cref="Boundary"/> object which is used to make sure that the characters following the terminal symbol match a set of allowed characters, termed the boundary characters. 
	/// For example it is not appropriate to match a literal keyword such as &quot;for&quot; within the string &quot;fortunate&quot;, 
	/// so one may want to make sure that word boundary characters follow when matching text against a specific instance of the terminal symbol.
	/// A <see cref="Boundary"/> object provides a comparison and list of allowed set of boundary characters, and when validated against the reamining text, it is used to determine if, and how far, terminal symbol could actually match the text. 
	/// The <see cref="Boundary"/> can be used to verify that alphanumeric and whitespace characters follow and for many common terminal symbols, you will not need to define a <see cref="Boundary"/> object.
	/// For example, a literal word token without an explicit boundary will by default require that neither alphanumeric characters will cannot be matched after the literal word, 
	/// and punctuation terminal symbols will require that no punctuation symbols follow the matched text.</para>
	/// <para>Pairs of opening and closing terminal symbols can also be defined by assigning the <see cref="MatchingSymbol"/> property of each terminal symbol.
	/// This establishes a relationship between the opening and ending terminal symbol's and is used during grammar processing.For example, the opening bracket terminal symbol would be one half of an opening and closing pair such as &apos;[ and ]&apos;.</para>
	/// <para>The <see cref="Description"/> property can be used to provide a more friendly description of the terminal symbol which can then be returned to the <see cref="ParseTree"/> created against the <see cref="Grammar"/> where the symbol is used.</para>
	/// <para>To make it easy to determine if the terminal symbol represents a non-printing character or is simply a purely syntactical element that needs to be indicated in the grammar but is not rendered as part of an input stream, the <see cref="GeneratesToken"/> property can be used.</para>
	/// </remarks>
	/// <seealso cref="TerminalSymbol.Comparison"/>
	/// <seealso cref="TerminalSymbol.Boundary"/>
	/// <seealso cref="TerminalSymbol.MatchingSymbol"/>
	/// <seealso cref="TerminalSymbol.Description"/>
	/// <seealso cref="TerminalSymbol.GeneratesToken"/>
	/// <seealso cref="Grammar"/>
	/// <seealso cref="ParseTree"/>
	public class TerminalSymbol : Symbol
	{
		#region Member Variables

		/// <summary>
		/// Reached through Grammar; every property that needs the owning grammar goes through this
		/// collection, so it is set once in the constructor and never changed.
		/// </summary>
		private TerminalSymbolsCollection owningCollection;
		private string value;
		private string description;
		private Regex regex;
		private TerminalSymbolComparison comparison;
		private TerminalBoundary boundary;
        /// <summary>
        /// Built lazily by GetRule and reused across parses; only its parent collection is rebound
        /// each time.
        /// </summary>
        private TerminalRule priorityRule;
        private bool generatesToken = true;

        /// <summary>
        /// Null means "use IsBoundaryByDefault"; a set value overrides it until ResetIsBoundary
        /// clears it.
        /// </summary>
        private bool? isBoundary = null;

		/// <summary>
		/// Indicates whether this TerminalSymbol was defined by the caller, or was an internal symbol that was automatically defined
		/// </summary>
		private bool isExplicitlyNamed = true;

		#endregion Member Variables

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="TerminalSymbol"/> class
		/// </summary>
		/// <param name="grammar">The Grammar that owns this TerminalSymbol.</param>
		/// <param name="name">The name to be given this TerminalSymbol.</param>
		/// <param name="value">The value to assign to the <see cref="Value"/> property of the TerminalSymbol.</param>
		/// <param name="comparison">The TerminalSymbolComparison to be assigned to the <see cref="Comparison"/> property of the TerminalSymbol.</param>
		/// <exception cref="ArgumentNullException">The <paramref name="grammar"/> argument cannot be null (<see langword="Nothing"/> in Visual Basic).</exception>
		/// <exception cref="ArgumentException"><paramref name="comparison"/> had an ivnalid value of <see cref="TerminalSymbolComparison.RegularExpression"/> and 
		/// <paramref name="value"/> was not a valid regular expression pattern.</exception>
		internal TerminalSymbol(Grammar grammar, string name, string value, TerminalSymbolComparison comparison) : base(name)
		{
			// The grammar is needed right away to reach its TerminalSymbols collection, so a null
			// grammar must fail before anything else.
			if (grammar == null)
				throw new ArgumentNullException("grammar");

			this.owningCollection = grammar.TerminalSymbols;

			// try and create the regex in the ctor
			if (TerminalSymbolComparison.RegularExpression == comparison)
			{
				// Compiling the pattern here makes a bad regex fail at construction rather than on
				// the first parse; other comparisons skip this step.
				VerifyRegex(value, comparison);
			}

			this.value = value;
			this.comparison = comparison;
		}
		#endregion Constructor

		#region Create

		internal static TerminalSymbol Create( Grammar grammar, string name, string value, TerminalSymbolComparison comparison )
		{
			if (grammar == null)
				throw new ArgumentNullException("grammar");

			// An unnamed symbol is keyed by its value, so Create(g, null, "for", Literal)
			// registers the name "for".
			if (String.IsNullOrEmpty(name) == true)
				name = value;

			TerminalSymbol terminalSymbol = new TerminalSymbol(grammar, name, value, comparison);

			// Registration happens only after construction succeeds, so a symbol with an invalid
			// regex is never added to the collection.
			grammar.TerminalSymbols.AddHelper( name, terminalSymbol );

			return terminalSymbol;
		}
		#endregion Create

		#region CreateWhitespaceRegexSymbol

		// Explicitly constructs the TerminalSymbol that the Grammar will use internally 
		// to represent whitespace during parsing. This TerminalSymbol represents a TerminalRule that will 
		// be added at the end of all PriorityTerminalRules for each parse.
		internal static TerminalSymbol CreateWhitespaceRegexSymbol( Grammar grammar )
		{
			// The pattern doubles as the name; the symbol is not registered, so that name does not
			// clash with user symbols in the collection.
			TerminalSymbol whitespaceTerminalSymbol = new TerminalSymbol(grammar, grammar.WhitespaceRegexPattern, grammar.WhitespaceRegexPattern, TerminalSymbolComparison.RegularExpression);
			
			// Whitespace is matched but not rendered as a token in the stream.
			whitespaceTerminalSymbol.generatesToken = false;

			// Fields are set directly because VerifyPropertySet rejects any change to the
			// grammar's whitespace symbol once it is in place.
			whitespaceTerminalSymbol.description = SR.GetString("Grammar_WhitespaceRegexSymbol_Description");

			// don't add this TerminalSymbol to the Grammar's TerminalSymbols collection but return it instead
			return whitespaceTerminalSymbol;
		}
		#endregion CreateWhitespaceRegexSymbol

        #region IsExplicitlyNamed

        /// <summary>
        /// Returns <see langword="true"/> if this TerminalSymbol was defined by the caller, or was an 
        /// internal symbol that was automatically defined.
        /// </summary>
        /// <remarks>
        /// <p class="note"><b>Note:</b> The <strong>TerminalSymbol</strong> instance will automatically create internal TerminalSymbols that need to exist within the Grammar in order to complete its processing.</p>
		/// </remarks>
		[ EditorBrowsable( EditorBrowsableState.Advanced )]
		[ Browsable( false )]
        public bool IsExplicitlyNamed
        {
            get { return this.isExplicitlyNamed; }
            internal set { this.isExplicitlyNamed = value; }
        }
        #endregion IsExplicitlyNamed

        /// <summary>
        /// Reading this property creates a default boundary, which makes HasBoundary true; use
        /// HasBoundary to test without creating one.
        /// </summary>
        public TerminalBoundary Boundary
		{
			get
			{
				if ( this.boundary == null )
					this.boundary = new TerminalBoundary( this.Grammar, null );

				return this.boundary;
			}
		}

		internal bool HasBoundary
		{
			get { return this.boundary != null; }
		}

		/// <summary>
		/// Returns the parent <see cref="Grammar"/> of this <see cref="TerminalSymbol"/>
		/// </summary>
		/// <remarks>
		/// <p class="body">
		/// This property returns a reference to the parent <see cref="Grammar"/> that owns this <see cref="TerminalSymbol"/>.
		/// </p>
		/// </remarks>
		public Grammar Grammar
		{
			get { return this.owningCollection.Grammar; }
		}

		/// <summary>
		/// Returns the complementary <see cref="TerminalSymbol"/> if this is part of a terminal symbol pair
		/// </summary>
		/// <remarks>
		/// <p class="body">
		/// This property returns the <b>TerminalSymbol</b> that this instance reference for its complement. 
		/// For example, if this is <b>on</b> in <b>on..off</b>, then this will return the <b>off</b> symbol.
		/// </p>
		/// </remarks>
		/// <seealso cref="Grammar.MatchingSymbols"/>
		public TerminalSymbol MatchingSymbol
		{
			get
			{
				Grammar.TerminalSymbolMatch match;
				// The same match entry is keyed by both halves of a pair, so either symbol finds
				// it; null when the symbol is not paired.
				Grammar.MatchingSymbols.TryGetValue(this, out match);
				if (match != null)
				{
					// This instance is not the opening symbol, so the opening symbol is its complement
					if (Equals(match.OpeningSymbol) == false)
					{
						return match.OpeningSymbol;
					}

					return match.ClosingSymbol;
				}

				return null;
			}
		}

		/// <summary>
		/// Returns the string pattern or value used to assess if this terminal symbol is present in the grammar
		/// </summary>
		/// <remarks>
		/// <p class="note"><b>Note:</b> An exception will be thrown if this property is set after a parse has already begun.</p>
		/// </remarks>
		public string Value
		{
			get { return this.value; }
			internal set
			{
				// Checks run before any field changes, so a rejected value or invalid pattern
				// leaves the symbol as it was.
				VerifyPropertySet("Value");

				// try and create the regex
				VerifyRegex(value, this.comparison);

				// Clears the cached Regex so Expression recompiles it from the new value.
				this.regex = null;
				this.value = value;
			}
		}

		#region Description

		/// <summary>
		/// Returns or sets the descriptive text that describes this terminal symbol
		/// </summary>
		/// <remarks>
		/// <p class="body">
		/// In the event of a parse exception, the trapping of the exception may provide the <see cref="ParseTree"/> as part of the exception. 
		/// The text from this property may then be used to provide a more meaningful description back to the caller.
		/// </p>
		/// </remarks>
		public string Description
		{
			get
			{
				// Null and empty descriptions both read back as String.Empty.
				if ( this.HasDescription == false )
					return String.Empty;

				return this.description;
			}
			set
			{
				VerifyPropertySet("Description");

				this.description = value;
			}
		}

		internal bool HasDescription
		{
			get { return String.IsNullOrEmpty(this.description) == false; }
		}
		#endregion //Description

		#region DescriptionResolved

		/// <summary>
		/// Falls back to the group's description when the symbol has none; empty if neither has
		/// one.
		/// </summary>
		internal string DescriptionResolved
		{
			get
			{
				if (this.HasDescription)
					return this.Description;

				if (this.Group != null &&
					this.Group.HasDescription)
					return this.Group.Description;

				return String.Empty;
			}
		}

		#endregion // DescriptionResolved

		#region Comparison

		/// <summary>
		/// Returns or sets the comparison used when determining whether the text matches this terminal symbol
		/// </summary>
		/// <remarks>
		/// <p class="body">
		/// This property is used to return or set the value of the <see cref="TerminalSymbolComparison"/> used when 
		/// determining whether the text matches the value in this terminal symbol. When a terminal symbol is normally case sensitive, one may choose to change this property so the value can be matched in a case insensitive manner. 
		/// Common values include a case sensitive comparison such as is used for comments, punctuation, brackets, etc. and a case insensitive match which might be used for literal keywords.
		/// </p>
		/// <p class="note"><b>Note:</b> An exception will be thrown if this property is set after a parse has already begun.</p>
		/// <p class="note"><b>Note:</b> An exception will be thrown if the new value is <b>RegularExpression</b> and the text in the <see cref="Value"/> does not render a valid regular expression comparison.</p>
		/// </remarks>
		/// <seealso cref="TerminalSymbolComparison"/>
		public TerminalSymbolComparison Comparison
		{
			get { return this.comparison; }
			internal set
			{
				VerifyPropertySet("Comparison");

				// try and create the regex if making this a regex type comparison
				VerifyRegex(this.value, value);

				// The cached Regex is cleared because it was built for the old comparison.
				this.regex = null;
				this.comparison = value;
			}
		}
		#endregion Comparison

		#region Expression

		/// <summary>
		/// Returns the regular expression used for pattern comparison. Returns null if comparison type is not RegularExpression.
		/// </summary>
		internal Regex Expression
		{
			get
			{
				// Stays null for non-regex comparisons, so the regex is rebuilt on every read;
				// callers must only use it for RegularExpression symbols.
				if (this.regex == null)
					VerifyRegex(this.value, this.comparison, out this.regex);

				return this.regex;
			}
		}

		#endregion //Expression
		#region GeneratesToken

		// Identifies if this is explicitly a syntactical element rather than a character 
		// oriented element. Examples of such would be BlockComment markers which hold syntax value within 
		// the Grammar but don't render within a stream.
		/// <summary>
		/// Returns or sets a boolean indicating whether this terminal symbol will generate a token in an input stream
		/// </summary>
		/// <remarks>
		/// <p class="body">By default most terminal symbols will generate a token within the input stream. In cases where specific terminal symbols are provided for syntactical purposes, you 
		/// may choose to change this property value to <b>false</b> in order to avoid including it in the ParseTree.Text.</p>
		/// </remarks>
		public bool GeneratesToken
		{
			get { return this.generatesToken; }
			set 
			{ 
				VerifyPropertySet("GeneratesToken");

				this.generatesToken = value; 
			}
		}
		#endregion GeneratesToken

        #region IsBoundary

        /// <summary>
        /// Returns or sets whether or not the symbol is a boundary, so if this symbol is present, 
        /// other symbols of the same type must come directly after it.
        /// </summary>
        /// <remarks>
        /// <p class="note"><b>Note:</b> This setter will overwrite the default behavior of the property. 
        /// To go back to the default behavior, call <see cref="ResetIsBoundary"/>.</p>
        /// </remarks>
        public bool IsBoundary
        {
            get
            {
                if (this.isBoundary != null)
                    return (bool)this.isBoundary;

                return this.IsBoundaryByDefault;
            }
            // Setting either value overrides the default; only ResetIsBoundary restores the
            // computed one.
            set { this.isBoundary = value; }
        }

        /// <summary>
        /// Resets the value of <see cref="IsBoundary"/> to its default.
        /// </summary>
        public void ResetIsBoundary()
        {
            this.IsBoundaryInternal = null;
        }

        internal bool? IsBoundaryInternal
        {
            get { return this.isBoundary; }
            set { this.isBoundary = value; }
        }

        internal bool IsBoundaryByDefault
        {
            get
            {
                switch (this.Comparison)
                {
                    case TerminalSymbolComparison.Literal:
                    case TerminalSymbolComparison.LiteralIgnoreCase:
                        {
                            // Only a single non-alphanumeric literal is a boundary by default: "("
                            // or ";" yes, "x", "7" or "for" no. Regex symbols never are.
                            if (this.Value.Length == 1)
                            {
                                return !char.IsLetterOrDigit(this.Value[0]);
                            }
                        }
                        break;
                }
                return false;
            }
        }

        #endregion

        #region VerifyPropertySet

        private void VerifyPropertySet(string propertyName)
		{
			// We never want to allow properties of the whitespace terminal symbol
			// to be set as a user of the Grammar or TerminalSymbol.
			//
			Grammar grammar = this.Grammar;
			if (grammar != null)
			{
				// The whitespace symbol is frozen even outside a parse; for other symbols, changes
				// are refused only while the grammar is parsing.
				if (this == grammar.WhitespaceRegexSymbol)
				{
					throw new Exception(SR.GetString("TerminalSymbol_Exception_CannotModifyWhitespaceRegexSymbol"));
				}
				else if (grammar.IsInParse)
				{
					throw new Exception(SR.GetString("Exception_ParseInProgress", propertyName));
				}
			}
		}

		#endregion //VerifyPropertySet

		#region Regex related methods

		// Also used by the TerminalBoundary class.
		internal static void VerifyRegex( string value, TerminalSymbolComparison comparison )
		{
			Regex regex;
			VerifyRegex( value, comparison, out regex );
		}

		internal static void VerifyRegex(string value, TerminalSymbolComparison comparison, out Regex regex)
		{
			regex = null;

			switch (comparison)
			{
				case TerminalSymbolComparison.RegularExpression:
					// Grammar.VerifyRegex both validates and compiles; for other comparisons the
					// out value stays null.
					regex = Grammar.VerifyRegex(value);
					break;
			}
		}

		#endregion //Regex related methods

		#region ToString

		/// <summary>
		/// Converts the value of this <see cref="TerminalSymbol"/> to its equivalent string representation.
		/// </summary>
		/// <remarks>
		/// <p class="body">
		/// This method returns a string that can be displayed more easily when showing this TerminalSymbol.
		/// </p>
		/// </remarks>
		/// <example>
		/// <p class="code">StringResult = StringResult + Terminal.ToString()</p>
		/// </example>
		/// <returns>A string containing the value associated with this instance.</returns>
		public override string ToString()
		{
			return String.Format("{0} - Value = '{1}'", this.Name, this.Value);
		}
		#endregion //ToString	

		#region GetRule

		internal override SyntaxRuleBase GetRule(SyntaxRulesCollection collection)
		{
            if (this.priorityRule == null)
                this.priorityRule = new TerminalRule(collection, this);
            else
                this.priorityRule.InitParentCollection(collection);

            return this.priorityRule;			
		}

		#endregion //GetRule

		#region Parse

		/// <summary>
		/// Evaluates the provided string value and determines whether it's a match for this <see cref="TerminalSymbol"/> object
		/// </summary>
		/// <param name="value">The text to evaluate to determine if it's considered a match for this terminal symbol.</param>
		/// <returns><b>True</b> if this <b>TerminalSymbol</b> is a match for the text provided in the <b>value</b> argument, and <b>False</b> if it's not.</returns>
		public bool Parse(string value)
		{
			string match;
			return this.Parse(value, out match);
		}

		/// <summary>
		/// Parses the provided text and determines if this <see cref="TerminalSymbol"/> is a match for the provided value
		/// </summary>
		/// <param name="value">The text to evaluate to determine if it's a match for this terminal symbol.</param>
		/// <param name="match">Output parameter that will contain the text that was a match for this terminal symbol.</param>
		/// <returns><b>True</b> if this <b>TerminalSymbol</b> is a match for the text provided in the <b>value</b> argument, and <b>False</b> if it's not.</returns>
		public bool Parse(string value, out string match)
		{
            // Public Parse always checks the boundary and passes no rule; a text match whose
            // following characters fail the boundary counts as no match.
            TerminalSymbolParseResult result = this.ParseHelper(value, null, true, out match);
            return result != TerminalSymbolParseResult.NoMatch && result != TerminalSymbolParseResult.MatchWithoutBoundary;
		}

        internal TerminalSymbolParseResult ParseHelper(string s, TerminalRule rule, bool checkBoundary, out string match)
        {
            match = null;
            Match regexMatch = null;

            TerminalSymbolParseResult parseResult = TerminalSymbolParseResult.NoMatch;

            switch (this.comparison)
            {
                case TerminalSymbolComparison.Literal:
                case TerminalSymbolComparison.LiteralIgnoreCase:
                    {
                        // Invariant culture comparison; the match is the leading Value.Length
                        // characters of s, for example "FOR x" against "for" case-insensitively
                        // gives "FOR".
                        if (s.StartsWith(this.Value, comparison == TerminalSymbolComparison.Literal ? StringComparison.InvariantCulture : StringComparison.InvariantCultureIgnoreCase))
                        {
                            match = s.Substring(0, this.Value.Length);
                            parseResult = comparison == TerminalSymbolComparison.Literal ? TerminalSymbolParseResult.ExactMatch : TerminalSymbolParseResult.CaseInsensitiveMatch;
                        }
                    }
                    break;

                case TerminalSymbolComparison.RegularExpression:
                    {
                        Regex regEx = Expression;
                        regexMatch = regEx.Match(s);
                        // Only a match that starts at index 0 counts; a later match in the text is
                        // ignored even when Success is true.
                        if (regexMatch.Success && regexMatch.Index == 0)
                        {
                            match = regexMatch.Value;
                            parseResult = TerminalSymbolParseResult.PatternMatch;
                        }
                    }
                    break;
            }

            // An empty regex match is treated as no text match for the boundary check and keeps
            // its PatternMatch result unchanged.
            if (checkBoundary && string.IsNullOrEmpty(match) == false && s.Length >= match.Length)
            {
                // The rest of the text after the match; for "fortunate" matched by "for", "tunate"
                // is checked against the boundary.
                string potentialBoundary = s.Substring(match.Length);
                
                // A match that ends the input always satisfies the boundary.
                bool boundaryMatch = potentialBoundary.Length == 0 || TerminalBoundary.Validate(potentialBoundary, rule, this, this.Grammar);
                if (!boundaryMatch)
                {
                    parseResult = TerminalSymbolParseResult.MatchWithoutBoundary;
                }
            }

            return parseResult;
        }

        #endregion //Parse

        #region MatchComparison class

        /// <summary>
        /// Describes one candidate symbol's match at a position so candidates can be ranked by
        /// MatchComparer.
        /// </summary>
        internal class MatchComparison
        {
            #region Constructor

            internal MatchComparison(TerminalSymbol terminalSymbol, int matchLength, TerminalSymbolParseResult result)
            {
                this.TerminalSymbol = terminalSymbol;
                this.MatchLength = matchLength;
                this.Result = result;
            }
            #endregion //Constructor

            #region Properties

            public int MatchLength { get; private set; }
            public TerminalSymbolParseResult Result { get; private set; }
            public TerminalSymbol TerminalSymbol { get; private set; }

            #endregion //Properties

        }

        #endregion //MatchComparison class

        #region MatchComparer class

        /// <summary>
        /// Ranks candidates so the best sorts first: ExactMatch, then CaseInsensitiveMatch, then
        /// PatternMatch, then any other result; within one rank a longer match comes first.
        /// </summary>
        internal class MatchComparer : System.Collections.Generic.IComparer<MatchComparison>
        {
            #region IComparer<MatchComparison> members

            #region Compare

            int System.Collections.Generic.IComparer<MatchComparison>.Compare(MatchComparison x, MatchComparison y)
            {
                // A null on either side compares equal rather than throwing.
                if (null == x || null == y)
                {
                    return 0;
                }

                List<TerminalSymbolParseResult> order = new List<TerminalSymbolParseResult>();
                order.Add(TerminalSymbolParseResult.ExactMatch);
                order.Add(TerminalSymbolParseResult.CaseInsensitiveMatch);
                order.Add(TerminalSymbolParseResult.PatternMatch);

                foreach (TerminalSymbolParseResult thisResultType in order)
                {
                    if (x.Result == thisResultType && y.Result != thisResultType)
                    {
                        return -1;
                    }
                    else if (y.Result == thisResultType && x.Result != thisResultType)
                    {
                        return 1;
                    }
                }

                // Longest match wins within a rank: a 5-character match sorts before a 3-character
                // one.
                if (x.MatchLength > y.MatchLength)
                {
                    return -1;
                }
                else if (x.MatchLength < y.MatchLength)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            #endregion //Compare

            #endregion //IComparer<MatchComparison> members	
    
        }
        #endregion //MatchComparer class
    }
}
