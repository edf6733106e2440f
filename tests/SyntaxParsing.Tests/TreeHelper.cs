using System.Collections.Generic;
using Infragistics.SyntaxParsing;

namespace SyntaxParsing.Tests
{
    /// <summary>
    /// Collects the tokens of a parse tree in the order ParseTree.Recurse visits them.
    /// </summary>
    internal static class TreeHelper
    {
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

        internal static List<ErrorToken> Errors(ParseTree tree)
        {
            return Tokens(tree).FindAll(t => t is ErrorToken).ConvertAll(t => (ErrorToken)t);
        }
    }
}
