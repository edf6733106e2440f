/*
 * Defines the enumerations for grammar formats, parse error reasons, parse status, rule kinds,
 * error handling, terminal matching and whitespace handling.
 */
namespace Infragistics.SyntaxParsing
{
    #region GrammarDefinitionFormat Enum

    public enum GrammarDefinitionFormat
    {
        /// <summary>
        /// As the first member, Unrecognized is the enum's default value.
        /// </summary>
        Unrecognized,
        EBNF
    }
    #endregion //GrammarDefinitionFormat Enum

    #region ParseErrorReason Enum

    public enum ParseErrorReason
    {
        Undefined,
        Invalid,
        NoParseBoundary,
        Negation,
        UnrecognizedContent,
        EndOfStream
    }
    #endregion //ParseErrorReason Enum

    #region ParseStatus Enum

    /// <summary>
    /// Internal, unlike most enums here, so it stays out of the public API.
    /// </summary>
    internal enum ParseStatus
    {
        Undefined,
        Success,
        FailureWithCorrection,
        Failure,
        Complete
    }
    #endregion //ParseStatus Enum

    #region SyntaxRuleType Enum

    public enum SyntaxRuleType
    {
        None,
        Terminal,
        NonTerminal,
        Alternation,
        Concatenation,
        Conjunction,
        Optional,
        Repetition,
        Negation
    }
    #endregion //SyntaxRuleType Enum

    #region SyntaxValidationErrorAction Enum

    public enum SyntaxValidationErrorAction
    {
        StopOnFirstError,
        Continue
    }
    #endregion //SyntaxValidationErrorAction Enum

    #region TerminalSymbolComparison Enum

    public enum TerminalSymbolComparison
    {
        Literal,
        LiteralIgnoreCase,
        RegularExpression
    }
    #endregion //TerminalSymbolComparison Enum

    #region TerminalSymbolParseResult Enum

    /// <summary>
    /// Utilities.ToBoolean counts NoMatch and MatchWithoutBoundary as failures and the other three
    /// values as success.
    /// </summary>
    internal enum TerminalSymbolParseResult
    {
        ExactMatch,
        CaseInsensitiveMatch,
        PatternMatch,
        NoMatch,
        MatchWithoutBoundary
    }
    #endregion //TerminalSymbolParseResult Enum

    #region WhitespaceParsingMode Enum

    public enum WhitespaceParsingMode
    {
        Automatic,
        Explicit
    }
    #endregion //WhitespaceParsingMode Enum
}
