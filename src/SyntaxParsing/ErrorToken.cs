using System;
using System.ComponentModel;
using Infragistics.Shared;

namespace Infragistics.SyntaxParsing
{
	/// <summary>
	/// Represents an error token within a <see cref="ParseTree"/>
	/// </summary>
	/// <remarks>
	/// <p class="body">
	/// An <see cref="ErrorToken"/> may be added to a <see cref="ParseTree"/> when the <see cref="TerminalSymbol"/> don't result in a match or when required <see cref="TerminalSymbol"/> instances were not found in the input stream. 
	/// The token will also identify the <see cref="TokenBase.CharacterPosition"/> within the input stream where the error occurred as well as the <see cref="ParseErrorReason"/> explaining the cause.
	/// </p>
	/// <p class="note"><b>Note:</b> Access to this class can only be done via a reference returned from a collection of matched <see cref="TokenBase"/> objects associated with each <see cref="ParseTree"/> returned from a specific <see cref="Grammar"/> object.</p>
	/// </remarks>
	/// <seealso cref="Grammar"/>
	/// <seealso cref="ParseTree.Children"/>
	/// <seealso cref="TerminalSymbol"/>
	/// <seealso cref="ParseErrorReason"/>
	public class ErrorToken : ParseTreeTokenBase, IErrorToken
	{
		private ParseErrorReason reason;

		internal ErrorToken(ParseTree parseTree, int characterPosition, string invalidText, TerminalSymbol terminalSymbol, SyntaxRule parentRule, ParseErrorReason reason) : base(parseTree, characterPosition, invalidText, terminalSymbol, parentRule)
		{
			this.reason = reason;
		}

		#region Reason
		/// <summary>
		/// Returns the reason a particular <see cref="TerminalSymbol"/> was not matched resulting in this token being generated.
		/// </summary>
		/// <remarks>
		/// <p class="body">
		/// The <see cref="TerminalSymbol"/>s that are part of a <see cref="ParseTree"/> may be matched or an error token may be generated indicating some form of error that occurred during the processing of the specific <see cref="SyntaxRule"/>. 
		/// This property provides a programmatically evaluable explanation for the cause of the error.
		/// </p>
		/// <seealso cref="Description"/>
		/// </remarks>
		public ParseErrorReason Reason 
		{
			get { return this.reason; }
			internal set { this.reason = value; }
		}
		#endregion //Reason

		#region Description

		/// <summary>
		/// Returns a string that describes the error that was encountered with this tokens text along with the expected text that is part of the defined <see cref="SyntaxRule"/>
		/// </summary>
		/// <remarks>
		/// <p class="body">
		/// This properties value will be an English language string such as &apos;Found unrecognized content at line 3 column 7&apos;. 
		/// This same text will be returned when a call to ToString() is made.
		/// </p>
		/// </remarks>
		public string Description
		{
			get
			{
				System.Text.StringBuilder text = new System.Text.StringBuilder();

				string txt = null;

				TerminalSymbol term = this.TerminalSymbol;

				// Trimmed so surrounding whitespace never shows in the message; all-whitespace or
				// empty text leaves out the quoted part entirely.
				string invalidText = this.Text.Trim();

				string invalidTextIndicator = invalidText.Length > 0 ?
					string.Format(@"'{0}' ", invalidText) :
					string.Empty;

				ParseErrorReason reason = this.Reason;
				// Reading these fills in the lazily computed line and column through the parse
				// tree.
				int lineNum = this.LineNumber;
				int col = this.Column;

				switch (reason)
				{
					case ParseErrorReason.UnrecognizedContent:
					{
						txt = SR.GetString("SyntaxValidationError_Description_UnrecognizedContent");
						text.Append(string.Format(txt, lineNum, col));
						break;
					}

					case ParseErrorReason.Invalid:
					case ParseErrorReason.NoParseBoundary:
					case ParseErrorReason.EndOfStream:
					{
						txt = SR.GetString("SyntaxValidationError_Description_Expected");

						// These reasons read TerminalSymbol, so tokens with them need a symbol.
						// With no description the message names the regex or literal value;
						// otherwise it uses the "expected" format with the description.
						string description = string.IsNullOrEmpty(term.DescriptionResolved) ?
							(TerminalSymbolComparison.RegularExpression == term.Comparison ? 
							SR.GetString("SyntaxValidationError_Description_Missing_Expected_Regex", term.Value) : 
							SR.GetString("SyntaxValidationError_Description_Missing_Expected_Literal", term.Value)) :
							String.Format(txt, term.DescriptionResolved);

						// EndOfStream reports missing text; Invalid and NoParseBoundary report
						// invalid text.
						txt = reason == ParseErrorReason.EndOfStream ? SR.GetString("SyntaxValidationError_Description_Missing") : SR.GetString("SyntaxValidationError_Description_Invalid");

						text.Append(string.Format(txt, invalidTextIndicator, lineNum, col, this.TerminalSymbol.Value));
						text.Append(description);
						break;
					}
					case ParseErrorReason.Negation:
					{
						txt = SR.GetString("SyntaxValidationError_Description_Invalid");
						text.Append(string.Format(txt, invalidTextIndicator, lineNum, col));
						break;
					}
				}
				// A reason not handled above gives an empty description.
				return text.ToString();
			}
		}

        #endregion //Description	

        #region ToString

        /// <summary>
		/// Converts the value of this <see cref="ErrorToken"/> to its equivalent string representation.
		/// </summary>
		/// <returns>A string containing the message describing the error based upon the contents of the <see cref="Description"/> property.</returns>
		public override string ToString() 
        {
            return Description;
        }
		#endregion //ToString	
    
		internal override bool IsError { get { return true; } }
        
        #region IErrorToken Members

        int IErrorToken.CharacterPosition
        {
            get { return this.CharacterPosition; }
        }

        string IErrorToken.Text
        {
            get { return this.Text; }
        }

        string IErrorToken.Description
        {
            get { return this.Description; }
        }

        int IErrorToken.LineNumber
        {
            get { return this.LineNumber; }
        }

        int IErrorToken.Column
        {
            get { return this.Column; }
        }

        #endregion
    }
}
