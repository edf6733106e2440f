using System;

namespace Infragistics.SyntaxParsing
{
    /// <summary>
    /// Exception that indicates that the rule does not contain a terminal rule starting from and descending
    /// down its parse path
    /// </summary>
    public class MissingTerminalRuleException : Exception
    {
        private SyntaxRule rule;

        /// <summary>
        /// The message is built from the rule each time Message is read.
        /// </summary>
        internal MissingTerminalRuleException(SyntaxRule rule)
        {
            this.rule = rule;
        }

        /// <summary>
        /// The rule the exception applies to
        /// </summary>
        public SyntaxRule Rule
        {
            get { return this.rule; }
        }

        /// <summary>
        /// The exception message
        /// </summary>
        public override string Message
        {
            // The rule is passed as a format argument, so its string form appears in the message.
            get { return Infragistics.Shared.SR.GetString("MissingTerminalRuleException_Message", rule); }
        }

        /// <summary>
        /// Override to create a string representation of the instance
        /// </summary>
        /// <returns>string representation of the instance</returns>
        public override string ToString()
        {
            // Returns only the message, without the type name or stack trace.
            return this.Message;
        }
    }


    /// <summary>
    /// Exception that indicates a non-terminal rule is under itself and no terminal rules are between it
    /// </summary>
    public class InvalidCircularReferenceException : Exception
    {
        private NonTerminalSymbol symbol;
        private NonTerminalSymbol reference;

        /// <summary>
        /// Either symbol may be null; Message then falls back to the base message.
        /// </summary>
        internal InvalidCircularReferenceException(NonTerminalSymbol symbol, NonTerminalSymbol reference)
        {
            this.symbol = symbol;
            this.reference = reference;
        }

        /// <summary>
        /// The non-terminal rule that has the circular reference
        /// </summary>
        public NonTerminalSymbol Symbol
        {
            get { return this.symbol; }
        }

        /// <summary>
        /// The non-terminal symbol under itself
        /// </summary>
        public NonTerminalSymbol Reference
        {
            get { return this.reference; }
        }

        /// <summary>
        /// The exception message
        /// </summary>
        public override string Message
        {
            get
            {
                // Both names are needed for the formatted text, so if either symbol is missing the
                // base message is used instead.
                return this.symbol != null && this.reference != null ? Infragistics.Shared.SR.GetString("InvalidCircularReferenceException_Message", this.symbol.Name, this.reference.Name) : base.Message;
            }
        }

        /// <summary>
        /// Override to create a string representation of the instance
        /// </summary>
        /// <returns>string representation of the instance</returns>
        public override string ToString()
        {
            return this.Message;
        }
    }


    /// <summary>
    /// The base <see cref="Exception"/> type for the 'Invalid Descendant' exceptions
    /// </summary>
    public class InvalidDescendantRuleException : Exception
    {
        private SyntaxRule parentRule;

        /// <summary>
        /// Common base for descendant errors. It only records the parent rule; subclasses add the
        /// offending descendant.
        /// </summary>
        internal InvalidDescendantRuleException(SyntaxRule parentRule)
        {
            this.parentRule = parentRule;
        }

        /// <summary>
        /// The parent rule of the 'invalid descendant'
        /// </summary>
        public SyntaxRule ParentRule
        {
            get { return this.parentRule; }
        }
    }


    /// <summary>
    /// Exception that indicates an invalid descendant rule of a <see cref="ConjunctionRule"/>.
    /// </summary>
    public class InvalidDescendantOfConjunctionRuleException : InvalidDescendantRuleException
    {
        private SyntaxRule descendant;

        internal InvalidDescendantOfConjunctionRuleException(ConjunctionRule conjunctionRule, SyntaxRule descendant)
            : base(conjunctionRule)
        {
            this.descendant = descendant;
        }

        /// <summary>
        /// The <see cref="ConjunctionRule"/> that exception involves.
        /// </summary>
        public ConjunctionRule ConjunctionRule
        {
            // Null when the stored parent is not a ConjunctionRule.
            get { return this.ParentRule as ConjunctionRule; }
        }

        /// <summary>
        /// A <see cref="SyntaxRule"/> that is an invalid descendant of the <see cref="ConjunctionRule"/>.
        /// </summary>
        public SyntaxRule Descendant
        {
            get { return this.descendant; }
        }

        /// <summary>
        /// The exception message
        /// </summary>
        public override string Message
        {
            get
            {
                // The message names the descendant's runtime type, not the rule instance.
                return this.ConjunctionRule != null && this.descendant != null ? Infragistics.Shared.SR.GetString("InvalidDescendantOfConjunctionRuleException_Message", this.descendant.GetType().Name) : base.Message;
            }
        }

        /// <summary>
        /// Override to create a string representation of the instance
        /// </summary>
        /// <returns>string representation of the instance</returns>
        public override string ToString()
        {
            return this.Message;
        }
    }


    /// <summary>
    /// Exception that indicates a <see cref="NegationRule"/> is the first descendant of another parent rule.
    /// </summary>
    public class NegationRuleIsFirstDescendantException : InvalidDescendantRuleException
    {
        private NegationRule negationRule;

        internal NegationRuleIsFirstDescendantException(SyntaxRule parentRule, NegationRule negationRule)
            : base(parentRule)
        {
            this.negationRule = negationRule;
        }

        /// <summary>
        /// The <see cref="NegationRule"/> that is the first descendant of another rule.
        /// Though, the <see cref="NegationRule"/> is required to be a 'non-first' descendant.
        /// </summary>
        public NegationRule NegationRule
        {
            get { return this.negationRule; }
        }

        /// <summary>
        /// The exception message
        /// </summary>
        public override string Message
        {
            get
            {
                // The message names the parent's runtime type, not the negation rule.
                return this.ParentRule != null && this.negationRule != null ? Infragistics.Shared.SR.GetString("NegationRuleIsFirstDescendantException_Message", this.ParentRule.GetType().Name) : base.Message;
            }
        }

        /// <summary>
        /// Override to create a string representation of the instance
        /// </summary>
        /// <returns>string representation of the instance</returns>
        public override string ToString()
        {
            return this.Message;
        }
    }
}
