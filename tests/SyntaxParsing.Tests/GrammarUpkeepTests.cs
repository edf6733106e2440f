using System.Linq;
using Infragistics.SyntaxParsing;
using Xunit;

namespace SyntaxParsing.Tests
{
    public class GrammarUpkeepTests
    {
        [Fact]
        public void InitializeFromCopiesTerminalSymbolBoundaries()
        {
            Grammar grammar = new Grammar();
            TerminalSymbol x = grammar.TerminalSymbols.Add("x", "x", TerminalSymbolComparison.Literal);
            TerminalSymbol eq = grammar.TerminalSymbols.Add("eq", "=", TerminalSymbolComparison.Literal);
            TerminalSymbol num = grammar.TerminalSymbols.Add("num", "[0-9]+", TerminalSymbolComparison.RegularExpression);
            x.Boundary.AddTerminalSymbol(eq);
            NonTerminalSymbol s = grammar.NonTerminalSymbols.Add("s");
            ConcatenationRule rule = s.Rules.AddConcatenationRule();
            rule.Rules.AddTerminalRule(x);
            rule.Rules.AddTerminalRule(eq);
            rule.Rules.AddTerminalRule(num);
            grammar.StartSymbol = s;

            Grammar copy = new Grammar();
            copy.InitializeFrom(grammar);

            Assert.Same(copy.TerminalSymbols["eq"], copy.TerminalSymbols["x"].Boundary.TerminalSymbols.Single());
            Assert.Empty(TreeHelper.Errors(copy.Parse("x=1")));
            Assert.Equal(ParseErrorReason.NoParseBoundary, TreeHelper.Errors(copy.Parse("x =1"))[0].Reason);
        }
    }
}
