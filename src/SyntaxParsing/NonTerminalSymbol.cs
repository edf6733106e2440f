/*
 * Represents a grammar non-terminal. It holds the symbol's syntax rules, a lazily created
 * NonTerminalRule that stands for the symbol inside other rules, an optional required terminal
 * symbol, and a two-way set of circular-reference links to other non-terminals. Adding a link
 * records it on both symbols and bumps a static version counter shared by all instances.
 * IsCircularReference walks the link graph depth-first and caches its answers per symbol until
 * that counter moves. ReferencingNonTerminalSymbols scans the grammar's non-terminals for rules
 * that name this symbol and rebuilds only when the grammar's Version changes, while InitializeFrom
 * and CopyRules copy a symbol into another grammar by name lookups.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;

namespace Infragistics.SyntaxParsing
{
    /// <summary>
    /// Describes a non-terminal symbol.
    /// </summary>
    public class NonTerminalSymbol : Symbol
    {
        #region Fields

        /// <summary>
        /// Cap on circularReferenceCache; when the cache already holds more than this many answers,
        /// it is emptied before the next computed answer is stored.
        /// </summary>
        const int circularReferenceCacheSize = 100; 

        private SyntaxRulesCollection rules;
        private Grammar grammar;

        private NonTerminalRule nonTerminalRule;

        private List<NonTerminalSymbol> circularReferences;
        private TerminalSymbol requiredTerminalSymbol;
        private Dictionary<NonTerminalSymbol,bool> circularReferenceCache;
        // Bumped on every change to any symbol's circular references; a cache built under an
        // older value may hold stale answers for this or a reachable symbol.
        private static int circularReferencesVersion;
        /// <summary>
        /// Value of the static counter at the time circularReferenceCache was created; any mismatch
        /// makes IsCircularReference discard the whole cache.
        /// </summary>
        private int circularReferenceCacheVersion;

        /// <summary>
        /// Cached result of ReferencingNonTerminalSymbols, valid while referencingSymbolsVersion
        /// equals the grammar's Version.
        /// </summary>
        private List<NonTerminalSymbol> referencingSymbols;
        private int referencingSymbolsVersion;

        #endregion // Fields

        #region Constructor

            internal NonTerminalSymbol(Grammar grammar, string name)
                : base(name)
            {
                this.grammar = grammar;
            }

            /// <summary>
            /// Rejects a null grammar, then registers the new symbol in the grammar's non-terminal
            /// collection under name; the constructor on its own does not register anything.
            /// </summary>
            internal static NonTerminalSymbol Create(Grammar grammar, string name)
            {
                if (grammar == null)
                    throw new ArgumentNullException("grammar");

                NonTerminalSymbol newNonTerminalSymbol = new NonTerminalSymbol(grammar, name);

                grammar.NonTerminalSymbols.AddHelper(name, newNonTerminalSymbol);

                return newNonTerminalSymbol;
            }

        #endregion // Constructor

        #region Properties

            #region Public Properties

                #region Grammar

            /// <summary>
            /// Gets the <see cref="Grammar"/> in which this object is defined or null if the grammar has no non-terminal symbols.
            /// </summary>
            public Grammar  Grammar
            {
                get { return this.grammar; }
            }

                #endregion // Grammar

                #region Rules

            /// <summary>
            /// Gets the collection of syntax rules used to define the non-terminal symbol.
            /// </summary>
            public SyntaxRulesCollection Rules
            {
                get 
                {
                    // Created on first read and bound to this symbol's NonTerminalRule; HasRules
                    // reads the field directly, so checking for rules never forces this creation.
                    if (this.rules == null)
                        this.rules = new SyntaxRulesCollection(this.NonTerminalRule);

                    return this.rules; 
                }
                internal set { this.rules = value; }
            }

            internal bool HasRules
            {
                get { return this.rules != null  &&  this.rules.Count > 0; }
            }

                #endregion // Rules

                #region NonTerminalRule

            internal NonTerminalRule NonTerminalRule
            {
                get 
                {
                    // Created once with a null first argument and this symbol; GetRule hands out
                    // this same instance every time, so every place that uses the symbol shares
                    // it.
                    if (this.nonTerminalRule == null)
                        this.nonTerminalRule = new NonTerminalRule(null, this);

                    return this.nonTerminalRule; 
                }
            }

                #endregion // NonTerminalRule

                #region CircularReferences

			/// <summary>
            /// Gets a read-only collection of <see cref="NonTerminalSymbol"/>s that contain a <see cref="NonTerminalRule"/> that references this non-terminal symbol.
			/// </summary>
            public ReadOnlyCollection<NonTerminalSymbol> CircularReferences
            {
                get { return this.CircularReferenceList.AsReadOnly(); }
            }

            internal List<NonTerminalSymbol> CircularReferenceList
            {
                get 
                {
                    if (this.circularReferences == null)
                        this.circularReferences = new List<NonTerminalSymbol>();

                    return this.circularReferences; 
                }
            }

            internal void ClearCircularReferences()
            {
                if (this.circularReferences != null)
                    this.circularReferences.Clear();

                // The shared counter is incremented even if the list was already empty, so every
                // symbol's answer cache built before this call is thrown away on its next query.
                Interlocked.Increment(ref NonTerminalSymbol.circularReferencesVersion);
            }

            internal void AddCircularReferences(IEnumerable<NonTerminalSymbol> references)
            {
                if (references == null)
                    return;

                foreach (NonTerminalSymbol reference in references)
                    this.AddCircularReference(reference, true);
            }

            /// <summary>
            /// Stores reference if it is new, then, when setReference is true, records the reverse
            /// link with setReference false so the recursion stops after one step. For example,
            /// A.AddCircularReference(B, true) leaves A holding [B] and B holding [A]; a self
            /// reference is stored once and not mirrored.
            /// </summary>
            internal void AddCircularReference(NonTerminalSymbol reference, bool setReference)
            {
                List<NonTerminalSymbol> circularReferences = this.CircularReferenceList;

                if (!circularReferences.Contains(reference))
                {
                    circularReferences.Add(reference);
                    // The counter only moves when the list really changed, so re-adding an
                    // existing link keeps the caches valid.
                    Interlocked.Increment(ref NonTerminalSymbol.circularReferencesVersion);
                }

                if (setReference && reference != this)
                    reference.AddCircularReference(this, false);
            }

            /// <summary>
            /// Returns true if there are NonTerminalRules that reference this non-terminal symbol -- i.e. there are circular references.
            /// </summary>
            public bool HasCircularReference
            {
                get { return this.circularReferences != null  &&  this.circularReferences.Count > 0;  }
            }

            /// <summary>
            /// Returns true if there is a circular reference between this non-terminal symbol and <paramref name="value"/>.
            /// </summary>
            public bool IsCircularReference(NonTerminalSymbol value)
            {
                if (!this.HasCircularReference)
                    return false;

                bool circularReference = false;

                // A changed counter means any link anywhere may have changed, so the cache is
                // replaced and nothing old is looked up.
                if (this.circularReferenceCache == null || this.circularReferenceCacheVersion != NonTerminalSymbol.circularReferencesVersion)
                {
                    this.circularReferenceCache = new Dictionary<NonTerminalSymbol, bool>();
                    this.circularReferenceCacheVersion = NonTerminalSymbol.circularReferencesVersion;
                }
                else
                {

                    if (this.circularReferenceCache.TryGetValue(value, out circularReference))
                        return circularReference;

                    if (this.circularReferenceCache.Count > NonTerminalSymbol.circularReferenceCacheSize)
                        this.circularReferenceCache.Clear();
                }

                // Visited set for this search; links are stored in both directions, so without it
                // a walk A to B would step back to A and never end.
                Dictionary<NonTerminalSymbol, object> table = new Dictionary<NonTerminalSymbol, object>();
                
                circularReference = IsCircularReference(this, value, table);

                // Add cannot collide here: either the cache was just created empty or TryGetValue
                // has just missed for value.
                this.circularReferenceCache.Add(value, circularReference);

                return circularReference;
            }

            /// <summary>
            /// Depth-first search for value among the symbols reachable through circular-reference
            /// links. Example: A holds [B], B holds [A, C]; for (A, C) the walk marks A, finds B is
            /// not C, recurses into B, finds A is not C and already marked, then finds C and
            /// returns true.
            /// </summary>
            private static bool IsCircularReference(NonTerminalSymbol nonTerminalSymbol, NonTerminalSymbol value, Dictionary<NonTerminalSymbol, object> table)
            {
                if (!nonTerminalSymbol.HasCircularReference)
                    return false;

                // A symbol already visited in this search adds nothing new, so it answers false
                // and lets the caller try its next link.
                if (table.ContainsKey(nonTerminalSymbol))
                    return false;

                table.Add(nonTerminalSymbol, null);

                foreach (NonTerminalSymbol circularReference in nonTerminalSymbol.circularReferences)
                {
                    if (circularReference.Equals(value))
                        return true;

                    if (IsCircularReference(circularReference, value, table))
                        return true;
                }

                return false;
            }

            /// <summary>
            /// True as soon as any symbol in the sequence is linked to this one; an empty sequence
            /// gives false.
            /// </summary>
            internal bool IsCircularReference(IEnumerable<NonTerminalSymbol> value)
            {
                foreach (NonTerminalSymbol symbol in value)
                {
                    if (this.IsCircularReference(symbol))
                        return true;
                }

                return false;
            }

                #endregion CircularReferences

                #region RequiredTerminalSymbol

            /// <summary>
            /// Gets/sets the required terminal symbol.
            /// </summary>
            /// <remarks>
            /// <p class="body">
            /// If a terminal symbol is defined using this property it will always be recognized by the Grmmar by checking
            /// if one of the character sequences defined for the terminal symbol's expression starts at the current location
            /// in the input if if there is a non-terminal rule that supports it.
            /// </p>
            /// </remarks>
            public TerminalSymbol RequiredTerminalSymbol
            {
                get { return this.requiredTerminalSymbol; }
                set { this.requiredTerminalSymbol = value; }
            }

                #endregion // RequiredTerminalSymbol

                #region IsStartSymbol

            /// <summary>
            /// Returns true if this non-terminal symbol is the start symbol of the grammar.
            /// </summary>
            public bool IsStartSymbol
            {
                get { return this.grammar != null && this.grammar.StartSymbol == this; }
            }

                #endregion IsStartSymbol

                #region ReferencingNonTerminalSymbols

            /// <summary>
            /// Returns a read-only collection of <see cref="NonTerminalSymbol"/>s that reference this.
            /// </summary>
            public ReadOnlyCollection<NonTerminalSymbol> ReferencingNonTerminalSymbols
            {
                get 
                {
                    // Reused only when a grammar exists and its Version is the one the list was
                    // built under.
                    if (this.referencingSymbols != null && this.grammar != null && this.referencingSymbolsVersion == this.grammar.Version)
                        return this.referencingSymbols.AsReadOnly();

                    if (this.referencingSymbols == null)
                        this.referencingSymbols = new List<NonTerminalSymbol>();

                    // Without a grammar there is nothing to scan, so the list is returned as it is
                    // and no version is recorded.
                    if (this.grammar == null)
                        return this.referencingSymbols.AsReadOnly();

                    this.referencingSymbolsVersion = this.grammar.Version;

                    // The same list instance is refilled, so read-only wrappers handed out earlier
                    // show the new contents too.
                    this.referencingSymbols.Clear();

                    NonTerminalSymbolsCollection nonTerminalSymbols = this.grammar.NonTerminalSymbols;

                    foreach (NonTerminalSymbol nonTerminalSymbol in nonTerminalSymbols)
                    {
                        // The scan also tests this symbol itself, so it is listed when one of its
                        // own rules names it.
                        if (this.IsReferencedBy(nonTerminalSymbol))
                            this.referencingSymbols.Add(nonTerminalSymbol);
                    }

                    return this.referencingSymbols.AsReadOnly();
                }
            }

            private bool IsReferencedBy(NonTerminalSymbol nonTerminalSymbol)
            {
                return IsReferencedBy(this,nonTerminalSymbol.Rules);
            }

            /// <summary>
            /// Walks a rule tree looking for a NonTerminalRule whose symbol equals nts. A
            /// NonTerminalRule for another symbol is skipped without looking inside, so only direct
            /// mentions in this collection and its nested SyntaxRules count, not mentions made
            /// through other non-terminals.
            /// </summary>
            private static bool IsReferencedBy(NonTerminalSymbol nts, SyntaxRulesCollection rules)
            {
                foreach (SyntaxRuleBase rule in rules)
                {
                    NonTerminalRule nonTerminalRule = rule as NonTerminalRule;

                    if (nonTerminalRule != null)
                    {
                        if (!nonTerminalRule.NonTerminalSymbol.Equals(nts))
                            continue;

                        return true;
                    } 

                    SyntaxRule syntaxRule = rule as SyntaxRule;

                    if (syntaxRule != null && syntaxRule.HasRules)
                    {
                        bool result = IsReferencedBy(nts, syntaxRule.Rules);
                        if (result)
                            return true;
                    } 
                }

                return false;
            }

                #endregion ReferencingNonTerminalSymbols

            #endregion // Public Properties

        #endregion // Properties

        #region Base class overrides

            #region ToString

        /// <summary>
        /// Returns a System.String that represents the current System.Object.
        /// </summary>
        /// <returns>A System.String that represents the current System.Object.</returns>
        public override string ToString()
        {
            return string.Format("NonTerminalSymbol '{0}'", this.Name);
        }

            #endregion // ToString

            #region GetRule

        /// <summary>
        /// The collection argument is ignored; the symbol is always represented by its single
        /// shared NonTerminalRule.
        /// </summary>
        internal override SyntaxRuleBase GetRule(SyntaxRulesCollection collection)
        {
            return this.NonTerminalRule;
        }

            #endregion // GetRule

        #endregion // Base class overrides

        #region Methods

            #region Internal Methods

            #region InitializeFrom

        /// <summary>
        /// Copies source into destination, which may belong to another grammar; the terminal and
        /// non-terminal symbols that source refers to are looked up by name in the destination
        /// grammar, so they must already exist there. Links are added with setReference true, so
        /// each destination counterpart also gets the link back.
        /// </summary>
        internal static void InitializeFrom(NonTerminalSymbol source, NonTerminalSymbol destination)
        {
            if (source.requiredTerminalSymbol != null)
                destination.RequiredTerminalSymbol = destination.Grammar.TerminalSymbols[source.requiredTerminalSymbol.Name];

            if ( source.HasRules )
                NonTerminalSymbol.CopyRules(source.Rules, destination.Rules, destination.grammar);

            if (source.HasCircularReference)
            {
                Grammar grammar = destination.Grammar;

                NonTerminalSymbolsCollection ntSymbols = grammar.NonTerminalSymbols;
                foreach (NonTerminalSymbol source_circularReference in source.CircularReferenceList)
                    destination.AddCircularReference(ntSymbols[source_circularReference.Name], true);
            }
        }

            #endregion // InitializeFrom

            #region CopyRules

        /// <summary>
        /// Clones each rule into destination, then recurses into the children of rules that have
        /// children and are not non-terminal rules; a non-terminal rule is copied only as the
        /// reference itself, since its symbol's own rules are copied with that symbol.
        /// </summary>
        internal static void CopyRules(SyntaxRulesCollection source, SyntaxRulesCollection destination, Grammar destinationGrammar)
        {
            foreach (SyntaxRuleBase sourceSyntaxRule in source)
            {
                SyntaxRuleBase destinationSyntaxRuleBase = sourceSyntaxRule.Clone(destination, destinationGrammar);

                destination.AddHelper(destinationSyntaxRuleBase, false);

                if (sourceSyntaxRule.HasRules && !sourceSyntaxRule.IsNonTerminal)
                {
                    SyntaxRule source_syntaxRule = sourceSyntaxRule as SyntaxRule;
                    SyntaxRule destination_syntaxRule = destinationSyntaxRuleBase as SyntaxRule;
                    NonTerminalSymbol.CopyRules(source_syntaxRule.Rules, destination_syntaxRule.Rules, destinationGrammar);
                }
            }

        }

            #endregion // CopyRules

            #endregion // Internal Methods

        #endregion // Methods
    }
}
