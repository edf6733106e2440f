using System.Threading;

namespace Infragistics.SyntaxParsing
{
    #region Scanner Class

    /// <summary>
    /// The input of one parse and the position reached in it.
    /// </summary>
    internal class Scanner
    {
        #region Member Variables

        /// <summary>
        /// Shared by every scanner, so no two parses ever get the same version.
        /// </summary>
        private static int lastVersion;

        private string text;
        private string input;
        private int charPos;
        private int version;

        #endregion //Member Variables

        #region Properties

        /// <summary>
        /// Offset of the first unconsumed character within the text being parsed.
        /// </summary>
        internal int CharPos
        {
            get { return this.charPos; }
        }

        /// <summary>
        /// The unconsumed rest of the text; built on first read after each move.
        /// </summary>
        internal string Input
        {
            get
            {
                if (this.input == null)
                    this.input = this.text.Substring(this.charPos);

                return this.input;
            }
        }

        internal bool IsEmpty
        {
            get { return this.text == null || this.charPos >= this.text.Length; }
        }

        /// <summary>
        /// Changes with every Initialize, so parse nodes cached in an earlier parse never match.
        /// </summary>
        internal int Version
        {
            get { return this.version; }
        }

        #endregion //Properties

        #region Methods

        internal void Initialize(string input)
        {
            this.text = input;
            this.input = null;
            this.charPos = 0;
            this.version = Interlocked.Increment(ref Scanner.lastVersion);
        }

        internal void Consume(int chars)
        {
            this.charPos += chars;
            this.input = null;
        }

        internal void Revert(int charPos, ref bool endOfStream)
        {
            this.charPos = charPos;
            this.input = null;
            endOfStream = this.IsEmpty;
        }

        internal bool IsSameString(string input)
        {
            return string.Equals(this.text, input);
        }

        #endregion //Methods
    }
    #endregion //Scanner Class
}
