using System;
using System.ComponentModel;

namespace Infragistics.SyntaxParsing
{
    /// <summary>
    /// A base class that represents a token within an input stream
    /// </summary>
    /// <remarks>
    /// <p class="body">
    /// The <see cref="TokenBase"/> class is a base class that defines the common properties that are associated with a token in a <see cref="ParseTree"/> returned from the <see cref="Grammar.Parse(string)"/> method.
    /// The derived objects from this class that are returned will be one of three types: <see cref="Token"/>, <see cref="WhitespaceToken"/> or an <see cref="ErrorToken"/>.
    /// </p>
    /// <p class="body">
    /// The properties common to all derived TokenBase's include: <see cref="CharacterPosition"/>, <see cref="Text"/>, and <see cref="LineNumber"/>.
    /// The <b>CharacterPosition</b> property returns the offset within the input stream where this token appears. 
    /// The <b>Text</b> property returns the actual text within the input stream that matched this token. 
    /// The <b>LineNumber</b> property returns the line number where this token appears.
    /// </p>
    /// <p class="body">
    /// The more specific token types support additional properties. For example, the <see cref="Token"/> will provide information about its parent <see cref="SyntaxRule"/> that generated the token. 
    /// Similary, the <see cref="ErrorToken"/> will provide information about the <see cref="ParseErrorReason"/> and a constructed error message returned from the <see cref="ErrorToken.Description"/> property.
    /// </p>
    /// </remarks>
    /// <seealso cref="SyntaxRule"/>
    /// <seealso cref="ParseErrorReason"/>
    /// <seealso cref="TokenBase.CharacterPosition"/>
    /// <seealso cref="TokenBase.Text"/>
    /// <seealso cref="TokenBase.LineNumber"/>
    /// <seealso cref="Token"/>
    /// <seealso cref="WhitespaceToken"/>
    /// <seealso cref="ErrorToken"/>
    /// <seealso cref="ErrorToken.Description"/>
    public class TokenBase
	{
		private int		characterPosition;
		private string	text;
		private int		lineNumber;
		private int		column;

		/// <summary>
		/// Line number and column are left at zero here and worked out lazily on first read.
		/// </summary>
		internal TokenBase(int characterPosition, string text)
		{
			this.characterPosition	= characterPosition;
			this.text				= text;
		}

		#region CharacterPosition

		/// <summary>
		/// Returns an integer indicating the position of the token within the input stream if any were provided during the parse.
		/// </summary>
		/// <remarks>
		/// <p class="body">
		/// The character position is the one-based location within the input stream the parse operation was performed against. 
		/// This may be useful when needing to provide context to the user if errors were identified during the parse operation as it can allow you to point (or select) the problem text within the input stream.
		/// </p>
		/// <p class="note"><b>Note:</b> The input stream must be provided to the <see cref="Grammar.Parse(string)"/> for this property to return a valid index.</p>
		/// </remarks>
		/// <seealso cref="ParseTree.CharacterPosition"/>
		public int CharacterPosition
		{
			get { return this.characterPosition; }
		}
		#endregion //CharacterPosition

		#region Text

		/// <summary>
		///  Returns the actual text from the parsed stream that was matched for this token.
		/// </summary>
		/// <remarks>
		/// <p class="body">
		/// When parsing an input stream, this property returns the text that was matched along with the corresponding <see cref="TerminalSymbol"/> in order to create the parent <see cref="Token"/>.
		/// </p>
		/// <p class="note"><b>Note:</b> This property will only return a value for a subset of the derived TokenBase's including the <see cref="Token"/> class and the <see cref="ErrorToken"/> class.</p>
		/// </remarks>
		/// <seealso cref="ParseTree.Text"/>
		public string Text
		{
			get 
			{
				// A null text reads back as an empty string, so Length is 0 instead of throwing.
				if ( String.IsNullOrEmpty(this.text) )
					return String.Empty;

				return this.text; 
			}
            internal set { this.text = value; }
		}

		#endregion //Text
		#region Length

		/// <summary>
		/// Returns the number of characters that are identified by this token.
		/// </summary>
		/// <seealso cref="CharacterPosition"/>
		/// <seealso cref="Text"/>
		public int Length
		{
			get { return this.Text.Length; }
		}
		#endregion Length

		#region LineNumber

		/// <summary>
		/// Returns the line number within the input stream where this token was matched on.
		/// </summary>
		/// <remarks>
		/// <p class="body">
		/// When parsing an input stream, the resultant <see cref="ParseTree"/> will contain a collection of tokens. 
		/// Each one of these collected <see cref="TokenBase"/> objects will provide information about the text that was matched as well as the position within the input stream. 
		/// This property can be used to determine on which line the token lies within the input stream.
		/// </p>
		/// </remarks>
		/// <seealso cref="ParseTree.LineNumber"/>
		public int LineNumber
		{
			get
			{
				// Zero means "not yet computed"; the column is filled in by the same call. The
				// base GetLineNumber returns 0, so there the call repeats on every read.
				if (this.lineNumber == 0)
					this.lineNumber = this.GetLineNumber(this.characterPosition, out this.column);

				return this.lineNumber;
			}
		}
		#endregion //LineNumber

		#region Column

		/// <summary>
		/// Gets the column within the source lexed text where token resides
		/// </summary>
		public int Column
		{
			get 
			{
				// Either LineNumber or Column computes both, so reading one caches the other,
				// except when the result is 0.
				if (this.column == 0)
					this.lineNumber = this.GetLineNumber(this.characterPosition, out this.column);

				return this.column; 
			}
		} 
		#endregion //Column
      
		#region IsWhitespace

		/// <summary>
		/// Returns whether the token represents a whitespace token
		/// </summary>
		public virtual bool IsWhitespace
		{
			get { return false; }
		}
		#endregion //IsWhitespace

		#region GetLineNumber

        /// <summary>
        /// Determines the line number and column of the specified character position.
        /// </summary>
        /// <param name="characterPosition">The position within the input stream.</param>
        /// <param name="column">Receives the column of the position.</param>
        /// <returns>The line number of the position; the base implementation returns 0 with a column of 0.</returns>
        protected virtual int GetLineNumber( int characterPosition, out int column) 
		{
            // Tokens without a parse tree have no position data; derived classes map the position
            // through their ParseTree.
            column = 0;

            return 0;
        }

        #endregion //GetLineNumber

        #region ToString

        /// <summary>
		/// Converts the value of this <see cref="TokenBase"/> to its equivalent string representation.
		/// </summary>
		/// <remarks>
		/// <p class="body">
		/// This method returns a string that can be displayed more easily than <b>GetType().Name</b> when showing the items in a collection within the debugger.
		/// </p>
		/// </remarks>
		/// <example>
		/// <p class="code">StringResult = StringResult + Token.ToString()</p>
		/// </example>
		/// <returns>A string containing the value associated with this instance.</returns>
		public override string ToString()
		{
			return String.Format("Text = '{0}' (CharacterPosition = {1})", this.Text, this.CharacterPosition);
		}
		#endregion //ToString	
    
	}
}
