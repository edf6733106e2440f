namespace Infragistics.SyntaxParsing
{
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using System.Text;
    using Infragistics.Shared;
    using Infragistics.SyntaxParsing.Importing;

    using System.Text.RegularExpressions;
    using System.IO;
    using System.ComponentModel;

    #region Grammar Class
    /// <summary>
    /// Represents a contextual grammar.
    /// </summary>
    /// <remarks>
    /// <para class="body">Most users will not need to use this class directly. This class has
    /// a number of public members that are exposed for the purposes of implementing UI designers
    /// and serialization classes and should not be used by end users unless required by specific
    /// scenarios.
    /// </para>
    /// </remarks>
    public class Grammar
	{
        /// <summary>
        /// Default white space regular expression pattern.
        /// </summary>
        /// <seealso cref="WhitespaceRegexPattern"/>
        public const string DefaultWhitespaceRegexPattern = @"[\s\n\t]+";

        private const SyntaxValidationErrorAction DefaultSyntaxValidationErrorAction = SyntaxValidationErrorAction.Continue;

		#region Events
		private EventHandlerList events;

        /// <summary>
        /// Created lazily on the first add or remove of a handler.
        /// </summary>
        private EventHandlerList EventList
        {
            get
            {
                if (this.events == null)
                {
                    this.events = new EventHandlerList();
                }

                return this.events;
            }
        }

	    private static object EventKey_Importing = new object();
        private static object EventKey_ImportComplete = new object();

        /// <summary>
        /// Event raised before a grammar definition is imported.
        /// </summary>
        /// <seealso cref="Import(string, GrammarDefinitionFormat)"/>
        /// <seealso cref="ImportFromFile(string, GrammarDefinitionFormat)"/>
        /// <seealso cref="ImportComplete"/>
        /// <example>
        /// <para class="body">
        /// Custom handling before grammar import occurs.
        /// </para>
        /// <code language="cs" title="Event" description="">
        /// void Grammar_Importing(
        ///     object sender,
        ///     GrammarImportingEventArgs e)
        /// {
        ///     // redefine output parameter
        ///     string newGrammarDefinition = e.GrammarDefinition;
        /// }
        /// </code>
        /// </example>
        public event ImportingHandler					Importing 
		{
			add 
			{
				EventList.AddHandler(EventKey_Importing, value);
			}
			remove 
			{
				EventList.RemoveHandler(EventKey_Importing, value);
			}
		}

        /// <summary>
        /// Raises the <see cref="Importing"/> event (if supported by the application) and allows output modification.
        /// </summary>
        /// <param name="e">An <see cref="GrammarImportingEventArgs"/> that contains event data.</param>
        /// <seealso cref="Importing"/>
        /// <seealso cref="ImportComplete"/>
        protected internal virtual void OnImporting(GrammarImportingEventArgs e)
        {
            ImportingHandler handler = this.EventList[EventKey_Importing] as ImportingHandler;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Creates event arguments only when a handler is attached. Returns false with args null
        /// otherwise, so callers must test the result before reading args.
        /// </summary>
        internal bool RaiseImporting(ref string grammarDefinition, out GrammarImportingEventArgs args)
        {
            args = null;
            if (this.HasListeners(EventKey_Importing))
            {
                args = new GrammarImportingEventArgs(grammarDefinition);
                this.OnImporting(args);
                return true;
            }
            return false;
        }
        #region ImportComplete

        /// <summary>
        /// Event raised after a grammar definition is imported.
        /// </summary>
        /// <seealso cref="Importing"/>
        /// <example>
        /// <para class="body">
        /// Custom handling after grammar import occurs.
        /// </para>
        /// <code language="cs" title="Event" description="">
        /// void Grammar_ImportComplete(
        ///     object sender,
        ///     GrammarImportCompleteEventArgs e)
        /// {
        ///     // access Grammar object associated with completed import
        ///     Grammar grammar = e.Grammar;
        /// }
        /// </code>
        /// </example>
        public event GrammarImportCompleteHandler ImportComplete
        {
            add
            {
                this.EventList.AddHandler(EventKey_ImportComplete, value);
            }
            remove
            {
                this.EventList.RemoveHandler(EventKey_ImportComplete, value);
            }
        }

        /// <summary>
        /// Raises the <see cref="ImportComplete"/> event.
        /// </summary>
        /// <param name="e">An <see cref="GrammarImportCompleteEventArgs"/> that contains event data.</param>
        /// <seealso cref="Importing"/>
        /// <seealso cref="ImportComplete"/>
        protected internal virtual void OnImportComplete(GrammarImportCompleteEventArgs e)
        {
            GrammarImportCompleteHandler handler = this.EventList[EventKey_ImportComplete] as GrammarImportCompleteHandler;
            if (handler != null)
                handler(this, e);
        }
        internal bool RaiseImportComplete(Grammar grammar)
        {
			GrammarImportCompleteEventArgs e = null;
            return this.RaiseImportComplete(grammar, out e);
        }
        internal bool RaiseImportComplete(Grammar grammar, out GrammarImportCompleteEventArgs args)
        {
            args = null;
            if (this.HasListeners(EventKey_ImportComplete))
            {
                args = new GrammarImportCompleteEventArgs(grammar);
                this.OnImportComplete(args);
                return true;
            }
            return false;
        }
        #endregion //ImportComplete

        #endregion //Events

        #region Private Vars

        private SyntaxValidationErrorAction syntaxValidationErrorAction = DefaultSyntaxValidationErrorAction;

		private bool verifyRuleTree = true;

		/// <summary>
		/// Starts at int.MinValue, so it counts up through the whole int range before wrapping.
		/// </summary>
		private int version = int.MinValue;

		private NonTerminalSymbol startSymbol;
		private NonTerminalSymbolsCollection nonTerminalSymbols;
		private WhitespaceParsingMode whitespaceParsingMode;
		private TerminalSymbol whitespaceRegexSymbol;
		private string whitespaceRegexPattern;
		private TerminalSymbolsCollection terminalSymbols;
		private Dictionary<TerminalSymbol, object> activeTerminalSymbols;
		private Dictionary<TerminalSymbol, TerminalSymbolMatch> matchingSymbols;
		private NonTerminalRule startSymbolRule;
		private SymbolGroupsCollection symbolGroups;
		private bool isInParse;
		private string newLine;
		private string autoDetectedNewLine;
		private TerminalBoundary terminalBoundary;
		private SymbolsCollection prioritySymbols;
		private string name;
		private Parser parser;
		private List<TerminalSymbol> defaultTerminalBoundarySymbols;
		private string defaultTerminalBoundaryRegexPattern;

        #endregion //Private Vars	
        
        #region Constructor

        /// <summary>
        /// Constructs a new (contextual) grammar.
        /// </summary>
        public Grammar()
		{
			this.nonTerminalSymbols = new NonTerminalSymbolsCollection(this);
		}

		#endregion //Constructor

		#region Properties

		#region Public

        #region Default Terminal Boundary

        #region TerminalBoundary

        /// <summary>
        /// Returns the default terminal boundary.
        /// </summary>
        /// <remarks>
        /// <para class="body">
        /// Lazy initializes an instance of a default <see cref="TerminalBoundary"/>
        /// object.
        /// </para>
        /// </remarks>
        /// <seealso cref="TerminalBoundary"/>
        public TerminalBoundary TerminalBoundary
        {
            get
            {
                if (this.terminalBoundary == null)
                {
                    this.terminalBoundary = new TerminalBoundary(this, null);
                }

                return this.terminalBoundary;
            }
        }
        internal bool HasTerminalBoundary
        {
            get { return this.terminalBoundary != null; }
        }
        #endregion // TerminalBoundary

        #region CreateDefaultTerminalBoundaryRegexPattern

        /// <summary>
        /// Builds an alternation of every active terminal symbol that is a boundary by default,
        /// each escaped so it matches literally, followed by the whitespace pattern as the only
        /// capture group. For example, with ";" and "," active and the default whitespace pattern
        /// the result is ";|,|([\s\n\t]+)". With no such symbols it is just the grouped whitespace
        /// pattern.
        /// </summary>
        private string CreateDefaultTerminalBoundaryRegexPattern()
        {
            string regexPattern = null;

            StringBuilder builder = new StringBuilder();

            foreach (TerminalSymbol symbol in this.ActiveTerminalSymbols.Keys)
            {
                if (symbol.IsBoundaryByDefault)
                {
                    regexPattern = Regex.Escape(symbol.Value);
                    builder.Append(regexPattern);
                    builder.Append("|");
                }
            }

            // Since we don't have the same capturing of the result in our
            // regex pattern when the whitespace is a match vs. when the
            // terminal symbol is there, we need to group the result. This
            // way when there is a match with the pattern, we can determine
            // if the whitespace matched or a terminal symbol matched.
            //
            builder.Append("(");
            builder.Append(this.WhitespaceRegexPattern);
            builder.Append(")");

            return builder.ToString();
        }
        #endregion // CreateDefaultTerminalBoundaryRegexPattern

        #region ResetDefaultTerminalBoundaryList
        internal void ResetDefaultTerminalBoundaryList()
        {
            this.defaultTerminalBoundaryRegexPattern = null;
            this.defaultTerminalBoundarySymbols = null;
        }
        #endregion // ResetDefaultTerminalBoundaryList

        #region ValidateDefaultTerminalBoundary
        /// <summary>
        /// Returns true when the caller is null or is itself a boundary. Otherwise it returns true
        /// only if some other default boundary symbol, the whitespace symbol included, matches the
        /// input. The caller is skipped so it cannot count as its own boundary.
        /// </summary>
        internal bool ValidateDefaultTerminalBoundary(string input, TerminalSymbol caller)
        {
			if (caller == null)
				return true;

			if (caller.IsBoundary)
				return true;

            List<TerminalSymbol> terminalBoundaryList = this.DefaultTerminalBoundarySymbols;

            // manually evaluate the symbols rather than doing any 
            // regex expressions for performance reasons
            foreach (TerminalSymbol symbol in terminalBoundaryList)
            {
				if (caller != null && symbol.Equals(caller))
					continue;

                string match = null;
                // Only match or no-match matters here. The matched text is ignored.
                TerminalSymbolParseResult result = symbol.ParseHelper(input, null, false, out match);

                if (result != TerminalSymbolParseResult.NoMatch)
                {
                    return true;
                } 
            }

            return false;
        }
        #endregion // ValidateDefaultTerminalBoundary

        #region DefaultTerminalBoundarySymbols
        
        /// <summary>
        /// Cached list of the whitespace symbol first, then every active terminal symbol flagged as
        /// a boundary. OnRulesCollectionChanged and ResetDefaultTerminalBoundaryList drop the
        /// cache, so it is rebuilt from the current rules the next time it is read.
        /// </summary>
        internal List<TerminalSymbol> DefaultTerminalBoundarySymbols
        {
            get
            {
                if (this.defaultTerminalBoundarySymbols == null)
                {
                    this.defaultTerminalBoundarySymbols = new List<TerminalSymbol>();

                    TerminalSymbol whitespaceSymbol = this.WhitespaceRegexSymbol;
                    if (null != whitespaceSymbol)
                        this.defaultTerminalBoundarySymbols.Add(whitespaceSymbol);

                    foreach (TerminalSymbol symbol in this.ActiveTerminalSymbols.Keys)
                    {
                        if (symbol.IsBoundary)
                            this.defaultTerminalBoundarySymbols.Add(symbol);
                    }
                }

                return this.defaultTerminalBoundarySymbols;
            }
        }
        #endregion // DefaultTerminalBoundarySymbols

        #region DefaultTerminalBoundaryRegexPattern

        /// <summary>
        /// Returns the default terminal boundary regular expression
        /// pattern.
        /// </summary>
        /// <remarks>
        /// <para class="body">
        /// Lazy initializes a default terminal boundary regular expression 
        /// pattern using the list of active terminal symbols that are 
        /// <see cref="TerminalSymbol.IsBoundaryByDefault"/>.
        /// </para>
        /// </remarks>
        public string DefaultTerminalBoundaryRegexPattern
        {
            get
            {
                if (this.defaultTerminalBoundaryRegexPattern == null)
                {
                    this.defaultTerminalBoundaryRegexPattern = 
                        this.CreateDefaultTerminalBoundaryRegexPattern();
                }

                return this.defaultTerminalBoundaryRegexPattern;
            }
        }       
        #endregion // DefaultTerminalBoundaryRegexPattern

        #endregion // Default Terminal Boundary

        #region SymbolGroups
        /// <summary>
        /// Returns a collection of <see cref="SymbolGroup"/>s.
        /// </summary>
        /// <remarks>
        /// <para class="body">
        /// Lazy initializes an instance of <see cref="SymbolGroupsCollection"/>.
        /// </para>
        /// </remarks>
        /// <seealso cref="SymbolGroupsCollection"/>
        /// <seealso cref="SymbolGroup"/>
        public SymbolGroupsCollection SymbolGroups
		{
			get
			{
				if (this.symbolGroups == null)
				{
					this.symbolGroups = new SymbolGroupsCollection(this);
				}

				return this.symbolGroups;
			}
		}

		#endregion //SymbolGroups	
    
        #region SyntaxValidationErrorAction

        /// <summary>
        /// Gets/sets the default action to be taken when a <see cref="SyntaxValidationEngine"/> finds a syntax error.
        /// </summary>
        /// <remarks>
        /// <para class="body">
        /// Defaults to <see cref="SyntaxValidationErrorAction.Continue"/>.
        /// </para>
        /// </remarks>
        /// <seealso cref="SyntaxValidationEngine"/>
        public SyntaxValidationErrorAction SyntaxValidationErrorAction
        {
            get 
            {
                return this.syntaxValidationErrorAction;
            }
            set
            {
                this.syntaxValidationErrorAction = value;
				this.BumpVersion();
            }
        }

		#endregion //SyntaxValidationErrorAction

        #region StartSymbol

        /// <summary>
        /// Gets/sets the starting symbol of the grammar.
        /// </summary>
        /// <remarks>
        /// <para class="body">
        /// This is the starting symbol from which parse operations will initiate.
        /// A start symbol must be defined in order to parse an input string using
        /// this grammar.
        /// </para>
        /// </remarks>
        /// <seealso cref="NonTerminalSymbolsCollection"/>
        public NonTerminalSymbol StartSymbol
		{
			get
			{
				return this.startSymbol;
			}
			set
			{
				this.startSymbol = value;
				// The start rule, the active terminals and the boundaries were built from the old
				// start symbol.
				this.startSymbolRule = null;
				this.OnRulesCollectionChanged();
			}
		}
        /// <summary>
        /// Built lazily from StartSymbol and cached. The setter on StartSymbol, Reset and
        /// InitializeFrom clear it. It stays null while no start symbol exists.
        /// </summary>
        internal NonTerminalRule StartSymbolRule
		{
			get
			{
				if (this.startSymbolRule == null)
				{
					NonTerminalSymbol symbol = this.StartSymbol;
					if (symbol != null)
					{
						this.startSymbolRule = new NonTerminalRule(null, symbol);
					}

				}

				return this.startSymbolRule;
			}

		}

		#endregion //StartSymbol
		
        #region ActiveTerminalSymbols

        private bool BuildActiveTerminalSymbolsTable(NonTerminalSymbol startSymbol, Dictionary<TerminalSymbol, object> table)
        {
            if (startSymbol == null || table == null)
                return false;

            Dictionary<NonTerminalSymbol, object> alreadyProcessed = new Dictionary<NonTerminalSymbol, object>();

            BuildActiveTerminalSymbolsTableHelper(startSymbol.Rules, alreadyProcessed, this.activeTerminalSymbols);

            return true;
        }
        /// <summary>
        /// Walks the rule tree depth first and records every terminal symbol reached. Each
        /// non-terminal symbol is expanded only once, so recursive or mutually recursive rules end
        /// instead of looping, and a symbol shared by several rules adds its terminals a single
        /// time.
        /// </summary>
        private static void BuildActiveTerminalSymbolsTableHelper(
            SyntaxRulesCollection rules,
            Dictionary<NonTerminalSymbol, object> alreadyProcessed,
            Dictionary<TerminalSymbol, object> table)
        {
			foreach ( SyntaxRuleBase rule in rules )
			{
				TerminalRule terminalRule = rule as TerminalRule;

				if (terminalRule != null)
				{
					TerminalSymbol terminalSymbol = terminalRule.TerminalSymbol;

					// The table is used as a set, so a duplicate terminal is skipped rather than
					// letting Add throw.
					if (!table.ContainsKey(terminalSymbol))
					{
						table.Add(terminalSymbol, null);
					}
				}
				else
				{
					SyntaxRule sr = rule as SyntaxRule;

					// process all of the rules of this particular syntax rule
					NonTerminalRule nonTerminalRule = sr as NonTerminalRule;
					if ( nonTerminalRule != null )
					{
						// If this is a non-terminal rule, make sure the corresponding
						// non-terminal symbol doesn't return us to a previous rule since
						// we'll get into a recursive loop in this case.
						//
						NonTerminalSymbol ntSymbol = nonTerminalRule.NonTerminalSymbol;
						
						// Checked before the symbol is added, so the first visit descends and
						// every later visit stops here.
						if (alreadyProcessed.ContainsKey(ntSymbol))
							continue;

						alreadyProcessed.Add(ntSymbol, null);
					}

					if (sr != null)
					{
						if (sr.HasRules == true)
						{
                            BuildActiveTerminalSymbolsTableHelper(sr.Rules, alreadyProcessed, table);
						}
					}
				}
			}
        }
        internal void ClearActiveTerminalSymbolsTable()
        {
            this.activeTerminalSymbols = null;
        }
        /// <summary>
        /// Gets all of the terminal symbols which are actively referenced in production rules.
        /// </summary>
        internal Dictionary<TerminalSymbol, object> ActiveTerminalSymbols
        {
            get
            {
                // Built lazily from the start symbol's rules. It stays empty while no start symbol
                // is set, and OnRulesCollectionChanged clears it so it is rebuilt after rule
                // edits.
                if (this.activeTerminalSymbols == null)
                {
                    this.activeTerminalSymbols = new Dictionary<TerminalSymbol, object>();
                    this.BuildActiveTerminalSymbolsTable(
                        this.StartSymbol, 
                        this.activeTerminalSymbols);
                }

                return this.activeTerminalSymbols;
            }
        }
        #endregion //ActiveTerminalSymbols

        #region TerminalSymbols

        /// <summary>
        /// Gets a collection of terminal symbols for  this grammar.
        /// </summary>
        /// <remarks>
        /// <para class="body">
        /// Lazy initializes an instance of a <see cref="TerminalSymbolsCollection"/>.
        /// </para>
        /// </remarks>
        public TerminalSymbolsCollection TerminalSymbols
		{
			get
			{
				if (this.terminalSymbols == null)
				{
					this.terminalSymbols = new TerminalSymbolsCollection(this);
				}

				return this.terminalSymbols;
			}
		}

		#endregion //TerminalSymbols	
    
		#region PrioritySymbols

        /// <summary>
        /// Gets a collection of priority symbols where terminal symbols will seek to
        /// parse the input stream first.
        /// </summary>
        /// <remarks>
        /// <para class="body">
        /// Lazy initializes an instance of a <see cref="SymbolsCollection"/>.
        /// </para>
        /// </remarks>
        public SymbolsCollection PrioritySymbols
		{
			get
			{
				if (this.prioritySymbols == null)
				{
					this.prioritySymbols = new SymbolsCollection(this);
				}
				return this.prioritySymbols;
			}
		}
        internal bool HasPrioritySymbols
		{
			get
			{
                return this.prioritySymbols != null && this.prioritySymbols.Count > 0;
			}
		}

		#endregion //PrioritySymbols	
    
        #region NonTerminalSymbols

        /// <summary>
        /// Returns a collection of 
        /// <see cref="NonTerminalSymbol"/>s that
        /// apply to this grammar.
        /// </summary>
        public NonTerminalSymbolsCollection NonTerminalSymbols
		{
			get
			{
				return this.nonTerminalSymbols;
			}
		}

		#endregion //NonTerminalSymbols	

		#region WhitespaceParsingMode

		/// <summary>
		/// Accesses whether whitespace skipping is automatically turned on and off, is always on,
		/// or always off.
		/// </summary>
		/// <remarks>
		/// <para class="body">
		/// <p class="body"><b>Note:</b> When white space is parsed as a terminal symbol as in
		/// <see cref="WhitespaceParsingMode.Always"/>, default matching of the whitespace
		/// terminal symbol can be accomplished at any point while enumerating a grammar's
		/// terminal symbols by simply calling TerminalSymbol.ParseHelper and not minding
		/// the return value.</p>
		/// </para>
		/// </remarks>
		public WhitespaceParsingMode WhitespaceParsingMode
		{
			get
			{
				return this.whitespaceParsingMode;
			}
			set
			{
				this.whitespaceParsingMode = value;
				this.BumpVersion();
			}
		}

        #endregion //WhitespaceParsingMode

        #region WhitespaceRegexPattern

        /// <summary>
        /// Returns the exact pattern to match white space. This is used for the whitespace
        /// tokens.
        /// </summary>
        /// <seealso cref="WhitespaceRegexSymbol"/>
        public string WhitespaceRegexPattern
		{
			get
			{
				// return the default pattern when it is not set
				if ( string.IsNullOrEmpty( this.whitespaceRegexPattern ) )
					return Grammar.DefaultWhitespaceRegexPattern;

				return this.whitespaceRegexPattern;
			}
			set
			{
				// Equal values change nothing, so setting the same pattern keeps the cached
				// whitespace symbol and the version. A null or empty value is not checked as a
				// regex and makes the getter fall back to the default pattern.
				if (value != this.whitespaceRegexPattern)
				{
					if (!string.IsNullOrEmpty(value))
						Utilities.VerifyRegex(value, string.Format("Regular expression pattern '{0}' is invalid.", value));

					// We need to clear the whitespace symbol as well.
					//
					this.whitespaceRegexPattern = value;
					// The cached whitespace symbol and the default boundaries were built from the
					// old pattern, so they are dropped and rebuilt lazily.
					this.whitespaceRegexSymbol = null;
					this.ResetDefaultTerminalBoundaryList();

					this.BumpVersion();
				}
			}
		}

		#endregion //WhitespaceRegexPattern	

		#region WhitespaceRegexSymbol

		/// <summary>
		/// Returns the <see cref="TerminalSymbol"/> representative of white spaces.
		/// </summary>
		/// <seealso cref="WhitespaceRegexPattern"/>
		public TerminalSymbol WhitespaceRegexSymbol
		{
			get
			{
				if (this.whitespaceRegexSymbol == null)
				{
					this.whitespaceRegexSymbol = TerminalSymbol.CreateWhitespaceRegexSymbol(this);
				}

				return this.whitespaceRegexSymbol;
			}
		}

		#endregion //WhitespaceRegexSymbol	
    
        #region NewLine

        /// <summary>
        /// Accesses the newline to use when parsing.
        /// </summary>
        /// <remarks>
        /// <para class="body">
        /// When unset, <see cref="Environment.NewLine"/> will be used instead.
        /// Any time an input string is passed into one of the 
        /// <see cref="Grammar"/>.Parse methods, the input string will be scanned
        /// for platform and <see cref="Grammar"/>-specific newlines.
        /// </para>
        /// </remarks>
        public string NewLine
		{
			// Resolution order: the explicitly set newline, then the one last detected in parsed
			// input, then Environment.NewLine.
			get
			{
				if (string.IsNullOrEmpty(this.newLine))
				{
					if (string.IsNullOrEmpty(this.autoDetectedNewLine))
					{
						return Environment.NewLine;
					}

					return this.autoDetectedNewLine;
				}

				return this.newLine;
			}
			set
			{
				this.newLine = value;
				this.BumpVersion();
			}
		}
        /// <summary>
        /// Platform newline takes precedence. For example, text holding "\r\n" on Windows records
        /// "\r\n" even though it also contains "\n". Text with neither leaves the earlier detected
        /// value unchanged.
        /// </summary>
        private void VerifyNewLine(ref string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return;
            }

            if (s.Contains(Environment.NewLine))
            {
                this.autoDetectedNewLine = Environment.NewLine;
            }
            else if (s.Contains("\n"))
            {
                this.autoDetectedNewLine = "\n";
            }
        }

        #endregion //NewLine

		#region Name

		/// <summary>
		/// Access the grammar language name.
		/// </summary>
		public string Name
		{
			get
			{
				if (string.IsNullOrEmpty(this.name))
					return string.Empty;

				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

		#endregion //Name

        #endregion Public

        #region Internal

		#region MatchingSymbols

        internal Dictionary<TerminalSymbol, TerminalSymbolMatch> MatchingSymbols
        {
            get
            {
                if (this.matchingSymbols == null)
                {
                    this.matchingSymbols = new Dictionary<TerminalSymbol, TerminalSymbolMatch>();
                }

                return this.matchingSymbols;
            }
        }

		#endregion //MatchingSymbols	

		#region Version

		internal int Version
		{
			get
			{
				return this.version;
			}
		}

		#endregion //Version
    
		#endregion Internal

        #endregion //Properties	

        #region Methods

        #region Public

        #region Parse

        /// <summary>
        /// Parses an input string and returns the root node of a <see cref="ParseTree"/>.
        /// </summary>
        /// <param name="input">Input text to parse.</param>
        /// <returns>Root <see cref="ParseTree"/> node.</returns>
        public ParseTree Parse(string input)
        {
            return this.Parse(input, null);
        }

        /// <summary>
        /// Parses an input string and returns the root node of a <see cref="ParseTree"/>.
        /// </summary>
        /// <param name="input">Input text to parse.</param>
        /// <param name="callback">Method to be called when a node by node match has occurred.</param>
        /// <returns>Root <see cref="ParseTree"/> node.</returns>
        /// <example>
        /// <para class="body">
        /// After successfully parsing an input string, a ParseTree object is returned. 
        /// This represents the entire subset of nodes including tokens and symbols. After 
        /// a parse tree object is returned, you may recursively go through all of the 
        /// nodes by calling the method <see cref="ParseTree.Recurse(ParseNodeHandler)"/>.
        /// </para>
        /// <code language="c#" title="Recurse Callback" description="Using a ParseNodeHandler to recurse successfully parsed nodes.">
        /// ParseTree pt = grammar.Parse(code, callback);
        /// public void callback(ParseNode pn, object userStateObject) {
        ///		Console.WriteLine(pn.Value);
        ///	}
        ///
        /// </code>
        /// </example>
        public ParseTree Parse(string input, ParseNodeHandler callback)
        {
            // An empty or null input returns the shared empty tree before the start symbol is
            // checked, so this call does not throw even on a grammar with no start symbol.
            if (string.IsNullOrEmpty(input) == true)
                return ParseTree.Empty;

            if (this.StartSymbol == null)
                throw new Exception(SR.GetString("Grammar_Exception_NoStartSymbol"));

            // The start symbol must not be referenced by other non-terminal symbols.
            this.VerifyStartSymbol();

            // The rule tree is verified only once per change. The flag is cleared after
            // verifying, so a rule tree that fails verification is verified again on the next
            // parse.
            if (this.verifyRuleTree)
            {
                SyntaxRulesCollection.VerifyRuleTree(this.StartSymbolRule);

                this.verifyRuleTree = false;
            }

            // Records the newline style of this input. NewLine falls back to it when no explicit
            // newline is set. The value stays in place for later parses until another input
            // contains a newline.
            this.VerifyNewLine(ref input);

            ParseTree top = null;
            // isInParse is reset in finally so a throwing parse cannot leave the grammar marked as
            // parsing.
            try
            {
                this.isInParse = true;

                // The parser is created once and reused for every later parse on this grammar.
                if (this.parser == null)
                {
                    this.parser = new Parser(this);
                }

                top = this.parser.Parse(input);
            }
            finally
            {
                this.isInParse = false;
            }

            // The callback runs only after the whole tree is built and only on a non-null tree.
            if (top != null && callback != null)
            {
                top.Recurse(callback);
            }

            return top;
        }

        internal bool IsInParse
		{
			get
			{
				return this.isInParse;
			}
		}

		#endregion //Parse

		#region AssignTerminalSymbolMatch
		/// <summary>
		/// Maps two terminal symbols together for easy seeking.
		/// </summary>
		/// <param name="openingSymbol">Starting <see cref="TerminalSymbol"/></param>
		/// <param name="closingSymbol">Ending <see cref="TerminalSymbol"/></param>
		public void AssignTerminalSymbolMatch(TerminalSymbol openingSymbol, TerminalSymbol closingSymbol)
		{
			// A symbol may belong to only one pair. Any existing pair holding either the opening
			// or the closing symbol is removed in full, both of its entries, before the new pair
			// is added, so Add cannot hit a duplicate key.
			Dictionary<TerminalSymbol, TerminalSymbolMatch> table = this.MatchingSymbols;

			// Built before the table is touched, so a null, self-referencing or foreign-grammar
			// pair throws without altering existing pairs.
			TerminalSymbolMatch newPair = new TerminalSymbolMatch(this, openingSymbol, closingSymbol);
			TerminalSymbolMatch existingPair = null;

			if (table.TryGetValue(openingSymbol, out existingPair) == true)
			{
				table.Remove(existingPair.OpeningSymbol);
				table.Remove(existingPair.ClosingSymbol);
			}

			if (table.TryGetValue(closingSymbol, out existingPair) == true)
			{
				table.Remove(existingPair.OpeningSymbol);
				table.Remove(existingPair.ClosingSymbol);
			}

			// Both symbols map to the same pair object, so a lookup by either end finds its
			// partner.
			table.Add(openingSymbol, newPair);
			table.Add(closingSymbol, newPair);
		}
		#endregion //AssignTerminalSymbolMatch	
    
		#region RemoveTerminalSymbolMatch
		/// <summary>
		/// Unassigns any mapped symbols that use the passed in symbol.
		/// </summary>
		/// <param name="symbol"><see cref="TerminalSymbol"/> to remove pair from</param>
		public void RemoveTerminalSymbolMatch(TerminalSymbol symbol)
		{
			// A null symbol throws here before the table is read.
			if (symbol == null) throw new NullReferenceException("symbol");

			Dictionary<TerminalSymbol, TerminalSymbolMatch> table = this.MatchingSymbols;
			TerminalSymbolMatch existingPair = null;

			// Removes both ends of the pair, so the partner symbol is unmapped too.
			if (table.TryGetValue(symbol, out existingPair) == true)
			{
				table.Remove(existingPair.OpeningSymbol);
				table.Remove(existingPair.ClosingSymbol);
			}
		}
		#endregion //RemoveTerminalSymbolMatch
    
        /// <summary>
		/// Returns the string representation of this object.
		/// </summary>
		/// <returns>The string that represents this object.</returns>
		public override string ToString()
		{
            if (this.StartSymbol == null)
                return base.ToString();

			return this.StartSymbol.ToString();
		}

		#region VerifyRegex
		internal static Regex VerifyRegex(string value)
		{
			string errorMessage = SR.GetString("TerminalSymbol_BadRegex", value);

			return Utilities.VerifyRegex(value, errorMessage);
		}
		#endregion //VerifyRegex	

		#region GetLineNumber

		/// <summary>
		/// Returns the 1-based line number that represents an index into the input string.
		/// </summary>
		/// <seealso cref="Parse(string)"/>
		/// <seealso cref="NewLine"/>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[Browsable(false)]
		public int GetLineNumber(string input, out int column)
		{
			return Utilities.GetLineNumber(input, this.NewLine, out column);
		}

		/// <summary>
		/// Returns the 1-based line number that represents an index into the input string
		/// using the specified newline.
		/// </summary>
		public static int GetLineNumber(string input, string newLine, out int column)
		{
			return Utilities.GetLineNumber(input, newLine, out column);
		}

		#endregion //GetLineNumber

        #endregion //Public

        #region Internal
        #region TerminalSymbolMatch
        /// <summary>
        /// Pairs an opening and a closing terminal symbol of the same grammar. The constructor
        /// rejects null symbols, identical symbols and symbols from another grammar.
        /// </summary>
        internal class TerminalSymbolMatch
		{
            #region Member Variables

            private TerminalSymbol openingSymbol = null;
            private TerminalSymbol closingSymbol = null;

            #endregion // Member Variables

            #region Construction

            internal TerminalSymbolMatch(Grammar grammar, TerminalSymbol openingSymbol, TerminalSymbol closingSymbol)
            {
                if (openingSymbol == null) throw new NullReferenceException("openingSymbol");
                if (closingSymbol == null) throw new NullReferenceException("closingSymbol");

                if (openingSymbol.Equals(closingSymbol)) throw new Exception(
                    SR.GetString("TerminalSymbol_Exception_MatchingSymbol_CannotReferenceSelf")
                    );

                if (openingSymbol.Grammar != grammar || closingSymbol.Grammar != grammar) throw new Exception(
                    SR.GetString("TerminalSymbol_Exception_MatchingSymbol_DifferentGrammar")
                    );

                this.openingSymbol = openingSymbol;
                this.closingSymbol = closingSymbol;
            } 
            #endregion // Construction

            #region Properties

            #region OpeningSymbol
            public TerminalSymbol OpeningSymbol
			{
				get
				{
					return this.openingSymbol;
				}
			} 
            #endregion //OpeningSymbol

            #region ClosingSymbol
            public TerminalSymbol ClosingSymbol
			{
				get
				{
					return this.closingSymbol;
				}
			} 
            #endregion //ClosingSymbol
			#endregion // Properties
        } 
        #endregion // TerminalSymbolMatch
        #endregion //Internal

        #region Internal

        #region HasListeners
        /// <summary>
        /// The event list is checked without forcing it to be created, so a grammar with no
        /// handlers never allocates one.
        /// </summary>
        internal bool HasListeners(object eventId)
        {
            return this.events != null && this.events[eventId] != null;
        }
		#endregion //HasListeners

		#region OnRulesCollectionChanged
		/// <summary>
		/// Every rule edit must invalidate what was derived from the rules. It bumps the version,
		/// asks Parse to verify the rule tree again, and drops the cached active terminals and
		/// boundary lists so they are rebuilt on next use.
		/// </summary>
		internal void OnRulesCollectionChanged()
		{
			// repopulate the table
			this.BumpVersion();
			this.verifyRuleTree = true;
			this.ClearActiveTerminalSymbolsTable();
			this.ResetDefaultTerminalBoundaryList();
		}
		#endregion //OnRulesCollectionChanged

		#endregion // Internal
        #endregion // Methods

        #region Private Members
        /// <summary>
        /// Every setter that changes parsing behaviour increments this counter, so a reader can
        /// compare it with a saved value to detect a change since then.
        /// </summary>
        private void BumpVersion()
        {
            this.version++;
        }

        #endregion // Private Members

		#region StartSymbol
		/// <summary>
		/// The start symbol may not appear on the right side of any production. Parse throws if any
		/// non-terminal symbol references it.
		/// </summary>
		private void VerifyStartSymbol()
		{
			if (null != this.startSymbol && this.startSymbol.ReferencingNonTerminalSymbols.Count > 0)
				throw new Exception(SR.GetString("Grammar_Exception_StartSymbolIsReferenced", this.startSymbol.Name));
		} 
		#endregion // StartSymbol

		#region Code Refactoring

		#region Reset
		/// <summary>
		/// Resets this Grammar.
		/// </summary>
		public void Reset()
		{
			// Clearing the non-terminal collection also sets StartSymbol to null through its Clear
			// method.
			if (null != this.nonTerminalSymbols)
				this.nonTerminalSymbols.Clear();

			if (null != this.terminalSymbols)
				this.terminalSymbols.Clear();

			if (null != this.symbolGroups)
				this.symbolGroups.Clear();

			if (null != this.activeTerminalSymbols)
				this.activeTerminalSymbols.Clear();

			if (null != this.prioritySymbols)
				this.prioritySymbols.Clear();

			if (null != this.matchingSymbols)
				this.matchingSymbols.Clear();

			// Fields are written directly, so Reset itself does not bump the version. The
			// auto-detected newline, the parser and the version are kept.
			this.newLine = null;
			this.startSymbol = null;
			this.startSymbolRule = null;
			this.syntaxValidationErrorAction = DefaultSyntaxValidationErrorAction;
			this.terminalBoundary = null;
			this.whitespaceParsingMode = WhitespaceParsingMode.Automatic;
			this.whitespaceRegexPattern = null;
			this.whitespaceRegexSymbol = null;

			this.name = null;
		}
		#endregion // Reset

		#region InitializeFrom
		/// <summary>
		/// Copies all the grammar settings from the specified grammar.
		/// </summary>
		/// <param name="source">Grammar to import grammar settings from.</param>
		public void InitializeFrom( Grammar source )
		{
			// A null source leaves this grammar unchanged instead of resetting it.
			if (source == null)
			{
				return;
			}

			// Reset runs first so nothing from the old contents survives a copy.
			this.Reset();

			// Terminal symbols are copied first because the matching pairs and the start symbol
			// below are resolved by name against this grammar's new collections.
			TerminalSymbolsCollection.InitializeFrom(source.terminalSymbols, this);
			NonTerminalSymbolsCollection.InitializeFrom(source.nonTerminalSymbols, this);
			SymbolGroupsCollection.InitializeFrom(source.symbolGroups, this);

			if (source.matchingSymbols != null && source.matchingSymbols.Count > 0)
			{
				TerminalSymbol opening, closing;
				foreach (TerminalSymbolMatch match in source.matchingSymbols.Values)
				{
					// Pairs are stored under both of their symbols, so each pair is assigned
					// twice. The second assignment replaces the first with an equal pair.
					opening = this.terminalSymbols[match.OpeningSymbol.Name];
					closing = this.terminalSymbols[match.ClosingSymbol.Name];

					this.AssignTerminalSymbolMatch(opening, closing);
				}
			}

			// initialize terminal boundary
			//
			if (source.terminalBoundary != null)
			{
				TerminalBoundary tb = this.TerminalBoundary;
				tb.InitializeFrom(source.terminalBoundary, this);
			}

			if (source.HasPrioritySymbols)
			{
				SymbolsCollection.InitializeFrom(source.prioritySymbols, this);
			}

			this.newLine = source.newLine;
			// The start symbol is looked up by name in the copied collection so that it refers to
			// this grammar's symbol, not the source's.
			this.startSymbol = source.startSymbol != null ? this.nonTerminalSymbols[source.StartSymbol.Name] : null;
			// Cleared so that StartSymbolRule is rebuilt lazily from the new start symbol.
			this.startSymbolRule = null;
			this.syntaxValidationErrorAction = source.syntaxValidationErrorAction;
			this.whitespaceParsingMode = source.whitespaceParsingMode;
			this.whitespaceRegexPattern = source.whitespaceRegexPattern;
			this.whitespaceRegexSymbol = null;

			this.name = source.name;

			// Fields are assigned directly without bumping the version each time. This single bump
			// marks the whole copy as one change.
			this.BumpVersion();
		}

		#endregion // InitializeFrom

		#region Import

        #region Import
        /// <summary>
        /// Imports a grammar from a file using the specified <see cref="GrammarImporter"/>.
        /// </summary>
        /// <param name="filename">Path to file containing grammar.</param>
        /// <param name="importer">Importer used to import grammar from the specified file.</param>
        /// <returns>An <see cref="ImportResult"/> that contains information about the success or failure of the operation.</returns>
        public ImportResult Import(string filename, GrammarImporter importer)
		{
			if (importer == null)
			{
				throw new ArgumentNullException();
			}

			// retrieve the grammar definition text from the file
			//
			string grammarDefinition = TextFromFile(filename, Encoding.UTF8);

			// import the grammar from the specified importer
			//
			return this.ImportHelper(importer, grammarDefinition);
		}

        /// <summary>
        /// Imports a grammar from a file using the specified <see cref="GrammarImporter"/>.
        /// </summary>
        /// <param name="filename">Path to file containing grammar.</param>
        /// <param name="importer">Importer used to import grammar from the file.</param>
        /// <returns>An <see cref="ImportResult"/> that contains information about the success or failure of the operation.</returns>
        public ImportResult ImportFromFile(string filename, GrammarImporter importer)
		{
			if (importer == null)
			{
				throw new ArgumentNullException();
			}

			// retrieve the grammar definition text from the file
			//
			string grammarDefinition = TextFromFile(filename, Encoding.UTF8);

			// import the grammar from the specified importer
			//
			return this.ImportHelper(importer, grammarDefinition);
		}
        #endregion //Import
        
        #region ImportFromFile
        /// <summary>
        /// Imports a grammar from a grammar definition.
        /// </summary>
        /// <param name="grammarDefinition">The grammar definition text.</param>
        /// <param name="format">Indicates the format of the grammar definition.</param>
        /// <returns>An <see cref="ImportResult"/> object that contains information about the success or failure of the operation.</returns>
        /// <seealso cref="Import(string, GrammarDefinitionFormat)"/>
        /// <example>
        /// <para class="body">
        /// Importing a grammar definition in EBNF format.
        /// </para>
        /// <code title="Example 1" description="Import method.">
        /// ImportResult result = this.grammar.Import(
        ///     definitionString,
        ///     GrammarDefinitionFormat.EBNF);
        /// if (result.Success == false)
        /// {
        ///     // ... take action
        /// }
        /// </code>
        /// </example>
        public ImportResult Import(string grammarDefinition, GrammarDefinitionFormat format)
		{
			// EBNF is the only supported format. Any other value throws.
			switch (format)
			{
				case GrammarDefinitionFormat.EBNF:
					GrammarImporter importer = new GrammarImporter(GrammarNotation.EBNFDefinition);
					return this.ImportHelper(importer, grammarDefinition);
			}

			throw new Exception(SR.GetString("Grammar_Import_UnsupportedFormat", format));
		}


        /// <summary>
        /// Imports a grammar from a grammar definition file
        /// </summary>
        /// <param name="filename">Path to the file which contains the grammar definition.</param>
        /// <param name="format">Indicates the format of the grammar definition.</param>
        /// <returns>An <see cref="ImportResult"/> object that contains information about the success or failure of the operation.</returns>
        /// <seealso cref="Import(string, GrammarDefinitionFormat)"/>
        public ImportResult ImportFromFile(string filename, GrammarDefinitionFormat format)
		{
			string grammarDefinition = TextFromFile(filename, Encoding.UTF8);

			return this.Import(grammarDefinition, format);
		}

        #endregion //ImportFromFile

        #region ImportHelper

        /// <summary>
        /// An empty definition returns a failed result without raising events or touching this
        /// grammar.
        /// </summary>
        private ImportResult ImportHelper(GrammarImporter importer, string grammarDefinition)
		{
			ImportResult result = null;

			// check for blank input
			//
			if (string.IsNullOrEmpty(grammarDefinition))
			{
				result = new ImportResult(
                    new List<ImportError>(new ImportError[] {
                        new ImportError(
                            importer,
                            0,
                            ImportErrorReason.EmptyGrammarDefinition,
                            string.Empty) }));

				return result;
			}

			// give subscribers the chance to modify import
			//
			GrammarImportingEventArgs args = null;
			// Importing handlers may replace the definition text through the event arguments.
			// Without listeners the original text is used.
			if (this.RaiseImporting(ref grammarDefinition, out args))
			{
				grammarDefinition = args.GrammarDefinition;
			}

			// import the grammar
			//
			result = importer.Load(grammarDefinition);

			// fire event if import was successful
			//
			if (result.Success == true)
			{
				// ImportComplete receives the importer's grammar, not this one, and is raised
				// before this grammar is filled.
				this.RaiseImportComplete(importer.Grammar);

				// initialize this grammar with the contents of the imported one; a failed import
				// leaves this grammar as it was
				//
				this.InitializeFrom(importer.Grammar);
			}
            
			return result;
		}
	

        #endregion //ImportHelper

		#region TextFromFile

		/// <summary>
		/// A missing file raises FileNotFoundException. Any read failure is wrapped in an exception
		/// that names the file and keeps the original as the inner exception. The text is read as
		/// UTF-8 unless a byte order mark names another encoding.
		/// </summary>
		private static string TextFromFile(string filename, Encoding encoding)
		{
			// verify the existance of the file.
			//
			if (File.Exists(filename) == false)
			{
				throw new FileNotFoundException();
			}
			try
			{
				return File.ReadAllText(filename, encoding);
			}
			catch (Exception ex)
			{
				throw new Exception(SR.GetString("Grammar_Import_InvalidFile", filename), ex);
			}
		}

		#endregion //TextFromFile

		#endregion // Import

		#endregion // Code Refactoring
	}
    #endregion //Grammar Class

    #region GrammarEventArgs Classes
    /// <summary>
    /// Provides data for the <see cref="Grammar.Importing"/> event.
    /// </summary>
    /// <seealso cref="Grammar.Importing"/>
    /// <example>
    /// <para class="body">
    /// Custom handling before grammar import occurs.
    /// </para>
    /// <code language="cs" title="Event" description="">
    /// void Grammar_Importing(
    ///     object sender,
    ///     GrammarImportingEventArgs e)
    /// {
    ///     // redefine output parameter
    ///     string newGrammarDefinition = e.GrammarDefinition;
    /// }
    /// </code>
    /// </example>
    public class GrammarImportingEventArgs : EventArgs
    {
        #region Member Variables

        private string grammarDefinition;

        #endregion //Member Variables

        #region Constructor

        internal GrammarImportingEventArgs(string grammarDefinition)
        {
            this.grammarDefinition = grammarDefinition;
        }

        #endregion //Constructor

        #region Methods

        #region Public

        #region GrammarDefinition

        /// <summary>
        /// Returns or sets the grammar definition.
        /// </summary>
        public string GrammarDefinition
        {
            get { return this.grammarDefinition; }
            set { this.grammarDefinition = value; }
        }

        #endregion //GrammarDefinition

        #endregion //Public

        #endregion //Methods

    }

    /// <summary>
    /// Provides data for the <see cref="Grammar.ImportComplete"/> event.
    /// </summary>
    /// <seealso cref="Grammar.ImportComplete"/>
    /// <example>
    /// <para class="body">
    /// Custom handling after grammar import occurs.
    /// </para>
    /// <code language="cs" title="Event" description="">
    /// void Grammar_ImportComplete(
    ///     object sender,
    ///     GrammarImportCompleteEventArgs e)
    /// {
    ///     // access Grammar object associated with completed import
    ///     Grammar grammar = e.Grammar;
    /// }
    /// </code>
    /// </example>
    public class GrammarImportCompleteEventArgs : EventArgs
    {
        #region Member Variables

        private Grammar grammar;

        #endregion //Member Variables

        #region Constructor

        internal GrammarImportCompleteEventArgs(Grammar grammar)
        {
            this.grammar = grammar;
        }

        #endregion //Constructor

        #region Methods

        #region Public

        #region Grammar

        /// <summary>
        /// Returns a reference to the completed grammar object.
        /// </summary>
        /// <remarks>
        /// <para class="note"><b>Note:</b> Modifying this object may result in undesired behavior.</para>
        /// </remarks>
        public Grammar Grammar
        {
            get { return this.grammar; }
        }

        #endregion //Grammar

        #endregion //Public

        #endregion //Methods
    }

    #endregion //GrammarEventArgs Classes

    #region NonTerminalSymbolsCollection Class
    /// <summary>
    /// Represents a collection of <see cref="NonTerminalSymbol"/>s.
    /// </summary>
    /// <remarks>
    /// <para class="body">Most users will not need to use this class directly. This class has
    /// a number of public members that are exposed for the purposes of implementing UI designers
    /// and serialization classes and should not be used by end users unless required by specific
    /// scenarios.
    /// </para>
    /// </remarks>
    public class NonTerminalSymbolsCollection : IEnumerable<NonTerminalSymbol>
    {
        #region Member Variables

        private Dictionary<string, NonTerminalSymbol> table;
        private Grammar grammar;
		
        #endregion // Member Variables

        #region Constructor

        /// <summary>
        /// Names are compared case-insensitively with the invariant culture, so "Expr" and "expr"
        /// are the same key.
        /// </summary>
        internal NonTerminalSymbolsCollection(Grammar grammar)
        {
            this.table = new Dictionary<string, NonTerminalSymbol>(StringComparer.InvariantCultureIgnoreCase);
            this.grammar = grammar;
        }

        #endregion //Constructor

        #region Properties
        #region Internal

        internal Grammar Grammar
        {
            get { return this.grammar; }
        }

        #endregion //Internal	

        #region Public

        #region Index Items

        #region [string] (C#)

        /// <summary>
        /// Accesses a <see cref="NonTerminalSymbol"/> by its name.
        /// </summary>
        /// <param name="name">Name of symbol to lookup.</param>
        /// <returns>Symbol or exception.</returns>
        public NonTerminalSymbol this[string name]
        {
            // An unknown name throws KeyNotFoundException from the dictionary. Use Exists to test
            // first.
            get
            {
                return this.table[name];
            }
        }

        #endregion //[string] (C#)

        #endregion //Index Items

        #endregion //Public


        #endregion //Properties

        #region Methods

        #region Internal

        /// <summary>
        /// A duplicate name, case ignored, throws instead of replacing the existing symbol.
        /// </summary>
        internal void AddHelper(string name, NonTerminalSymbol symbol)
        {
            if (this.table.ContainsKey(name) == true)
            {
                throw new Exception(SR.GetString("NonTerminalSymbolsCollection_Exception_DuplicateKey", name));
            }

            this.table.Add(name, symbol);
        }

        /// <summary>
        /// Runs in two passes. Every symbol is created first so that rules copied in the second
        /// pass can reference symbols that appear later in the source.
        /// </summary>
        internal static void InitializeFrom(NonTerminalSymbolsCollection source, Grammar destinationGrammar)
        {
            if (source == null || destinationGrammar == null)
            {
                return;
            }

            NonTerminalSymbolsCollection destination = destinationGrammar.NonTerminalSymbols;

            // create all of the symbols first so that they can reference each other
            foreach (NonTerminalSymbol symbol in source)
            {
                destination.Add(symbol.Name);
            }

            foreach (NonTerminalSymbol symbol in source)
            {
                NonTerminalSymbol target = destinationGrammar.NonTerminalSymbols[symbol.Name];
                NonTerminalSymbol.InitializeFrom(symbol, target);
            }
        }

        #endregion //Internal

        #region Public

		public NonTerminalSymbol Add(string name)
        {
			SymbolsCollection.VerifyCollectionContentsChange(this.grammar);

            NonTerminalSymbol symbol = NonTerminalSymbol.Create(this.grammar, name);

            return symbol;
        }

		public void Remove(string name)
        {
			SymbolsCollection.VerifyCollectionContentsChange(this.grammar);

			if (this.Exists(name))
			{
				this.RemoveHelper(name);
			}
		}

		/// <summary>
		/// Clearing also sets the grammar's StartSymbol to null, which bumps its version.
		/// </summary>
		public void Clear()
		{
			SymbolsCollection.VerifyCollectionContentsChange(this.grammar);

			this.table.Clear();

			// Clearing the non-terminal symbols also clears the start symbol.
			//
			this.grammar.StartSymbol = null;
		}

		#region Exists

		public bool Exists(NonTerminalSymbol symbol)
		{
			return this.Exists(symbol.Name);
		}

		public bool Exists(string name)
		{
			NonTerminalSymbol existing = null;
			return this.Exists(name, out existing);
		}

		public bool Exists(string name, out NonTerminalSymbol symbol)
		{
			return this.table.TryGetValue(name, out symbol);
		}

		#endregion //Exists

		#region Count

		public int Count
		{
			get
			{
				return table.Count;
			}
		}

		#endregion //Count

		#endregion //Public
	    
		#region Private

		internal void ClearHelper()
        {
            this.table.Clear();
        }

        internal void RemoveHelper(string name)
        {
            this.table.Remove(name);
        }

        internal Dictionary<string, NonTerminalSymbol>.ValueCollection Values
        {
            get
            {
                return this.table.Values;
            }
        }


		internal Dictionary<string, NonTerminalSymbol> Table
        {
            get
            {
                return this.table;
            }
        }
		#endregion //Private	
    
		#endregion //Methods
		
        #region IEnumerable<NonTerminalSymbol> Members

        IEnumerator<NonTerminalSymbol> IEnumerable<NonTerminalSymbol>.GetEnumerator()
        {
            foreach (NonTerminalSymbol symbol in this.Values)
            {
                yield return symbol;
            }
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<NonTerminalSymbol>)this).GetEnumerator();
        }

        #endregion

        #region ToString
        /// <summary>
		/// Returns a description of the contents of the collection.
		/// </summary>
		/// <returns>A string containing a description fo the contents of the collection.</returns>
		public override string ToString()
		{
			return string.Format("Count = {0}", this.table != null ? this.table.Count : 0);
		}
        #endregion //ToString
    
    }
    #endregion //NonTerminalSymbolsCollection Class

    #region Symbol Class
    /// <summary>
    /// The base class for a grammar symbol.
    /// </summary>
    /// <remarks>
    /// <para class="body">Most users will not need to use this class directly. This class has
    /// a number of public members that are exposed for the purposes of implementing UI designers
    /// and serialization classes and should not be used by end users unless required by specific
    /// scenarios.
    /// </para>
    /// </remarks>
    /// <seealso cref="TerminalSymbol"/>
    /// <seealso cref="NonTerminalSymbol"/>
    public abstract class Symbol
	{
		#region Private Members

		private string name;
        private SymbolGroup group;

		#endregion //Private Members	
    
		#region Constructor

		internal Symbol(string name)
		{
			this.name = name;
		}

		#endregion //Constructor

		#region Properties

		#region Public

		#region Name

		/// <summary>
		/// Accesses the symbol name.
		/// </summary>
		public string Name
		{
			get
			{
				return this.name;
			}
		}

		#endregion //Name

		#region Group

		/// <summary>
		/// Accesses the parent <see cref="SymbolGroup"/>.
		/// </summary>
		public SymbolGroup Group
		{
			get
			{
				return this.group;
			}
			set
			{
                // Assigning a group goes through the group's Add so that the collection and this
                // field stay in step. Null detaches through SetGroup.
                if (value != this.group)
                {
                    if (value != null)
                        value.Add(this);
                    else
                    {
                        // this will synchronize the collection
                        this.SetGroup(null);
                    }
                }
			}
		}
        /// <summary>
        /// The field is cleared before the old group's Remove is called, so a Remove that calls
        /// back into SetGroup finds no group and does not recurse.
        /// </summary>
        internal void SetGroup(SymbolGroup value)
        {
            if (this.group != null)
            {
                SymbolGroup oldGroup = this.group;
                this.group = null;
                oldGroup.Remove(this);
            }

            this.group = value;
        }

		#endregion //Group	
		
		#endregion //Public

		#endregion //Properties

		#region Methods

        // Returns the rule corresponding to this symbol in the specified collection.
        // Internal so that it is not used by accident from outside the library.
        //
        internal abstract SyntaxRuleBase GetRule( SyntaxRulesCollection collection );
        #endregion //Methods
	}
	#endregion //Symbol Class

}
