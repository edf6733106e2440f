using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Infragistics.SyntaxParsing;
using Infragistics.SyntaxParsing.Importing;

namespace ParseExample
{
    /// <summary>
    /// Imports an EBNF grammar from a file and prints the parse tree of each text given after it.
    /// Usage: ParseExample grammar.ebnf text [text ...]
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: ParseExample <grammar.ebnf> <text> [<text> ...]");
                return 2;
            }

            Grammar grammar = new Grammar();
            ImportResult result = grammar.Import(File.ReadAllText(args[0], Encoding.UTF8), GrammarDefinitionFormat.EBNF);
            if (!result.Success)
            {
                foreach (ImportError error in result.Errors)
                    Console.WriteLine("import error: " + error.Description);

                return 1;
            }

            for (int i = 1; i < args.Length; i++)
            {
                Console.WriteLine("input: " + args[i]);
                PrintTree(grammar.Parse(args[i]));
            }

            return 0;
        }

        private static void PrintTree(ParseTree tree)
        {
            // Recurse visits each parent before its children, so a child's depth is known when it is reached.
            Dictionary<ParseNode, int> depths = new Dictionary<ParseNode, int>();
            List<ErrorToken> errors = new List<ErrorToken>();
            tree.Recurse(delegate(ParseTree t, ParseNode node)
            {
                int depth;
                depths.TryGetValue(node, out depth);
                foreach (ParseNode child in node.Nodes)
                    depths[child] = depth + 1;

                string text = node.Token == null ? node.Rule.ToString() : string.Format("'{0}' at {1}", node.Token.Text, node.Token.CharacterPosition);
                Console.WriteLine(new string(' ', 2 * depth) + text);

                if (node.Token is ErrorToken)
                    errors.Add((ErrorToken)node.Token);
            });

            foreach (ErrorToken error in errors)
                Console.WriteLine("error: " + error.Description);
        }
    }
}
