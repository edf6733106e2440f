/*
 * Tests how terminals are matched: what the whitespace pattern skips, whitespace left to the
 * grammar, boundaries a literal needs after it, priority symbols between tokens, and groups that
 * lend a description and boundary. Most tests parse short inputs and check the error reasons. One
 * calls TerminalSymbol.Parse and TerminalBoundary.Validate directly.
 */
using System;
using Infragistics.SyntaxParsing;
using Xunit;

namespace SyntaxParsing.Tests
{
    public class TerminalTests
    {
        [Fact]
        public void WhitespacePatternDecidesWhatIsSkipped()
        {
            Grammar grammar = new Grammar();
            TreeHelper.AddLiterals(TreeHelper.StartConcatenation(grammar), grammar, "a", "b");

            // Under the default whitespace pattern both the space and the tab are skipped.
            Assert.Empty(TreeHelper.Errors(grammar.Parse("a \t b")));
            grammar.WhitespaceRegexPattern = "[ ]+";
            // Once only spaces count as whitespace, the tab right after "a" is neither skipped nor
            // a boundary, so "a" fails with NoParseBoundary.
            Assert.Equal(ParseErrorReason.NoParseBoundary, TreeHelper.Errors(grammar.Parse("a\tb"))[0].Reason);
            // An invalid pattern is refused with a plain Exception whose message quotes the
            // pattern.
            Exception refused = Assert.Throws<Exception>(() => grammar.WhitespaceRegexPattern = "[a");
            Assert.Equal("Regular expression pattern '[a' is invalid.", refused.Message);
            Assert.Equal("The whitespace symbol of a grammar cannot be changed.", Assert.Throws<Exception>(() => grammar.WhitespaceRegexSymbol.Description = "blank").Message);
        }

        [Fact]
        public void ExplicitWhitespaceIsLeftToTheGrammar()
        {
            Grammar grammar = new Grammar();
            ConcatenationRule statement = TreeHelper.StartConcatenation(grammar);
            TreeHelper.AddLiterals(statement, grammar, "a");
            TerminalSymbol gap = grammar.TerminalSymbols.Add("gap", "[ ]+", TerminalSymbolComparison.RegularExpression);
            gap.IsBoundary = true;
            statement.Rules.AddTerminalRule(gap);
            TreeHelper.AddLiterals(statement, grammar, "b");

            // With implicit whitespace the space is skipped before "gap" can match it, so "gap"
            // finds nothing and errors follow.
            Assert.NotEmpty(TreeHelper.Errors(grammar.Parse("a b")));
            grammar.WhitespaceParsingMode = WhitespaceParsingMode.Explicit;
            // In Explicit mode the space is no longer skipped and becomes the "gap" token between
            // "a" and "b".
            Assert.Equal(new[] { "a", " ", "b" }, TreeHelper.Texts(grammar.Parse("a b")));
        }

        [Fact]
        public void KeywordNeedsADefaultOrItsOwnBoundary()
        {
            Grammar grammar = new Grammar();
            ConcatenationRule call = TreeHelper.StartConcatenation(grammar);
            TreeHelper.AddLiterals(call, grammar, "for", "(");
            call.Rules.AddTerminalRule(grammar.TerminalSymbols.Add("name", "[a-z]+", TerminalSymbolComparison.RegularExpression));
            TreeHelper.AddLiterals(call, grammar, ")");

            // With the default boundary, "(" right after "for" is accepted, but the "t" in
            // "fortune" is not.
            Assert.Empty(TreeHelper.Errors(grammar.Parse("for(x)")));
            Assert.Equal(ParseErrorReason.NoParseBoundary, TreeHelper.Errors(grammar.Parse("fortune(x)"))[0].Reason);
            // Giving "for" its own boundary pattern overrides the default for that symbol: only a
            // space may follow, so "(" now fails and "for (x)" passes.
            grammar.TerminalSymbols["for"].Boundary.Pattern = "[ ]";
            Assert.Equal(ParseErrorReason.NoParseBoundary, TreeHelper.Errors(grammar.Parse("for(x)"))[0].Reason);
            Assert.Empty(TreeHelper.Errors(grammar.Parse("for (x)")));
        }

        [Fact]
        public void GrammarBoundaryAppliesToSymbolsWithoutTheirOwn()
        {
            Grammar grammar = new Grammar();
            TerminalSymbol keyword = grammar.TerminalSymbols.Add("for", "for", TerminalSymbolComparison.Literal);
            TerminalBoundary boundary = grammar.TerminalBoundary;
            boundary.AddTerminalSymbol(grammar.TerminalSymbols.Add("(", "(", TerminalSymbolComparison.Literal));

            // Validate checks the start of the text: "(x" begins with the added "(" symbol, while
            // "x(" does not.
            Assert.True(boundary.Validate("(x"));
            Assert.False(boundary.Validate("x("));
            string match;
            // The match is only "for"; the "(" after it is checked as the boundary and is not part
            // of the match.
            Assert.True(keyword.Parse("for(x", out match));
            Assert.Equal("for", match);
            // With "(" as the only added symbol, a space after "for" is not a boundary here.
            Assert.False(keyword.Parse("for x"));
            boundary.Enabled = false;
            // A disabled boundary is not checked, so "for" matches the start of "fortune".
            Assert.True(keyword.Parse("fortune"));
            boundary.Enabled = true;
            boundary.Pattern = "[ ]";
            // With the "[ ]" pattern, a following space counts as a boundary.
            Assert.True(keyword.Parse("for x"));
            // "(" opens a group that is never closed, so the pattern is rejected.
            Assert.Throws<Exception>(() => boundary.Pattern = "(");
            TerminalSymbol foreign = new Grammar().TerminalSymbols.Add("(", "(", TerminalSymbolComparison.Literal);
            // Only symbols of the same grammar can be added, and the message names the symbol as
            // "name - Value = 'value'".
            Assert.Equal("The terminal symbol ( - Value = '(' belongs to another grammar.", Assert.Throws<Exception>(() => boundary.AddTerminalSymbol(foreign)).Message);
        }

        [Fact]
        public void PriorityTerminalIsAcceptedWhereverATerminalMayStand()
        {
            Grammar grammar = new Grammar();
            TreeHelper.AddLiterals(TreeHelper.StartConcatenation(grammar), grammar, "a", "b");
            grammar.PrioritySymbols.Add(grammar.TerminalSymbols.Add("comment", @"/\*.*?\*/", TerminalSymbolComparison.RegularExpression));

            // The comment terminal is accepted before the first token, between tokens and after
            // the last, and each match stays in the tree as a token.
            ParseTree tree = grammar.Parse("/* 1 */ a /* 2 */ b /* 3 */");
            Assert.Empty(TreeHelper.Errors(tree));
            Assert.Equal(new[] { "/* 1 */", "a", "/* 2 */", "b", "/* 3 */" }, TreeHelper.Texts(tree));
        }

        [Fact]
        public void PriorityNonTerminalIsTriedByItsFirstTerminal()
        {
            Grammar grammar = new Grammar();
            TreeHelper.AddLiterals(TreeHelper.StartConcatenation(grammar), grammar, "a", "b");
            NonTerminalSymbol comment = grammar.NonTerminalSymbols.Add("comment");
            ConcatenationRule body = comment.Rules.AddConcatenationRule();
            TreeHelper.AddLiterals(body, grammar, "#");
            body.Rules.AddTerminalRule(grammar.TerminalSymbols.Add("word", "[a-z]+", TerminalSymbolComparison.RegularExpression));
            grammar.PrioritySymbols.Add(comment);

            // Each "# word" pair parses as the priority nonterminal, so its tokens appear inline
            // after "a" and after "b" without any error.
            ParseTree tree = grammar.Parse("a # x b # y");
            Assert.Empty(TreeHelper.Errors(tree));
            Assert.Equal(new[] { "a", "#", "x", "b", "#", "y" }, TreeHelper.Texts(tree));
        }

        [Fact]
        public void SymbolGroupLendsItsDescriptionAndBoundary()
        {
            Grammar grammar = new Grammar();
            ConcatenationRule statement = TreeHelper.StartConcatenation(grammar);
            TreeHelper.AddLiterals(statement, grammar, "let");
            TerminalSymbol name = grammar.TerminalSymbols.Add("name", "[a-z]+", TerminalSymbolComparison.RegularExpression);
            statement.Rules.AddTerminalRule(name);
            TreeHelper.AddLiterals(statement, grammar, ";");
            SymbolGroup names = grammar.SymbolGroups.Add("names");
            names.Description = "a name";
            name.Group = names;
            SymbolGroup keywords = grammar.SymbolGroups.Add("keywords");
            keywords.TerminalBoundary.Pattern = "[ ]";
            keywords.Add(grammar.TerminalSymbols["let"]);

            // "name" has no description of its own, so the message uses the group's "a name"
            // instead of the pattern.
            Assert.Equal("Found invalid text at line 1 column 5, expected a name", TreeHelper.Errors(grammar.Parse("let 7;"))[0].Description);
            // The keywords group requires a space after "let", so a tab gives NoParseBoundary even
            // though the default whitespace pattern skips tabs.
            Assert.Equal(ParseErrorReason.NoParseBoundary, TreeHelper.Errors(grammar.Parse("let\tx;"))[0].Reason);

            // Adding "name" to keywords moves its Group there, and since keywords has no
            // description the message falls back to the pattern.
            keywords.Add(name);
            Assert.Same(keywords, name.Group);
            Assert.Equal("Found invalid text at line 1 column 5, expected text matching '[a-z]+'", TreeHelper.Errors(grammar.Parse("let 7;"))[0].Description);
        }
    }
}
