using System.Collections.Generic;
using Infragistics.SyntaxParsing;
using Xunit;

// The message customizer is shared by the whole process, so tests that read descriptions must not
// run beside the one that customizes them.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SyntaxParsing.Tests
{
    /// <summary>
    /// Builds small grammars in code and collects the tokens of a parse tree in the order
    /// ParseTree.Recurse visits them.
    /// </summary>
    internal static class TreeHelper
    {
        /// <summary>
        /// Gives the grammar a start symbol "s" whose rule is one concatenation, and returns it.
        /// </summary>
        internal static ConcatenationRule StartConcatenation(Grammar grammar)
        {
            NonTerminalSymbol start = grammar.NonTerminalSymbols.Add("s");
            grammar.StartSymbol = start;
            return start.Rules.AddConcatenationRule();
        }

        /// <summary>
        /// Adds a terminal rule for each value; a literal terminal named by its value is created
        /// when the grammar has none.
        /// </summary>
        internal static void AddLiterals(SyntaxRule rule, Grammar grammar, params string[] values)
        {
            foreach (string value in values)
            {
                TerminalSymbol symbol;
                if (!grammar.TerminalSymbols.Exists(value, out symbol))
                    symbol = grammar.TerminalSymbols.Add(value, value, TerminalSymbolComparison.Literal);

                rule.Rules.AddTerminalRule(symbol);
            }
        }

        internal static List<ParseTreeTokenBase> Tokens(ParseTree tree)
        {
            List<ParseTreeTokenBase> tokens = new List<ParseTreeTokenBase>();
            tree.Recurse(delegate(ParseTree t, ParseNode node)
            {
                if (node.Token != null)
                    tokens.Add(node.Token);
            });
            return tokens;
        }

        internal static List<string> Texts(ParseTree tree)
        {
            return Tokens(tree).ConvertAll(t => t.Text);
        }

        internal static List<ErrorToken> Errors(ParseTree tree)
        {
            return Tokens(tree).FindAll(t => t is ErrorToken).ConvertAll(t => (ErrorToken)t);
        }
    }
}
