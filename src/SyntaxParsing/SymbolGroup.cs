using System;
using System.Collections;
using System.Collections.Generic;

namespace Infragistics.SyntaxParsing
{
    #region SymbolGroup Class

    /// <summary>
    /// A named group of <see cref="Symbol"/>s that share a description and a <see cref="TerminalBoundary"/>.
    /// </summary>
    /// <remarks>
    /// <para class="body">A terminal symbol with no description of its own uses the group's
    /// <see cref="Description"/> in error descriptions, and one with no boundary of its own is
    /// validated against the group's <see cref="TerminalBoundary"/>.</para>
    /// </remarks>
    /// <seealso cref="Grammar.SymbolGroups"/>
    /// <seealso cref="Symbol.Group"/>
    public class SymbolGroup
    {
        #region Member Variables

        private Grammar grammar;
        private string name;
        private string description;
        private TerminalBoundary terminalBoundary;
        private List<Symbol> symbols = new List<Symbol>();

        #endregion //Member Variables

        #region Constructor

        internal SymbolGroup(Grammar grammar, string name)
        {
            this.grammar = grammar;
            this.name = name;
        }

        #endregion //Constructor

        #region Properties

        /// <summary>
        /// Returns the name of the group.
        /// </summary>
        public string Name
        {
            get { return this.name; }
        }

        /// <summary>
        /// Returns or sets the text that describes the symbols of this group.
        /// </summary>
        public string Description
        {
            get
            {
                if (this.HasDescription == false)
                    return String.Empty;

                return this.description;
            }
            set { this.description = value; }
        }

        internal bool HasDescription
        {
            get { return String.IsNullOrEmpty(this.description) == false; }
        }

        /// <summary>
        /// Returns the boundary that applies to the terminal symbols of this group.
        /// </summary>
        public TerminalBoundary TerminalBoundary
        {
            get
            {
                if (this.terminalBoundary == null)
                    this.terminalBoundary = new TerminalBoundary(this.grammar, null);

                return this.terminalBoundary;
            }
        }

        internal bool HasTerminalBoundary
        {
            get { return this.terminalBoundary != null; }
        }

        internal List<Symbol> Symbols
        {
            get { return this.symbols; }
        }

        #endregion //Properties

        #region Methods

        /// <summary>
        /// Adds a symbol to this group, taking it out of the group it belonged to.
        /// </summary>
        public void Add(Symbol symbol)
        {
            if (symbol.Group == this)
                return;

            this.symbols.Add(symbol);
            symbol.SetGroup(this);
        }

        /// <summary>
        /// Removes a symbol from this group.
        /// </summary>
        public void Remove(Symbol symbol)
        {
            this.symbols.Remove(symbol);

            // SetGroup clears the symbol's group before it calls back here, so this does not recurse.
            if (symbol.Group == this)
                symbol.SetGroup(null);
        }

        #endregion //Methods
    }
    #endregion //SymbolGroup Class

    #region SymbolGroupsCollection Class

    /// <summary>
    /// Represents a collection of <see cref="SymbolGroup"/>s.
    /// </summary>
    public class SymbolGroupsCollection : IEnumerable<SymbolGroup>
    {
        #region Member Variables

        private Dictionary<string, SymbolGroup> table = new Dictionary<string, SymbolGroup>(StringComparer.InvariantCultureIgnoreCase);
        private Grammar grammar;

        #endregion //Member Variables

        #region Constructor

        internal SymbolGroupsCollection(Grammar grammar)
        {
            this.grammar = grammar;
        }

        #endregion //Constructor

        #region Public

        /// <summary>
        /// Accesses a <see cref="SymbolGroup"/> by its name.
        /// </summary>
        public SymbolGroup this[string name]
        {
            get { return this.table[name]; }
        }

        /// <summary>
        /// Returns the number of groups in the collection.
        /// </summary>
        public int Count
        {
            get { return this.table.Count; }
        }

        /// <summary>
        /// Creates a new group in the grammar.
        /// </summary>
        /// <param name="name">The name of the group; names are compared without regard to case.</param>
        /// <returns>The new <see cref="SymbolGroup"/>.</returns>
        public SymbolGroup Add(string name)
        {
            SymbolsCollection.VerifyCollectionContentsChange(this.grammar);

            SymbolGroup group = new SymbolGroup(this.grammar, name);
            this.table.Add(name, group);

            return group;
        }

        /// <summary>
        /// Removes all groups from the collection.
        /// </summary>
        public void Clear()
        {
            SymbolsCollection.VerifyCollectionContentsChange(this.grammar);

            this.table.Clear();
        }

        #endregion //Public

        #region Internal

        /// <summary>
        /// Copies each group's name, description, boundary and members; the members are the
        /// destination grammar's symbols of the same names.
        /// </summary>
        internal static void InitializeFrom(SymbolGroupsCollection source, Grammar destinationGrammar)
        {
            if (source == null || destinationGrammar == null)
                return;

            foreach (SymbolGroup sourceGroup in source)
            {
                SymbolGroup group = destinationGrammar.SymbolGroups.Add(sourceGroup.Name);
                group.Description = sourceGroup.Description;

                if (sourceGroup.HasTerminalBoundary)
                    group.TerminalBoundary.InitializeFrom(sourceGroup.TerminalBoundary, destinationGrammar);

                foreach (Symbol symbol in sourceGroup.Symbols)
                    group.Add(SymbolsCollection.FindSymbol(symbol, destinationGrammar));
            }
        }

        #endregion //Internal

        #region IEnumerable<SymbolGroup> Members

        IEnumerator<SymbolGroup> IEnumerable<SymbolGroup>.GetEnumerator()
        {
            return this.table.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.table.Values.GetEnumerator();
        }

        #endregion //IEnumerable<SymbolGroup> Members
    }
    #endregion //SymbolGroupsCollection Class
}
