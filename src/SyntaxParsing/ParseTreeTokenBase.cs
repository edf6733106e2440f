namespace Infragistics.SyntaxParsing
{
	/// <summary>
	/// A base class that represents all parsed tokens in a <see cref="ParseTree"/> object.
	/// </summary>
	/// <remarks>
	/// <p class="body">
	/// The <b>ParseTreeTokenBase</b> class derives from <see cref="TokenBase"/> and provides additional properties needed when 
	/// the specified input stream resulted in tokens that were derived from a specific <see cref="SyntaxRule"/> 
	/// object and <see cref="TerminalSymbol"/> that were used to create grammar defined tokens.
	/// </p>
	/// </remarks>
	/// <seealso cref="ParseTree"/>
	/// <seealso cref="TokenBase"/>
	/// <seealso cref="TerminalSymbol"/>
	/// <seealso cref="SyntaxRule"/>
	/// <seealso cref="Token"/>
	/// <seealso cref="ErrorToken"/>
	public class ParseTreeTokenBase : TokenBase
	{
		protected ParseTree parseTree;
		private TerminalSymbol terminalSymbol;
		private SyntaxRule parentRule;

		internal ParseTreeTokenBase(ParseTree parseTree, int characterPosition, string text, TerminalSymbol terminalSymbol, SyntaxRule parentRule ) : base(characterPosition, text)
		{
			this.parseTree = parseTree;
			this.terminalSymbol = terminalSymbol;
			this.parentRule = parentRule;
		}

		#region CreateOptional

		internal static Token CreateOptional(ParseTree parseTree, int characterPosition, TerminalRule terminalRule, string text )
		{
			// The trailing true marks the token as optional, which IsOptional reports.
			Token token = new Token(parseTree, characterPosition, text, terminalRule.TerminalSymbol, terminalRule.Parent, true );

			return token;
		}
		#endregion //CreateOptional

		#region CreateSuccess

		internal static Token CreateSuccess(ParseTree parseTree, int characterPosition, TerminalRule terminalRule, string text )
		{
			Token token = new Token(parseTree, characterPosition, text, terminalRule.TerminalSymbol, terminalRule.Parent );

			return token;
		}
		#endregion //CreateSuccess

		#region CreateFailure1 (private)

		private static ErrorToken CreateFailure(ParseTree parseTree, int characterPosition, SyntaxRule parentRule, TerminalSymbol terminalSymbol, string invalidText, ParseErrorReason result)
		{
			ErrorToken token = new ErrorToken(parseTree, characterPosition, invalidText, terminalSymbol, parentRule, result );

			return token;
		}
		#endregion //CreateFailure1 (private)
		
		#region CreateFailure2

		internal static ErrorToken CreateFailure(ParseTree parseTree, int characterPosition, TerminalRule terminalRule, string invalidText, ParseErrorReason result)
		{
			// The TerminalSymbol could possibly be null, since the failure argument can be ParseErrorReason.UnrecognizedContent
			TerminalSymbol terminalSymbol = terminalRule != null ? terminalRule.TerminalSymbol : null;
			SyntaxRule parentRule = terminalRule != null ? terminalRule.Parent : null;
			ErrorToken token = new ErrorToken(parseTree, characterPosition, invalidText, terminalSymbol, parentRule, result );

			return token;
		}
		#endregion //CreateFailure2

		#region CreateNoRuleFailure

		// This method is used when no terminal rule was matched,
		// but we still need to create an ErrorToken.
		internal static ErrorToken CreateNoRuleFailure( ParseTree parseTree, SyntaxRule parentRule, int characterPosition, string invalidText )
		{
			// No symbol is given, so Description uses the unrecognized-content message, which does
			// not read TerminalSymbol.
			ErrorToken token = new ErrorToken( parseTree, characterPosition, invalidText, null, parentRule, ParseErrorReason.UnrecognizedContent );

			return token;
		}

		#endregion //CreateNoRuleFailure

		#region TerminalSymbol

		/// <summary>
		/// Returns the <see cref="TerminalSymbol"/> that was matched when generating this token.
		/// </summary>
		public virtual TerminalSymbol TerminalSymbol
		{
			get { return this.terminalSymbol; }
		}
		#endregion //TerminalSymbol

		#region ParentRule

		/// <summary>
		/// Returns the <see cref="SyntaxRule"/> associated with generating this token.
		/// </summary>
		/// <remarks>
		/// <p class="body">
		/// This property returns information about the <see cref="SyntaxRule"/> that was processed when this token was generated. 
		/// One may access information about the defined <see cref="TerminalSymbol"/> objects or other <see cref="SyntaxRule"/> objects that are children of this rule.
		/// </p>
		/// </remarks>
		public virtual SyntaxRule ParentRule
		{
			get { return this.parentRule; }
		}
		#endregion //ParentRule	
	
		#region CreateFailure3

		internal ErrorToken CreateFailure(ParseErrorReason reason)
		{
			// An error token is returned as is, without copying or changing its reason.
			if (this is ErrorToken)
				return this as ErrorToken;

			// Anything that is not an ErrorToken is assumed to be a Token; the cast result is read
			// without a null check.
			Token defaultedToken = this as Token;
			string defaultedText = defaultedToken.Text;

			// The ParentRule need not be associated with a TerminalSymbol
			ErrorToken newToken = CreateFailure(this.parseTree, this.CharacterPosition, this.ParentRule, this.TerminalSymbol, null, reason);

			// The text from the defaulted token is preserved for negation validations, since it is 
			// used to reconstruct the text that was matched.
			if (reason == ParseErrorReason.Negation)
				newToken.Text = defaultedText;

			return newToken;
		}
		#endregion //CreateFailure3

		#region IsError

		internal virtual bool IsError { get { return false; } }
		#endregion IsError

		#region IsOptional

		internal virtual bool IsOptional { get { return false; } }
		#endregion IsOptional

		#region GetLineNumber

		protected override int GetLineNumber(int characterPosition, out int column)
		{
			return this.parseTree.GetLineNumber(characterPosition, out column);
		}
		#endregion //GetLineNumber

    }
}
