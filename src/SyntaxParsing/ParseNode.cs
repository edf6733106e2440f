namespace Infragistics.SyntaxParsing
{
	/// <summary>
	/// Represents each node within the derivation path constructed during parsing, representing a production instance.
	/// </summary>
	public class ParseNode
	{
		#region Member Variables
		private SyntaxRuleBase _rule;
		private ParseNodesCollection _parentCollection;
		private ParseNodesCollection _nodes;
		private ParseTreeTokenBase _token;
		private ParseTreeTokenBase _cachedFirstToken;
		private ParseTreeTokenBase _cachedLastToken;
		#endregion //Member Variables

		#region Constructor
		internal ParseNode(SyntaxRuleBase rule)
			: this(rule, null)
		{
		}


		/// <summary>
		/// Stays -1 until assigned through TerminalListIndex.
		/// </summary>
		private int _terminalListIndex = -1;

		internal ParseNode(SyntaxRuleBase rule, ParseTreeTokenBase token)
		{
			_rule = rule;
			_token = token;
		}
		#endregion //Constructor

		#region Properties

		#region Public

		/// <summary>
		/// Gets the <see cref="Symbol"/> object that this node is associated with.
		/// </summary>
		public Symbol Symbol
		{
			get
			{
				return this.Rule.Symbol;
			}
		}

		/// <summary>
		/// Gets the collection of nodes associated with this node. This collection contains instances of <see cref="ParseNode"/>
		/// </summary>
		public ParseNodesCollection Nodes
		{
			get
			{
				if (_nodes == null)
					_nodes = new ParseNodesCollection(this);

				return _nodes;
			}
		}

		internal bool HasNodes
		{
			// Checks the field directly, so asking does not create an empty collection the way
			// Nodes does.
			get { return _nodes != null && _nodes.Count > 0; }
		}

		/// <summary>
		/// Gets the <see cref="SyntaxRuleBase"/> associated with this node.
		/// </summary>
		public SyntaxRuleBase Rule
		{
			get { return _rule; }
		}

		/// <summary>
		/// Gets the <see cref="ParseTreeTokenBase"/> associated with this node.
		/// </summary>
		public ParseTreeTokenBase Token
		{
			get { return _token; }
			internal set { _token = value; }
		}

		/// <summary>
		/// Gets the index of the first character of text being parsed corresponding to the text associated with this node.
		/// </summary>
		public int CharacterPosition
		{
			get
			{
				ParseTreeTokenBase first, last;
				this.GetTokens(out first, out last);
				// Returns -1 when no leaf token is available.
				if (first == null) return -1;
				return first.CharacterPosition;
			}
		}

		
		/// <summary>
		/// Gets the length of the text corresponding to the text associated with this node.
		/// </summary>
		public int TextLength
		{
			get
			{
				ParseTreeTokenBase first, last;
				this.GetTokens(out first, out last);

				// Returns -1 when a leaf has no token or an unset (negative) position.
				if (first == null || last == null)
					return -1;

				if (first.CharacterPosition < 0 || last.CharacterPosition < 0)
					return -1;

				// Spans from the first leaf's start to the last leaf's end. Example: first at 10,
				// last at 20 with length 5, gives 20 + 5 - 10 = 15.
				return last.CharacterPosition + last.Length - first.CharacterPosition;
			}
		} 
		#endregion // Public

		#region Internal

		internal ParseNodesCollection ParentCollection
		{
			get { return _parentCollection; }
			set { _parentCollection = value; }
		}

		internal int TerminalListIndex
		{
			get { return _terminalListIndex; }
			set { _terminalListIndex = value; }
		}
		#endregion //Internal

		#endregion // Properties

		#region Methods
		#region Internal
		internal void OnNodesCollectionChanged()
		{
			_cachedFirstToken = null;
			_cachedLastToken = null;
		}
		#endregion // Internal
		#region Private Methods
		/// <summary>
		/// Children are resolved to their outermost leaf tokens. The result is cached only when the
		/// node has children, and OnNodesCollectionChanged clears it. If either leaf token is null,
		/// the cache never fills and the walk repeats on every call.
		/// </summary>
		private void GetTokens(out ParseTreeTokenBase first, out ParseTreeTokenBase last)
		{
			if (!this.HasNodes)
			{
				first = last = this.Token;
				return;
			}

			if (_cachedFirstToken != null && _cachedLastToken != null)
			{
				first = _cachedFirstToken;
				last = _cachedLastToken;
				return;
			}

			ParseNode firstLeaf = GetLeaf(_nodes[0], true);
			ParseNode lastLeaf = GetLeaf(_nodes[_nodes.Count - 1], false);

			_cachedFirstToken = firstLeaf.Token;
			_cachedLastToken = lastLeaf.Token;
			first = _cachedFirstToken;
			last = _cachedLastToken;
		}

		private static ParseNode GetLeaf(ParseNode node, bool first)
		{
			// if it has no subnodes then immediately return it, since its a leaf node.
			if (node.HasNodes == false)
				return node;

			return GetLeafHelper(node.Nodes, first);
		}

		/// <summary>
		/// Walks from the front or back. A child with children always has at least one, so the
		/// recursion returns a leaf and the loop stops at the first child.
		/// </summary>
		private static ParseNode GetLeafHelper(ParseNodesCollection nodes, bool first)
		{
			ParseNode leaf = null;

			int index = first ? 0 : nodes.Count - 1;

			while (first ? index < nodes.Count : index >= 0)
			{
				ParseNode n = nodes[index];
				if (n.HasNodes == false)
					return n;
				leaf = GetLeafHelper(n.Nodes, first);
				if (leaf != null)
					break;

				index += first ? 1 : -1;
			}

			return leaf;
		}
		#endregion // Private Methods
		#endregion // Methods

		#region Overrides

		public override string ToString()
		{
			if (_token != null)
				return _token.ToString();

			// Non-terminal nodes have no token, so the rule text is shown instead.
			return _rule.ToString();
		}

		#endregion Overrides
	}
}
