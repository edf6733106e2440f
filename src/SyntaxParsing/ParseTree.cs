using System.Collections.Generic;

namespace Infragistics.SyntaxParsing
{
    #region ParseTree Class

    /// <summary>
    /// Represents the result of parsing an input string with a <see cref="Grammar"/>.
    /// </summary>
    /// <remarks>
    /// <p class="body">
    /// The tree is returned from <see cref="Grammar.Parse(string)"/>. Its nodes are visited with <see cref="Recurse(ParseNodeHandler)"/>;
    /// every <see cref="ParseNode"/> holds either child nodes or a token, and an <see cref="ErrorToken"/> describes each syntax error.
    /// </p>
    /// <p class="note"><b>Note:</b> A grammar reuses its tree, so the next parse with the same grammar replaces the contents of this instance.</p>
    /// </remarks>
    public class ParseTree
    {
        #region Member Variables

        /// <summary>
        /// The tree returned for null or empty input; it has no grammar and no nodes.
        /// </summary>
        public static readonly ParseTree Empty = new ParseTree(null, string.Empty);

        private Grammar grammar;
        private string input;
        private List<ParseNode> nodes;
        private Dictionary<int, WhitespaceToken> whitespace;

        #endregion //Member Variables

        #region Constructor

        internal ParseTree(Grammar grammar, string input)
        {
            this.grammar = grammar;
            this.Reset(input);
        }

        #endregion //Constructor

        #region Properties

        /// <summary>
        /// Returns the <see cref="Grammar"/> that produced this tree.
        /// </summary>
        public Grammar Grammar
        {
            get { return this.grammar; }
        }

        #endregion //Properties

        #region Methods

        #region Recurse

        /// <summary>
        /// Calls the handler for every node of the tree, each parent before its children, in input order.
        /// </summary>
        /// <param name="handler">The method called with this tree and each node.</param>
        public void Recurse(ParseNodeHandler handler)
        {
            this.Recurse(this.nodes, handler);
        }

        private void Recurse(IEnumerable<ParseNode> nodes, ParseNodeHandler handler)
        {
            foreach (ParseNode node in nodes)
            {
                handler(this, node);

                if (node.HasNodes)
                    this.Recurse(node.Nodes, handler);
            }
        }

        #endregion //Recurse

        #region Internal

        /// <summary>
        /// Drops the result of the previous parse before the grammar parses input into this tree.
        /// </summary>
        internal void Reset(string input)
        {
            this.input = input;
            this.nodes = new List<ParseNode>();
            this.whitespace = null;
        }

        /// <summary>
        /// Keeps the top-level nodes and the whitespace tokens, keyed by position, of a finished parse.
        /// </summary>
        internal void Initialize(List<ParseNode> nodes, Dictionary<int, WhitespaceToken> whitespace)
        {
            this.nodes = nodes;
            this.whitespace = whitespace;
        }

        /// <summary>
        /// Returns the 1-based line, and in column the 1-based column, of a position in the parsed
        /// text, breaking lines at the grammar's NewLine.
        /// </summary>
        internal int GetLineNumber(int charPos, out int column)
        {
            return Utilities.GetLineNumber(this.input.Substring(0, charPos), this.grammar.NewLine, out column);
        }

        #endregion //Internal

        #endregion //Methods
    }
    #endregion //ParseTree Class
}
