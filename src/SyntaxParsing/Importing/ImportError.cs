using System;
using System.Text;
using Infragistics.Shared;

namespace Infragistics.SyntaxParsing.Importing
{
    /// <summary>
    /// An object that represents an error returned from producing a grammar from an EBNF defintion.
    /// </summary>
    public class ImportError : TokenBase, IErrorToken
    {
        #region Private Memebers
        private GrammarImporter importer;
        private ImportErrorReason reason;
        #endregion //Private Members

        #region Constructor
        internal ImportError(GrammarImporter importer, int charPos, ImportErrorReason reason, string text)
            : base(charPos, text)
        {
            this.importer = importer;
            this.reason = reason;
        }
        #endregion //Contructor

        #region Public Properties
        /// <summary>
        /// Returns a detailed description of the reason why the importer returned this error.
        /// </summary>
        public ImportErrorReason Reason { get { return this.reason; } }

        /// <summary>
        /// Gets description of error.
        /// </summary>
        public string Description
        {
            get
            {
                int column;
                // The line and column come from the input text before the error's position, so
                // CharacterPosition must be within the input; an importer given no input has none.
                string s = (this.importer.Input ?? string.Empty).Substring(0, this.CharacterPosition);
                int lineNumber = Utilities.GetLineNumber(s, this.importer.NewLine, out column);
                string format = SR.GetString("ImportError_Description");
                return String.Format(format, lineNumber, column, this.reason);
            }
        } 
        #endregion //Public Properties

        #region GetLineNumber
        /// <summary>
        /// Gets (line, column) position.
        /// </summary>
        protected override int GetLineNumber(int characterPosition, out int column)
        {
            return importer.GetLineNumber(characterPosition, out column);
        } 
        #endregion //GetLineNumber

        #region ToString
        /// <summary>
        /// Gets a string representation of the object.
        /// </summary>
        public override string ToString()
        {
            return this.Description;
        }
        #endregion //ToString

        #region IErrorToken Interface Members

        int IErrorToken.CharacterPosition { get { return base.CharacterPosition; } }

        string IErrorToken.Text { get { return base.Text; } }

        string IErrorToken.Description { get { return this.Description; } }

        int IErrorToken.LineNumber { get { return base.LineNumber; } }

        int IErrorToken.Column { get { return base.Column; } }

        #endregion
    }
}
