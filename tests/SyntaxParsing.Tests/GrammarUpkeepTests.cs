/*
 * Tests for keeping a grammar in shape: copying one grammar into another with InitializeFrom and
 * checking that the copy parses the same, clearing it with Reset, replacing matching pairs of
 * terminal symbols, refusing duplicate or invalid symbols, and the checks Parse runs on the rule
 * tree before it reads any input. Each test builds its own Grammar objects, so no state is shared
 * between tests and they can run in any order.
 */
using System;
using System.Linq;
using Infragistics.SyntaxParsing;
using Infragistics.SyntaxParsing.Importing;
using Xunit;

namespace SyntaxParsing.Tests
{
    public class GrammarUpkeepTests
    {
        [Fact]
        public void InitializeFromCopiesAGrammarThatParsesTheSame()
        {
            // The source grammar sets one of each thing InitializeFrom carries over: a start rule,
            // literal and regular-expression terminals, a matching pair, a symbol group with a
            // description and a boundary, a priority symbol and the grammar-wide settings.
            Grammar grammar = new Grammar();
            ConcatenationRule call = TreeHelper.StartConcatenation(grammar);
            TreeHelper.AddLiterals(call, grammar, "let", "(");
            TerminalSymbol name = grammar.TerminalSymbols.Add("name", "[a-z]+", TerminalSymbolComparison.RegularExpression);
            call.Rules.AddTerminalRule(name);
            TreeHelper.AddLiterals(call, grammar, ")");
            grammar.AssignTerminalSymbolMatch(grammar.TerminalSymbols["("], grammar.TerminalSymbols[")"]);
            SymbolGroup names = grammar.SymbolGroups.Add("names");
            names.Description = "a name";
            names.Add(name);
            // Reading TerminalBoundary creates the group's boundary, so HasTerminalBoundary
            // becomes true and SymbolGroupsCollection.InitializeFrom copies it; a group whose
            // boundary was never read gets none in the copy.
            names.TerminalBoundary.Pattern = "[ )]";
            // The priority symbol is also added to TerminalSymbols, because
            // SymbolsCollection.InitializeFrom finds each priority symbol by kind and name among
            // the destination grammar's own symbols.
            grammar.PrioritySymbols.Add(grammar.TerminalSymbols.Add("comment", "#[a-z]*", TerminalSymbolComparison.RegularExpression));
            grammar.SyntaxValidationErrorAction = SyntaxValidationErrorAction.StopOnFirstError;
            grammar.WhitespaceRegexPattern = "[ ]+";
            grammar.NewLine = ";";
            grammar.Name = "calls";

            Grammar copy = new Grammar();
            copy.InitializeFrom(grammar);

            // Tokens are compared as strings because the copy's tokens are separate objects. The
            // inputs cover a match with a trailing comment, a digit that fails the name pattern, a
            // '#' inside the parentheses, and a tab that the whitespace pattern "[ ]+" does not
            // cover.
            foreach (string input in new[] { "let (x) #done", "let (7)", "let (x#)", "let\t(x)" })
                Assert.Equal(TreeHelper.Tokens(grammar.Parse(input)).ConvertAll(t => t.ToString()), TreeHelper.Tokens(copy.Parse(input)).ConvertAll(t => t.ToString()));
            // Assert.Same shows the pair and the group point at the copy's own symbols, not at the
            // source grammar's symbols.
            Assert.Same(copy.TerminalSymbols[")"], copy.TerminalSymbols["("].MatchingSymbol);
            Assert.Same(copy.SymbolGroups["names"], copy.TerminalSymbols["name"].Group);
            Assert.Equal(new object[] { SyntaxValidationErrorAction.StopOnFirstError, "[ ]+", ";", "calls" }, new object[] { copy.SyntaxValidationErrorAction, copy.WhitespaceRegexPattern, copy.NewLine, copy.Name });

            // Reset must empty all four collections, clear the start symbol and put back the
            // default whitespace pattern.
            copy.Reset();
            Assert.Equal(new[] { 0, 0, 0, 0 }, new[] { copy.TerminalSymbols.Count, copy.NonTerminalSymbols.Count, copy.SymbolGroups.Count, copy.PrioritySymbols.Count });
            Assert.Null(copy.StartSymbol);
            Assert.Equal(Grammar.DefaultWhitespaceRegexPattern, copy.WhitespaceRegexPattern);
        }

        [Fact]
        public void InitializeFromCopiesTerminalSymbolBoundaries()
        {
            Grammar grammar = new Grammar();
            ConcatenationRule assignment = TreeHelper.StartConcatenation(grammar);
            TreeHelper.AddLiterals(assignment, grammar, "x", "=");
            assignment.Rules.AddTerminalRule(grammar.TerminalSymbols.Add("num", "[0-9]+", TerminalSymbolComparison.RegularExpression));
            // Terminal "x" gets "=" as its only boundary symbol. The test then shows that "x=1"
            // parses cleanly, while "x =1" fails with NoParseBoundary.
            grammar.TerminalSymbols["x"].Boundary.AddTerminalSymbol(grammar.TerminalSymbols["="]);

            Grammar copy = new Grammar();
            copy.InitializeFrom(grammar);

            Assert.Same(copy.TerminalSymbols["="], copy.TerminalSymbols["x"].Boundary.TerminalSymbols.Single());
            Assert.Empty(TreeHelper.Errors(copy.Parse("x=1")));
            Assert.Equal(ParseErrorReason.NoParseBoundary, TreeHelper.Errors(copy.Parse("x =1"))[0].Reason);
        }

        [Fact]
        public void MatchingPairsReplaceEachOther()
        {
            Grammar grammar = new Grammar();
            TerminalSymbol open = grammar.TerminalSymbols.Add("open", "(", TerminalSymbolComparison.Literal);
            TerminalSymbol close = grammar.TerminalSymbols.Add("close", ")", TerminalSymbolComparison.Literal);
            TerminalSymbol end = grammar.TerminalSymbols.Add("end", "end", TerminalSymbolComparison.Literal);

            grammar.AssignTerminalSymbolMatch(open, close);
            Assert.Same(open, close.MatchingSymbol);
            // Giving "open" a new partner breaks the old pair, so "close" loses its match.
            // Removing the match from either side then clears the other side too.
            grammar.AssignTerminalSymbolMatch(open, end);
            Assert.Null(close.MatchingSymbol);
            Assert.Same(end, open.MatchingSymbol);
            grammar.RemoveTerminalSymbolMatch(end);
            Assert.Null(open.MatchingSymbol);

            Assert.Equal("A terminal symbol cannot be matched with itself.", Assert.Throws<Exception>(() => grammar.AssignTerminalSymbolMatch(open, open)).Message);
            // A symbol with the same name and pattern in another grammar still counts as foreign.
            TerminalSymbol foreign = new Grammar().TerminalSymbols.Add("close", ")", TerminalSymbolComparison.Literal);
            Assert.Equal("Both terminal symbols of a matching pair must belong to this grammar.", Assert.Throws<Exception>(() => grammar.AssignTerminalSymbolMatch(open, foreign)).Message);
        }

        [Fact]
        public void SymbolCollectionsRefuseDuplicateNames()
        {
            Grammar grammar = new Grammar();
            grammar.TerminalSymbols.Add("plus", "+", TerminalSymbolComparison.Literal);
            grammar.NonTerminalSymbols.Add("Expr");

            // The duplicate check goes by name alone; the second "plus" fails even though its
            // pattern differs.
            Assert.Equal("A terminal symbol named 'plus' already exists.", Assert.Throws<Exception>(() => grammar.TerminalSymbols.Add("plus", "-", TerminalSymbolComparison.Literal)).Message);
            // Non-terminal names are compared without regard to case, and the message quotes the
            // name as it was passed.
            Assert.Equal("A non-terminal symbol named 'expr' already exists.", Assert.Throws<Exception>(() => grammar.NonTerminalSymbols.Add("expr")).Message);
            Assert.True(grammar.NonTerminalSymbols.Exists("EXPR"));
            // A symbol whose regular expression fails to compile throws and is not added to the
            // collection.
            Assert.Equal("Regular expression pattern '[' is invalid.", Assert.Throws<Exception>(() => grammar.TerminalSymbols.Add("bad", "[", TerminalSymbolComparison.RegularExpression)).Message);
            Assert.False(grammar.TerminalSymbols.Exists("bad"));
            grammar.TerminalSymbols.Remove("plus");
            Assert.False(grammar.TerminalSymbols.Exists("plus"));
            // Once "plus" is removed, its name is free to use again.
            grammar.TerminalSymbols.Add("plus", "-", TerminalSymbolComparison.Literal);
            grammar.NonTerminalSymbols.Clear();
            Assert.Equal(0, grammar.NonTerminalSymbols.Count);
        }

        [Fact]
        public void ParseChecksTheRuleTree()
        {
            Assert.Equal("The grammar has no start symbol.", Assert.Throws<Exception>(() => new Grammar().Parse("a")).Message);

            Grammar referenced = new Grammar();
            ConcatenationRule start = TreeHelper.StartConcatenation(referenced);
            TreeHelper.AddLiterals(start, referenced, "a");
            // Here "t" refers back to the start symbol "s", which Parse refuses.
            referenced.NonTerminalSymbols.Add("t").Rules.AddNonTerminalRule(referenced.StartSymbol);
            Assert.Equal("The start symbol 's' is referenced by another non-terminal symbol.", Assert.Throws<Exception>(() => referenced.Parse("a")).Message);

            Grammar empty = new Grammar();
            empty.StartSymbol = empty.NonTerminalSymbols.Add("s");
            // An optional rule with nothing inside has no terminal rule to begin with.
            empty.StartSymbol.Rules.AddOptionalRule();
            Assert.Equal("The rule 'Optional' does not begin with a terminal rule.", Assert.Throws<MissingTerminalRuleException>(() => empty.Parse("a")).Message);
            // The check throws again on a second parse, not only on the first one.
            Assert.Throws<MissingTerminalRuleException>(() => empty.Parse("a"));

            Grammar negationFirst = new Grammar();
            ConcatenationRule sequence = TreeHelper.StartConcatenation(negationFirst);
            // The negation comes first in the start concatenation, before the literal "a".
            TreeHelper.AddLiterals(sequence.Rules.AddNegationRule(), negationFirst, "b");
            TreeHelper.AddLiterals(sequence, negationFirst, "a");
            Assert.Equal("A negation rule cannot be the first rule of a ConcatenationRule.", Assert.Throws<NegationRuleIsFirstDescendantException>(() => negationFirst.Parse("a")).Message);

            Grammar conjunction = new Grammar();
            // The conjunction holds a concatenation, a kind of descendant Parse does not allow.
            ConjunctionRule both = TreeHelper.StartConcatenation(conjunction).Rules.AddConjunctionRule();
            TreeHelper.AddLiterals(both.Rules.AddConcatenationRule(), conjunction, "a", "b");
            Assert.Equal("A ConcatenationRule cannot be a descendant of a conjunction rule.", Assert.Throws<InvalidDescendantOfConjunctionRuleException>(() => conjunction.Parse("a b")).Message);

            // A failed import leaves the grammar as it was, so the importer's own grammar is parsed.
            GrammarImporter circular = new GrammarImporter();
            // x reaches y and y reaches x again before any terminal is read, which is the cycle
            // the message names.
            circular.Load("?START? s = \"a\" , x ;\nx = y , \"b\" | \"c\" ;\ny = x , \"d\" ;");
            Assert.Equal("The non-terminal symbol 'x' refers back to itself through 'y' with no terminal symbol before the reference.", Assert.Throws<InvalidCircularReferenceException>(() => circular.Grammar.Parse("a c")).Message);
        }
    }
}
