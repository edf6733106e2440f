using System;


namespace Infragistics.SyntaxParsing.Importing
{
    /// <summary>
    /// An OperationGroup for a repetition block that also carries a minimum and a nullable maximum
    /// repeat count. These counts are copied into the rule that
    /// StatementToken.PopulateSyntaxRulesCollection builds.
    /// </summary>
    public class RepetitionGroup : OperationGroup
    {
        #region Member Variables

        /// <summary>
        /// Until SetMinMax is called, min is 0 and max is null.
        /// </summary>
        private Int32 min;
        /// <summary>
        /// CreateGroup leaves this null when a repetition has no upper bound.
        /// </summary>
        private Int32? max = null;

        #endregion Member Variables

        internal RepetitionGroup(GrammarStatement statement, String value, Int32 charPos)
            : base(statement, value, charPos)
        { }

		internal override Boolean ShouldValidate
		{
			get { return true; }
		}

        /// <summary>
        /// 
        /// </summary>
        public Int32 Minimum
        {
            get { return this.min; }
        }

        /// <summary>
        /// 
        /// </summary>
        public Int32? Maximum
        {
            get { return this.max; }
        }

        /// <summary>
        /// 
        /// </summary>
        public override StatementTokenType TokenType
        {
            get { return StatementTokenType.RepetitionGroup; }
        }

        /// <summary>
        /// The values are not checked, so a minimum above the maximum is stored as given.
        /// </summary>
        internal void SetMinMax(Int32 min, Int32? max)
        {
            this.min = min;
            this.max = max;
        }

        internal override Boolean CanTransform
        {
            get
            {
                return false;
            }
        }
    }
}
