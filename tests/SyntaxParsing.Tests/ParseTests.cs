/*
 * Builds small grammars in code through TreeHelper, parses short inputs and checks the tokens,
 * error tokens, error reasons, descriptions and positions. Together the tests cover concatenation,
 * conjunction with negation, optional, alternation and repetition rules, required terminals, the
 * stop-on-first-error action and line and column counting. The expected descriptions show that
 * lines and columns count from one. They also show that a terminal with no description is named by
 * its literal in quotes or by its pattern.
 */
using System;
using System.Collections.Generic;
using Infragistics.SyntaxParsing;
using Xunit;

namespace SyntaxParsing.Tests
{
    public class ParseTests
    {
        [Fact]
        public void CodeGrammarParsesEveryRuleKind()
        {
            // The statement reads: "let" with case ignored, a word that must not be "if", an
            // optional ": int" or ": str" part, one or two "!", then ";".
            Grammar grammar = new Grammar();
            TerminalSymbol word = grammar.TerminalSymbols.Add("word", "[a-z]+", TerminalSymbolComparison.RegularExpression);
            ConcatenationRule statement = TreeHelper.StartConcatenation(grammar);
            statement.Rules.AddTerminalRule(grammar.TerminalSymbols.Add("let", "let", TerminalSymbolComparison.LiteralIgnoreCase));
            ConjunctionRule name = statement.Rules.AddConjunctionRule();
            name.Rules.AddTerminalRule(word);
            TreeHelper.AddLiterals(name.Rules.AddNegationRule(), grammar, "if");
            ConcatenationRule typed = statement.Rules.AddOptionalRule().Rules.AddConcatenationRule();
            TreeHelper.AddLiterals(typed, grammar, ":");
            TreeHelper.AddLiterals(typed.Rules.AddAlternationRule(), grammar, "int", "str");
            TreeHelper.AddLiterals(statement.Rules.AddRepetitionRule(1, 2), grammar, "!");
            TreeHelper.AddLiterals(statement, grammar, ";");

            List<ParseNode> visited = new List<ParseNode>();
            // The callback given to Parse records each node it is handed; the assertions below
            // expect the start symbol node first and then one node per token.
            ParseTree tree = grammar.Parse("LET x : str\n!!;", delegate(ParseTree t, ParseNode node) { visited.Add(node); });

            List<ParseTreeTokenBase> tokens = TreeHelper.Tokens(tree);
            // "LET" matches the "let" terminal because that terminal compares with
            // LiteralIgnoreCase.
            Assert.Equal(new[] { "LET", "x", ":", "str", "!", "!", ";" }, tokens.ConvertAll(t => t.Text));
            Assert.Empty(TreeHelper.Errors(tree));
            Assert.Same(word, tokens[1].TerminalSymbol);
            Assert.Equal(13, tokens[5].CharacterPosition);
            Assert.Equal(2, tokens[5].LineNumber);
            Assert.Equal(2, tokens[5].Column);
            Assert.Same(grammar.StartSymbol, visited[0].Symbol);
            // Seven tokens give eight visits, so the concatenation, conjunction, optional and
            // repetition rules report no node of their own to the callback.
            Assert.Equal(tokens.Count + 1, visited.Count);

            // Replacing StartSymbol after a parse takes effect on the next call, where "!" alone
            // is valid under "other".
            NonTerminalSymbol other = grammar.NonTerminalSymbols.Add("other");
            TreeHelper.AddLiterals(other.Rules.AddConcatenationRule(), grammar, "!");
            grammar.StartSymbol = other;
            Assert.Empty(TreeHelper.Errors(grammar.Parse("!")));
        }

        [Fact]
        public void SyntaxErrorsBecomeErrorTokens()
        {
            Grammar grammar = new Grammar();
            ConcatenationRule statement = TreeHelper.StartConcatenation(grammar);
            TreeHelper.AddLiterals(statement, grammar, "let");
            statement.Rules.AddTerminalRule(grammar.TerminalSymbols.Add("name", "[a-z]+", TerminalSymbolComparison.RegularExpression));
            TreeHelper.AddLiterals(statement, grammar, ";");

            // "7" at column 5 fails the [a-z]+ pattern, and because the terminal has no
            // description the message quotes its pattern.
            ErrorToken invalid = TreeHelper.Errors(grammar.Parse("let 7;"))[0];
            Assert.Equal(ParseErrorReason.Invalid, invalid.Reason);
            Assert.Equal("Found invalid text at line 1 column 5, expected text matching '[a-z]+'", invalid.Description);
            // At end of input the error is EndOfStream and its column is one past the last
            // character: "let x" has five characters, so column 6.
            ErrorToken missing = TreeHelper.Errors(grammar.Parse("let x"))[0];
            Assert.Equal(ParseErrorReason.EndOfStream, missing.Reason);
            Assert.Equal("Missing text at line 1 column 6, expected ';'", missing.Description);
            // "let" is followed directly by the letter "x", so the literal has no boundary after
            // it and fails with NoParseBoundary rather than Invalid.
            Assert.Equal(ParseErrorReason.NoParseBoundary, TreeHelper.Errors(grammar.Parse("letx;"))[0].Reason);
            ErrorToken leftover = Assert.Single(TreeHelper.Errors(grammar.Parse("let x;\n  y")));
            Assert.Equal(ParseErrorReason.UnrecognizedContent, leftover.Reason);
            Assert.Equal("Found unrecognized content at line 2 column 3", leftover.ToString());
            // Null and empty input both return the shared ParseTree.Empty instance.
            Assert.Same(ParseTree.Empty, grammar.Parse(null));
            Assert.Same(ParseTree.Empty, grammar.Parse(""));

            // A symbol whose required terminal fails ends at once, and the rule around it goes on.
            Grammar required = new Grammar();
            ConcatenationRule outer = TreeHelper.StartConcatenation(required);
            NonTerminalSymbol inner = required.NonTerminalSymbols.Add("inner");
            outer.Rules.AddNonTerminalRule(inner);
            TreeHelper.AddLiterals(outer, required, "c");
            TreeHelper.AddLiterals(inner.Rules.AddConcatenationRule(), required, "a", "b");
            inner.RequiredTerminalSymbol = required.TerminalSymbols["a"];
            // "c" yields exactly one Invalid error, so inner's failure at "a" is not followed by a
            // second error for the missing "b".
            Assert.Equal(ParseErrorReason.Invalid, Assert.Single(TreeHelper.Errors(required.Parse("c"))).Reason);
        }

        [Fact]
        public void StopOnFirstErrorLeavesTheRestUnrecognized()
        {
            Grammar grammar = new Grammar();
            TreeHelper.AddLiterals(TreeHelper.StartConcatenation(grammar), grammar, "a", "b", "c");

            // By default the parser recovers: "a c" lacks "b", gives one Invalid error, and "c"
            // raises no further error.
            Assert.Equal(new[] { ParseErrorReason.Invalid }, TreeHelper.Errors(grammar.Parse("a c")).ConvertAll(e => e.Reason));
            // With StopOnFirstError, parsing ends at the first error and the text left over is
            // reported as UnrecognizedContent.
            grammar.SyntaxValidationErrorAction = SyntaxValidationErrorAction.StopOnFirstError;
            Assert.Equal(new[] { ParseErrorReason.Invalid, ParseErrorReason.UnrecognizedContent }, TreeHelper.Errors(grammar.Parse("a c")).ConvertAll(e => e.Reason));
        }

        [Fact]
        public void AlternationKeepsTheAlternativeThatGotFurthest()
        {
            Grammar grammar = new Grammar();
            AlternationRule choice = TreeHelper.StartConcatenation(grammar).Rules.AddAlternationRule();
            TreeHelper.AddLiterals(choice, grammar, "x");
            TreeHelper.AddLiterals(choice.Rules.AddConcatenationRule(), grammar, "y", "z");

            Assert.Equal(new[] { "y", "z" }, TreeHelper.Texts(grammar.Parse("y z")));
            // For "y" the first alternative fails at once, while the second matches "y" and then
            // runs out of input; its EndOfStream error for 'z' at column 2 is the one kept.
            Assert.Equal("Missing text at line 1 column 2, expected 'z'", TreeHelper.Errors(grammar.Parse("y"))[0].Description);
            // For "w" both alternatives fail at column 1, and the reported expectation is the
            // first alternative's 'x'.
            Assert.Equal("Found invalid text at line 1 column 1, expected 'x'", TreeHelper.Errors(grammar.Parse("w"))[0].Description);
        }

        [Fact]
        public void RepetitionKeepsItsBounds()
        {
            Grammar grammar = new Grammar();
            ConcatenationRule statement = TreeHelper.StartConcatenation(grammar);
            TreeHelper.AddLiterals(statement.Rules.AddRepetitionRule(2, 3), grammar, "a");
            TreeHelper.AddLiterals(statement, grammar, ";");

            // One "a" is below the minimum of 2, so ";" at column 2 is rejected where a second "a"
            // is expected.
            Assert.Equal("Found invalid text at line 1 column 2, expected 'a'", TreeHelper.Errors(grammar.Parse("a;"))[0].Description);
            Assert.Empty(TreeHelper.Errors(grammar.Parse("a a a;")));
            // A fourth "a" at column 7 would exceed the maximum of 3, so the repetition ends and
            // ";" is expected there instead.
            Assert.Equal("Found invalid text at line 1 column 7, expected ';'", TreeHelper.Errors(grammar.Parse("a a a a;"))[0].Description);
        }

        [Fact]
        public void OptionalMayBeLeftOutButNotRepeated()
        {
            Grammar grammar = new Grammar();
            ConcatenationRule statement = TreeHelper.StartConcatenation(grammar);
            TreeHelper.AddLiterals(statement, grammar, "a");
            TreeHelper.AddLiterals(statement.Rules.AddOptionalRule(), grammar, "b");
            TreeHelper.AddLiterals(statement, grammar, "c");

            Assert.Equal(new[] { "a", "c" }, TreeHelper.Texts(grammar.Parse("a c")));
            // The optional rule takes "b" at most once, so the second "b" at column 5 is rejected
            // where "c" is expected.
            Assert.Equal("Found invalid text at line 1 column 5, expected 'c'", TreeHelper.Errors(grammar.Parse("a b b c"))[0].Description);
        }

        [Fact]
        public void NegationMarksTheTextItMatches()
        {
            Grammar grammar = new Grammar();
            ConjunctionRule name = TreeHelper.StartConcatenation(grammar).Rules.AddConjunctionRule();
            name.Rules.AddTerminalRule(grammar.TerminalSymbols.Add("word", "[a-z]+", TerminalSymbolComparison.RegularExpression));
            TreeHelper.AddLiterals(name.Rules.AddNegationRule(), grammar, "if");

            // "abc" matches the word pattern and is not "if", so it passes; "if" matches both, and
            // the negation turns that match into an error that quotes the text.
            Assert.Empty(TreeHelper.Errors(grammar.Parse("abc")));
            ErrorToken error = Assert.Single(TreeHelper.Errors(grammar.Parse("if")));
            Assert.Equal(ParseErrorReason.Negation, error.Reason);
            Assert.Equal("Found invalid text 'if' at line 1 column 1", error.Description);
        }

        [Fact]
        public void LineNumbersFollowTheNewLine()
        {
            Grammar grammar = new Grammar();
            int column;
            Assert.Equal(2, grammar.GetLineNumber("ab" + Environment.NewLine + "cd", out column));
            Assert.Equal(3, column);
            Assert.Equal(3, Grammar.GetLineNumber("ab;cd;e", ";", out column));
            Assert.Equal(2, column);

            TreeHelper.AddLiterals(TreeHelper.StartConcatenation(grammar), grammar, "a", "b");
            // Setting NewLine changes both GetLineNumber and the line and column stored on parsed
            // tokens, as the "\r" input below shows.
            grammar.NewLine = "\r";
            Assert.Equal(3, grammar.GetLineNumber("a\rb\rc", out column));
            ParseTreeTokenBase b = TreeHelper.Tokens(grammar.Parse("a\r  b"))[1];
            Assert.Equal(2, b.LineNumber);
            Assert.Equal(3, b.Column);
        }
    }
}
