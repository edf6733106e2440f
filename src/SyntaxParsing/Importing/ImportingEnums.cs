/*
 * Enumerates import error reasons, special sequence kinds, operator arity, and the kinds of tokens
 * that grammar statements are split into during import.
 */
using System.ComponentModel;

namespace Infragistics.SyntaxParsing.Importing
{
    #region ImportErrorReason Enum

    public enum ImportErrorReason
    {
        /// <summary>
        /// None is the default value and marks the absence of an error, so it is hidden from
        /// property grids and ordinary IntelliSense.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        None,
        EmptyGrammarDefinition,
        MissingDeclaration,
        DuplicateIdentifier,
        UnrecognizedContent,
        CircularNonTerminalReference,
        MissingAssignmentSymbol,
        MissingEndOfStatement,
        ExtraAssignmentSymbol,
        MissingOperator,
        MissingOperand,
        GroupingSymbolMismatch,
        InvalidTerminalDeclaration,
        InvalidAssignment,
        UndeclaredReference,
        InvalidDeclaration,
        InvalidRegularExpression,
        InvalidConjunctionRuleDescendant,
        NegationRuleIsFirstDescendant,
        StartSymbolIsReferenced,
        DuplicateStartSymbol
    }
    #endregion //ImportErrorReason Enum

    #region SpecialSequenceType Enum

    /// <summary>
    /// Unknown is the default value of this enum.
    /// </summary>
    public enum SpecialSequenceType
    {
        Unknown,
        TerminalSymbolLiteralIgnoreCase,
        TerminalSymbolRegex,
        StartSymbol,
        GrammarName,
        TerminalSymbolDeclaration
    }
    #endregion //SpecialSequenceType Enum

    #region StatementTokenArity Enum

    /// <summary>
    /// The number of operands an operator takes; the values agree with StatementToken.GetArity.
    /// </summary>
    internal enum StatementTokenArity
    {
        /// <summary>
        /// None is zero, so an arity left uninitialized reads as taking no operands.
        /// </summary>
        None,
        Unary,
        Binary
    }
    #endregion //StatementTokenArity Enum

    #region StatementTokenType Enum

    /// <summary>
    /// Operand kinds come first, followed by declarations, operators, grouping forms and structural
    /// tokens such as Assignment and EndOfStatement.
    /// </summary>
    public enum StatementTokenType
    {
        /// <summary>
        /// Hidden like ImportErrorReason.None; IdentifierToken and UnrecognizedContentToken both
        /// report this value.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        None,
        TerminalSymbol,
        NonTerminalSymbol,
        CommentBlock,
        SpecialSequence,
        NonTerminalSymbolDeclaration,
        TerminalSymbolDeclaration,
        AlternationOperator,
        ConcatenationOperator,
        ConjunctionOperator,
        NegationOperator,
        SyntacticFactor,
        Group,
        OptionalGroup,
        RepetitionGroup,
        /// <summary>
        /// AlternationGroup through NegationGroup are the values reported by the matching classes
        /// in OperationGroups.
        /// </summary>
        AlternationGroup,
        ConcatenationGroup,
        ConjunctionGroup,
        NegationGroup,
        Assignment,
        EndOfStatement,
        Whitespace,
        LiteralString,
        BlockSymbol
    }
    #endregion //StatementTokenType Enum
}
