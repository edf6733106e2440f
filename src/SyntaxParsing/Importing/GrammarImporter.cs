using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.ComponentModel;

namespace Infragistics.SyntaxParsing.Importing
{
	/// <summary>
	/// Imports a grammar based on known notation standard and contained within a string containing the 
	/// formatted grammar.
	/// </summary>
	public class GrammarImporter
	{
		#region Private Constants
		/// <summary>
		/// Matches a pair of quote symbols that are not preceded by a backslash. It is lazy, so a
		/// match ends at the first unescaped closing quote, and without Singleline a literal cannot
		/// span lines. Callers accept a match only when it starts at index 0.
		/// </summary>
		private const string pattern_EverythingInQuotes					= @"(?<!\\){0}.*?(?<!\\){0}";
		/// <summary>
		/// Matches the end-of-statement symbol only when the quote symbol does not directly precede
		/// it.
		/// </summary>
		private const string pattern_NotInQuotes						= @"(?<!{0}){1}(?<!{0})";
		/// <summary>
		/// Greedy: a match spans from the first opening symbol to the last closing symbol on the
		/// line, so nested blocks are taken whole.
		/// </summary>
		private const string pattern_Grouping							= @"{0}.*{1}";
		/// <summary>
		/// Lazy and without Singleline: a special sequence ends at the next delimiter and cannot
		/// cross a line break.
		/// </summary>
		private const string pattern_SpecialSequence					= @"{0}.*?{0}";
		/// <summary>
		/// Used with Singleline, so a comment may span lines. It is lazy, so a comment ends at the
		/// first closing symbol and comments do not nest.
		/// </summary>
		private const string pattern_CommentBlock						= @"{0}(.*?){1}";
		/// <summary>
		/// An optional count and optional whitespace before the repetition symbol, so both "3 *"
		/// and "*" match. The pattern is not anchored, so callers check Index == 0.
		/// </summary>
		private const string pattern_RepetitionOperator					= "[0-9]*[\\s\n\t]*{0}";
		private const string pattern_Integer							= @"\d+";
		/// <summary>
		/// Anchored at the start of the text; the first character cannot be a digit.
		/// </summary>
		private const string pattern_Identifier							= @"^[a-zA-Z_@\p{L}][a-zA-Z0-9_@\p{L}]*"; // EBNF: ('_' | 'letter') {'_' | 'letter' | 'digit'}
		#endregion // Private Constants

		#region Private Variables

		private GrammarNotation notationDefinition;
		/// <summary>
		/// Case-insensitive, so "Expr" and "expr" share one entry.
		/// </summary>
		private Dictionary<string, GrammarStatement> statements = new Dictionary<string, GrammarStatement>(StringComparer.InvariantCultureIgnoreCase);
		private string input;
		private string newLine;
		private string autoDetectedNewLine;
		private Grammar grammar;
		private Regex regexWhitespace = new Regex(@"[\s\n\t]+");

		private Regex regexSpecialSequence;
		private Regex regexQuotes;
		private Regex regexGrouping;
		private Regex regexOptionalGrouping;
		private Regex regexRepetitionGrouping;
		private Regex regexCommentBlock;
		private Regex regexRepetitionOperator;
		private Regex regexInteger;
		private Regex regexAssignmentOperator;
		private Regex regexIdentifier;

		private Dictionary<int, CommentBlock> comments;
		private Dictionary<int, SpecialSequence> specialSequences;
		private Dictionary<int, WhitespaceToken> whitespace;
		private Dictionary<int, SymbolToken> symbolTokens;
		
		internal List<ImportError> errors;
		private Dictionary<SyntaxRuleBase, StatementToken> tokenTable;
		private Dictionary<string, TerminalSymbol> terminalSymbolNameTable;
		private string startSymbolName;
		private ImportResult lastResult;
		private Dictionary<string, StatementTokenType> operators;
		private List<StatementToken> tokenList;
		private List<int> newLines;
		private bool createTokens = true;
		#endregion // Private Variables

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the GrammarImporter class using the EBNF notation standard.
		/// </summary>
		public GrammarImporter()
            : this(GrammarNotation.EBNFDefinition)
		{
		}

		/// <summary>
		/// Initializes a new instance of the GrammarImporter class using the specified notation.
		/// </summary>
		/// <param name="notationDefinition">The grammar notation definition that will be used to parse the grammar.</param>
		public GrammarImporter( GrammarNotation notationDefinition )
		{
			if ( notationDefinition == null )
				throw new ArgumentNullException( "notationDefinition" );

			this.notationDefinition = notationDefinition;
			// Compared by reference: only the built-in EBNF instance skips VerifyPropertyValues,
			// and every other instance is verified here.
			if ( this.notationDefinition != GrammarNotation.EBNFDefinition )
				GrammarNotation.VerifyPropertyValues( this.notationDefinition );
		}


		#endregion // Constructor

		#region Internal Properties

		#region Internal

		#region Comments
		/// <summary>
		/// Gets the <see cref="CommentBlock"/>s that were parsed from the grammar.
		/// </summary>
		public IEnumerable<CommentBlock> Comments
		{
			get { return this.CommentTable.Values; }
		}

		/// <summary>
		/// Returns the table of comments that were found during import.
		/// </summary>
		private Dictionary<int, CommentBlock> CommentTable
		{
			get
			{
				if ( this.comments == null )
					this.comments = new Dictionary<int, CommentBlock>( );

				return this.comments;
			}
		}
		#endregion // Comments

		#region SpecialSequences
		/// <summary>
		/// Gets the <see cref="SpecialSequence"/>s that were parsed from the grammar.
		/// </summary>
		public IEnumerable<SpecialSequence> SpecialSequences
		{
			get { return this.SpecialSequenceTable.Values; }
		}

		/// <summary>
		/// Returns the table of special sequences that were found during import.
		/// </summary>
		internal Dictionary<int, SpecialSequence> SpecialSequenceTable
		{
			get
			{
				if ( this.specialSequences == null )
					this.specialSequences = new Dictionary<int, SpecialSequence>( );

				return this.specialSequences;
			}
		}
		#endregion // SpecialSequences 

		#region SymbolTokens
		/// <summary>
		/// Returns the table of symbol tokens that were found during import.
		/// </summary>
		internal Dictionary<int, SymbolToken> SymbolTokens
		{
			get
			{
				if ( this.symbolTokens == null )
					this.symbolTokens = new Dictionary<int, SymbolToken>( );

				return this.symbolTokens;
			} 
		}
		#endregion //SymbolTokens

		#region StatementTable
		internal Dictionary<string, GrammarStatement> StatementTable
		{
			get { return this.statements; }
		}
		#endregion // StatementTable

		#region Notation
		/// <summary>
		/// Returns the notation definition that is used during the import operation.
		/// </summary>
		/// <remarks>The NotationDefinition provides the GrammarImporter with the list of symbols to use when
		/// importing the grammar.</remarks>
		public GrammarNotation Notation
		{
			get { return this.notationDefinition; }
		}
		#endregion // Notation

		#region RegexQuotes
		internal Regex RegexQuotes
		{
			get
			{
				if ( this.regexQuotes == null )
				{
					String escapedSymbol = this.notationDefinition.QuoteSymbol;
					escapedSymbol = Regex.Escape( escapedSymbol );

					this.regexQuotes = new Regex( String.Format( GrammarImporter.pattern_EverythingInQuotes, escapedSymbol ) );
				}

				return this.regexQuotes;
			}
		}
		#endregion // RegexQuotes

		#region RegexGrouping
		internal Regex RegexGrouping
		{
			get
			{
				if ( this.regexGrouping == null )
				{
					String escapedOpening = this.notationDefinition.GroupingBlockOpeningSymbol;
					String escapedClosing = this.notationDefinition.GroupingBlockClosingSymbol;

					escapedOpening = Regex.Escape( escapedOpening );
					escapedClosing = Regex.Escape( escapedClosing );

					this.regexGrouping = new Regex( String.Format( GrammarImporter.pattern_Grouping, escapedOpening, escapedClosing ) );
				}

				return this.regexGrouping;
			}
		}
		#endregion // RegexGrouping

		#region RegexOptionalGrouping
		internal Regex RegexOptionalGrouping
		{
			get
			{
				if ( this.regexOptionalGrouping == null )
				{
					String escapedOpening = this.notationDefinition.OptionalBlockOpeningSymbol;
					String escapedClosing = this.notationDefinition.OptionalBlockClosingSymbol;

					escapedOpening = Regex.Escape( escapedOpening );
					escapedClosing = Regex.Escape( escapedClosing );

					this.regexOptionalGrouping = new Regex( String.Format( GrammarImporter.pattern_Grouping, escapedOpening, escapedClosing ) );
				}

				return this.regexOptionalGrouping;
			}
		}
		#endregion // RegexOptionalGrouping

		#region RegexRepetitionGrouping
		internal Regex RegexRepetitionGrouping
		{
			get
			{
				if ( this.regexRepetitionGrouping == null )
				{
					String escapedOpening = this.notationDefinition.RepetitionBlockOpeningSymbol;
					String escapedClosing = this.notationDefinition.RepetitionBlockClosingSymbol;

					escapedOpening = Regex.Escape( escapedOpening );
					escapedClosing = Regex.Escape( escapedClosing );

					this.regexRepetitionGrouping = new Regex( String.Format( GrammarImporter.pattern_Grouping, escapedOpening, escapedClosing ) );
				}

				return this.regexRepetitionGrouping;
			}
		}
		#endregion // RegexRepetitionGrouping

		#region RegexRepetitionOperator
		internal Regex RegexRepetitionOperator
		{
			get
			{
				if ( this.regexRepetitionOperator == null )
				{
					String escapedSymbol = notationDefinition.RepetitionOperatorSymbol;
					escapedSymbol = Regex.Escape( escapedSymbol );

					this.regexRepetitionOperator = new Regex( String.Format( GrammarImporter.pattern_RepetitionOperator, escapedSymbol ) );
				}

				return this.regexRepetitionOperator;
			} 
		}
		#endregion // RegexRepetitionOperator

		#region RegexSpecialSequence
		internal Regex RegexSpecialSequence
		{
			get
			{
				String escapedSymbol = notationDefinition.SpecialSequenceSymbol;

				if ( this.regexSpecialSequence == null )
				{
					escapedSymbol = Regex.Escape( escapedSymbol );
					string pattern = String.Format( GrammarImporter.pattern_SpecialSequence, escapedSymbol );
					this.regexSpecialSequence = new Regex( pattern );
				}

				return this.regexSpecialSequence;
			}
		}
		#endregion // RegexSpecialSequence

		#region RegexCommentBlock
		internal Regex RegexCommentBlock
		{
			get
			{
				if ( this.regexCommentBlock == null )
				{
					String commentOpen = this.notationDefinition.CommentBlockOpeningSymbol;
					String commentClose = this.notationDefinition.CommentBlockClosingSymbol;

					commentOpen = Regex.Escape( commentOpen );
					commentClose = Regex.Escape( commentClose );

					string pattern = String.Format( GrammarImporter.pattern_CommentBlock, commentOpen, commentClose );
					this.regexCommentBlock = new Regex( pattern, RegexOptions.Singleline );
				}

				return this.regexCommentBlock;
			}
		}
		#endregion // RegexCommentBlock

		#region RegexInteger
		internal Regex RegexInteger
		{
			get
			{
				if ( this.regexInteger == null )
					this.regexInteger = new Regex( GrammarImporter.pattern_Integer );

				return this.regexInteger;
			}
		} 
		#endregion // RegexInteger

		#region RegexAssignmentOperator
		internal Regex RegexAssignmentOperator
		{
			get
			{
				if ( this.regexAssignmentOperator == null )
				{
					String escapedSymbol = this.notationDefinition.AssignmentSymbol;
					escapedSymbol = Regex.Escape( escapedSymbol );

					this.regexAssignmentOperator = new Regex( escapedSymbol );
				}

				return this.regexAssignmentOperator;
			}
		}
		#endregion // RegexAssignmentOperator

		#region RegexIdentifier
		internal Regex RegexIdentifier
		{
			get
			{
				if ( this.regexIdentifier == null )
					this.regexIdentifier = new Regex( GrammarImporter.pattern_Identifier );

				return this.regexIdentifier;
			}
		}
		
		/// <remarks>
		/// <para class="body">
		/// This member returns the Regex pattern that is used to match valid identifiers within a
		/// grammar. You would typically use this member to determine if a particular identifier should
		/// be escaped or formatted in some way when creating an output file that matches the notation
		/// used by the GrammarImporter to import a grammar.
		/// </para>
		/// </remarks>
		public const string IdentifierRegexPattern = GrammarImporter.pattern_Identifier;
		#endregion // RegexIdentifier
		#endregion // Internal

		#region Grammar
		/// <summary>
		/// The object representation of the grammar that has been imported.
		/// </summary>
		/// <value>Returns the Grammar object representation of the imported grammar.</value>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable( false )]
		public Grammar Grammar
		{
			get { return this.grammar; }
		} 
		#endregion // Grammar

		#region Input
		/// <summary>
		/// The text for the grammar that is being imported.
		/// </summary>
		internal string Input
		{
			get { return input; }
		} 
		#endregion // Input

		#region NewLine
		/// <summary>
		/// Returns or sets the new line to use when parsing the input.
		/// </summary>
		/// <value>Returns the authoritative new line character to use when parsing the
		/// input. Setting this property allows a client to provide the newline character
		/// that is expected for the grammar being parsed.</value>
		/// <remarks>
		/// <para class="body">
		/// This member returns the authoritative new line character to use when parsing the
		/// input. Setting this property allows a client to override the new line that is 
		/// auto-detected when using a grammar. When a grammar string is provided to the 
		/// <see cref="GrammarImporter.Load"/> method the GrammarImporter itself will 
		/// automatically detect the new line character that is being used in the grammar.
		/// </para>
		/// </remarks>
		public string NewLine
		{
			get 
			{ 
				// Precedence is the explicitly set value, then the auto-detected one, then
				// Environment.NewLine. Setting null or empty falls back to the later choices.
				if ( string.IsNullOrEmpty( this.newLine ) )
					if ( string.IsNullOrEmpty( this.autoDetectedNewLine ) )
						return Environment.NewLine;
					else
						return autoDetectedNewLine;

				return this.newLine; 
			}

			set
			{
				if( value == this.newLine )
					return;

				// The cached newline offsets depend on NewLine, so GetLineNumber must rebuild
				// them.
				this.newLines = null;
				this.newLine = value;
			}
		} 
		#endregion // NewLine

		#region VerifyNewLine
		private void VerifyNewLine( ref string s )
		{
			if ( string.IsNullOrEmpty( s ) )
				return;

			// Environment.NewLine is tested first. Where it is "\r\n", text using it also contains
			// "\n", and the longer form must win. Text containing neither leaves any earlier
			// detection in place.
			if ( s.Contains( Environment.NewLine ) )
				this.autoDetectedNewLine = Environment.NewLine;
			else if ( s.Contains( "\n" ) )
				this.autoDetectedNewLine = "\n";
		}
		#endregion // VerifyNewLine

		#region TerminalSymbolNameTable
		internal Dictionary<string, TerminalSymbol> TerminalSymbolNameTable
		{
			get
			{
				if ( this.terminalSymbolNameTable == null )
					this.terminalSymbolNameTable = new Dictionary<string, TerminalSymbol>( StringComparer.InvariantCultureIgnoreCase );

				return this.terminalSymbolNameTable;
			} 
		} 
		#endregion // TerminalSymbolNameTable

		#region Operators
		internal Dictionary<string, StatementTokenType> Operators
		{
			get
			{
				if ( this.operators == null )
				{
					// Keys are the notation's own symbols; Add throws ArgumentException if two of
					// them are equal.
					this.operators = new Dictionary<string,StatementTokenType>( );
					this.operators.Add( this.notationDefinition.AlternationOperatorSymbol, StatementTokenType.AlternationOperator );
					this.operators.Add( this.notationDefinition.ConcatenationOperatorSymbol, StatementTokenType.ConcatenationOperator );
					this.operators.Add( this.notationDefinition.NegationOperatorSymbol, StatementTokenType.NegationOperator );
					this.operators.Add( this.notationDefinition.ConjunctionOperatorSymbol, StatementTokenType.ConjunctionOperator );
					this.operators.Add( this.notationDefinition.RepetitionOperatorSymbol, StatementTokenType.SyntacticFactor );
					this.operators.Add( this.notationDefinition.GroupingBlockOpeningSymbol, StatementTokenType.Group );
					this.operators.Add( this.notationDefinition.OptionalBlockOpeningSymbol, StatementTokenType.OptionalGroup );
					this.operators.Add( this.notationDefinition.RepetitionBlockOpeningSymbol, StatementTokenType.RepetitionGroup );
				}

				return this.operators;
			} 
		} 
		#endregion // Operators

		#region Tokens
		/// <summary>
		/// The collection of tokens that represent the input grammar.
		/// </summary>
		/// <remarks>
		/// <para class="body">
		/// The Tokens collection is used to provide information about what the parser found within
		/// the grammar it attempted to import. The tokens provides not only the tyep of data that 
		/// was parsed from the grammar but how the importer interpreted the input.
		/// </para>
		/// </remarks>
		public IEnumerable<StatementToken> Tokens
		{
			get
			{
				return this.TokenList;
			}
		}

		private List<StatementToken> TokenList
		{
			get
			{
				if ( this.tokenList == null )
					this.tokenList = new List<StatementToken>();

				return this.tokenList;
			}
		}
		#endregion // Tokens

		#endregion // Internal Properties

		#region Internal Methods
		// We need to track the tokens for the rules because we'll need it to skip
		// unnecessary tokens - like things inside delimiters.
		//
		internal void AddTokenForRule( SyntaxRuleBase rule, StatementToken token )
		{
			// Only the first token recorded for a rule is kept.
			if ( this.tokenTable == null )
				this.tokenTable = new Dictionary<SyntaxRuleBase,StatementToken>();

			if ( !this.tokenTable.ContainsKey( rule ) )
				this.tokenTable.Add( rule, token );
		}

		internal void ClearTokenTable( )
		{
			if ( this.tokenTable != null )
				this.tokenTable.Clear();
		}

		/// <summary>
		/// Resets per-import state so the same importer can Load again. The Grammar instance is
		/// kept and reset rather than replaced. The regexes built from the notation are kept, since
		/// the notation is set only in the constructor.
		/// </summary>
		internal void Initialize()
		{
			// No need to reset the NewLine -- shouldn't change w/ Reset
			this.startSymbolName = null;
			// The newline offsets belong to the last input, so they are rebuilt for the next one.
			this.newLines = null;

            if ( this.statements != null )
            	this.statements.Clear();

            if ( this.errors != null )
            	this.errors.Clear();

            if ( this.whitespace != null )
            	this.whitespace.Clear();

            if ( this.comments != null )
            	this.comments.Clear();

            if ( this.specialSequences != null )
            	this.specialSequences.Clear();

            if ( this.terminalSymbolNameTable != null )
            	this.terminalSymbolNameTable.Clear();

			if ( this.symbolTokens != null )
				this.symbolTokens.Clear();

			if ( this.tokenList != null )
				this.tokenList.Clear();

            if ( this.grammar == null )
            	this.grammar = new Grammar();
            else
            	this.grammar.Reset();

			// We will not reset the repetion operator or the whitespace regular
			// expressions since they pertain to the current notation standards.
		} 

		#region HandleComments
		private string HandleComments( string initialInput, bool addToTable )
		{
			Regex comments = this.RegexCommentBlock;
			Dictionary<int, CommentBlock> table = this.CommentTable;
			MatchEvaluator eval = delegate( Match m ) 
			{
				// Only the first comment recorded at a position is kept. The empty replacement
				// matters only to the returned string.
				if ( addToTable && !table.ContainsKey( m.Index ) )
					table.Add( m.Index, new CommentBlock( this, m.Value, m.Index ) );

				return String.Empty;
			};

			return comments.Replace( initialInput, eval );
		}
		#endregion // HandleComments

		#region HandleSpecialSequences
		private string HandleSpecialSequences( string initialInput, bool addToTable )
		{
			Regex specialSequence = this.RegexSpecialSequence;
			Dictionary<int, SpecialSequence> table = this.SpecialSequenceTable;
			MatchEvaluator eval = delegate( Match m ) 
			{
				if ( addToTable && !table.ContainsKey( m.Index ) )
					table.Add( m.Index, new SpecialSequence( this, m.Value, m.Index ));

				return String.Empty;
			};

			return specialSequence.Replace( initialInput, eval );
		}
		#endregion // HandleSpecialSequences

		#region HandleWhitespace
		private void HandleWhitespace( string initialInput, bool addToTable )
		{
			if ( this.whitespace == null )
				this.whitespace = new Dictionary<int, WhitespaceToken>();

			MatchEvaluator eval = delegate( Match m ) 
			{
				if ( addToTable && !this.whitespace.ContainsKey( m.Index ) )
					this.whitespace.Add( m.Index, new WhitespaceToken( this, m.Value, m.Index ) );

				return String.Empty;
			};

			this.regexWhitespace.Replace( initialInput, eval );
		}
		#endregion // HandleWhitespace

		#endregion // Internal Methods

		#region Public Methods

		#region Load
		/// <summary>
		/// Parse a grammar contained in a string.
		/// </summary>
		/// <param name="input">A string containing the grammar to import.</param>
		/// <returns>An <see cref="ImportResult"/> instance from the import operation.</returns>
		public ImportResult Load( string input )
		{
			return this.LoadHelper( input );
		}
		#endregion // Load

		#region LoadHelper
		private ImportResult LoadHelper( string input )
		{
			// Reset import state
			//
			this.Initialize();

			// this.input is not changed after this point. Parsing works on local copies of the
			// reference, so Input.Substring and GetLineNumber see the full original text.
			this.input = input;

			this.VerifyNewLine( ref this.input );

			// Extract all of the whitespace and comment blocks from the input string.
			// Replace the occurrences of whitespace w/ empty string and record the character 
			// position and value.
			//
			this.HandleWhitespace( this.input, true );
			this.HandleComments( this.input, true );

			this.HandleSpecialSequences( this.input, true );

			// Parse the grammar and it's statements.
			//
			List<GrammarStatement> statements = this.ParseStatements( );
			// Only the first statement for a key, compared case-insensitively, is stored. Later
			// ones get no rule tree.
			foreach ( GrammarStatement statement in statements )
			{
				if ( !this.StatementTable.ContainsKey( statement.Key ) )
					this.StatementTable.Add( statement.Key, statement );
			}

			// Build the rule tree.
			//
			this.BuildRuleTree( );

			// Set the grammar start symbol.
			//
			if ( !string.IsNullOrEmpty( startSymbolName ) )
				grammar.StartSymbol = grammar.NonTerminalSymbols[ startSymbolName ];

			// Runs last because it reuses the symbol tokens held in the stored statements' token
			// lists.
			this.CreateTokens( this.input );

			// Return the results.
			//
			lastResult = new ImportResult( errors );
			// errors is created on the first LogError, so it can be null here if nothing has ever
			// been logged.
			return lastResult;
		} 
		#endregion // LoadHelper

		#region LoadFromFile
		/// <summary>
		/// Loads a grammar from a file.
		/// </summary>
		/// <param name="filename">A string containing the name of the file that contains a grammar for import.</param>
		/// <returns>An <see cref="ImportResult"/> instance from the import operation.</returns>
		/// <remarks>
		/// The file contents will be loaded using the unicode encoding format.
		/// </remarks>
		public ImportResult LoadFromFile( String filename )
		{
			// Encoding.Unicode is UTF-16 little-endian. ReadAllText still follows a byte order
			// mark when one is present.
			return this.LoadFromFile( filename, Encoding.Unicode );
		}

		/// <summary>
		/// Loads a grammar from a file.
		/// </summary>
		/// <param name="filename">A string containing the name of the file that contains a grammar for import.</param>
		/// <param name="encoding">The text encoding to use when loading the file.</param>
		/// <returns>An <see cref="ImportResult"/> instance from the import operation.</returns>
		public ImportResult LoadFromFile( String filename, Encoding encoding )
		{
			if ( !File.Exists( filename ) )
				throw new FileNotFoundException();

			String grammar = File.ReadAllText( filename, encoding );

			return this.LoadHelper( grammar );
		} 
		#endregion // LoadFromFile

		#region ParseStatement
		/// <summary>
		/// Parses one statement from the front of input. Every Consume call keeps one rule: charPos
		/// is always the offset of input's first character within Input. That is how the comments,
		/// special sequences and whitespace recorded during Load are found again by position.
		/// Returns null when only whitespace remains, or after logging an error when the statement
		/// cannot be used. Text consumed up to that point is not put back.
		/// </summary>
		private GrammarStatement ParseStatement( ref string input, ref int charPos, Dictionary<string, object> identifiers )
		{
			String endOfStatement = this.notationDefinition.EndOfStatementSymbol;
			String assignmentSymbol = this.notationDefinition.AssignmentSymbol;
			String quote = this.notationDefinition.QuoteSymbol;
			String specialSequence = this.notationDefinition.SpecialSequenceSymbol;

			GrammarStatement statement = null;

			// Hold the tokens until we have finished parsing the statement.
			//
			List<StatementToken> left = new List<StatementToken>( );
			List<StatementToken> right = new List<StatementToken>( );

			Regex regexIdentifier = this.RegexIdentifier;
			Regex regexQuotes = this.RegexQuotes;

			// This variable holds two different things. Before the assignment symbol it holds the
			// start of a quoted literal found on the left side, and any value of 0 or more later
			// logs InvalidAssignment. It is reset to -1 before the right-side phase, where it
			// records where the end-of-statement symbol was found.
			int endOfStatementPosition = -1;

			// Track the terminal symbols in the grammar.
			//
			TerminalSymbolsCollection terminalSymbols = this.grammar.TerminalSymbols;

			// Track the non-terminal symbol declarations.
			//
			NonTerminalSymbolsCollection nonTerminalSymbols = this.grammar.NonTerminalSymbols;

			// Current token.
			StatementToken token = null;
			IdentifierToken identifier = null;
			// The identifier used to declare the statement.
			// Text format: <identifier>=<identifier>;
			// TFS31541: When the right hand side of an assignment has more than one identifier, the parser assumes that the first identifier is 
			// declaring the statement, instead of the last identifier.  Fix this problem by tracking 
			// additional non-terminal symbols and only using the last one declared.
			//
			AssignmentToken assignmentToken = null;
			// Each identifier after the first is added here, and identifier always ends up as the
			// last one. Example: "a b c =" declares c and logs InvalidDeclaration at b and c. "a b
			// =" declares b and logs nothing here, because the list then holds only one entry.
			List<StatementToken> additionalIdentifiers = null;

			// Consume any whitespace before the statement.
			//
			charPos += this.HandleWhitespace( ref input );
			if ( input.Length == 0 )
				// We could have had a comment string or just whitespace.
				//
				return null;

			// Store the charPos since it will be reset during parsing.
			//
			int statementCharPos = charPos;

			// Phase 1: here we are trying to determine the left side of the statement (the part before
			// the '=' symbol.
			//
			bool isSpecialSequenceStatement = false;
			while ( input.Length > 0 && assignmentToken == null )
			{
				// Again if we identify whitespace here we need to consume any that comes before a valid
				// statement construct.
				charPos += this.HandleWhitespace( ref input );

				//
				// Comment blocks.
				//
				CommentBlock comment = this.ParseComment( ref input, ref charPos );
				// If we identify a comment then skip all over that stuff.
				if ( comment != null )
					continue;

				SpecialSequence ss = this.ParseSpecialSequence( ref input, ref charPos );
				if ( ss != null )
				{
					left.Add( ss );
				}
				else
				{
					//
					// Terminal symbol.
					//
					token  = this.ParseTerminalSymbol( null, null, regexQuotes, quote, terminalSymbols, ref input, ref charPos );
					if ( token != null )
					{
						// The start of the literal is used only as a flag for the
						// InvalidAssignment check after the loop.
						endOfStatementPosition = charPos - token.Text.Length;
						left.Add( token );
					}
					else
					{
						//
						// Identifiers.
						//
						token = this.ParseIdentifier( ref input, ref charPos );
						if ( token != null )
						{
							if ( identifier != null )
							{
								if ( additionalIdentifiers == null )
									additionalIdentifiers = new List<StatementToken>();

								additionalIdentifiers.Add( token as IdentifierToken );
							}

							identifier = token as IdentifierToken;

							// Verify identifiers for duplication.
							//
							if ( identifiers.ContainsKey( identifier.Text ) )
								this.LogError( identifier.CharacterPosition, ImportErrorReason.DuplicateIdentifier, identifier.Text );
							else
								identifiers.Add( identifier.Text, null );

							left.Add( token );
						
						}
						else
						{
							//
							// Assignment.
							//
							if ( input.StartsWith( assignmentSymbol ) )
							{
								assignmentToken = new AssignmentToken( null, assignmentSymbol, charPos );
								token = assignmentToken;
								charPos += StatementToken.Consume( ref input, token.Text.Length );

								left.Add( token );

								continue;
							}
							else
							{
								// Give up if we don't find any of the above.
								break;
							}
						}
					}
				}
			}

			// Attempt to determine if this is a specialsequence based on the name of the
			// left side operand.
			// In specialsequences, the left side cannot indicate anything other than the name.
			//
			SpecialSequence nameSpecialSequence = null;
			// Only the left side is searched, so a grammar-name sequence after the assignment
			// symbol does not make this a grammar-name statement.
			bool isGrammarName = HasSpecialSequence( left, SpecialSequenceType.GrammarName, out nameSpecialSequence );

			// Statement validations and error producers.
			//
			if ( assignmentToken == null )
			{
				// This test comes before the empty-left test, so a statement with no assignment
				// symbol always reports MissingAssignmentSymbol.
				this.LogError( charPos, ImportErrorReason.MissingAssignmentSymbol );
				return null;
			}

			if ( left.Count == 0 )
			{
				// If we found nothing barfola.
				this.LogError( charPos, ImportErrorReason.UnrecognizedContent );
				return null;
			}

			if ( identifier == null && nameSpecialSequence == null )
			{
				// If we couldn't determine the left side.
				this.LogError( charPos, ImportErrorReason.MissingDeclaration );
				return null;
			}

			// Fires only for three or more left-side identifiers; see the example at
			// additionalIdentifiers.
			if ( additionalIdentifiers != null && additionalIdentifiers.Count > 1 )
			{
				foreach ( StatementToken extraIdentifier in additionalIdentifiers )
					this.LogError( extraIdentifier.CharacterPosition, ImportErrorReason.InvalidDeclaration, extraIdentifier.Text );
			}

			// Are we in an assignment?
			// Cheap test to see if we are inside of a string.
			if ( endOfStatementPosition >= 0 )
				this.LogError( charPos, ImportErrorReason.InvalidAssignment );

			// Create the statement type based on what type of statement it will be 
			// and advance the charpos to the start of the right side of the statement.

			if ( nameSpecialSequence != null )
			{
				// The grammar name special sequence.
				statement = new GrammarPropertyStatement( this, null, statementCharPos );
			}
			else if ( HasSpecialSequence( left, SpecialSequenceType.TerminalSymbolDeclaration )  )
			{
				// A grammar-name sequence takes precedence over a terminal declaration sequence on
				// the same left side. A left side with neither becomes a non-terminal declaration.
				isSpecialSequenceStatement = true;
				statement = new TerminalSymbolDeclarationStatement( this, null, statementCharPos );
			}
			else
			{
				statement = new NonTerminalSymbolDeclarationStatement( this, null, statementCharPos );
			}


			// Phase 2: Here we are trying to identify the right side of the statement (the part after the
			// '=' symbol.
			//
			endOfStatementPosition = -1;
			// Set only in terminal declaration statements.
			TerminalSymbolToken termSymbol = null;
			LiteralStringToken nameStringToken = null;
			while ( input.Length > 0 )
			{
				charPos += this.HandleWhitespace( ref input );

				//
				// Comment blocks.
				//
				CommentBlock commentBlock = this.ParseComment( ref input, ref charPos );
				// If we identify a comment then skip all over that stuff.
				if ( commentBlock == null )
				{
					SpecialSequence ss = this.ParseSpecialSequence( ref input, ref charPos );
					if ( ss != null )
					{
						right.Add( ss );
					}
					else
					{
				
						#region //Literals
						// In a grammar-name statement only a quoted literal is taken as the value.
						// Terminal symbols and operators are not parsed here.
						if ( isGrammarName )
						{
							//
							// Literals
							//
							token = this.ParseLiteralString( statement, regexQuotes, quote, ref input, ref charPos );
							if ( token != null )
							{
								nameStringToken = token as LiteralStringToken;
								right.Add( token );
								continue;
							}
						}
						#endregion //Literals

						#region //Terminal Symbols
						else
						{
							string name = null;
							// In a terminal declaration, the new TerminalSymbol is named after the
							// declared identifier instead of its literal text.
							if ( isSpecialSequenceStatement && identifier != null )
								name = identifier.Text;

							//
							// Terminal symbol.
							//
							token = this.ParseTerminalSymbol( statement, name, regexQuotes, quote, terminalSymbols, ref input, ref charPos );
							if ( token != null )
							{
								if ( isSpecialSequenceStatement )
									termSymbol = token as TerminalSymbolToken;

								right.Add( token );
								continue;
							}
						}
						#endregion //Terminal Symbols

						#region //Redundancy
						// Operators are parsed only in non-terminal declarations.
						if ( !isSpecialSequenceStatement && !isGrammarName )
						{
							//
							// Repetition, Alternation, Optional, and Grouping operators
							//
							token = StatementToken.ParseOperator( this, statement as NonTerminalSymbolDeclarationStatement, false, ref input, ref charPos );
							if ( token != null )
							{
								right.Add( token );
								continue;
							}
						}
						#endregion //Redundancy

						#region //Identifiers
						//
						// Identifiers
						//
						token = this.ParseIdentifier( ref input, ref charPos );
						if ( token != null )
						{
							right.Add( token );
						}
						else
						{
							// A statement is only over when the end of statement symbol is specified.
							// Look for the end of the statement.
							//
							if ( input.StartsWith( endOfStatement ) || input.Length == 0 )
							{
								// Remember where we found the end of the statement.
								//
								endOfStatementPosition = charPos;

								// Bypass the end of statement operator.
								// (A statement does not always containe the EOS operator)
								if ( input.Length > 0 )
									charPos += StatementToken.Consume( ref input, endOfStatement.Length );
								else
								{
									// Running out of input ends the statement. A
									// MissingEndOfStatement error is logged at the last right-side
									// token, but the statement is still returned.
									int currentCharPos = charPos;
									string consumed = string.Empty;
									if ( right.Count > 0 )
									{
										currentCharPos = right[right.Count - 1].CharacterPosition;
										consumed = right[right.Count - 1].Text;
									}
									this.LogError( currentCharPos, ImportErrorReason.MissingEndOfStatement, consumed );
								}

								break;
							}

							// Was it a misplaced opening grouping symbol?
							//
							string groupingSymbol = null;
							// Reached only when the front of input is neither an identifier nor
							// the end of the statement. A stray grouping symbol is reported and
							// skipped so the rest of the statement can still be parsed.
							if ( StatementToken.StartsWithGroupOpeningSymbol( this, input, out groupingSymbol ) )
							{
								this.LogError( charPos, ImportErrorReason.GroupingSymbolMismatch, groupingSymbol );
								charPos += StatementToken.Consume( ref input, groupingSymbol.Length );
								continue;
							}

							// Was it a misplaced closing grouping syymbol?
							//
							if ( StatementToken.StartsWithGroupClosingSymbol( this, input, out groupingSymbol ) )
							{
								this.LogError( charPos, ImportErrorReason.GroupingSymbolMismatch, groupingSymbol );
								charPos += StatementToken.Consume( ref input, groupingSymbol.Length );

								continue;
							}

							// Any other character ends the right side without recording an end
							// position. The statement is then dropped with MissingEndOfStatement.
							break;
						}
						#endregion //Identifiers
					}
				}
			}


			// Statement validations before returning.
			//

			if ( endOfStatementPosition < 0 )
			{
				// Missing end of statement.
				this.LogError( charPos, ImportErrorReason.MissingEndOfStatement );
				return null;
			}

			if ( right.Count == 0 )
			{
				// We have nothing to report.
				this.LogError( endOfStatementPosition, ImportErrorReason.MissingOperand, endOfStatement );
				return null;
			}

			if ( isGrammarName )
			{
				if ( nameStringToken == null )
				{
					// We don't have a string to assign the name to.
					this.LogError( charPos, ImportErrorReason.InvalidAssignment );
					return null;
				}
			}
			else if ( isSpecialSequenceStatement && termSymbol == null )
			{
				// Terminal symbol declarations have to have a terminal symbol.
				//
				this.LogError( charPos, ImportErrorReason.InvalidTerminalDeclaration );
				return null;
			}
			else
			{
				// Validate against duplicate identifiers.
				if ( nonTerminalSymbols.Exists( identifier.Text )
					|| this.TerminalSymbolNameTable.ContainsKey( identifier.Text ) )
					this.LogError( identifier.CharacterPosition, ImportErrorReason.DuplicateIdentifier );
			}


			//*********************************************************
			//*********************************************************
			// Handle the statement declarations.
			//*********************************************************
			//*********************************************************

			// Set the statement text.  Don't include the whitespace in the input string after the
			// statement.
			//
			int length = endOfStatementPosition - statementCharPos;
			// Substring of the original text. statementCharPos and the end position are absolute
			// offsets into Input, so Text runs from the statement's first non-whitespace character
			// up to, but not including, the end-of-statement symbol. Example: "a=b;" at offset 0
			// ends at 3 and gives Text "a=b".
			statement.Text = this.Input.Substring( statementCharPos, length );

			// Declare the statement and verify that the statement was not a duplicate.
			//
			NonTerminalSymbolDeclarationStatement ntsDeclaration = statement as NonTerminalSymbolDeclarationStatement;
			TerminalSymbolDeclarationStatement tsDeclaration = statement as TerminalSymbolDeclarationStatement;
			GrammarPropertyStatement grammarNameStatement = statement as GrammarPropertyStatement;

			if ( ntsDeclaration != null )
			{
				NonTerminalSymbol nonTermSymbol = null;
				// identifier is not null here: the check after the left-side loop returned when
				// both it and the grammar-name sequence were null, and grammar-name statements do
				// not take this branch. On a duplicate, the existing symbol is reused, so this
				// declaration points at the first statement's symbol.
				if ( !nonTerminalSymbols.Exists( identifier.Text, out nonTermSymbol ) )
					nonTermSymbol = nonTerminalSymbols.Add( identifier.Text );
				else
					this.LogError( identifier.CharacterPosition, ImportErrorReason.DuplicateIdentifier );

				NonTerminalSymbolDeclaration stmtIdentifier = new NonTerminalSymbolDeclaration( statement, nonTermSymbol, identifier.CharacterPosition );

				// Offset of the right side within Text. Example: a statement at 10 reading "expr =
				// term;" with "=" at 15 gives 15 - 10 + 1 = 6, so the right side starts at
				// Text[6].
				ntsDeclaration.SetNonTerminalSymbolName( nonTermSymbol.Name, stmtIdentifier, ( assignmentToken.CharacterPosition - statementCharPos + assignmentSymbol.Length ) );

				// Keyed by position, and the first token at a position is kept. References added
				// later by GetSymbolTokens do not replace these declarations.
				if ( this.createTokens && !this.SymbolTokens.ContainsKey( stmtIdentifier.CharacterPosition ) )
					this.SymbolTokens.Add( stmtIdentifier.CharacterPosition, stmtIdentifier );

				// Verify whether the statement is the start symbol.
				// EBNFDef: any statements that are preceeded with '*'
				//
				if ( HasSpecialSequence( left, SpecialSequenceType.StartSymbol ) )
					this.SetStartSymbolName( stmtIdentifier );
			}
			else if ( tsDeclaration != null )
			{
				if ( termSymbol == null )
					this.LogError( charPos, ImportErrorReason.UnrecognizedContent );

				// termSymbol is not null here; statements without one returned earlier.
				if ( !this.TerminalSymbolNameTable.ContainsKey( identifier.Text ) )
					this.TerminalSymbolNameTable.Add( identifier.Text, termSymbol.TerminalSymbol );
				else
					this.LogError( identifier.CharacterPosition, ImportErrorReason.DuplicateIdentifier );

				// No need to add it to the symbols table, it already exists there.
				TerminalSymbolDeclaration stmtIdentifier = new TerminalSymbolDeclaration( statement, termSymbol.TerminalSymbol, identifier.Text, identifier.CharacterPosition );
				tsDeclaration.TerminalSymbolDeclaration = stmtIdentifier;
				if ( this.createTokens && !this.SymbolTokens.ContainsKey( stmtIdentifier.CharacterPosition ) )
					this.SymbolTokens.Add( stmtIdentifier.CharacterPosition, stmtIdentifier );

				// Ignore-case is tested first, so when both sequences appear on the right side the
				// regex one has no effect. A regex that fails VerifyRegex is logged, and the
				// symbol keeps its current comparison.
				if ( HasSpecialSequence( right, SpecialSequenceType.TerminalSymbolLiteralIgnoreCase ) )
					termSymbol.TerminalSymbol.Comparison = TerminalSymbolComparison.LiteralIgnoreCase;
				else if ( HasSpecialSequence( right, SpecialSequenceType.TerminalSymbolRegex ) )
				{
					Regex r = Utilities.VerifyRegex( termSymbol.TerminalSymbol.Value, null );
					if ( r == null )
						this.LogError( termSymbol.CharacterPosition, ImportErrorReason.InvalidRegularExpression, termSymbol.Text );
					else
						termSymbol.TerminalSymbol.Comparison = TerminalSymbolComparison.RegularExpression;
				}
			}
			else if ( grammarNameStatement != null )
			{
				this.grammar.Name = nameStringToken.Value; 
			}


			//*********************************************************
			//*********************************************************
			// Declare the symbols that are referenced in the statement.
			//*********************************************************
			//*********************************************************
			//
			if ( ntsDeclaration != null )
			{
				// A special sequence directly before a quoted terminal changes that terminal's
				// comparison. The change is made on the grammar's TerminalSymbol, not on the
				// token.
				for ( int i = 0; i < right.Count; i++ )
				{
					token = right[i];
					termSymbol = token as TerminalSymbolToken;
					if ( termSymbol != null && i > 0 )
					{
						// Verify that the previous token was not a string escape token.
						//
						SpecialSequence ss = right[ i - 1] as SpecialSequence;
						if ( ss != null )
						{
							switch ( ss.SpecialSequenceType )
							{
								case SpecialSequenceType.TerminalSymbolLiteralIgnoreCase:
									termSymbol.TerminalSymbol.Comparison = TerminalSymbolComparison.LiteralIgnoreCase;
									break;
								case SpecialSequenceType.TerminalSymbolRegex:
								{
									Regex r = Utilities.VerifyRegex( termSymbol.TerminalSymbol.Value, null );
									if ( r == null )
										this.LogError( termSymbol.CharacterPosition, ImportErrorReason.InvalidRegularExpression, termSymbol.Text );
									else
										termSymbol.TerminalSymbol.Comparison = TerminalSymbolComparison.RegularExpression;
									break;
								}
							}
						}
					}
				}
			}

			// Remove special sequences from the list.
			for ( int i = right.Count - 1; i >= 0; i-- )
				if ( right[i] is SpecialSequence )
					right.RemoveAt( i );

			// Special sequences were removed above, walking backwards so that RemoveAt does not
			// shift indices still to be visited.
			statement.TokenList = right;

			return statement;
		}

		#endregion // ParseStatement

		#region SetStartSymbolName
		private void SetStartSymbolName( NonTerminalSymbolDeclaration ntsDec )
		{
			// Only the first start symbol is kept; later ones log DuplicateStartSymbol.
			if ( ntsDec == null || ntsDec.NonTerminalSymbol == null )
				return;

			// Error if this is a duplicate start symbol declaration
			if ( !string.IsNullOrEmpty( this.startSymbolName ) )
				this.LogError( ntsDec.CharacterPosition, ImportErrorReason.DuplicateStartSymbol, ntsDec.Text );
			else
				this.startSymbolName = ntsDec.NonTerminalSymbol.Name;
		}
		#endregion // SetStartSymbolName

		#region ParseComment
		/// <summary>
		/// Matches only a comment recorded as starting exactly at charPos. Otherwise input and
		/// charPos are left unchanged.
		/// </summary>
		internal CommentBlock ParseComment( ref string input, ref int charPos )
		{
			CommentBlock result = null;
			if ( comments != null )
				if ( comments.TryGetValue( charPos, out result ) )
					charPos += StatementToken.Consume( ref input, result.Text.Length );

			return result;
		}
		#endregion // ParseComment

		#region ParseSpecialSequence
		internal SpecialSequence ParseSpecialSequence( ref string input, ref int charPos )
		{
			SpecialSequence result = null;
			if ( specialSequences != null )
				if ( specialSequences.TryGetValue( charPos, out result ) )
					charPos += StatementToken.Consume( ref input, result.Text.Length );

			return result;
		}
		#endregion // ParseSpecialSequence

		#region ParseTerminalSymbol
		internal TerminalSymbolToken ParseTerminalSymbol( GrammarStatement statement, Regex regexQuotes, string quote, TerminalSymbolsCollection terminalSymbols, ref string input, ref int charPos )
		{
			return this.ParseTerminalSymbol( statement, null, regexQuotes, quote, terminalSymbols, ref input, ref charPos );
		}

		/// <summary>
		/// Regex.Match searches the whole remaining input, so the Index == 0 test limits this to a
		/// literal at the front. The first symbol created under a name is reused for later literals
		/// with that name and keeps its value, comparison and IsExplicitlyNamed.
		/// </summary>
		internal TerminalSymbolToken ParseTerminalSymbol( GrammarStatement statement, string name, Regex regexQuotes, string quote, TerminalSymbolsCollection terminalSymbols, ref string input, ref int charPos )
		{
			TerminalSymbolToken token = null;
			Match match = regexQuotes.Match( input );
			if ( match.Success && match.Index == 0 )
			{
				// Grab the literal text from the input string.
				//
				string matchValue = match.Value.Substring( quote.Length, match.Length - ( quote.Length * 2 ) );

				bool explicitName = true;
				if ( string.IsNullOrEmpty( name ) )
				{
					explicitName = false;
					name = matchValue;
				}

				if ( !terminalSymbols.Exists( name ) )
				{
					TerminalSymbol termSymbol = terminalSymbols.Add( name, matchValue, TerminalSymbolComparison.Literal );
					termSymbol.IsExplicitlyNamed = explicitName;
				}

				token = new TerminalSymbolToken( statement, match.Value, terminalSymbols[ name ], charPos );
				charPos += StatementToken.Consume( ref input, match.Length );
			}
			return token;
		}
		#endregion // ParseTerminalSymbol

		#region ParseLiteralString
		/// <summary>
		/// Same matching as ParseTerminalSymbol, but no symbol is created or looked up.
		/// </summary>
		internal LiteralStringToken ParseLiteralString( GrammarStatement statement, Regex regexQuotes, string quote, ref string input, ref int charPos )
		{
			LiteralStringToken token = null;
			Match match = regexQuotes.Match( input );
			if ( match.Success && match.Index == 0 )
			{
				// Grab the literal text from the input string.
				//
				string matchValue = match.Value.Substring( quote.Length, match.Length - ( quote.Length * 2 ) );

				token = new LiteralStringToken( statement, match.Value, matchValue, charPos );
				charPos += StatementToken.Consume( ref input, match.Length );
			}
			return token;
		}
		#endregion // ParseLiteralString

		#region ParseIdentifier
		/// <summary>
		/// The token has no statement yet. ParseStatements later resolves it to a symbol.
		/// </summary>
		private IdentifierToken ParseIdentifier( ref string input, ref int charPos )
		{
			IdentifierToken token = null;
			Regex regexIdentifier = this.RegexIdentifier;
			Match match = regexIdentifier.Match( input );
			if ( match.Success && match.Index == 0 )
			{
				token = new IdentifierToken( null, match.Value, charPos );
				charPos += StatementToken.Consume( ref input, token.Text.Length );


			}
			return token;
		}
		#endregion // ParseIdentifier

		#region ParseWhitespace
		/// <summary>
		/// Matches only whitespace recorded as starting exactly at charPos.
		/// </summary>
		internal WhitespaceToken ParseWhitespace( ref string input, ref int charPos )
		{
			WhitespaceToken result = null;
			if ( whitespace != null )
				if ( whitespace.TryGetValue( charPos, out result ) )
					charPos += StatementToken.Consume( ref input, result.Text.Length );

			return result;
		}
		#endregion // ParseWhitespace

		#region HasSpecialSequence
		private static bool HasSpecialSequence( List<StatementToken> tokens, SpecialSequenceType type )
		{
			SpecialSequence ss = null;
			return HasSpecialSequence( tokens, type, out ss );
		}

		/// <summary>
		/// Returns the first matching sequence in list order.
		/// </summary>
		private static bool HasSpecialSequence( List<StatementToken> tokens, SpecialSequenceType type, out SpecialSequence specialSequenceToken )
		{
			specialSequenceToken = null;
			foreach ( var token in tokens )
			{
				SpecialSequence ss = token as SpecialSequence;
				if ( ss != null && ss.SpecialSequenceType == type )
				{
					specialSequenceToken = ss;
					return true;
				}
			}
			return false;
		}
		#endregion // HasSpecialSequence

		#region ParseStatements
		/// <summary>
		/// Works in two passes. All statements are parsed first, then right-side identifiers are
		/// resolved, because a rule may refer to a symbol declared further down.
		/// </summary>
		internal List<GrammarStatement> ParseStatements()
		{
			string input = this.input;
			List<GrammarStatement> statements = new List<GrammarStatement>();
#pragma warning disable 219
			String endOfStatement = this.notationDefinition.EndOfStatementSymbol;
			String quote = this.notationDefinition.QuoteSymbol;
#pragma warning restore 219			

			int charPos = 0;

			// Shared by every statement of one import. It uses the default comparer, so this
			// duplicate check is case-sensitive, unlike StatementTable.
			Dictionary<string, object> identifiers = new Dictionary<string,object>();

			while ( input.Length > 0 )
			{
				// Advance to the next useable token.
				//
				charPos += this.HandleWhitespace( ref input );
				if ( input.Length == 0 )
					break;

				// Bypass any comments.
				this.ParseComment( ref input, ref charPos );
				if ( input.Length == 0 )
					// We could have had a comment string or just whitespace.
					break;

				GrammarStatement statement = this.ParseStatement( ref input, ref charPos, identifiers );
				
				// After a failed statement, input is skipped to just past the next
				// end-of-statement symbol that lies outside comments and special sequences. If
				// there is none, an error is logged and parsing stops.
				if ( statement == null )
				{
					if ( input.Length <= 0 )
						break;

					// We didn't find an opening identifier, so we need to seek to the end of the 
					// statement, then continue.
					//
					if ( this.AdvanceToEOS( ref input, ref charPos ) )
						continue;
					else
						this.LogError( charPos, ImportErrorReason.InvalidAssignment );
					break;
				}

				statements.Add( statement );
			}


			// Now that we've got the statements we want to finish off the grammar by
			// declaring all of the symbols it contains.
			//
			// We've got a few things to do here.
			// 1) create the symbols declared in the statements
			//		Note: Ignore terminal symbols from the ntsDec statements -- declare them later.
			//
			// 2) create the references to those symbols
			//		a) Verify that the symbols declared in the right side of the statement have a
			//			declaration -- Log an error if not.
			//
			NonTerminalSymbolsCollection nonTerminals = this.grammar.NonTerminalSymbols;
			Dictionary<string, TerminalSymbol> terminals = this.TerminalSymbolNameTable;

			foreach ( GrammarStatement statement in statements )
			{
				// Skip terminal and grammar name symbol declarations since they should have already
				// been declared.
				if ( statement is TerminalSymbolDeclarationStatement || statement is GrammarPropertyStatement )
					continue;

				// turn each reference into a symbol
				List<StatementToken> tokens = statement.TokenList;
				for ( int i = 0; i < tokens.Count; i++ )
				{
					IdentifierToken id = tokens[i] as IdentifierToken;
					if ( id != null )
					{
						NonTerminalSymbol nts = null;
						TerminalSymbol terminalSymbol = null;
						// A non-terminal name takes precedence over a terminal declaration with
						// the same name. An identifier that resolves to neither stays an
						// IdentifierToken after the error is logged.
						if ( nonTerminals.Exists( id.Text, out nts ) )
						{
							tokens[i] = new NonTerminalSymbolToken( statement, nts.Name, nts, id.CharacterPosition );
						}
						else if ( terminals.TryGetValue( id.Text, out terminalSymbol ) )
						{
							tokens[i] = new TerminalSymbolToken( statement, id.Text, terminalSymbol, id.CharacterPosition, true );
						}
						else
						{
							this.LogError( id.CharacterPosition, ImportErrorReason.UndeclaredReference, id.Text );
						}
					}
				} // for each token
			} // For each statement


			// Transform the grouping statements into valid syntax tokens.
			//
			foreach ( GrammarStatement statement in statements )
			{
				// Group processing runs only after every reference in every statement has been
				// resolved by the loop above.
				NonTerminalSymbolDeclarationStatement ntsStatement = statement as NonTerminalSymbolDeclarationStatement;
				if ( ntsStatement != null )
				{
					// Convert group tokens into grouping tokens.
					//
					ntsStatement.TokenizeGroups();

					// Validate syntax statements.
					//
					ntsStatement.Validate();

					// Consolidate nested grouping operators.
					//
					ntsStatement.Reduce();

					List<StatementToken> tokens = ntsStatement.TokenList;
					ntsStatement.TransformGroups( ref tokens );
				}
			}

			return statements;
		}
		#endregion // ParseStatements

		#region AdvanceToEOS
		private bool AdvanceToEOS( ref string input, ref int charPos )
		{
#pragma warning disable 219
			string consumed = null;
#pragma warning restore 219
			return this.AdvanceToEOS( ref input, ref charPos, out consumed );
		}

		/// <summary>
		/// Match indices are relative to input, so charPos + match.Index gives the absolute
		/// position that is checked against comments and special sequences. Example: charPos 40 and
		/// a one-character match at 3 test position 43. On success consumed is the first 4
		/// characters, including the symbol, and charPos becomes 44.
		/// </summary>
		private bool AdvanceToEOS( ref string input, ref int charPos, out string consumed )
		{
			consumed = null;

			String escapedQuote = Regex.Escape( this.Notation.QuoteSymbol );
			String escapedEOS = Regex.Escape( this.Notation.EndOfStatementSymbol );

			String pattern = String.Format( GrammarImporter.pattern_NotInQuotes, escapedQuote, escapedEOS );
			Regex regex = new Regex( pattern, RegexOptions.Compiled );

			Match match = regex.Match( input );
			while ( match.Success )
			{
				int nextPos = 0;
				if ( IsInCommentBlock( charPos + match.Index, true, out nextPos ) )
				{
					match = match.NextMatch();
				}
				else if ( match.Index < input.Length )
				{
					// We have found the end of statement symbol -- now find the next non white space char.
					//
					int end = match.Index + match.Length;
					consumed = input.Substring( 0, end );

					input = input.Substring( end );
					charPos += end;

					return true;
				}
			}

			return false;
		}
		#endregion // AdvanceToEOS

		#region IsInCommentBlock
		private bool IsInCommentBlock( int charPos )
		{
			int next = 0;
			return this.IsInCommentBlock( charPos, true, out next );
		}

		/// <summary>
		/// Ranges are half-open. Example: a comment at 10 with 6 characters covers 10 through 15,
		/// and nextPos becomes 16. Special sequences are treated as comments only when
		/// checkSpecialSequences is true.
		/// </summary>
		private bool IsInCommentBlock( int charPos, bool checkSpecialSequences, out int nextPos )
		{
			nextPos = charPos;
			if ( comments == null )
				return false;

			if ( comments.Count == 0 )
				return false;

			foreach ( KeyValuePair<int, CommentBlock> kvp in comments )
			{
				CommentBlock cb = kvp.Value;
				int beginPos = cb.CharacterPosition;
				int endPos = beginPos + cb.Text.Length;
				if ( charPos >= beginPos && charPos < endPos )
				{
					nextPos = endPos;
					return true;
				}
			}

			// Treat statements (ie special sequences) as comments for the purpose
			// of checking for EOS symbols since  they are treated as comments for the
			// purposes of processing the grammar as well.
			//
			if ( checkSpecialSequences && specialSequences != null && specialSequences.Count > 0 )
			{
				foreach ( var kvp in specialSequences )
				{
					var ss = kvp.Value;
					int beginPos = ss.CharacterPosition;
					int endPos = beginPos + ss.Text.Length;
					if ( charPos >= beginPos && charPos < endPos )
					{
						nextPos = endPos;
						return true;
					}
				}
			}

			return false;
		}
		#endregion // IsInCommentBlock

		#region IsTerminalSymbolDeclaration
		private bool IsTerminalSymbolDeclaration( string input, int charPos )
		{
			String specSeq = notationDefinition.SpecialSequenceSymbol;
			Regex regex = this.RegexSpecialSequence;
			for ( Match match = regex.Match( input ); match.Success; match = match.NextMatch() )
			{
				// Skip over matches in comments
				if ( this.IsInCommentBlock( match.Index + charPos ) )
					continue;

				// Strips the delimiters, then compares ordinally with the declaration identifier.
				// match.Index + charPos gives the absolute position checked against comments.
				String subText = match.Value.Substring( specSeq.Length, match.Length - ( specSeq.Length * 2 ) );
				if ( subText.Equals( this.notationDefinition.TerminalSymbolDeclarationIdentifier ) )
					return true;
			}

			return false;
		}
		#endregion // IsTerminalSymbolDeclaration

		#region HandleWhitespace
		internal int HandleWhitespace( ref string input )
		{
#pragma warning disable 219
			StatementToken token = null;
#pragma warning restore 219
			return this.HandleWhitespace( ref input, -1, out token );
		}

		/// <summary>
		/// Removes whitespace only at the very start of input and returns how many characters were
		/// removed; callers add this to charPos. A negative charPos means no token is wanted.
		/// </summary>
		internal int HandleWhitespace( ref string input, int charPos, out StatementToken token )
		{
			token = null;

			int handled = 0;
			if ( String.IsNullOrEmpty( input ) )
				return handled;

			Match match = regexWhitespace.Match( input );
			if ( match.Success && match.Index == 0 )
			{
				if ( charPos >= 0 )
					token = new WhitespaceToken( this, match.Value, charPos );

				input = input.Substring( match.Length );
				handled = match.Length;
			}

			return handled;
		}
		#endregion // HandleWhitespace

		#region HandleSpecialSequence

		#region Overload 1
		private void HandleSpecialSequence( string text, int charPos, out TerminalSymbolComparison comparison )
		{
			bool isStartSymbol = false;
			this.HandleSpecialSequence( text, charPos, out comparison, out isStartSymbol );
		}
		#endregion // Overload 1

		#region Overload 2
		private void HandleSpecialSequence( string text, int charPos, out bool isStartSymbol )
		{
			TerminalSymbolComparison comparison = TerminalSymbolComparison.Literal;
			this.HandleSpecialSequence( text, charPos, out comparison, out isStartSymbol );
		}
		#endregion // Overload 2

		#region Overload 3
		private void HandleSpecialSequence( string text, int charPos, out TerminalSymbolComparison comparison, out bool isStartSymbol )
		{
			isStartSymbol = false;
			comparison = TerminalSymbolComparison.Literal;

			String escapedSymbol = this.notationDefinition.SpecialSequenceSymbol;

			SpecialSequence token = new SpecialSequence( this, text, charPos );
			// The first sequence recorded at a position is kept.
			if ( !this.SpecialSequenceTable.ContainsKey( charPos ) )
				this.SpecialSequenceTable.Add( charPos, token );

			string subText = text.Substring( escapedSymbol.Length, text.Length - ( escapedSymbol.Length * 2 ) );
			// Ordinal and exclusive: the regex identifier is checked first, then ignore-case, then
			// start symbol.
			if ( subText.Equals( this.notationDefinition.RegexIdentifier ) )
				comparison = TerminalSymbolComparison.RegularExpression;
			else if ( subText.Equals( this.notationDefinition.IgnoreCaseIdentifier ) )
				comparison = TerminalSymbolComparison.LiteralIgnoreCase;
			else if ( subText.Equals( this.notationDefinition.StartSymbolIdentifier ) )
				isStartSymbol = true;
		}
		#endregion // Overload 3

		#endregion // HandleSpecialSequence

		#region TokenizeStatements
		private void TokenizeStatements( )
		{
			Dictionary<string, GrammarStatement>.ValueCollection statements = this.StatementTable.Values;
			// Terminal declarations are skipped.
			foreach ( GrammarStatement statement in statements )
				if ( !( statement is TerminalSymbolDeclarationStatement ) )
					statement.Tokenize();
		}
		#endregion // TokenizeStatements

		#region BuildRuleTree
		/// <summary>
		/// All rule trees are built before any check, because the left recursion, circular
		/// reference, negation and conjunction checks follow references across symbols. A problem
		/// whose non-terminal has no recorded declaration token is not logged.
		/// </summary>
		private void BuildRuleTree()
		{
			this.ClearTokenTable();

			// Track the symboltoken - for error purposes if necessary.
			//
			SymbolToken symbolToken = null;
			NonTerminalSymbolsCollection nonTerminals = this.Grammar.NonTerminalSymbols;
			Dictionary<string, GrammarStatement>.ValueCollection statements = this.StatementTable.Values;
			foreach ( GrammarStatement statement in statements )
			{
				NonTerminalSymbolDeclarationStatement ntsStatement = statement as NonTerminalSymbolDeclarationStatement;
				if ( ntsStatement != null )
				{
					// Assumes each stored non-terminal statement's key names a symbol in the
					// collection.
					NonTerminalSymbol nts = nonTerminals[ntsStatement.Key];
					GrammarImporter.BuildRuleTree( this, nts, ntsStatement );
				}
			}

			// Verify that the rules do not cause problems.
			// Left recursion prevention.
			SyntaxRulesCollection.VerifyLeftRecursion( nonTerminals );

			// Circular reference prevention.
			//
			InvalidCircularReferenceException circularRef = null;
			foreach ( NonTerminalSymbol nts in nonTerminals )
			{
				SyntaxRulesCollection.VerifyCircularReferences( nts, out circularRef );
				if ( circularRef != null )
				{
					symbolToken = GrammarImporter.FindSymbolToken( circularRef.Symbol, this.SymbolTokens );
					if ( symbolToken != null )
						this.LogError( symbolToken.CharacterPosition, ImportErrorReason.CircularNonTerminalReference, symbolToken.Text );
				}
			}

			// Verify negation rules.
			NonTerminalSymbol ntsNegation = null;
			NegationRuleIsFirstDescendantException negationException = null;
			SyntaxRulesCollection.VerifyNegationRules( nonTerminals, out ntsNegation, out negationException );
			if ( ntsNegation != null )
			{
				symbolToken = GrammarImporter.FindSymbolToken( ntsNegation, this.SymbolTokens );
				if ( symbolToken != null )
					this.LogError( symbolToken.CharacterPosition, ImportErrorReason.NegationRuleIsFirstDescendant, symbolToken.Text );
			}

			// Verify conjunction rules.
			InvalidDescendantOfConjunctionRuleException rootConjunctionException = null;
			// ntsNegation is reused to receive the conjunction check's result.
			SyntaxRulesCollection.VerifyConjunctionRules( nonTerminals, out ntsNegation, out rootConjunctionException );
			if ( ntsNegation != null )
			{
				symbolToken = GrammarImporter.FindSymbolToken( ntsNegation, this.SymbolTokens );
				if ( symbolToken != null )
					this.LogError( symbolToken.CharacterPosition, ImportErrorReason.InvalidConjunctionRuleDescendant, symbolToken.Text );
			}

			// Verify whether the start symbol has been referenced.
			// EBNFDef: 9.5 - the start symbol cannot be referenced by another production rule.
			//
			if ( !string.IsNullOrEmpty( startSymbolName ) && grammar.NonTerminalSymbols.Exists( startSymbolName ) )
			{
				// The start symbol must not be referenced by any other rule.
				NonTerminalSymbol startSymbol = grammar.NonTerminalSymbols[ startSymbolName ];
				if ( startSymbol.ReferencingNonTerminalSymbols.Count > 0 )
				{
					symbolToken = GrammarImporter.FindSymbolToken( startSymbol, this.SymbolTokens );
					if ( symbolToken != null )
						this.LogError( symbolToken.CharacterPosition, ImportErrorReason.StartSymbolIsReferenced, symbolToken.Text );
				}
			}
		}

		private static void BuildRuleTree( GrammarImporter importer, NonTerminalSymbol nts, NonTerminalSymbolDeclarationStatement statement )
		{
			// The previous collection is emptied before it is replaced.
			nts.Rules.Clear();
			nts.Rules = StatementToken.ToSyntaxRulesCollection( importer, nts, statement.TokenList );
		} 
		#endregion // BuildRuleTree

		#region FindSymbolToken
		/// <summary>
		/// Linear scan comparing by reference; only non-terminal declarations qualify.
		/// </summary>
		private static SymbolToken FindSymbolToken( NonTerminalSymbol nonTerminalSymbol, Dictionary<int, SymbolToken> symbolTokens )
		{
			foreach ( SymbolToken token in symbolTokens.Values )
			{
				NonTerminalSymbolDeclaration ntsDec = token as NonTerminalSymbolDeclaration;
				if ( ntsDec != null && object.ReferenceEquals( ntsDec.NonTerminalSymbol, nonTerminalSymbol ) )
					return ntsDec;
			}
			return null;
		} 
		#endregion // FindSymbolToken

		#region LogError
		internal ImportError LogError( int charPos, ImportErrorReason reason )
		{
			return this.LogError( charPos, reason, null );
		}

		internal ImportError LogError( int charPos, ImportErrorReason reason, string text )
		{
			return LogError( this, charPos, reason, text, ref errors );
		}

		/// <summary>
		/// errors is passed by ref so that a list created here is stored back into the caller's
		/// field.
		/// </summary>
		internal static ImportError LogError( GrammarImporter importer, int charPos, ImportErrorReason reason, string text, ref List<ImportError> errors )
		{
			if ( errors == null )
				errors = new List<ImportError>();

			ImportError importError = new ImportError( importer, charPos, reason, text );
			errors.Add( importError );
			return importError;
		}
		#endregion // LogError

		#region TokenFromRule
		public StatementToken TokenFromRule( SyntaxRuleBase rule )
		{
			if ( this.tokenTable == null || this.tokenTable.Count == 0 )
				return null;

			StatementToken token = null;
			this.tokenTable.TryGetValue( rule, out token );

			return token;
		}
		#endregion // TokenFromRule

		#region StartsWithSymbolReference
		/// <summary>
		/// Case-insensitive prefix match where the longest name wins. Example: with names "id" and
		/// "ident", input "identifier" gives "ident". Ties keep the first one found. Returns false
		/// when nothing matches.
		/// </summary>
		internal bool StartsWithSymbolReference( string input, out string name, out Symbol symbol, out StatementTokenType tokenType )
		{
			Dictionary<string, NonTerminalSymbol> nonTerms = this.grammar.NonTerminalSymbols.Table;
			Dictionary<string, TerminalSymbol> terms = this.terminalSymbolNameTable;

			symbol = null;
			name = string.Empty;
			tokenType = StatementTokenType.None;

			Dictionary<string, Symbol> symbols = null;
			foreach ( var kvp in terms )
			{
				if ( input.StartsWith( kvp.Key, StringComparison.InvariantCultureIgnoreCase ) )
				{
					if ( symbols == null )
						symbols = new Dictionary<string, Symbol>();

					symbols.Add( kvp.Key, kvp.Value );
				}
			}

			foreach ( var kvp in nonTerms )
			{
				if ( input.StartsWith( kvp.Key, StringComparison.InvariantCultureIgnoreCase ) )
				{
					if ( symbols == null )
						symbols = new Dictionary<string, Symbol>();

					// As in ParseStatements, a non-terminal takes precedence over a terminal of the
					// same name (a logged duplicate).
					symbols[ kvp.Key ] = kvp.Value;
				}
			}

			if ( symbols == null )
				return false;

			foreach ( var item in symbols )
			{
				if ( item.Key.Length > name.Length )
				{
					name = item.Key;
					symbol = item.Value;
					tokenType = symbol is TerminalSymbol ? StatementTokenType.TerminalSymbol : StatementTokenType.NonTerminalSymbol;
				}
			}

			return name.Length > 0;
		}
		#endregion // StartsWithSymbolReference

		#region CreateTokens
		/// <summary>
		/// Rebuilds the editor token list by walking the original text in order. At each position
		/// it tries recorded whitespace, comments, special sequences and symbol tokens, then
		/// operators and quoted literals. Anything else becomes an UnrecognizedContentToken that
		/// runs up to and including the next end-of-statement symbol, or to the end of the text,
		/// which ends the loop.
		/// </summary>
		private void CreateTokens( string input )
		{
			if ( !this.createTokens )
				return;

			// tokenize
			StatementToken token = null;
			CommentBlock comment = null;
			SpecialSequence specialSequence = null;
			WhitespaceToken whitespaceToken = null;
			SymbolToken symbolToken = null;
			string consumed = null;

			Dictionary<int, SymbolToken> symbolTokens = this.SymbolTokens;
			// Adds reference tokens from the statements' token lists. Declarations already
			// recorded at a position are kept.
			this.GetSymbolTokens( ref symbolTokens );

			List<StatementToken> tokenList = this.TokenList;
			tokenList.Clear();

			int charPos = 0;
			// input is a parameter copy of the reference, so consuming it does not change
			// this.input.
			while ( input.Length > 0 )
			{
				whitespaceToken = this.ParseWhitespace( ref input, ref charPos );
				if ( whitespaceToken != null )
				{
					tokenList.Add( whitespaceToken );
					continue;
				}

				comment = this.ParseComment( ref input, ref charPos );
				if ( comment != null )
				{
					tokenList.Add( comment );
					continue;
				}

				specialSequence = this.ParseSpecialSequence( ref input, ref charPos );
				if ( specialSequence != null )
				{
					tokenList.Add( specialSequence );
					continue;
				}

				if ( symbolTokens.TryGetValue( charPos, out symbolToken ) )
				{
					tokenList.Add( symbolToken );
					charPos += StatementToken.Consume( ref input, symbolToken.Text.Length );
					continue;
				}

				token = this.ParseOperator( ref input, ref charPos );
				if ( token != null )
				{
					tokenList.Add( token );
					continue;
				}

				token = this.ParseLiteralString( null, this.RegexQuotes, this.Notation.QuoteSymbol, ref input, ref charPos );
				if ( token != null )
				{
					tokenList.Add( token );
					continue;
				}

				int consumedCharPos = charPos;
				if ( this.AdvanceToEOS( ref input, ref charPos, out consumed ) )
				{
					token = new UnrecognizedContentToken( this, consumed, consumedCharPos );
					tokenList.Add( token );
				}
				else
				{
					token = new UnrecognizedContentToken( this, input, charPos );
					tokenList.Add( token );
					break;
				}
			}

			foreach ( StatementToken listedToken in tokenList )
				listedToken.InitializeImporter( this );
		}
		#endregion // CreateTokens

		#region ParseRepetitionOperator
		/// <summary>
		/// Factor comes from the leading digits: "3 *" gives 3. No digits, or a number too large
		/// for Int32 so that TryParse fails, leaves Factor null. The whole match, digits and
		/// whitespace included, becomes the token text.
		/// </summary>
		internal SyntacticFactor ParseRepetitionOperator( ref string input, ref int charPos )
		{
			SyntacticFactor token = null;

			Regex regexRepetitionOperator = this.RegexRepetitionOperator;
			Match match = regexRepetitionOperator.Match( input );
			if ( match.Success && match.Index == 0 )
			{
				int? factor = null;

				// Get the number preceding the operator.
				//
				Match integerMatch = this.RegexInteger.Match( match.Value );
				if ( integerMatch.Success )
				{
					int iFactor = 0;
					if ( Int32.TryParse( integerMatch.Value, out iFactor ) )
						factor = iFactor;
				}

				token = StatementToken.Create( null, this, StatementTokenType.SyntacticFactor, match.Value, charPos ) as SyntacticFactor;
				token.Factor = factor;
				charPos += StatementToken.Consume( ref input, match.Length );
			}

			return token;
		}
		#endregion // ParseRepetitionOperator

		#region ParseOperator
		private StatementToken ParseOperator( ref string input, ref int charPos )
		{
			StatementToken token = null;
			GrammarNotation notation = this.Notation;

			// This has to be checked first because of the concat.
			// symbol in revisedebnf being the repetition operator and both need to 
			// return something.
			//
			token = this.ParseRepetitionOperator( ref input, ref charPos );
			if ( token != null )
				return token;

			// The following checks use StartsWith in this order, so when one symbol is a prefix of
			// another the first listed wins.
			if ( input.StartsWith( notation.AssignmentSymbol ) )
			{
				token = new AssignmentToken( null, notation.AssignmentSymbol, charPos );
				charPos += StatementToken.Consume( ref input, notation.AssignmentSymbol.Length );
			}
			else if ( input.StartsWith( notation.EndOfStatementSymbol ) )
			{
				token = new EndOfStatementToken( null, notation.EndOfStatementSymbol, charPos );
				charPos += StatementToken.Consume( ref input, notation.EndOfStatementSymbol.Length );
			}
			else if ( input.StartsWith( notation.AlternationOperatorSymbol ) )
			{
				token = new AlternationOperator( null, notation.AlternationOperatorSymbol, charPos );
				charPos += StatementToken.Consume( ref input, notation.AlternationOperatorSymbol.Length );
			}
			else if ( input.StartsWith( notation.ConcatenationOperatorSymbol ) )
			{
				token = new ConcatenationOperator( null, notation.ConcatenationOperatorSymbol, charPos );
				charPos += StatementToken.Consume( ref input, notation.ConcatenationOperatorSymbol.Length );
			}
			else if ( input.StartsWith( notation.ConjunctionOperatorSymbol ) )
			{
				token = new ConjunctionOperator( null, notation.ConjunctionOperatorSymbol, charPos );
				charPos += StatementToken.Consume( ref input, notation.ConjunctionOperatorSymbol.Length );
			}
			else if ( input.StartsWith( notation.NegationOperatorSymbol ) )
			{
				token = new NegationOperator( null, notation.NegationOperatorSymbol, charPos );
				charPos += StatementToken.Consume( ref input, notation.NegationOperatorSymbol.Length );
			}
			else
			{
				// Determine if we found a block symbol.
				//
				List<String> blockSyms = new List<String>( new string[] 
				{ 
					notation.GroupingBlockOpeningSymbol, 
					notation.GroupingBlockClosingSymbol, 
					notation.RepetitionBlockOpeningSymbol, 
					notation.RepetitionBlockClosingSymbol, 
					notation.OptionalBlockOpeningSymbol,
					notation.OptionalBlockClosingSymbol
				} );

				// Opening and closing symbols of all three block kinds become BlockSymbol tokens
				// here; pairing is not checked.
				foreach ( String s in blockSyms )
				{
					if ( input.StartsWith( s ) )
					{
						token = new BlockSymbol( null, s, charPos );
						charPos += StatementToken.Consume( ref input, s.Length );
						return token;
					}
				}
			}
			return token;
		}
		#endregion // ParseOperator

		#region GetSymbolTokens
		private void GetSymbolTokens( ref Dictionary<int, SymbolToken> symbolTokens )
		{
			foreach ( GrammarStatement statement in this.StatementTable.Values )
				GrammarImporter.GetSymbolTokens( statement.TokenList, ref symbolTokens );
		}

		// Also collects the tokens that are contained in syntactic factors.
		//
		private static void GetSymbolTokens( List<StatementToken> tokenList, ref Dictionary<int, SymbolToken> symbolTokens )
		{
			// Recurses into nested tokens; the first token at a position wins.
			foreach ( StatementToken token in tokenList )
			{
				SymbolToken symToken = token as SymbolToken;
				if ( symToken != null && !symbolTokens.ContainsKey( symToken.CharacterPosition ) )
					symbolTokens.Add( symToken.CharacterPosition, symToken );

				if ( token.HasTokens )
					GetSymbolTokens( token.GetTokenList(), ref symbolTokens );
			}
		}
		#endregion // GetSymbolTokens

		#region GetLineNumber
		internal int GetLineNumber( int charPos, out int column )
		{
			column = 1;
			if ( string.IsNullOrEmpty( this.input ) )
				return 1;

			if ( this.newLines == null )
			{
				this.newLines = new List<int>();
				Utilities.GetNewLines( this.input, this.NewLine, ref this.newLines );
			}

			int lineCount = 1;
			int previousNewLinePosition = 0;
			foreach ( int newLineIndex in newLines )
			{
				if ( newLineIndex >= charPos )
					break;

				lineCount++;
				// A line starts just after its newline.
				previousNewLinePosition = newLineIndex + this.NewLine.Length;
			}

			column = charPos - previousNewLinePosition + 1;
			return lineCount;
		}
		#endregion // GetLineNumber

		#region FindSymbolDeclaration

		///<summary>
		///Returns the declaration token for the symbol
		///</summary>
		public SymbolToken FindSymbolDeclaration( Symbol symbol )
		{
			if ( symbol == null )
				throw new ArgumentNullException( "symbol" );

			SymbolToken result = null;
			// Find the statement for the symbol.
			GrammarStatement statement = null;
			// Case-insensitive lookup by name. Returns null for unknown names and for statements
			// that are neither declaration kind.
			if ( this.StatementTable.TryGetValue( symbol.Name, out statement ) )
			{
				NonTerminalSymbolDeclarationStatement ntsStatement = statement as NonTerminalSymbolDeclarationStatement;
				if ( ntsStatement != null )
					return ntsStatement.NonTerminalSymbolDeclaration;

				TerminalSymbolDeclarationStatement tsStatement = statement as TerminalSymbolDeclarationStatement;
				if ( tsStatement != null )
					return tsStatement.TerminalSymbolDeclaration;
			}
			return result;
		}
		#endregion //FindSymbolDeclaration

		#region FindToken

		///<summary>
		///Returns the StatementToken that contains the specified character position
		///</summary>
		///<param name="characterPosition">The position in the text</param>
		///<returns>The matching statement token; null if the position does not lie within any StatementToken</returns>
		public StatementToken FindToken( int characterPosition )
		{
			Symbol sym = null;
			return this.FindToken( characterPosition, out sym );
		}
		///<summary>
		///Returns the StatementToken that contains the specified character position
		///</summary>
		///<param name="characterPosition">The position in the text</param>
		///<param name="symbol">The named symbol associated with the StatementToken. None if not associated with a symbol.</param>
		///<returns>The matching statement token; null if the position does not lie within any StatementToken</returns>
		public StatementToken FindToken( int characterPosition, out Symbol symbol )
		{
			// Linear scan over the token list from the last Load. Ranges are half-open, so the
			// position just past a token belongs to the next one. symbol is the declared symbol of
			// the token's statement, or null when the token has no statement.
			symbol = null;
			var tokenList = this.TokenList;
			var count = tokenList.Count;
			for ( int i = 0; i < count; i++ )
			{
				var token = tokenList[i];
				var beginCharPos = token.CharacterPosition;
				var endCharPos = beginCharPos + token.Length;
				if ( characterPosition >= beginCharPos && characterPosition < endCharPos )
				{
					var grammarStatement = token.Statement;
					var declarationToken = grammarStatement != null ? grammarStatement.DeclarationToken : null;
					symbol = declarationToken != null ? declarationToken.Symbol : null;
					return token;
				}
			}
			return null;
		}
		#endregion //FindToken

		#endregion // Public Methods
	}
}
