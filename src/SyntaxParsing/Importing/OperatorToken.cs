/*
 * Defines the operator tokens found in a rule body: alternation, concatenation, conjunction,
 * negation and the syntactic factor. Each subclass only fixes its StatementTokenType.
 * SyntacticFactor also carries an optional repeat count.
 */
using System;


namespace Infragistics.SyntaxParsing.Importing
{
    /// <summary>
    /// 
    /// </summary>
    public class OperatorToken : StatementToken
    {
        internal OperatorToken(GrammarStatement statement, String value, Int32 charPos)
            : base(statement, value, charPos)
        { }

        /// <summary>
        /// 
        /// </summary>
        public override StatementTokenType TokenType
        {
            // The base class has no type of its own, so only its subclasses can be asked for
            // TokenType without an exception.
            get { throw new NotSupportedException(); }
        }
    }

    /// <summary>
    /// 
    /// </summary>
    public class AlternationOperator : OperatorToken
    {
        internal AlternationOperator(GrammarStatement statement, String value, Int32 charPos)
            : base(statement, value, charPos)
        { }

        /// <summary>
        /// 
        /// </summary>
        public override StatementTokenType TokenType
        {
            get { return StatementTokenType.AlternationOperator; }
        }
    }


    /// <summary>
    /// 
    /// </summary>
    public class ConcatenationOperator : OperatorToken
    {
        internal ConcatenationOperator(GrammarStatement statement, String value, Int32 charPos)
            : base(statement, value, charPos)
        { }

        /// <summary>
        /// 
        /// </summary>
        public override StatementTokenType TokenType
        {
            get { return StatementTokenType.ConcatenationOperator; }
        }
    }


    /// <summary>
    /// 
    /// </summary>
    public class ConjunctionOperator : OperatorToken
    {
        internal ConjunctionOperator(GrammarStatement statement, String value, Int32 charPos)
            : base(statement, value, charPos)
        { }

        /// <summary>
        /// 
        /// </summary>
        public override StatementTokenType TokenType
        {
            get { return StatementTokenType.ConjunctionOperator; }
        }
    }


    /// <summary>
    /// 
    /// </summary>
    public class NegationOperator : ConjunctionOperator
    {
        /// <summary>
        /// NegationOperator derives from ConjunctionOperator, so any type test for
        /// ConjunctionOperator also matches negations. TokenType still tells them apart.
        /// </summary>
        internal NegationOperator(GrammarStatement statement, String value, Int32 charPos)
            : base(statement, value, charPos)
        { }

        /// <summary>
        /// 
        /// </summary>
        public override StatementTokenType TokenType
        {
            get { return StatementTokenType.NegationOperator; }
        }
    }

    public class SyntacticFactor : OperatorToken
    {
		#region Private

        /// <summary>
        /// Starts at 1, and can be set to null to mean that no count was given.
        /// </summary>
        private Int32? factor = 1;

        #endregion Private

        internal SyntacticFactor(GrammarStatement statement, String value, Int32 charPos)
            : base(statement, value, charPos)
        { }

        /// <summary>
        /// 
        /// </summary>
        public override StatementTokenType TokenType
        {
            get { return StatementTokenType.SyntacticFactor; }
        }

        /// <summary>
        /// 
        /// </summary>
        public Int32? Factor
        {
            get { return this.factor; }
            internal set { this.factor = value; }
        }
    }
}
