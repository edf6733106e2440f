/*
 * An OperationGroup for an optional block, reporting OptionalGroup as its type and opting out of
 * transformation through CanTransform.
 */
using System;


namespace Infragistics.SyntaxParsing.Importing
{
    public class OptionalGroup : OperationGroup
    {
		#region Constructor

        internal OptionalGroup(GrammarStatement statement, String value, Int32 charPos)
            : base(statement, value, charPos)
        { }

		internal override Boolean ShouldValidate
		{
			get { return true; }
		}

		/// <summary>
		/// 
		/// </summary>
		public override StatementTokenType TokenType
		{
			get { return StatementTokenType.OptionalGroup; }
		}

		#endregion Constructor

		internal override Boolean CanTransform
		{
			get
			{
				return false;
			}
		}
	}
}
