using System;
using System.Collections.Generic;
using System.Text;

namespace Infragistics.SyntaxParsing
{
	/// <summary>
	/// A collection of <see cref="SyntaxRuleBase"/> derived instances.
	/// </summary>
	public class SyntaxRulesCollection : IEnumerable<SyntaxRuleBase>
	{
		#region Member Variables

		/// <summary>
		/// Null when the collection hangs directly under a symbol; then changes notify no rule and
		/// ancestry walks stop here.
		/// </summary>
		private SyntaxRule parentRule;
		private List<SyntaxRuleBase> list = new List<SyntaxRuleBase>();

		#endregion // Member Variables

		#region Constructor

		/// <summary>
		/// The parent may still change after construction through SetParentRule.
		/// </summary>
		internal SyntaxRulesCollection(SyntaxRule parentRule)
		{
			this.parentRule = parentRule;
		}

		#endregion // Constructor

		#region Internal Methods

		internal void SetParentRule(SyntaxRule value)
		{
			this.parentRule = value;
		}

		#endregion // Internal Methods

		/// <summary>
		/// Returns the <see cref="SyntaxRuleBase"/> at the specified index.
		/// </summary>
		public SyntaxRuleBase this[int index]
		{
			// Indexing goes straight to the list, so an out-of-range index throws
			// ArgumentOutOfRangeException.
			get { return this.list[index]; }
		}

		#region Public Properties

		internal SyntaxRule ParentRule { get { return this.parentRule; } }

		/// <summary>
		/// Returns the number of <see cref="SyntaxRuleBase"/> instances in the collection.
		/// </summary>
		public int Count { get { return this.list.Count; } }

		#endregion // Public Properties

		#region Private/Internal Properties

		/// <summary>
		/// Exposes the backing list itself; writes through it skip the parse check, the ancestry
		/// check and the change notification in AddHelper.
		/// </summary>
		internal List<SyntaxRuleBase> List
		{
			get { return this.list; }
		}

		#endregion // Private/Internal Properties

		#region Public Methods

		/// <summary>
		/// Returns the index of the speciifed non-terminal symbol's root rule or -1 if not found.
		/// </summary>
		/// <param name="nonTerminalSymbol">The non-terminal symbol</param>
		/// <returns>The index or -1 if not found</returns>
		public int IndexOf(NonTerminalSymbol nonTerminalSymbol)
		{
			return IndexOfHelper(nonTerminalSymbol);
		}

		/// <summary>
		/// Returns the index of the speciifed terminal symbol's rule or -1 if not found.
		/// </summary>
		/// <param name="terminalSymbol">The terminal symbol</param>
		/// <returns>The index or -1 if not found</returns>
		public int IndexOf(TerminalSymbol terminalSymbol)
		{
			return IndexOfHelper(terminalSymbol);
		}

		/// <summary>
		/// Compares by reference, not Equals, and returns the first match. A terminal rule matches
		/// only its terminal symbol and a non-terminal rule only its non-terminal symbol; other
		/// rule kinds never match.
		/// </summary>
		private int IndexOfHelper(Symbol symbol)
		{
			for (int i = 0; i < this.list.Count; i++)
			{
				SyntaxRuleBase rule = this.list[i];

				// The cast to object forces reference comparison even if Symbol overloads
				// equality.
				if (rule.IsTerminal && (object)rule._TerminalSymbol == (object)symbol)
					return i;

				if (rule.IsNonTerminal && (object)rule._NonTerminalSymbol == (object)symbol)
					return i;
			}

			return -1;
		}

		/// <summary>
		/// Adds a new alternation rule to the collection.
		/// </summary>
		/// <remarks>
		/// <para class="body">An alternation rule is a rule that should be considered valid for any of its <see cref="SyntaxRulesCollection"/> which evaluates to valid.
		/// The rules in the collection of an alternation rule can be considered to be the same as those in the same that contains the alternation rule with the exception
		/// that the rule contained in each collection has its own minimum and/or maximum occurrences. For example, the following are equivalent:
		/// <code>
		/// Rules = [
		///			ConcatenationRule(
		///				Symbol(Terminal,'''('), 
		///				AlternationRule(
		///					ConcatenationRule(
		///						Symbol(Terminal,'String')), 
		///					ConcatenationRule(
		///						Symbol(Terminal,'Decimal')), 
		///					ConcatenationRule(
		///						Symbol(Terminal,'Even'))), 
		///				Symbol(Terminal,'')'')),
		///			Symbol(Terminal,'END')
		///		]
		/// </code>
		/// and
		/// <code>
		/// Rules = [
		///			ConcatenationRule(
		///				Symbol(Terminal,'''('), 
		///				ConcatenationRule(
		///					Symbol(Terminal,'String'),
		///					Symbol(Terminal,'''),'''), 
		///					Symbol(Terminal,'Decimal'),
		///					Symbol(Terminal,'''),'''), 
		///					Symbol(Terminal,'Even')), 
		///				Symbol(Terminal,''')''')),
		///			Symbol(Terminal,'END')
		///		]
		/// </code>
		/// </para>
		/// </remarks>
		/// <returns>The <see cref="AlternationRule"/> that was added.</returns>
		/// <exception cref="NotSupportedException">Thrown if this method is called while the <see cref="Grammar"/> is in the 
		/// middle of a <see cref="Grammar.Parse(System.IO.TextReader)"/>.
		/// </exception>
		/// <exception cref="Exception">Thrown if a circular reference is created in the grammar.</exception>
		/// <seealso cref="AlternationRule"/>
		/// <seealso cref="Grammar.Parse(System.IO.TextReader)"/>
		public AlternationRule AddAlternationRule()
		{
			AlternationRule rule = new AlternationRule(this);

			this.AddHelper(rule);

			return rule;
		}

		/// <summary>
		/// Adds a new concatenation rule to the collection.
		/// </summary>
		/// <remarks>
		/// <para class="body">The rules in a concatenation rule must all exist to be valid.</para>
		/// </remarks>
		/// <returns>The <see cref="ConcatenationRule"/> that was added.</returns>
		/// <exception cref="NotSupportedException">Thrown if this method is called while the <see cref="Grammar"/> is in the 
		/// middle of a <see cref="Grammar.Parse(System.IO.TextReader)"/>.
		/// </exception>
		/// <exception cref="Exception">Thrown if a circular reference is created in the grammar.</exception>
		/// <seealso cref="ConcatenationRule"/>
		/// <seealso cref="Grammar.Parse(System.IO.TextReader)"/>
		public ConcatenationRule AddConcatenationRule()
		{
			ConcatenationRule rule = new ConcatenationRule(this);

			this.AddHelper(rule);

			return rule;
		}

		/// <summary>
		/// Adds a new negation rule to the collection.
		/// </summary>
		/// <returns>The <see cref="NegationRule"/> that was added.</returns>
		/// <exception cref="NotSupportedException">Thrown if this method is called while the <see cref="Grammar"/> is in the 
		/// middle of a <see cref="Grammar.Parse(System.IO.TextReader)"/>.
		/// </exception>
		/// <exception cref="Exception">Thrown if a circular reference is created in the grammar.</exception>
		/// <seealso cref="NegationRule"/>
		/// <seealso cref="Grammar.Parse(System.IO.TextReader)"/>
		public NegationRule AddNegationRule()
		{
			NegationRule rule = new NegationRule(this);

			this.AddHelper(rule);

			return rule;
		}

		/// <summary>
		/// Adds a new optional rule to the collection.
		/// </summary>
		/// <remarks>
		/// <para class="body">An optional rule will be considered valid regardless of whether its rules are valid.</para>
		/// </remarks>
		/// <returns>The <see cref="OptionalRule"/> that was added.</returns>
		/// <exception cref="NotSupportedException">Thrown if this method is called while the <see cref="Grammar"/> is in the 
		/// middle of a <see cref="Grammar.Parse(System.IO.TextReader)"/>.
		/// </exception>
		/// <exception cref="Exception">Thrown if a circular reference is created in the grammar.</exception>
		/// <seealso cref="OptionalRule"/>
		/// <seealso cref="Grammar.Parse(System.IO.TextReader)"/>
		public OptionalRule AddOptionalRule()
		{
			OptionalRule rule = new OptionalRule(this);

			this.AddHelper(rule);

			return rule;
		}

		/// <summary>
		/// Adds a repetition rule to the collection.
		/// </summary>
		/// <param name="repetitions">Number of required or allowable occurrences.</param>
		/// <remarks>
		/// <para class="body">A repetition rule defines the number of times that a set of rules can occur within a specified input.</para>
		/// </remarks>
		/// <returns>The <see cref="RepetitionRule"/> that was added.</returns>
		/// <exception cref="NotSupportedException">Thrown if this method is called while the <see cref="Grammar"/> is in the 
		/// middle of a <see cref="Grammar.Parse(System.IO.TextReader)"/>.
		/// </exception>
		/// <exception cref="Exception">Thrown if a circular reference is created in the grammar.</exception>
		/// <seealso cref="RepetitionRule"/>
		/// <seealso cref="Grammar.Parse(System.IO.TextReader)"/>
		public RepetitionRule AddRepetitionRule(int repetitions)
		{
			return this.AddRepetitionRule(repetitions, repetitions);
		}

		/// <summary>
		/// Adds a repetition rule to the collection.
		/// </summary>
		/// <param name="minimumOccurrences">Minimum number of occurrences allowed.</param>
		/// <param name="maximumOccurrences">Maximum number of occurrences allowed. Pass in null to specify that there is no maximum</param>
		/// <remarks>
		/// <para class="body">A repetition rule defines the number of times that a set of rules can occur within a specified input.</para>
		/// </remarks>
		/// <returns>The <see cref="RepetitionRule"/> that was added.</returns>
		/// <exception cref="NotSupportedException">Thrown if this method is called while the <see cref="Grammar"/> is in the 
		/// middle of a <see cref="Grammar.Parse(System.IO.TextReader)"/>.
		/// </exception>
		/// <exception cref="Exception">Thrown if a circular reference is created in the grammar.</exception>
		/// <seealso cref="RepetitionRule"/>
		/// <seealso cref="Grammar.Parse(System.IO.TextReader)"/>
		public RepetitionRule AddRepetitionRule(int minimumOccurrences, int? maximumOccurrences)
		{
			// Created with no owning collection; AddHelper sets it through InitParentCollection
			// before the rule is added.
			RepetitionRule rule = new RepetitionRule(null, minimumOccurrences, maximumOccurrences);

			this.AddHelper(rule);

			return rule;
		}

		/// <summary>
		/// Adds a conjunction rule to the collection.
		/// </summary>
		/// <remarks>
		/// <para class="body">A conjunction rule is only valid if for every descendant terminal rule, 
		/// at least one descendant conjunction rule that has been processed will result in a valid state.
		/// That is, if the rules collection of a conjunction rule contains the terminal rule 'A' and 
		/// the concatenation rule 'BC', in order to be valid, the following conditions must be met
		/// at some point during the analyze process:
		/// <ol style="margin-left: 10px;">
		/// <li>A 'A nnnn' block must be defined. The grammar will be in a valid state but no data can be defined that the grammar represents due to the missing definition of the terminal rule 'A'.</li>
		/// <li>A 'B nnnn' and a 'C nnnn' block must be defined. The grammar will be in a valid state as it contains the concatenation rule 'BC'.</li></ol>
		/// </para>
		/// </remarks>
		/// <returns>The <see cref="ConjunctionRule"/> that was added.</returns>
		/// <exception cref="NotSupportedException">Thrown if this method is called while the <see cref="Grammar"/> is in the 
		/// middle of a <see cref="Grammar.Parse(System.IO.TextReader)"/>.
		/// </exception>
		/// <exception cref="Exception">Thrown if a circular reference is created in the grammar.</exception>
		/// <seealso cref="ConjunctionRule"/>
		/// <seealso cref="Grammar.Parse(System.IO.TextReader)"/>
		public ConjunctionRule AddConjunctionRule()
		{
			ConjunctionRule rule = new ConjunctionRule(this);

			this.AddHelper(rule);

			return rule;
		}

		/// <summary>
		/// Adds a terminal rule to the collection.
		/// </summary>
		/// <param name="terminalSymbol">A <see cref="TerminalSymbol"/> instance</param>
		/// <remarks>
		/// <para class="body"><see cref="TerminalRule"/> instances are needed to constrist a grammar in order for it to be valid. There is usually
		/// one terminal rule for every terminal that exists in the grammar. For example, in the input text '(String|Decimal|Even)', the parentheses, the pipe
		/// characters, etc are all defined at a minimum using terminal rules.</para>
		/// </remarks>
		/// <returns>The <see cref="TerminalRule"/> that was added.</returns>
		/// <exception cref="NotSupportedException">Thrown if this method is called while the <see cref="Grammar"/> is in the 
		/// middle of a <see cref="Grammar.Parse(System.IO.TextReader)"/>.
		/// </exception>
		/// <exception cref="Exception">Thrown if a circular reference is created in the grammar.</exception>
		/// <seealso cref="TerminalRule"/>
		/// <seealso cref="Grammar.Parse(System.IO.TextReader)"/>
		public TerminalRule AddTerminalRule(TerminalSymbol terminalSymbol)
		{
			TerminalRule rule = new TerminalRule(this, terminalSymbol);

			this.AddHelper(rule);

			return rule;
		}

		/// <summary>
		/// Adds a non-terminal rule to the collection.
		/// </summary>
		/// <param name="nonTerminalSymbol">A <see cref="NonTerminalSymbol"/> instance</param>
		/// <returns>The <see cref="NonTerminalRule"/> that was added.</returns>
		/// <exception cref="NotSupportedException">Thrown if this method is called while the <see cref="Grammar"/> is in the 
		/// middle of a <see cref="Grammar.Parse(System.IO.TextReader)"/>.
		/// </exception>
		/// <exception cref="Exception">Thrown if a circular reference is created in the grammar.</exception>
		/// <seealso cref="NonTerminalRule"/>
		/// <seealso cref="Grammar.Parse(System.IO.TextReader)"/>
		public NonTerminalRule AddNonTerminalRule(NonTerminalSymbol nonTerminalSymbol)
		{
			// this is a special case of a non-terminal rule in that its rule is 
			// persisted in the non-terminal symbol itself
			NonTerminalRule ntr = new NonTerminalRule(null, nonTerminalSymbol);

			this.AddHelper(ntr);

			return ntr;
		}
		#endregion // Public Methods

		#region Internal Methods

		internal void AddHelper(SyntaxRuleBase rule)
		{
			this.AddHelper(rule, true);
		}

		/// <summary>
		/// Passing false skips both the parse-in-progress check and the ancestry check; the change
		/// notification still fires. InitParentCollection runs before VerifyAncestry because the
		/// ancestor walk starts from this collection's parent rule. If the ancestry check throws,
		/// the rule has already been pointed at this collection but has not been added to the list.
		/// </summary>
		internal void AddHelper(SyntaxRuleBase rule, bool verify)
		{
			if (verify)
				VerifyNotInAnalyze();

			rule.InitParentCollection(this);

			// Null for a terminal rule, which holds no rules and cannot be part of a cycle.
			SyntaxRule sr = rule as SyntaxRule;

			if (verify)
				this.VerifyAncestry(sr);

			this.list.Add(rule);

			// Runs only after the list has changed, so the parent sees the new count.
			if (this.parentRule != null)
				this.parentRule.OnRulesCollectionChanged();
		}

		// Verify that the rule being added is not one of its own ancestors.
		private void VerifyAncestry(SyntaxRule rule)
		{
			if (null == rule)
				return;

			// For a rule that was just created the chain cannot contain it, so this only throws
			// when an existing rule is added again below itself.
			for (var ancestor = rule.Parent; null != ancestor; ancestor = ancestor.Parent)
			{
				if (rule.Equals(ancestor))
					throw new Exception(Shared.SR.GetString("SyntaxRulesCollection_Exception_RuleEqualsParent"));
			}
		}
		#endregion // Internal Methods

		#region Clear

		/// <summary>
		/// Removes all rules.
		/// </summary>
		/// <exception cref="NotSupportedException">Thrown if this method is called while the <see cref="Grammar"/> is in the 
		/// middle of a <see cref="Grammar.Parse(System.IO.TextReader)"/>.
		/// </exception>
		public void Clear()
		{
			this.VerifyNotInAnalyze();

			this.list.Clear();

			if (null != this.parentRule)
				this.parentRule.OnRulesCollectionChanged();
		}

		#endregion //Clear	

		#region Remove

		/// <summary>
		/// Removes the specified rule from the collection.
		/// </summary>
		public void Remove(SyntaxRule rule)
		{
			this.VerifyNotInAnalyze();

			// A rule that is not present leaves the list unchanged, but the parent is still
			// notified.
			this.list.Remove(rule);
			
			if (null != this.parentRule)
				this.parentRule.OnRulesCollectionChanged();
		}

		#endregion //Remove	

		#region ToString

		public override string ToString()
		{
			return String.Format("Count = {0}", list != null ? list.Count : 0);
		}

		#endregion //ToString	
	
		#region Internal Methods

		#region VerifyLeftRecursion

		/// <summary>
		/// Builds, for every non-terminal, the set of non-terminals reachable from it. Every
		/// symbol's circular references are cleared before any are added, so links from an earlier
		/// run are never kept. Each symbol's list is then filtered against the reachability table.
		/// </summary>
		internal static void VerifyLeftRecursion(NonTerminalSymbolsCollection nonTerminalSymbols)
		{
			Dictionary<NonTerminalSymbol, Dictionary<NonTerminalSymbol, Object>> table = new Dictionary<NonTerminalSymbol, Dictionary<NonTerminalSymbol, Object>>();

			GetDescendantNonTerminals(nonTerminalSymbols, table);

			// Must come before AddAllCircularReferences, which only appends.
			foreach (NonTerminalSymbol ntsOther in table.Keys)
				ntsOther.ClearCircularReferences();

			AddAllCircularReferences(table);

			foreach (NonTerminalSymbol nts in table.Keys)
			{
				if (nts.HasCircularReference)
				{
					List<NonTerminalSymbol> circularReferenceList = nts.CircularReferenceList;
					List<NonTerminalSymbol> keptReferences = new List<NonTerminalSymbol>();

					for (int i = 0; i < circularReferenceList.Count; i++)
					{
						NonTerminalSymbol otherNonTerminalSymbol = circularReferenceList[i];

						// The first entry is always kept; later entries are tested against the
						// entries already kept.
						if (keptReferences.Count == 0)
							keptReferences.Add(otherNonTerminalSymbol);
						else
						{
							// The symbol is appended once, at the first kept entry that cannot
							// reach it.
							for (int j = 0; j < keptReferences.Count; j++)
							{
								if (!table[keptReferences[j]].ContainsKey(otherNonTerminalSymbol))
								{
									keptReferences.Add(otherNonTerminalSymbol);
									break;
								}
							}
						}
					}

					// CircularReferenceList is read fresh here, so the filtered result replaces
					// the contents of the same list object.
					nts.CircularReferenceList.Clear();
					nts.CircularReferenceList.AddRange(keptReferences);
				}
			}
		}

		/// <summary>
		/// Records a link from A to B whenever B is reachable from A and A is reachable from B.
		/// Example: if table[A] holds {B} and table[B] holds {A}, A gets B and B gets A. The false
		/// argument is passed through unchanged.
		/// </summary>
		internal static void AddAllCircularReferences(Dictionary<NonTerminalSymbol, Dictionary<NonTerminalSymbol, Object>> table)
		{
			NonTerminalSymbol nts;
			Dictionary<NonTerminalSymbol, Object> dictQuery;

			foreach (KeyValuePair<NonTerminalSymbol, Dictionary<NonTerminalSymbol, Object>> kvp in table)
			{
				nts = kvp.Key;

				List<NonTerminalSymbol> circularReferenceList = nts.CircularReferenceList;

				foreach (NonTerminalSymbol ntsOther in kvp.Value.Keys)
				{
					// Throws KeyNotFoundException if a reachable symbol is not itself a key in the
					// table.
					dictQuery = table[ntsOther];

					foreach (NonTerminalSymbol ntsQuery in dictQuery.Keys)
					{
						if (ntsQuery.Equals(nts))
						{
							nts.AddCircularReference(ntsOther, false);
						}
					}
				}
			}
		}

		#endregion // VerifyLeftRecursion

		#region VerifyCircularReferences

		/// <summary>
		/// Collects every symbol reachable from nonTerminalSymbol, terminals included, in discovery
		/// order, then checks them.
		/// </summary>
		internal static void VerifyCircularReferences(NonTerminalSymbol nonTerminalSymbol, out InvalidCircularReferenceException exception)
		{
			List<Symbol> list = new List<Symbol>();
			Dictionary<NonTerminalSymbol, Object> alreadyProcessed = new Dictionary<NonTerminalSymbol, Object>();

			GetDescendants(nonTerminalSymbol, alreadyProcessed, nonTerminalSymbol.Rules, list, true);

			VerifyCircularReferences(nonTerminalSymbol, list, out exception);
		}

		/// <summary>
		/// Leaves exception null when the symbol has no circular references. The scan stops at the
		/// first occurrence of nonTerminalSymbol itself. An exception is produced only if no
		/// terminal was seen before that point and some other non-terminal was seen. The exception
		/// names the last such non-terminal.
		/// </summary>
		internal static void VerifyCircularReferences(NonTerminalSymbol nonTerminalSymbol, List<Symbol> list, out InvalidCircularReferenceException exception)
		{
			exception = null;

			if (!nonTerminalSymbol.HasCircularReference)
				return;

			NonTerminalSymbol otherNonTerminalSymbol = null;
			bool terminalSymbolEncountered = false;

			foreach (Symbol symbol in list)
			{
				if (symbol is TerminalSymbol)
					terminalSymbolEncountered = true;
				else
				{
					NonTerminalSymbol descendant = symbol as NonTerminalSymbol;

					if (descendant != null)
					{
						if (descendant.Equals(nonTerminalSymbol))
							break;

						otherNonTerminalSymbol = descendant;
					}
				}
			}

			if (!terminalSymbolEncountered && otherNonTerminalSymbol != null)
				exception = new InvalidCircularReferenceException(nonTerminalSymbol, otherNonTerminalSymbol);
		}

		#endregion // VerifyCircularReferences

		#region VerifyRuleTree

		/// <summary>
		/// Checks run in a fixed order: missing terminals and circular references first, then
		/// negation placement, then conjunction content; whichever check fails first throws.
		/// </summary>
		internal static void VerifyRuleTree(NonTerminalRule startRule)
		{
			VerifyForTerminalSymbols(startRule);
			VerifyNegationRules(startRule.Rules);
			VerifyConjunctionRules(startRule.Rules);
		}

		#endregion // VerifyRuleTree

		#region VerifyConjunctionRules

		/// <summary>
		/// Stops at the first symbol whose rules fail, and reports that symbol through offender.
		/// Both outputs stay null when all symbols pass.
		/// </summary>
		internal static void VerifyConjunctionRules(NonTerminalSymbolsCollection nonTerminalSymbols, out NonTerminalSymbol offender, out InvalidDescendantOfConjunctionRuleException exception)
		{
			offender = null;
			exception = null;

			foreach (NonTerminalSymbol nts in nonTerminalSymbols)
			{
				SyntaxRulesCollection rules = nts.Rules;

				try
				{
					VerifyConjunctionRules(rules);
				}
				catch (InvalidDescendantOfConjunctionRuleException ex)
				{
					offender = nts;
					exception = ex;
					return;
				}
			}
		}

		/// <summary>
		/// Recursion does not enter a NonTerminalRule's rules; each non-terminal is checked through
		/// its own symbol. Each conjunction is checked as a whole, and its descendant rules are
		/// searched again by the recursion.
		/// </summary>
		private static void VerifyConjunctionRules(SyntaxRulesCollection rules)
		{
			InvalidDescendantOfConjunctionRuleException exception = null;

			for (int i = 0, count = rules.Count; i < count; i++)
			{
				SyntaxRuleBase rule = rules[i];

				SyntaxRule sr = rule as SyntaxRule;
				ConjunctionRule cr = rule as ConjunctionRule;

				if (cr != null)
				{
					ConjunctionRule.VerifyDescendantChain(cr, out exception);

					if (exception != null)
						throw exception;
				}

				if (sr != null && sr is NonTerminalRule == false && sr.HasRules)
				{
					VerifyConjunctionRules(sr.Rules);
				}
			}
		}

		#endregion // VerifyConjunctionRules

		#region VerifyForTerminalSymbols

		/// <summary>
		/// First, every top-level rule of the start rule must begin with a terminal along its
		/// first-child path. Then every non-terminal reachable from the start symbol that has
		/// circular references is checked for a terminal before the self-reference.
		/// </summary>
		private static void VerifyForTerminalSymbols(NonTerminalRule startRule)
		{
			SyntaxRule offender;
			foreach (SyntaxRuleBase rule in startRule.Rules)
			{
				if (HasTerminalSymbol(rule, out offender))
					continue;

				throw new MissingTerminalRuleException(offender);
			}

			Dictionary<NonTerminalSymbol, Object> alreadyProcessed = new Dictionary<NonTerminalSymbol, Object>();
			Dictionary<NonTerminalSymbol, Object> descendentNonTerminalSymbols = new Dictionary<NonTerminalSymbol, Object>();

			List<Symbol> list = new List<Symbol>();
			InvalidCircularReferenceException exception = null;

			NonTerminalSymbol nts = startRule.NonTerminalSymbol;

			GetDescendantNonTerminals(nts, descendentNonTerminalSymbols);

			foreach (NonTerminalSymbol ntsOther in descendentNonTerminalSymbols.Keys)
			{
				if (ntsOther.HasCircularReference)
				{
					// Both buffers are reused, so they are reset for each symbol.
					list.Clear();
					alreadyProcessed.Clear();

					SyntaxRulesCollection.GetDescendants(ntsOther, alreadyProcessed, ntsOther.Rules, list, true);

					SyntaxRulesCollection.VerifyCircularReferences(ntsOther, list, out exception);

					if (exception != null)
						throw exception;
				}
			}
		}

		/// <summary>
		/// Follows only the first child at each level. Example: Concatenation(Optional(), 'x')
		/// fails, because the empty Optional is reported as the offender even though 'x' follows
		/// it. offender stays null when the search ends on a rule that holds rules.
		/// </summary>
		private static bool HasTerminalSymbol(SyntaxRuleBase rule, out SyntaxRule offender)
		{
			offender = null;

			if (rule.IsTerminal)
				return true;

			SyntaxRule sr = rule as SyntaxRule;
			SyntaxRulesCollection rules = sr != null && sr.HasRules ? sr.Rules : null;

			if (rules == null)
			{
				offender = sr;
				return false;
			}

			foreach (SyntaxRuleBase _rule in rules)
			{
				// Returns on the first pass, so only the first child is examined.
				return HasTerminalSymbol(_rule, out offender);
			}

			return false;
		}

		private static bool HasTerminalSymbolBeforeCircularReference(NonTerminalRule nonTerminalRule)
		{
			return HasTerminalSymbolBeforeCircularReference(nonTerminalRule, nonTerminalRule.Rules);
		}

		/// <summary>
		/// Returns false as soon as a child non-terminal links back to nonTerminalRule's symbol,
		/// before any terminal is found. Otherwise returns true when a terminal appears at this
		/// level or anywhere inside a child.
		/// </summary>
		private static bool HasTerminalSymbolBeforeCircularReference(NonTerminalRule nonTerminalRule, SyntaxRulesCollection rules)
		{
			foreach (SyntaxRuleBase rule in rules)
			{
				NonTerminalRule ntr = rule as NonTerminalRule;

				if (ntr != null && ntr.HasCircularReference && ntr.CircularReferences.Contains(nonTerminalRule.NonTerminalSymbol))
					return false;

				if (rule.IsTerminal)
					return true;

				SyntaxRule sr = rule as SyntaxRule;

				if (sr != null && sr.HasRules && HasTerminalSymbolBeforeCircularReference(nonTerminalRule, sr.Rules))
					return true;
			}

			return false;
		}

		#endregion // VerifyForTerminalSymbols

		#region VerifyNegationRules

		/// <summary>
		/// Same contract as the conjunction check: the first failing symbol is returned through
		/// offender, and both outputs stay null on success.
		/// </summary>
		internal static void VerifyNegationRules(NonTerminalSymbolsCollection nonTerminalSymbols, out NonTerminalSymbol offender, out NegationRuleIsFirstDescendantException exception)
		{
			offender = null;
			exception = null;

			foreach (NonTerminalSymbol nts in nonTerminalSymbols)
			{
				SyntaxRulesCollection rules = nts.Rules;

				try
				{
					VerifyNegationRules(rules);
				}
				catch (NegationRuleIsFirstDescendantException ex)
				{
					offender = nts;
					exception = ex;
					return;
				}

			}

		}

		private static void VerifyNegationRules(SyntaxRulesCollection rules)
		{
			for (int i = 0, count = rules.Count; i < count; i++)
			{
				SyntaxRuleBase rule = rules[i];

				// A negation may not be the first rule of any collection, at any depth below a
				// symbol.
				if (i == 0 && rule is NegationRule)
				{
					// ParentRule is null for a collection owned directly by a symbol.
					throw new NegationRuleIsFirstDescendantException(rules.ParentRule, rule as NegationRule);
				}

				SyntaxRule syntaxRule = rule as SyntaxRule;

				// NonTerminalRule bodies are skipped; they are checked through their own symbols.
				if (syntaxRule != null && rule is NonTerminalRule == false && syntaxRule.HasRules)
				{
					VerifyNegationRules(syntaxRule.Rules);
				}
			}
		}

		#endregion // VerifyNegationRules

		#endregion // Internal Methods

		#region Private Methods

		#region VerifyNotInAnalyze

		/// <summary>
		/// Only collections that lead up to a NonTerminalRule can be tied to a grammar. Collections
		/// not yet attached pass this check without any check.
		/// </summary>
		private void VerifyNotInAnalyze()
		{
			NonTerminalSymbol nts = this.GetParentNonTerminalSymbol();

			Grammar grammar = nts != null ? nts.Grammar : null;

			if (grammar != null && grammar.IsInParse)
				throw new NotSupportedException(Shared.SR.GetString("Collection_Exception_ParseInProgress"));
		}

		#endregion // VerifyNotInAnalyze

		#region GetParentNonTerminalSymbol

		private NonTerminalSymbol GetParentNonTerminalSymbol()
		{
			SyntaxRuleBase parentRule = this.parentRule;

			while (parentRule != null)
			{
				NonTerminalRule nonTerminalRule = parentRule as NonTerminalRule;

				if (nonTerminalRule != null)
					return nonTerminalRule._NonTerminalSymbol;

				parentRule = parentRule.Parent;
			}

			return null;
		}

		#endregion // GetParentNonTerminalSymbol

		#region AddCircularReference

		/// <summary>
		/// Only a NonTerminalRule can be present in the dictionary; any other rule, or a null
		/// dictionary, gives false.
		/// </summary>
		private static bool IsInDictionary(SyntaxRule rule, Dictionary<NonTerminalRule, Object> dictionary)
		{
			if (dictionary == null)
				return false;

			NonTerminalRule ntr = rule as NonTerminalRule;

			if (ntr != null)
				return dictionary.ContainsKey(ntr);

			return false;
		}

		/// <summary>
		/// The dictionary is created only on first use, so a null dictionary means no links were
		/// recorded. Only non-terminals that have circular references are recorded.
		/// </summary>
		private static void AddCircularReference(SyntaxRule rule, ref Dictionary<NonTerminalRule, Object> dictionary)
		{
			NonTerminalRule ntr = rule as NonTerminalRule;

			if (ntr != null && ntr.HasCircularReference)
			{
				if (dictionary == null)
					dictionary = new Dictionary<NonTerminalRule, Object>(1);

				if (!dictionary.ContainsKey(ntr))
					dictionary.Add(ntr, null);
			}
		}

		#endregion // AddCircularReference

		#region GetFirstTerminal

		internal static TerminalRule GetFirstTerminal(SyntaxRulesCollection rules, int startAt)
		{
			return GetFirstTerminal(rules, startAt, null);
		}

		/// <summary>
		/// Returns the first TerminalRule found depth-first from startAt, or null. A non-terminal
		/// that has circular references is entered at most once along a search, which stops endless
		/// recursion.
		/// </summary>
		internal static TerminalRule GetFirstTerminal(SyntaxRulesCollection rules, int startAt, Dictionary<NonTerminalRule, Object> circularReferences)
		{
			int i = startAt;
			int count = rules.Count;

			while (i < count)
			{
				SyntaxRuleBase rule = rules[i];

				TerminalRule tr = rule as TerminalRule;

				if (tr != null)
				{
					return tr;
				}

				SyntaxRule sr = rule as SyntaxRule;
				NonTerminalRule ntr = sr as NonTerminalRule;

				if (ntr == null || !IsInDictionary(ntr, circularReferences))
				{
					if (ntr != null)
						AddCircularReference(ntr, ref circularReferences);

					SyntaxRulesCollection childRules = sr != null && sr.HasRules ? sr.Rules : null;

					if (childRules != null)
					{
						// The loop variable is not used. Each pass repeats the same search from
						// index 0, and an unsuccessful search is run once per child.
						foreach (SyntaxRuleBase childRule in childRules)
						{
							TerminalRule ret = GetFirstTerminal(childRules, 0, circularReferences);
							
							if (ret != null)
								return ret;
						}
					}
				}

				i++;
			}

			return null;
		}

		#endregion // GetFirstTerminal

		#region GetDescendants

		/// <summary>
		/// The table gets one entry per symbol; Dictionary.Add throws if a symbol is already a key.
		/// </summary>
		internal static void GetDescendantNonTerminals(NonTerminalSymbolsCollection nonTerminalSymbols, Dictionary<NonTerminalSymbol, Dictionary<NonTerminalSymbol, Object>> table)
		{
			IEnumerable<NonTerminalSymbol> enumNTS = nonTerminalSymbols.Table.Values;

			foreach (NonTerminalSymbol nts in enumNTS)
			{
				Dictionary<NonTerminalSymbol, Object> treeOfNonTerminalSymbols = new Dictionary<NonTerminalSymbol, Object>();

				GetDescendantNonTerminals(nts, treeOfNonTerminalSymbols);

				table.Add(nts, treeOfNonTerminalSymbols);
			}
		}

		/// <summary>
		/// Reached symbols accumulate in table, and earlier entries are kept.
		/// </summary>
		internal static void GetDescendantNonTerminals(NonTerminalSymbol nonTerminalSymbol, Dictionary<NonTerminalSymbol, Object> table)
		{
			Dictionary<NonTerminalSymbol, Object> alreadyProcessed = new Dictionary<NonTerminalSymbol, Object>();
			List<Symbol> listOfSymbols = new List<Symbol>();

			GetDescendants(nonTerminalSymbol, alreadyProcessed, nonTerminalSymbol.Rules, listOfSymbols, false);

			foreach (Symbol symbol in listOfSymbols)
			{
				// The list holds only non-terminals here, because GetDescendants was called with
				// includeTerminalSymbols set to false.
				NonTerminalSymbol nts = symbol as NonTerminalSymbol;

				if (!table.ContainsKey(nts))
					table.Add(nts, null);
			}
		}

		internal static void GetDescendants(NonTerminalSymbol nonTerminalSymbol, Dictionary<NonTerminalSymbol, Object> alreadyProcessed, SyntaxRulesCollection rules, List<Symbol> list, bool includeTerminalSymbols)
		{
			GetDescendants(nonTerminalSymbol.NonTerminalRule, alreadyProcessed, rules, list, null, includeTerminalSymbols, false);
		}

		/// <summary>
		/// Walks rules depth-first. When ruleList is non-null, every rule is appended before it is
		/// examined. Each non-terminal is entered only the first time it is reached, which ends
		/// recursion on cyclic grammars. With stopAtFirstTerminalSymbol set, the return leaves only
		/// the current level; outer levels go on.
		/// </summary>
		internal static void GetDescendants(SyntaxRule ancestor, Dictionary<NonTerminalSymbol, Object> alreadyProcessed, SyntaxRulesCollection rules, List<Symbol> list, List<SyntaxRuleBase> ruleList, bool includeTerminalSymbols, bool stopAtFirstTerminalSymbol)
		{
			NonTerminalSymbol ntsAncestor = ancestor._NonTerminalSymbol;
			NonTerminalRule ntrAncestor = null;

			for (int i = 0, count = rules.Count; i < count; i++)
			{
				SyntaxRuleBase rule = rules[i];

				SyntaxRule sr = rule as SyntaxRule;

				if (ruleList != null)
					ruleList.Add(rule);

				// SyntaxRule subclasses are never terminals, so a null cast means a terminal rule
				// here.
				if (sr == null)
				{
					if (includeTerminalSymbols)
					{
						if (list != null)
							list.Add(rule._TerminalSymbol);

						if (stopAtFirstTerminalSymbol)
							return;
					}
				}
				else
				{
					ntrAncestor = sr as NonTerminalRule;

					if (ntrAncestor != null)
					{
						bool alreadyProcessedContainsAncestor = alreadyProcessed.ContainsKey(ntrAncestor.NonTerminalSymbol);

						if (alreadyProcessedContainsAncestor)
							continue;

						// After this point alreadyProcessedContainsAncestor is always false, so
						// the following check never continues.
						alreadyProcessed.Add(ntrAncestor.NonTerminalSymbol, null);

						if (alreadyProcessedContainsAncestor && ntsAncestor != null && ntrAncestor.NonTerminalSymbol.Equals(ntsAncestor))
							continue;

						if (!alreadyProcessedContainsAncestor && list != null)
							list.Add(ntrAncestor.NonTerminalSymbol);
					}

					if (sr != null && sr.HasRules)
					{
						GetDescendants(ancestor, alreadyProcessed, sr.Rules, list, ruleList, includeTerminalSymbols, stopAtFirstTerminalSymbol);
					}
				}
			}
		}

		#endregion // GetDescendants

		#endregion // Private Methods

		#region IEnumerable<SyntaxRuleBase> Members

		IEnumerator<SyntaxRuleBase> IEnumerable<SyntaxRuleBase>.GetEnumerator()
		{
			return this.list.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.list.GetEnumerator();
		}

		#endregion // IEnumerable<SyntaxRuleBase> Members
	}
}
