using System;
using System.Collections.Generic;

namespace Infragistics.SyntaxParsing
{
    /// <summary>
    /// Represents a collection of <see cref="TerminalSymbol"/>s
    /// </summary>
    public class TerminalSymbolsCollection : IEnumerable<TerminalSymbol>
    {
        /// <summary>
        /// Keys are compared with the invariant culture, case-sensitively.
        /// </summary>
        private Dictionary<string, TerminalSymbol> table;
        private Grammar grammar;

        internal TerminalSymbolsCollection(Grammar grammar)
        {
            this.table = new Dictionary<string, TerminalSymbol>(StringComparer.InvariantCulture);
            this.grammar = grammar;
        }

        internal Grammar Grammar
        {
            get { return this.grammar; }
        }

        /// <summary>
        /// The <see cref="TerminalSymbol"/> with the given name
        /// </summary>
        public TerminalSymbol this[string name]
        {
            get
            {
                // An unknown name throws KeyNotFoundException; use Exists to test first.
                return this.table[name];
            }
        }

        /// <summary>
        /// An empty name falls back to the symbol's value as the key. A duplicate key throws and
        /// leaves the table unchanged.
        /// </summary>
        internal void AddHelper(string name, TerminalSymbol symbol)
        {
            if (string.IsNullOrEmpty(name))
            {
                name = symbol.Value;
            }

            if (this.table.ContainsKey(name))
            {
                throw new Exception(Infragistics.Shared.SR.GetString("TerminalSymbolsCollection_Exception_DuplicateKey", name));
            }

            this.table.Add(name, symbol);
        }

        /// <summary>
        /// Creates a new <see cref="TerminalSymbol"/> in the grammar
        /// </summary>
        /// <param name="name">The name of the symbol</param>
        /// <param name="value">The value of the symbol</param>
        /// <param name="comparison">How the value is compared</param>
        /// <returns>The new <see cref="TerminalSymbol"/></returns>
        public TerminalSymbol Add(string name, string value, TerminalSymbolComparison comparison)
        {
            // Checked first, so a change that is not allowed fails before any symbol is created.
            SymbolsCollection.VerifyCollectionContentsChange(this.grammar);

            TerminalSymbol terminalSymbol = TerminalSymbol.Create(this.grammar, name, value, comparison);

            return terminalSymbol;
        }

        /// <summary>
        /// Remove a given <see cref="TerminalSymbol"/> by name
        /// </summary>
        /// <param name="name"></param>
        public void Remove(string name)
        {
            SymbolsCollection.VerifyCollectionContentsChange(this.grammar);

            // An unknown name is ignored.
            if (this.Exists(name))
            {
                this.RemoveHelper(name);
            }
        }

        /// <summary>
        /// Clears all of the <see cref="TerminalSymbol"/>s from the collection
        /// </summary>
        public void Clear()
        {
            SymbolsCollection.VerifyCollectionContentsChange(this.grammar);

            this.table.Clear();

            // Clearing also resets the grammar's start symbol.
            this.grammar.StartSymbol = null;
        }

        /// <summary>
        /// Returns whether the given <see cref="TerminalSymbol"/> exists in the collection
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public bool Exists(TerminalSymbol symbol)
        {
            // Looks up by Name; a null symbol throws NullReferenceException.
            return this.Exists(symbol.Name);
        }

        /// <summary>
        /// Returns whether the given named <see cref="TerminalSymbol"/> exists in the collection
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool Exists(string name)
        {
            TerminalSymbol symbol = null;
            return this.Exists(name, out symbol);
        }

        /// <summary>
        /// Returns whether the given named <see cref="TerminalSymbol"/> exists in the collection. If successful it sets the
        /// symbol parameter to the corresponding <see cref="TerminalSymbol"/> otherwise it sets it to null.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public bool Exists(string name, out TerminalSymbol symbol)
        {
            symbol = null;

            // A null or empty name is never found, and symbol stays null.
            if (string.IsNullOrEmpty(name))
                return false;

            return this.table.TryGetValue(name, out symbol);
        }

        /// <summary>
        /// Returns the count of terminal symbols
        /// </summary>
        public int Count
        {
            get { return this.table.Count; }
        }

        /// <summary>
        /// Unlike Clear, no change check is made and the start symbol is left as it is.
        /// </summary>
        internal void ClearHelper()
        {
            this.table.Clear();
        }

        internal void RemoveHelper(string value)
        {
            this.table.Remove(value);
        }

        internal Dictionary<string, TerminalSymbol>.ValueCollection Values
        {
            get { return this.table.Values; }
        }

        internal Dictionary<string, TerminalSymbol> Table
        {
            get { return this.table; }
        }

        #region IEnumerable<TerminalSymbol> Members

        /// <summary>
        /// Yields in dictionary enumeration order, which is not guaranteed to be insertion order.
        /// </summary>
        IEnumerator<TerminalSymbol> IEnumerable<TerminalSymbol>.GetEnumerator()
        {
            foreach (TerminalSymbol symbol in this.Values)
            {
                yield return symbol;
            }
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((System.Collections.Generic.IEnumerable<TerminalSymbol>)this).GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Override to create a string representation of the instance
        /// </summary>
        /// <returns>string representation of the instance</returns>
        public override string ToString()
        {
            return string.Format("Count = {0}", this.table != null ? this.table.Count : 0);
        }

        #region Methods (Internal)

        /// <summary>
        /// Does nothing when either argument is null. All symbols are created in a first pass so
        /// boundaries copied in the second pass can refer to any of them.
        /// </summary>
        internal static void InitializeFrom(TerminalSymbolsCollection source, Grammar destinationGrammar)
        {
            if (source == null || destinationGrammar == null)
                return;

            TerminalSymbolsCollection destinationCollection = destinationGrammar.TerminalSymbols;
            foreach (TerminalSymbol symbol in source)
            {
                TerminalSymbol terminalSymbol = TerminalSymbol.Create(destinationGrammar, symbol.Name, symbol.Value, symbol.Comparison);
                terminalSymbol.Description = symbol.Description;
                terminalSymbol.IsBoundaryInternal = symbol.IsBoundaryInternal;
            }

            foreach (TerminalSymbol symbol in source)
            {
                if (symbol.HasBoundary)
                {
                    TerminalSymbol terminalSymbol = destinationCollection[symbol.Name];
                    terminalSymbol.Boundary.InitializeFrom(symbol.Boundary, destinationGrammar);
                }
            }
        }

        #endregion Methods (Internal)
    }
}
