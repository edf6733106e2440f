using System.Collections.Generic;
using Infragistics.SyntaxParsing;
using Xunit;

namespace SyntaxParsing.Tests
{
    public class ParseTests
    {
        [Fact]
        public void CodeGrammarParsesTokensAndReportsWrongToken()
        {
            Grammar grammar = new Grammar();
            TerminalSymbol let = grammar.TerminalSymbols.Add("let", "let", TerminalSymbolComparison.Literal);
            TerminalSymbol name = grammar.TerminalSymbols.Add("name", "[a-z]+", TerminalSymbolComparison.RegularExpression);
            TerminalSymbol semi = grammar.TerminalSymbols.Add("semi", ";", TerminalSymbolComparison.Literal);
            NonTerminalSymbol statement = grammar.NonTerminalSymbols.Add("statement");
            ConcatenationRule sequence = statement.Rules.AddConcatenationRule();
            sequence.Rules.AddTerminalRule(let);
            sequence.Rules.AddTerminalRule(name);
            sequence.Rules.AddTerminalRule(semi);
            grammar.StartSymbol = statement;

            List<ParseTreeTokenBase> tokens = TreeHelper.Tokens(grammar.Parse("let x;"));
            Assert.Equal(new[] { "let", "x", ";" }, tokens.ConvertAll(t => t.Text));
            Assert.Equal(new[] { 0, 4, 5 }, tokens.ConvertAll(t => t.CharacterPosition));
            Assert.Same(name, tokens[1].TerminalSymbol);

            ErrorToken error = TreeHelper.Errors(grammar.Parse("let\n  7;"))[0];
            Assert.Equal(ParseErrorReason.Invalid, error.Reason);
            Assert.Equal(2, error.LineNumber);
            Assert.Equal(3, error.Column);
            Assert.Equal("Found invalid text at line 2 column 3, expected text matching '[a-z]+'", error.Description);
        }
    }
}
