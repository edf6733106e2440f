using System.ComponentModel;

namespace Infragistics.SyntaxParsing
{
	/// <summary>
	/// The base class for a token that represents whitespace within a <see cref="ParseTree"/> object
	/// </summary>
	/// <remarks>
	/// <p class="body">
	/// Whitespace, such as space, tab, carriage return, or linefeed characters, may be part of the input stream which results in whitespace tokens being part of the collection within a derived <see cref="ParseTree"/>. 
	/// In the event these types of characters are needed, the <see cref="WhitespaceToken"/> can be cast to the derived type and its <see cref="TokenBase.Text"/>, <see cref="TokenBase.CharacterPosition"/>, and <see cref="TokenBase.LineNumber"/> properties can be examined in order to obtain information about the whitespace that was encountered during the parse operation.
	/// </p>
	/// </remarks>
	/// <seealso cref="ParseTree"/>
	/// <seealso cref="TokenBase"/>
	/// <seealso cref="Token"/>
	/// <seealso cref="ErrorToken"/>
	public class WhitespaceToken : ParseTreeTokenBase
	{
		/// <summary>
		/// No symbol or rule is stored; both overrides below read them from the parse tree's
		/// grammar.
		/// </summary>
		internal WhitespaceToken(ParseTree parseTree, int characterPosition, string text) : base(parseTree, characterPosition, text, null, null)
		{
		}

		[EditorBrowsable( EditorBrowsableState.Advanced )]
		[Browsable( false )]
		public override SyntaxRule ParentRule
		{
			// Whitespace belongs to no particular rule, so it reports the grammar's start symbol
			// rule.
			get { return this.parseTree.Grammar.StartSymbolRule; }
		}

		/// <summary>
		/// Returns the whitespace <see cref="TerminalSymbol"/> of the grammar that was matched when generating this token.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		[Browsable( false )]
		public override TerminalSymbol TerminalSymbol
		{
			// Always the grammar's shared whitespace symbol, which is never in its TerminalSymbols
			// collection.
			get { return this.parseTree.Grammar.WhitespaceRegexSymbol; }
		}

		/// <summary>
		/// Returns a boolean value of <see langword="true"/> indicating this token represents a <see cref="WhitespaceToken"/>.
		/// </summary>
		public override bool IsWhitespace
		{
			get { return true; }
		}
	}
}
