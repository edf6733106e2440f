namespace Infragistics.SyntaxParsing
{
	/// <summary>
	/// Represents a matched token within a <see cref="ParseTree"/> object
	/// </summary>
	/// <remarks>
	/// <p class="body">
	/// The <see cref="Token"/> class derives from <see cref="ParseTreeTokenBase"/> and is added to a <see cref="ParseTree"/> when a <see cref="TerminalSymbol"/> is matched to the input stream during a parse operation.
	/// </p>
	/// <p class="note"><b>Note:</b> Access to this class can only be done via a reference returned from a collection of matched <see cref="TokenBase"/> objects associated with each <see cref="ParseTree"/> returned from a specific <see cref="Grammar"/> object.</p>
	/// </remarks>
	/// <seealso cref="SyntaxRule"/>
	/// <seealso cref="ParseTreeTokenBase"/>
	/// <seealso cref="TokenBase"/>
	/// <seealso cref="ParseTree.Children"/>
	/// <seealso cref="TerminalSymbol"/>
	/// <seealso cref="SyntaxRule"/>
	/// <seealso cref="Grammar"/>
	public class Token : ParseTreeTokenBase
	{
		private bool optional;

		/// <summary>
		/// Chains to the full constructor with optional set to false.
		/// </summary>
		internal Token(ParseTree parseTree, int characterPosition, string text, TerminalSymbol terminalSymbol, SyntaxRule parentRule ) : this(parseTree, characterPosition, text, terminalSymbol, parentRule, false )
		{
		}
		internal Token(ParseTree parseTree, int characterPosition, string text, TerminalSymbol terminalSymbol, SyntaxRule parentRule, bool optional ) : base(parseTree, characterPosition, text, terminalSymbol, parentRule)
		{
			this.optional = optional;
		}

		internal override bool IsOptional { get { return this.optional; } }
	}
}
