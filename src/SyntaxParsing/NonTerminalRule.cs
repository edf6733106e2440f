/*
 * Wraps a non-terminal symbol as a grammar rule and hands its sub-rules and circular-reference
 * data to that symbol. The rule also keeps two lazily built caches. FirstTerminalHelper.Initialize
 * walks the symbol's rules and collects the terminal and non-terminal rules that can open a match.
 * FlatList then expands that tree, through each nested non-terminal rule's own helper, into a
 * deduplicated list of terminal candidates, and RequiredTerminalSymbol falls back to the first of
 * these. The helper is dropped whenever the rule's collection changes. A separate single-entry
 * cache stores one parse outcome per scanner position and version, so a caller can read back the
 * outcome recorded for the same spot.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Infragistics.SyntaxParsing
{
    /// <summary>
    /// A SyntaxRule that wraps a non-terminal symbol
    /// </summary>
    public class NonTerminalRule : SyntaxRule
    {
        /// <summary>
        /// The wrapped symbol is set once in the constructor and is non-null afterwards, so the
        /// members that delegate to it dereference it directly.
        /// </summary>
        private NonTerminalSymbol nonTerminalSymbol;
        /// <summary>
        /// Lazily built first-terminal tree; null means it is not built yet or has been invalidated
        /// by OnRulesCollectionChanged.
        /// </summary>
        private FirstTerminalHelper firstTerminalHelper;
        /// <summary>
        /// Holds at most one stored parse outcome, and the same object is refilled rather than
        /// replaced.
        /// </summary>
        private ParseNodeCache cachedNodes;

        internal NonTerminalRule(SyntaxRulesCollection owningCollection, NonTerminalSymbol nonTerminalSymbol)
            : base(owningCollection)
        {
            if (nonTerminalSymbol == null)
            {
                throw new ArgumentNullException("terminalSymbol");
            }

            this.nonTerminalSymbol = nonTerminalSymbol;
        }

        /// <summary>
        /// The <see cref="NonTerminalSymbol"/> that the rule refers to
        /// </summary>
        public NonTerminalSymbol NonTerminalSymbol
        {
            get { return this.nonTerminalSymbol; }
        }

        internal override NonTerminalSymbol _NonTerminalSymbol
        {
            get { return this.NonTerminalSymbol; }
        }

        internal override void OnRulesCollectionChanged()
        {
            base.OnRulesCollectionChanged();

            // Dropping the helper makes the FirstTerminalHelper getter rebuild it from the current
            // rules on its next read.
            this.firstTerminalHelper = null;

            // The grammar is notified after the local cache is cleared; a rule with no grammar
            // only clears its own cache.
            Grammar gram = this.Grammar;
            if (gram != null)
            {
                gram.OnRulesCollectionChanged();
            }
        }

        #region FirstTerminalHelper

        internal FirstTerminalHelper FirstTerminalHelper
        {
            get
            {
                if (this.firstTerminalHelper == null)
                {
                    // Initialize assigns the new helper through this ref field before filling its
                    // children, so a re-entrant read during the build gets the partly filled
                    // helper instead of starting another build.
                    FirstTerminalHelper.Initialize(this, ref firstTerminalHelper);
                }

                return this.firstTerminalHelper;
            }
        }

        internal TerminalSymbol RequiredTerminalSymbol
        {
            get
            {
                // The symbol's own required terminal takes precedence; the first flattened
                // candidate is used only when the symbol has none.
                TerminalSymbol symbol = this.nonTerminalSymbol != null ? this.nonTerminalSymbol.RequiredTerminalSymbol : null;
                if (symbol != null)
                    return symbol;

                // FlatList holds only leaves, and a helper for a non-terminal rule always reports
                // HasChildren, so every entry carries a terminal rule; the list must still be
                // non-empty here.
                return this.FirstTerminalHelper.FlatList[0].TerminalRule.TerminalSymbol;
            }
        }

        #endregion RequiredTerminalSymbol

        #region SyntaxRule overrides

        /// <summary>
        /// Returns <see cref="SyntaxRuleType.NonTerminal"/>
        /// </summary>
        public override SyntaxRuleType RuleType
        {
            get { return SyntaxRuleType.NonTerminal; }
        }

        /// <summary>
        /// Returns the rules of the <see cref="NonTerminalRule.nonTerminalSymbol"/>.
        /// </summary>
        public override SyntaxRulesCollection Rules
        {
            get { return this.NonTerminalSymbol.Rules; }
        }

        internal override bool HasRules
        {
            get { return this.NonTerminalSymbol.HasRules; }
        }

        #endregion SyntaxRule overrides

        #region HasCircularReference

        /// <summary>
        /// Indicates whether this rule has a circular reference either within itself or nested within another
        /// rule. If this property is true, then the CircularReferences property should return a non
        /// null value
        /// </summary>
        public bool HasCircularReference
        {
            get { return _HasCircularReference; }
        }

        internal ReadOnlyCollection<NonTerminalSymbol> CircularReferences
        {
            get
            {
                // Returns null rather than an empty collection when there is no circular
                // reference, which is why Initialize tests HasCircularReference before calling
                // Contains.
                if (this.HasCircularReference == false)
                    return null;

                return this.NonTerminalSymbol.CircularReferences;
            }
        }

        internal override bool _HasCircularReference
        {
            get { return this.nonTerminalSymbol.HasCircularReference; }
        }

        #endregion HasCircularReference

        #region IsStartSymbol

        internal bool IsStartSymbol
        {
            get
            {
                NonTerminalSymbol symbol = this.NonTerminalSymbol;
                Grammar grammar = symbol != null ? symbol.Grammar : null;
                // The result is decided by equality with the grammar's start symbol; a missing
                // symbol yields false.
                return symbol != null && symbol.Equals(grammar.StartSymbol);
            }
        }

        #endregion IsStartSymbol

        #region ParseNodeCache class

        /// <summary>
        /// A hit needs an entry recorded at exactly this scanner position and with this scanner
        /// version. On a miss the outputs stay 0, false and null, and false is returned.
        /// </summary>
        internal bool GetCachedNodes(int scannerCharPos, int scannerVersion, out int charsConsumed, out bool result, out ParseNode rootNode)
        {
            charsConsumed = 0;
            result = false;
            rootNode = null;

            if (this.cachedNodes == null ||
                this.cachedNodes.ScannerCharPos != scannerCharPos ||
                this.cachedNodes.ScannerVersion != scannerVersion)
            {
                return false;
            }

            charsConsumed = this.cachedNodes.CharsConsumed;
            rootNode = this.cachedNodes.RootNode;
            result = this.cachedNodes.Result;

            return true;
        }

        internal void SetCachedNodes(int scannerCharPos, int scannerTextLength, int charsConsumed, ParseNode rootNode, bool result)
        {
            // Do not cache the root node
            if (this.IsStartSymbol)
                return;

            // An entry is replaced only by a store at a different position; a second store at the
            // same position keeps the first outcome.
            if (this.cachedNodes == null ||
                this.cachedNodes.ScannerCharPos != scannerCharPos)
            {
                // Create refills the existing ParseNodeCache when there is one, so each rule holds
                // at most one instance.
                this.cachedNodes = ParseNodeCache.Create(this.cachedNodes, scannerCharPos, scannerTextLength, charsConsumed, rootNode, result);
            }
        }

        /// <summary>
        /// Values change only through Create, which rewrites all fields together.
        /// </summary>
        private class ParseNodeCache
        {
            int scannerVersion;
            int charsConsumed;
            ParseNode rootNode;
            bool result;
            int scannerCharPos = -1;

            ParseNodeCache(int scannerCharPos, int scannerVersion, int charsConsumed, ParseNode rootNode, bool result)
            {
                this.Initialize(scannerCharPos, scannerVersion, charsConsumed, rootNode, result);
            }

            private void Initialize(int scannerCharPos, int scannerVersion, int charsConsumed, ParseNode rootNode, bool result)
            {
                this.scannerCharPos = scannerCharPos;
                this.scannerVersion = scannerVersion;
                this.charsConsumed = charsConsumed;
                this.rootNode = rootNode;
                this.result = result;
            }

            /// <summary>
            /// Returns the instance the caller must keep: a new one when existing is null,
            /// otherwise existing with every field overwritten.
            /// </summary>
            internal static ParseNodeCache Create(ParseNodeCache existing, int scannerCharPos, int scannerVersion, int charsConsumed, ParseNode rootNode, bool result)
            {
                if (existing == null)
                {
                    existing = new ParseNodeCache(scannerCharPos, scannerVersion, charsConsumed, rootNode, result);
                }
                else
                {
                    existing.Initialize(scannerCharPos, scannerVersion, charsConsumed, rootNode, result);
                }

                return existing;
            }

            internal bool Result
            {
                get { return this.result; }
            }

            internal int ScannerCharPos
            {
                get { return this.scannerCharPos; }
            }

            internal int ScannerVersion
            {
                get { return this.scannerVersion; }
            }

            internal int CharsConsumed
            {
                get { return this.charsConsumed; }
            }

            internal ParseNode RootNode
            {
                get { return this.rootNode; }
            }
        }

        #endregion ParseNodeCache class

        /// <summary>
        /// Override to create a string representation of the instance
        /// </summary>
        /// <returns>string representation of the instance</returns>
        public override string ToString()
        {
            return this.nonTerminalSymbol.Name;
        }

        internal override SyntaxRuleBase Clone(SyntaxRulesCollection destinationCollection, Grammar destinationGrammar)
        {
            // The destination grammar must already hold a non-terminal symbol with the same name,
            // and the clone points at that symbol, not at the source symbol.
            NonTerminalSymbol destinationSymbol = destinationGrammar.NonTerminalSymbols[this.NonTerminalSymbol.Name];
            NonTerminalRule clone = new NonTerminalRule(destinationCollection, destinationSymbol);

            return clone;
        }
    }


    /// <summary>
    /// Internal class used for determining the terminal rule that
    /// can possibly come first in the parse. The terminal tokens can respond
    /// intelligently if they have the nonterminal rule in which they are nested in
    /// to help them scan over covered text.
    /// </summary>
    internal class FirstTerminalHelper
    {
        /// <summary>
        /// Set by Initialize: true when no enclosing rule between this entry and the walked
        /// non-terminal rule is optional.
        /// </summary>
        private bool isRequired;
        private TerminalRule terminalRule;
        private NonTerminalRule nonTerminalRule;

        /// <summary>
        /// Used only by helpers without a non-terminal rule, such as the root built by Initialize;
        /// non-terminal helpers borrow their rule's helper's list instead.
        /// </summary>
        private List<FirstTerminalHelper> children;
        /// <summary>
        /// Built on the first read and never rebuilt, so it reflects the children as they were at
        /// that time.
        /// </summary>
        private List<FirstTerminalHelper> flatList;

        internal FirstTerminalHelper() { }

        internal FirstTerminalHelper(TerminalRule terminalRule)
        {
            this.terminalRule = terminalRule;
        }

        internal FirstTerminalHelper(NonTerminalRule nonTerminalRule)
        {
            this.nonTerminalRule = nonTerminalRule;
        }

        internal bool IsRequired
        {
            get { return this.isRequired; }
            set { this.isRequired = value; }
        }

        internal NonTerminalRule NonTerminalRule
        {
            get { return this.nonTerminalRule; }
            set { this.nonTerminalRule = value; }
        }

        internal TerminalRule TerminalRule
        {
            get { return this.terminalRule; }
            set { this.terminalRule = value; }
        }

        /// <summary>
        /// For a non-terminal helper this is its own rule. For a terminal helper it is the nearest
        /// NonTerminalRule found by walking Parent links upward, or null when none encloses it.
        /// </summary>
        internal NonTerminalRule Parent
        {
            get
            {
                if (this.nonTerminalRule != null)
                {
                    return this.nonTerminalRule;
                }

                SyntaxRule rule = this.terminalRule.Parent;
                while (rule != null)
                {
                    NonTerminalRule nonTerminalRule = rule as NonTerminalRule;
                    if (nonTerminalRule != null)
                    {
                        return nonTerminalRule;
                    }

                    rule = rule.Parent;
                }

                return null;
            }
        }

        internal Symbol Symbol
        {
            get
            {
                if (this.nonTerminalRule == null)
                {
                    return this.terminalRule != null ? this.terminalRule.Symbol : null;
                }

                return this.nonTerminalRule.Symbol;
            }
        }

        internal List<FirstTerminalHelper> Children
        {
            get
            {
                if (this.nonTerminalRule != null)
                {
                    // A nested non-terminal's children come from that rule's own cached helper.
                    // The tree is therefore shared between rules rather than copied, and each part
                    // is built only when FlatList reaches it.
                    return this.nonTerminalRule.FirstTerminalHelper.Children;
                }

                if (this.children == null)
                {
                    this.children = new List<FirstTerminalHelper>();
                }

                return this.children;
            }
        }

        internal List<FirstTerminalHelper> FlatList
        {
            get
            {
                if (this.flatList == null)
                {
                    PopulateFlatList(this.Children, ref this.flatList);
                }

                return this.flatList;
            }
        }

        private static void PopulateFlatList(List<FirstTerminalHelper> children, ref List<FirstTerminalHelper> flatList)
        {
            // Keyed by Symbol so each symbol is expanded or listed once. This also ends the
            // descent when non-terminal helpers lead back to a symbol already seen, as with
            // recursive rules.
            Dictionary<Symbol, object> duplicates = new Dictionary<Symbol, object>();
            PopulateFlatList(children, ref flatList, duplicates);
        }

        private static void PopulateFlatList(List<FirstTerminalHelper> children, ref List<FirstTerminalHelper> flatList, Dictionary<Symbol, object> duplicates)
        {
            if (flatList == null)
            {
                flatList = new List<FirstTerminalHelper>();
            }

            foreach (FirstTerminalHelper helper in children)
            {
                // only process each helpers's symbol once
                Symbol symbol = helper.Symbol;
                // The first occurrence in depth-first order wins, and later ones are dropped even
                // if their IsRequired differs.
                if (duplicates.ContainsKey(symbol) == true)
                    continue;

                duplicates.Add(symbol, null);

                // Leaves are listed, and anything with children is replaced by its own expansion.
                // Example: root children [NT A, T x], where A's helper holds [T y, T x], give the
                // flat list [y, x], and the second x is skipped as a duplicate.
                if (helper.HasChildren == false)
                {
                    flatList.Add(helper);

                    continue;
                }

                PopulateFlatList(helper.Children, ref flatList, duplicates);
            }
        }

        internal bool HasChildren
        {
            // A non-terminal helper counts as having children even when its rule's helper has
            // none, so it never enters a flat list itself.
            get { return this.nonTerminalRule != null || (this.children != null && this.children.Count > 0); }
        }

        /// <summary>
        /// Override to create a string representation of the instance
        /// </summary>
        /// <returns>string representation of the instance</returns>
        public override string ToString()
        {
            if (this.terminalRule == null)
            {
                return this.nonTerminalRule.ToString();
            }

            return this.terminalRule.ToString();
        }



        internal static void Initialize(NonTerminalRule ntr, ref FirstTerminalHelper helper)
        {
            // The root helper has neither rule set, and its Children list receives every collected
            // entry.
            helper = new FirstTerminalHelper();

            List<FirstTerminalHelper> list = helper.Children;
            List<SyntaxRule> ancestors = new List<SyntaxRule>();

            SyntaxRulesCollection rules = ntr.Rules;
            bool firstPass = true;
            // firstPass true marks the top-level collection, where the early stop in the loop
            // never fires.
            Initialize(ntr, rules, ref list, ancestors, firstPass);
        }

        internal static void Initialize(NonTerminalRule nonTerminalRule, SyntaxRulesCollection rules, ref List<FirstTerminalHelper> list, List<SyntaxRule> ancestors, bool firstPass)
        {
            SyntaxRule parent = rules.ParentRule;
            // parentIsRequired is true only on the top-level call, because every recursive call
            // passes false.
            bool parentIsRequired = firstPass;
            firstPass = false;

            // A collection with no parent rule is treated as having a terminal parent, which is
            // neither an alternation nor a concatenation.
            SyntaxRuleType parentType = parent != null ? parent.RuleType : SyntaxRuleType.Terminal;

            for (int i = 0, count = rules.Count; i < count; i++)
            {
                SyntaxRuleBase item = rules[i];
                FirstTerminalHelper helper = null;
                TerminalRule terminalRule = item as TerminalRule;
                // Rules that are neither terminal nor non-terminal get no entry but may still be
                // descended below.
                SyntaxRule sr = terminalRule == null ? item as SyntaxRule : null;
                NonTerminalRule nonTerminalChild = sr != null ? sr as NonTerminalRule : null;

                if (terminalRule != null)
                {
                    helper = new FirstTerminalHelper(terminalRule);
                }
                else if (nonTerminalChild != null)
                {
                    helper = new FirstTerminalHelper(nonTerminalChild);
                }

                // The items count as required only when none of the enclosing rules on the
                // ancestors stack is optional.
                bool rulesRequired = IsRuleRequired(ancestors);

                if (helper != null)
                {
                    helper.IsRequired = rulesRequired;
                    // Entries from every depth are appended to this one list, so nested candidates
                    // sit beside the non-terminal entries that contain them.
                    list.Add(helper);
                }

                // Because ?: binds loosest, this is true only when the list is non-empty, the call
                // is nested, no ancestor is optional, the item is not optional and the parent is
                // not an alternation. In that case a required item closes the sequence. Example:
                // in a nested concatenation of optional NT1 then T2, NT1 is added and descended,
                // then T2 is added and the walk returns.
                bool stopHere = list.Count == 0 || parentIsRequired || rulesRequired == false ||
                          IsRuleRequired(sr) == false || parentType == SyntaxRuleType.Alternation ? false : true;
                if (stopHere)
                    return;

                // A terminal inside a concatenation is matched before its later siblings, so the
                // walk of this collection ends at it.
                if (terminalRule != null && parentType == SyntaxRuleType.Concatenation)
                {
                    return;
                }

                // A self or circular reference keeps its entry in the list, and only the descent
                // into its rules is skipped, which keeps the walk finite.
                if (nonTerminalChild != null)
                {
                    // Check for circular references
                    if (nonTerminalChild.NonTerminalSymbol.Equals(nonTerminalRule.NonTerminalSymbol) ||
                        (nonTerminalRule.HasCircularReference == true && nonTerminalRule.CircularReferences.Contains(nonTerminalChild.NonTerminalSymbol)))
                    {
                        // ignore circular references
                        continue;
                    }
                }

                if (item.HasRules == true)
                {
                    sr = item as SyntaxRule;
                    // The innermost rule goes at index 0 and is removed after the call, so the
                    // stack holds exactly the rules enclosing the collection being walked.
                    ancestors.Insert(0, sr);
                    // For a non-terminal child, HasRules and Rules come from its symbol, so that
                    // symbol's rules are walked into this same list.
                    Initialize(nonTerminalRule, sr.Rules, ref list, ancestors, false);
                    ancestors.RemoveAt(0);
                }
            }
        }

        private static bool IsRuleRequired(SyntaxRule sr)
        {
            // A null rule, which is what terminal items pass, counts as required.
            return sr == null || sr._IsOptional == false;
        }

        private static bool IsRuleRequired(List<SyntaxRule> ancestors)
        {
            // The top level has no enclosing rules and is therefore required.
            if (ancestors == null || ancestors.Count == 0)
            {
                return true;
            }

            foreach (SyntaxRule sr in ancestors)
            {
                if (sr._IsOptional == true)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
