/*
 * Defines one OperationGroup subclass per grouping operator. Each passes its constructor arguments
 * unchanged to the base class, reports a fixed TokenType, and returns false from both
 * ShouldValidate and CanTransform. The four classes differ only in which StatementTokenType they
 * report, so code tells them apart through TokenType or the runtime type.
 */
namespace Infragistics.SyntaxParsing.Importing
{
    #region AlternationGroup Class

    public class AlternationGroup : OperationGroup
    {
        #region Constructor
        /// <summary>
        /// The constructor is internal, so only this assembly creates groups, although outside code
        /// can read them.
        /// </summary>
        internal AlternationGroup(GrammarStatement statement, string value, int charPos)
            : base(statement, value, charPos) { }
        #endregion //Constructor

        #region Properties

        public override StatementTokenType TokenType
        {
            get { return StatementTokenType.AlternationGroup; }
        }

        /// <summary>
        /// Both flags are false for every instance, whatever statement or text is passed in.
        /// </summary>
        internal override bool ShouldValidate
        {
            get { return false; }
        }

        /// <summary>
        /// A new group kind added here must override all three members, or it takes whatever the
        /// base class returns.
        /// </summary>
        internal override bool CanTransform
        {
            get { return false; }
        }

        #endregion //Properties
    }
    #endregion //AlternationGroup Class

    #region ConcatenationGroup Class

    public class ConcatenationGroup : OperationGroup
    {
        #region Constructor
        internal ConcatenationGroup(GrammarStatement statement, string value, int charPos)
            : base(statement, value, charPos) { }
        #endregion //Constructor

        #region Properties

        /// <summary>
        /// Reports ConcatenationGroup; the other members match AlternationGroup.
        /// </summary>
        public override StatementTokenType TokenType
        {
            get { return StatementTokenType.ConcatenationGroup; }
        }

        internal override bool ShouldValidate
        {
            get { return false; }
        }

        internal override bool CanTransform
        {
            get { return false; }
        }

        #endregion //Properties
    }
    #endregion //ConcatenationGroup Class

    #region ConjunctionGroup Class

    public class ConjunctionGroup : OperationGroup
    {
        #region Constructor
        internal ConjunctionGroup(GrammarStatement statement, string value, int charPos)
            : base(statement, value, charPos) { }
        #endregion //Constructor

        #region Properties

        /// <summary>
        /// Reports ConjunctionGroup; the other members match AlternationGroup.
        /// </summary>
        public override StatementTokenType TokenType
        {
            get { return StatementTokenType.ConjunctionGroup; }
        }

        internal override bool ShouldValidate
        {
            get { return false; }
        }

        internal override bool CanTransform
        {
            get { return false; }
        }

        #endregion //Properties
    }
    #endregion //ConjunctionGroup Class

    #region NegationGroup Class

    public class NegationGroup : OperationGroup
    {
        #region Constructor
        internal NegationGroup(GrammarStatement statement, string value, int charPos)
            : base(statement, value, charPos) { }
        #endregion //Constructor

        #region Properties

        /// <summary>
        /// Reports NegationGroup; the other members match AlternationGroup.
        /// </summary>
        public override StatementTokenType TokenType
        {
            get { return StatementTokenType.NegationGroup; }
        }

        internal override bool ShouldValidate
        {
            get { return false; }
        }

        internal override bool CanTransform
        {
            get { return false; }
        }

        #endregion //Properties
    }
    #endregion //NegationGroup Class
}
