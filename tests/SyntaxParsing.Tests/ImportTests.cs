using System.Collections.Generic;
using Infragistics.SyntaxParsing;
using Infragistics.SyntaxParsing.Importing;
using Xunit;

namespace SyntaxParsing.Tests
{
    public class ImportTests
    {
        private const string Assignments =
            "(* assignments *)\n" +
            "number ?TERMINAL_SYMBOL? = \"[0-9]+\" ?REGEX? ;\n" +
            "?START? program = { assignment } ;\n" +
            "assignment = name , \"=\" , number , \";\" ;\n" +
            "name = ?REGEX? \"[a-z]+\" ;\n";

        [Fact]
        public void EbnfDefinitionImportsAndParses()
        {
            Grammar grammar = new Grammar();
            ImportResult result = grammar.Import(Assignments, GrammarDefinitionFormat.EBNF);

            Assert.True(result.Success);
            Assert.Equal("program", grammar.StartSymbol.Name);
            List<ParseTreeTokenBase> tokens = TreeHelper.Tokens(grammar.Parse("x = 1; yz = 23;"));
            Assert.Equal(new[] { "x", "=", "1", ";", "yz", "=", "23", ";" }, tokens.ConvertAll(t => t.Text));
            Assert.Equal(11, TreeHelper.Errors(grammar.Parse("x = 1; y = z;"))[0].CharacterPosition);
        }

        [Fact]
        public void EmptyDefinitionErrorDescribesItself()
        {
            ImportResult result = new Grammar().Import("", GrammarDefinitionFormat.EBNF);

            Assert.False(result.Success);
            ImportError error = Assert.Single(result.Errors);
            Assert.Equal(ImportErrorReason.EmptyGrammarDefinition, error.Reason);
            Assert.Equal("EmptyGrammarDefinition at line 1 column 1", error.Description);
        }

        [Fact]
        public void PlainGroupKeepsItsNegation()
        {
            Grammar grammar = new Grammar();
            Assert.True(grammar.Import("?START? s = \"a\" , ( \"b\" - \"c\" ) ;", GrammarDefinitionFormat.EBNF).Success);

            Assert.Empty(TreeHelper.Errors(grammar.Parse("a b")));
            Assert.NotEmpty(TreeHelper.Errors(grammar.Parse("a c")));
        }
    }
}
