using System;
using System.Collections.Generic;

namespace Infragistics.SyntaxParsing
{
    /// <summary>
    /// Base class for all syntax rules.
    /// </summary>
    /// <remarks>
    /// <para class="body">This class is not intended to be instantiated directly.</para>
    /// </remarks>
    /// <seealso cref="NonTerminalRule"/>
    /// <seealso cref="TerminalRule"/>
    /// <seealso cref="ConcatenationRule"/>
    /// <seealso cref="ConjunctionRule"/>
    /// <seealso cref="AlternationRule"/>
    /// <seealso cref="NegationRule"/>
    /// <seealso cref="OptionalRule"/>
    /// <seealso cref="RepetitionRule"/>
    public abstract class SyntaxRuleBase
    {
		#region Member Variables

		private SyntaxRulesCollection		owningCollection;

		#endregion Member Variables

		#region Constructor

		internal SyntaxRuleBase(SyntaxRulesCollection owningCollection)
		{
			// A null collection means the rule is a root.
			this.InitParentCollection(owningCollection);
		}

		#endregion Constructor

		internal virtual bool _HasCircularReference
		{
			get { return false; }
		}

        #region RuleType

        /// <summary>
        /// Returns the type of the rule.
        /// </summary>
        public abstract SyntaxRuleType RuleType { get; }

        #endregion RuleType

        #region Internal Methods

		#region HasRules

        internal virtual bool HasRules
        {
            get { return false; }
        }
        
        #endregion HasRules

		#region InitParentCollection

		internal void InitParentCollection(SyntaxRulesCollection parentCollection)
        {
            this.owningCollection = parentCollection;
        }
        
        #endregion InitParentCollection

        #region Parent

        /// <summary>
        /// Goes up through the owning collection, so a root rule has no parent.
        /// </summary>
        internal SyntaxRule Parent
        {
            get
            {
				if (this.owningCollection == null)
					return null;

                return this.owningCollection.ParentRule;
            }
        }

        #endregion Parent

		#region ParentCollection
		
		internal SyntaxRulesCollection ParentCollection { get { return this.owningCollection; } }
		#endregion //ParentCollection

        #region Symbol

		#region IsTerminal

		internal bool IsTerminal
        {
            get { return this.RuleType == SyntaxRuleType.Terminal; }
        }

        #endregion IsTerminal
        
		#region _TerminalSymbol

		internal virtual TerminalSymbol _TerminalSymbol
		{
			get { return null; }
		}

        #endregion _TerminalSymbol
        
		#region IsNonTerminal

		internal bool IsNonTerminal
        {
            get { return this.RuleType == SyntaxRuleType.NonTerminal; }
        }

        #endregion IsNonTerminal
        
		#region _NonTerminalSymbol

		internal virtual NonTerminalSymbol _NonTerminalSymbol
		{
			get { return null; }
		}

        #endregion _NonTerminalSymbol
        
		#region Symbol

        internal Symbol Symbol
        {
            get
            {
                if (this.IsTerminal)
                    return this._TerminalSymbol;

                if (this.IsNonTerminal)
                    return this._NonTerminalSymbol;

                return null;
            }
        }

		#endregion Symbol

		#endregion Symbol

		#region _MinimumOccurrences

		/// <summary>
		/// Defaults to exactly one occurrence: minimum 1 and maximum 1.
		/// </summary>
		internal virtual int _MinimumOccurrences
		{
			get { return 1; }
		}
		#endregion //MinimumOccurrences
		
		#region _MaximumOccurrences

		internal virtual int? _MaximumOccurrences
		{
			get { return 1; }
		}
		#endregion //_MaximumOccurrences	
	
		#region IsRoot

		/// <summary>
		/// Returns true if the rule is the root of the rules for a nonterminal symbol.
		/// </summary>
		internal bool IsRoot	
		{
			// Root means the rule has no owning collection, such as the rule created by
			// AddNonTerminalRule before AddHelper attaches it.
			get { return null == this.owningCollection; }
		}
		#endregion //IsRoot

		#endregion Internal Methods

		#region ToString

		public override string ToString()
		{
			return this.RuleType.ToString();
		}
		#endregion //ToString

		#region Internal

		/// <summary>
		/// Subclasses create an empty rule of the same kind in destinationCollection. Child rules
		/// are not copied, and the new rule is not added to the collection's list.
		/// </summary>
		internal virtual SyntaxRuleBase Clone(SyntaxRulesCollection destinationCollection, Grammar destinationGrammar)
		{
			throw new NotSupportedException();
		}

		#endregion //Internal
	}

	/// <summary>
	/// Base class for rules that contain other rules.
	/// </summary>
	public abstract class SyntaxRule : SyntaxRuleBase
	{
		#region Member Variables

		private SyntaxRulesCollection _Rules;

		#endregion Member Variables

		internal virtual bool _IsOptional { get { return false; } }

		#region Constructor

		internal SyntaxRule(SyntaxRulesCollection owningCollection)
			: base(owningCollection)
		{
		}

		#endregion Constructor

		#region Rules

		/// <summary>
        /// Returns the collection of descendant rules.
        /// </summary>
        /// <seealso cref="HasRules"/>
        public virtual SyntaxRulesCollection Rules
        {
            // Created the first time it is read, so reading Rules allocates a collection; use
            // HasRules to test without allocating.
            get
            {
                if (this._Rules == null)
					this._Rules = new SyntaxRulesCollection(this);

                return this._Rules;
            }
        }

		#endregion // Rules

		#region HasRules

		/// <summary>
		/// Returns true if the rule has any <see cref="Rules"/>.
		/// </summary>
		/// <seealso cref="Rules"/>
		internal override bool HasRules
        {
            get
            {
                return this._Rules != null && this._Rules.Count > 0;
            }
        }

        #endregion // HasRules

		#region Grammar

		/// <summary>
		/// Returns the grammar of the nearest rule, walking up through parents, that carries a
		/// non-terminal or terminal symbol; null if none does.
		/// </summary>
		internal Grammar Grammar
		{
			get
			{
				NonTerminalSymbol nonTerminalSymbol = null;
				TerminalSymbol terminalSymbol = null;

				SyntaxRuleBase rule = this;

				while (rule != null)
				{
					nonTerminalSymbol = rule._NonTerminalSymbol;

					if (nonTerminalSymbol != null)
						return nonTerminalSymbol.Grammar;

					terminalSymbol = rule._TerminalSymbol;

					if (terminalSymbol != null)
						return terminalSymbol.Grammar;

					rule = rule.Parent;
				}

				return null;
			}
		}

		#endregion //Grammar

		#region OnRulesCollectionChanged

		internal virtual void OnRulesCollectionChanged()
		{
		}

		#endregion //OnRulesCollectionChanged
	}

	/// <summary>
	/// Alternation rule.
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
	public class AlternationRule : SyntaxRule
	{
		#region Constructor
		internal AlternationRule(SyntaxRulesCollection owningCollection)
			: base(owningCollection)
		{
		}
		#endregion // Constructor

		#region RuleType

		public override SyntaxRuleType RuleType
		{
			get { return SyntaxRuleType.Alternation; }
		}
		#endregion //RuleType

		#region Internal
		internal override SyntaxRuleBase Clone(SyntaxRulesCollection destinationCollection, Grammar destinationGrammar)
		{
			AlternationRule ar = new AlternationRule(destinationCollection);
		
			return ar;
		}
		#endregion //Internal	
	}

    /// <summary>
    /// Concatenation rule.
    /// </summary>
    /// <remarks>
    /// <para class="body">The rules in a concatenation rule must all exist to be valid.</para>
    /// </remarks>
	public class ConcatenationRule : SyntaxRule
	{
		#region Constructor

		internal ConcatenationRule(SyntaxRulesCollection owningCollection)
			: base(owningCollection)
		{
		}

		#endregion Constructor

        #region RuleType

        public override SyntaxRuleType RuleType
        {
            get { return SyntaxRuleType.Concatenation; }
        }
        
        #endregion RuleType

		#region Internal

		internal override SyntaxRuleBase Clone(SyntaxRulesCollection destinationCollection, Grammar destinationGrammar)
		{
			ConcatenationRule cr = new ConcatenationRule(destinationCollection);

			return cr;
		}

		#endregion //Internal
	}

    /// <summary>
    /// Base rule for repetition and optional rules.
    /// </summary>
    /// <seealso cref="RepetitionRule"/>
    /// <seealso cref="OptionalRule"/>
	public class RepetitionRuleBase : SyntaxRule
	{
		#region Constructor

		internal RepetitionRuleBase(SyntaxRulesCollection owningCollection)
			: base(owningCollection)
		{
		}

		#endregion Constructor

        #region RuleType

        /// <summary>
        /// Only concrete subclasses have a rule type; reading it on the base throws.
        /// </summary>
        public override SyntaxRuleType RuleType
        {
            get { throw new System.NotSupportedException(); }
        }

        #endregion RuleType

        #region IsOptional

        /// <summary>
        /// Returns true if the rule represents an option block.
        /// </summary>
        /// <remarks>
        /// <para class="body">An option block is a block that is not required in order to be valid. It is valid regardless of whether the child rule(s) are encountered.</para>
        /// </remarks>
        public bool IsOptional { get { return _MinimumOccurrences == 0; } }
        
		#endregion IsOptional

		#region _IsOptional
		internal override bool _IsOptional { get { return this.IsOptional; } }
		#endregion //_IsOptional	
	}

    /// <summary>
    /// Optional rule.
    /// </summary>
    /// <remarks>
    /// <para class="body">An optional rule will be considered valid regardless of whether its rules are valid.</para>
    /// </remarks>
	public class OptionalRule : RepetitionRuleBase
	{
		#region Constructor

		internal OptionalRule(SyntaxRulesCollection owningCollection)
			: base(owningCollection)
		{
		}

		#endregion Constructor

        #region RuleType

        public override SyntaxRuleType RuleType
        {
            get { return SyntaxRuleType.Optional; }
        }

        #endregion RuleType

		#region _MinimumOccurrences

		internal override int _MinimumOccurrences
		{
			get { return 0; }
		}
		#endregion //MinimumOccurrences
		
		#region _MaximumOccurrences
		internal override int? _MaximumOccurrences
		{
			get { return 1; }
		}
		#endregion //_MaximumOccurrences

		#region Internal
		internal override SyntaxRuleBase Clone(SyntaxRulesCollection destinationCollection, Grammar destinationGrammar)
		{
			OptionalRule or = new OptionalRule(destinationCollection);
		
			return or;
		}
		#endregion //Internal
	}

	/// <summary>
	/// Conjunction rule.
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
	public class ConjunctionRule : SyntaxRule
	{
		#region Constructor

		internal ConjunctionRule(SyntaxRulesCollection owningCollection)
			: base(owningCollection)
		{
		}

		#endregion Constructor

		#region RuleType

		public override SyntaxRuleType RuleType
		{
			get { return SyntaxRuleType.Conjunction; }
		}
	
		#endregion //RuleType

		#region Internal
		internal override SyntaxRuleBase Clone(SyntaxRulesCollection destinationCollection, Grammar destinationGrammar)
		{
			ConjunctionRule cr = new ConjunctionRule(destinationCollection);

			return cr;
		}
		#endregion //Internal

		#region VerifyDescendantChain

		internal static void VerifyDescendantChain(ConjunctionRule conjunctionRule, out InvalidDescendantOfConjunctionRuleException exception)
		{
			exception = null;

			// A conjunction with no rules is always accepted.
			if (!conjunctionRule.HasRules)
				return;

			Dictionary<NonTerminalSymbol, Object> alreadyProcessed = new Dictionary<NonTerminalSymbol, Object>();
			List<SyntaxRuleBase> ruleList = new List<SyntaxRuleBase>();
			
			// Terminals are not put into any list, since the list argument is null. ruleList
			// receives the rules in depth-first order, so a negation passes only if some terminal
			// rule comes before it in that order.
			SyntaxRulesCollection.GetDescendants(conjunctionRule, alreadyProcessed, conjunctionRule.Rules, null, ruleList, true, false);

			bool containsTerminal = false;

			foreach (SyntaxRuleBase rule in ruleList)
			{
				switch (rule.RuleType)
				{
					case SyntaxRuleType.Terminal:
						containsTerminal = true;
						break;
					case SyntaxRuleType.Negation:

						if (!containsTerminal)
							exception = new InvalidDescendantOfConjunctionRuleException(conjunctionRule, rule as SyntaxRule);

						break;
					// Concatenation, optional and repetition rules are never allowed anywhere
					// below a conjunction. Alternation, conjunction and non-terminal rules are
					// allowed.
					case SyntaxRuleType.Concatenation:
					case SyntaxRuleType.Optional:
					case SyntaxRuleType.Repetition:
						exception = new InvalidDescendantOfConjunctionRuleException(conjunctionRule, rule as SyntaxRule);
						break;
				}

				// The first offending rule wins, and later rules are not examined.
				if (exception != null)
					break;
			}
		}

		#endregion // VerifyDescendantChain
	}

	/// <summary>
	/// Repetition rule.
	/// </summary>
	/// <remarks>
	/// <para class="body">A repetition rule defines the number of times that a set of rules can occur within a specified input.</para>
	/// </remarks>
	public class RepetitionRule : RepetitionRuleBase
    {
        #region Member Variables

        private int     minimumOccurrences;
        private int?    maximumOccurrences = null;

        #endregion Member Variables

		#region Constructor

		internal RepetitionRule(SyntaxRulesCollection owningCollection)
			: this(owningCollection, 0, null)
        {
        }

        /// <summary>
        /// The bounds are stored unchecked; a max below min, or a negative min, is kept as given. A
        /// null max means no limit.
        /// </summary>
        internal RepetitionRule(SyntaxRulesCollection owningCollection, int min, int? max)
            : base(owningCollection)
        {
			this.minimumOccurrences = min;
			this.maximumOccurrences = max;
        }

        #endregion Constructor

        #region MinimumOccurrences

		/// <summary>
		/// Returns the minimum allowable occurrences of the rule.
		/// </summary>
        public int MinimumOccurrences { get { return this.minimumOccurrences; } }
        
		#endregion MinimumOccurrences

        #region MaximumOccurrences

		/// <summary>
		/// Returns the maximum allowable occurrences of the rule. Null if there is no limit.
		/// </summary>
        public int? MaximumOccurrences { get { return this.maximumOccurrences; } }
        
		#endregion MaximumOccurrences

        #region RuleType

        public override SyntaxRuleType RuleType
        {
            get { return SyntaxRuleType.Repetition; }
        }

        #endregion RuleType

		#region _MinimumOccurrences

		internal override int _MinimumOccurrences
		{
			get { return this.MinimumOccurrences; }
		}
		#endregion //MinimumOccurrences
		
		#region _MaximumOccurrences
		
		internal override int? _MaximumOccurrences
		{
			get { return this.MaximumOccurrences; }
		}
		#endregion //_MaximumOccurrences	

		#region ToString

		public override string ToString()
		{
			// Example: min 2 with max 5 gives "Repetition (2, 5)", and min 1 with no max gives
			// "Repetition (1 or more)".
			string s = maximumOccurrences.HasValue ? string.Format("{0}, {1}", minimumOccurrences, maximumOccurrences.Value) : string.Format("{0} or more", minimumOccurrences);
			string t = string.Format("{0} ({1})", this.RuleType.ToString(), s);

			return t;
		}

		#endregion //ToString

		#region Internal

		internal override SyntaxRuleBase Clone(SyntaxRulesCollection destinationCollection, Grammar destinationGrammar)
		{
			RepetitionRule rr = new RepetitionRule(destinationCollection);

			rr.minimumOccurrences = this.minimumOccurrences;
			rr.maximumOccurrences = this.maximumOccurrences;

			return rr;
		}
		#endregion //Internal
	}

    /// <summary>
    /// Negation rule.
    /// </summary>
    /// <remarks>
    /// <para class="body">A negation rule is a rule whose result is the 'negative' of its rules. The exact behavior of a negation rule
    /// is that it fails if the string matches its rules. Conversely, it is considered valid if the input string does NOT match its rules.
    /// 
    /// For example, in the rule:
    /// <code>
    ///	NegationRule(
    ///		Symbol(Terminal,'''('), 
    ///		Symbol(Terminal,'String'), 
    ///		Symbol(Terminal,')''')),
    /// </code>
    /// The input string '(String' would fail as the 'NegationRule' rule is looking for the string '(String' to fail. On the other hand, '(Decimal' and '(Even' would both pass as the rule does not match
    /// those inputs.</para>
    /// </remarks>
    public class NegationRule : ConjunctionRule
    {
        #region Constructor

        internal NegationRule(SyntaxRulesCollection owningCollection)
            : base(owningCollection)
        {
        }

        #endregion Constructor

        #region RuleType

        public override SyntaxRuleType RuleType
        {
            get { return SyntaxRuleType.Negation; }
        }
        
		#endregion RuleType

		#region Internal

		internal override SyntaxRuleBase Clone(SyntaxRulesCollection destinationCollection, Grammar destinationGrammar)
		{
			NegationRule nr = new NegationRule(destinationCollection);

			return nr;
		}

		#endregion //Internal
	}

    /// <summary>
    /// Terminal rule.
    /// </summary>
    public class TerminalRule : SyntaxRuleBase
    {
        #region Member Variables

        private TerminalSymbol terminalSymbol;
        #endregion Member Variables

        #region Constructor

		internal TerminalRule(SyntaxRulesCollection owningCollection, TerminalSymbol terminalSymbol)
            : base(owningCollection)
        {
            // Checked after the base constructor runs, so the rule already refers to its owning
            // collection when this throws; the rule has not been added to the list at this point.
            if (terminalSymbol == null) throw new ArgumentNullException("terminalSymbol");

            this.terminalSymbol = terminalSymbol;
        }

        #endregion Constructor

        #region HasRules

        internal override bool HasRules
        {
            get
            {
                return false;
            }
        }

        #endregion // HasRules

        #region _TerminalSymbol

        /// <summary>
        /// Returns the terminal symbol of the rule.
        /// </summary>
        public TerminalSymbol TerminalSymbol { get { return this.terminalSymbol; } }

		internal override TerminalSymbol _TerminalSymbol
		{
			get { return this.TerminalSymbol; }
		}

        #endregion Symbol

        #region RuleType

        public override SyntaxRuleType RuleType
        {
            get { return SyntaxRuleType.Terminal; }
        }

        #endregion RuleType

		#region ToString

		public override string ToString()
		{
			return String.Format("{0} ('{1}')", this.RuleType, this.terminalSymbol.Value);
		}

		#endregion //ToString	

		#region Internal

		internal override SyntaxRuleBase Clone(SyntaxRulesCollection destinationCollection, Grammar destinationGrammar)
		{
			// Looks the symbol up by name in the destination grammar, so that grammar must already
			// define a terminal with this name.
			TerminalSymbol symbol = destinationGrammar.TerminalSymbols[this.TerminalSymbol.Name];
			TerminalRule tr = new TerminalRule(destinationCollection, symbol);

			return tr;
		}
		#endregion //Internal	
	}
}
