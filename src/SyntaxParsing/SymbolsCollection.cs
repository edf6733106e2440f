using System;
using System.Collections;
using System.Collections.Generic;
using Infragistics.Shared;

namespace Infragistics.SyntaxParsing
{
    #region SymbolsCollection Class

    /// <summary>
    /// Represents a collection of <see cref="Symbol"/>s, such as the <see cref="Grammar.PrioritySymbols"/> of a grammar.
    /// </summary>
    public class SymbolsCollection : IEnumerable<Symbol>
    {
        #region Member Variables

        private List<Symbol> list = new List<Symbol>();
        private Grammar grammar;

        #endregion //Member Variables

        #region Constructor

        internal SymbolsCollection(Grammar grammar)
        {
            this.grammar = grammar;
        }

        #endregion //Constructor

        #region Public

        /// <summary>
        /// Adds a symbol to the collection.
        /// </summary>
        /// <param name="symbol">The <see cref="TerminalSymbol"/> or <see cref="NonTerminalSymbol"/> to add.</param>
        public void Add(Symbol symbol)
        {
            SymbolsCollection.VerifyCollectionContentsChange(this.grammar);

            this.list.Add(symbol);
        }

        /// <summary>
        /// Removes all symbols from the collection.
        /// </summary>
        public void Clear()
        {
            SymbolsCollection.VerifyCollectionContentsChange(this.grammar);

            this.list.Clear();
        }

        /// <summary>
        /// Returns the number of symbols in the collection.
        /// </summary>
        public int Count
        {
            get { return this.list.Count; }
        }

        #endregion //Public

        #region Internal

        /// <summary>
        /// The symbol collections of a grammar may not change while it parses.
        /// </summary>
        internal static void VerifyCollectionContentsChange(Grammar grammar)
        {
            if (grammar != null && grammar.IsInParse)
                throw new Exception(SR.GetString("Collection_Exception_ParseInProgress"));
        }

        /// <summary>
        /// Fills the destination grammar's priority symbols with its own symbols of the same names, so
        /// its symbol collections must already hold them.
        /// </summary>
        internal static void InitializeFrom(SymbolsCollection source, Grammar destinationGrammar)
        {
            foreach (Symbol symbol in source)
                destinationGrammar.PrioritySymbols.Add(SymbolsCollection.FindSymbol(symbol, destinationGrammar));
        }

        /// <summary>
        /// Returns the symbol of the grammar that has the kind and name of the given symbol.
        /// </summary>
        internal static Symbol FindSymbol(Symbol symbol, Grammar grammar)
        {
            if (symbol is TerminalSymbol)
                return grammar.TerminalSymbols[symbol.Name];

            return grammar.NonTerminalSymbols[symbol.Name];
        }

        #endregion //Internal

        #region IEnumerable<Symbol> Members

        IEnumerator<Symbol> IEnumerable<Symbol>.GetEnumerator()
        {
            return this.list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.list.GetEnumerator();
        }

        #endregion //IEnumerable<Symbol> Members
    }
    #endregion //SymbolsCollection Class
}
