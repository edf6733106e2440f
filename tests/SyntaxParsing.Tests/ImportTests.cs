/*
 * Tests for importing grammar definitions written in EBNF. Each test imports a definition and then
 * parses text with the result, checks the Importing and ImportComplete events, loads definitions
 * from files in two encodings, and checks the reason, line and column of each kind of import
 * error. The last tests cover a custom GrammarNotation and the importer's lookups between text
 * positions and symbols. Lines and columns in errors and tokens are 1-based.
 */
using System;
using System.IO;
using System.Text;
using Infragistics.SyntaxParsing;
using Infragistics.SyntaxParsing.Importing;
using Xunit;

namespace SyntaxParsing.Tests
{
    public class ImportTests
    {
        /// <summary>
        /// Commands uses every notation feature the first test parses with: a grammar name, a
        /// regular-expression terminal, the start marker, repetition, optional, grouping,
        /// case-insensitive literals, a repeat count, conjunction and negation. A name must match
        /// word and also "[a-k]+", and must not be "if".
        /// </summary>
        private const string Commands =
            "(* a small command language *)\n" +
            "?GRAMMAR_NAME? = \"Commands\" ;\n" +
            "word ?TERMINAL_SYMBOL? = \"[a-z]+\" ?REGEX? ;\n" +
            "?START? script = { command } ;\n" +
            "command = ( assign | shout ) , \";\" ;\n" +
            "assign = ?IGNORE_CASE? \"let\" , name , [ \"=\" , word ] ;\n" +
            "shout = 2 * \"!\" ;\n" +
            "name = word & ?REGEX? \"[a-k]+\" - \"if\" ;\n";

        /// <summary>
        /// Positions in Small that later tests use: 's' is at index 8, the reference 't' is at
        /// index 18, the second line begins with the declaration of t at index 22, and the literal
        /// "b" starts at index 26.
        /// </summary>
        private const string Small = "?START? s = \"a\" , t ;\nt = \"b\" | num ;\nnum ?TERMINAL_SYMBOL? = \"[0-9]+\" ?REGEX? ;";

        [Fact]
        public void EbnfDefinitionImportsAndParses()
        {
            Grammar grammar = new Grammar();
            ImportResult result = grammar.Import(Commands, GrammarDefinitionFormat.EBNF);

            Assert.True(result.Success);
            Assert.Equal("Commands", grammar.Name);
            Assert.Equal("script", grammar.StartSymbol.Name);
            // ?IGNORE_CASE? lets "LET" match "let", and the tokens keep the text as it was typed.
            ParseTree tree = grammar.Parse("LET abc = xyz; !!;");
            Assert.Empty(TreeHelper.Errors(tree));
            Assert.Equal(new[] { "LET", "abc", "=", "xyz", ";", "!", "!", ";" }, TreeHelper.Texts(tree));
            // "if" passes both word and "[a-k]+", so only the negation rejects it.
            Assert.Equal(ParseErrorReason.Negation, TreeHelper.Errors(grammar.Parse("let if;"))[0].Reason);
            // "xyz" starts at index 4, so the error is reported at column 5; 'x' falls outside
            // "[a-k]+".
            Assert.Equal("Found invalid text at line 1 column 5, expected text matching '[a-k]+'", TreeHelper.Errors(grammar.Parse("let xyz;"))[0].Description);
            // "2 * "!"" needs a second '!' at index 1 (column 2), where the input has ';'.
            Assert.Equal("Found invalid text at line 1 column 2, expected '!'", TreeHelper.Errors(grammar.Parse("!;"))[0].Description);
            Assert.Equal("The grammar definition format 'Unrecognized' is not supported.", Assert.Throws<Exception>(() => grammar.Import(Commands, GrammarDefinitionFormat.Unrecognized)).Message);
        }

        [Fact]
        public void ImportEventsMayReplaceTheDefinitionAndReportTheGrammar()
        {
            Grammar grammar = new Grammar();
            Grammar completed = null;
            // The Importing handler swaps in its own definition, so Small never reaches the
            // importer and the start symbol is z.
            grammar.Importing += delegate(object sender, GrammarImportingEventArgs e) { e.GrammarDefinition = "?START? z = \"q\" ;"; };
            grammar.ImportComplete += delegate(object sender, GrammarImportCompleteEventArgs e) { completed = e.Grammar; };

            Assert.True(grammar.Import(Small, GrammarDefinitionFormat.EBNF).Success);
            Assert.Equal("z", grammar.StartSymbol.Name);
            Assert.Equal("z", completed.StartSymbol.Name);
        }

        [Fact]
        public void GrammarImportsFromFiles()
        {
            string utf16 = Path.GetTempFileName();
            string utf8 = Path.GetTempFileName();
            try
            {
                File.WriteAllText(utf16, Small, Encoding.Unicode);
                // With no encoding given, this file is written as UTF-8, which gives the UTF-16
                // file above something to differ from.
                File.WriteAllText(utf8, Small);
                Grammar grammar = new Grammar();

                Assert.True(grammar.ImportFromFile(utf16, GrammarDefinitionFormat.EBNF).Success);
                Assert.Empty(TreeHelper.Errors(grammar.Parse("a 12")));
                Assert.True(new Grammar().ImportFromFile(utf16, new GrammarImporter()).Success);
                Assert.True(new Grammar().Import(utf16, new GrammarImporter()).Success);
                Assert.True(new GrammarImporter().LoadFromFile(utf16).Success);
                Assert.True(new GrammarImporter().LoadFromFile(utf8, Encoding.UTF8).Success);
                Assert.True(new Grammar().ImportFromFile(utf8, GrammarDefinitionFormat.EBNF).Success);
                Assert.True(new Grammar().ImportFromFile(utf8, new GrammarImporter()).Success);
                Assert.True(new Grammar().Import(utf8, new GrammarImporter()).Success);
                // A missing file throws FileNotFoundException; it is not reported as a failed
                // ImportResult.
                Assert.Throws<FileNotFoundException>(() => grammar.ImportFromFile(utf16 + ".missing", GrammarDefinitionFormat.EBNF));
                Assert.Throws<FileNotFoundException>(() => new GrammarImporter().LoadFromFile(utf16 + ".missing"));
            }
            finally
            {
                File.Delete(utf16);
                File.Delete(utf8);
            }
        }

        /// <summary>
        /// Each row's definition has one fault, and only the first error is checked. For example,
        /// in the first row the undeclared "t" sits at index 18, which is column 19. In the second
        /// row the 21-character definition ends without ';', so the error is at column 22, just
        /// past the end.
        /// </summary>
        [Theory]
        [InlineData("?START? s = \"a\" , t ;", ImportErrorReason.UndeclaredReference, 1, 19)]
        [InlineData("?START? s = \"a\" , \"b\"", ImportErrorReason.MissingEndOfStatement, 1, 22)]
        [InlineData("?START? s = \"a\" ;\ns = \"b\" ;", ImportErrorReason.DuplicateIdentifier, 2, 1)]
        [InlineData("?START? s = \"a\" , t ;\nt = \"b\" , s ;", ImportErrorReason.StartSymbolIsReferenced, 1, 9)]
        [InlineData("?START? s = \"a\" , x ;\nx = y , \"b\" | \"c\" ;\ny = x , \"d\" ;", ImportErrorReason.CircularNonTerminalReference, 2, 1)]
        [InlineData("x = y , \"b\" | \"c\" ;\ny = x , q ;\n?START? s = \"a\" , x ;", ImportErrorReason.CircularNonTerminalReference, 1, 1)]
        [InlineData("?START? s = \"a\" ;\n?START? t = \"b\" ;", ImportErrorReason.DuplicateStartSymbol, 2, 9)]
        [InlineData("s \"a\" ;", ImportErrorReason.MissingAssignmentSymbol, 1, 7)]
        [InlineData("?START? s = \"a\" , ;", ImportErrorReason.MissingOperand, 1, 17)]
        [InlineData("?START? s = \"a\" \"b\" ;", ImportErrorReason.MissingOperator, 1, 17)]
        [InlineData("?START? s = \"a\" , ( \"b\" ;", ImportErrorReason.GroupingSymbolMismatch, 1, 18)]
        [InlineData("x ?TERMINAL_SYMBOL? = \"[\" ?REGEX? ;\n?START? s = x ;", ImportErrorReason.InvalidRegularExpression, 1, 23)]
        [InlineData("x ?TERMINAL_SYMBOL? = \"a\" ;\nx = \"b\" ;\n?START? s = ( x ) ;", ImportErrorReason.DuplicateIdentifier, 2, 1)]
        [InlineData("?START? s = , \"a\" | \"b\" ;", ImportErrorReason.MissingOperand, 1, 13)]
        [InlineData("?START? s = \"a\" , t ;\nt = - \"b\" ;", ImportErrorReason.NegationRuleIsFirstDescendant, 2, 1)]
        [InlineData("?START? s = ( \"a\" , \"b\" ) & \"c\" ;", ImportErrorReason.InvalidConjunctionRuleDescendant, 1, 9)]
        public void ImportErrorsGiveReasonAndPosition(string definition, ImportErrorReason reason, int line, int column)
        {
            Grammar grammar = new Grammar();
            ImportResult result = grammar.Import(definition, GrammarDefinitionFormat.EBNF);

            Assert.False(result.Success);
            // A failed import adds no non-terminal symbols to the new grammar.
            Assert.Equal(0, grammar.NonTerminalSymbols.Count);
            ImportError first = result.Errors[0];
            Assert.Equal(reason, first.Reason);
            Assert.Equal(line, first.LineNumber);
            Assert.Equal(column, first.Column);
            Assert.Equal(string.Format("{0} at line {1} column {2}", reason, line, column), first.Description);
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
            // A negation inside a grouping block still applies: "b" is accepted and "c" is
            // rejected.
            Assert.True(grammar.Import("?START? s = \"a\" , ( \"b\" - \"c\" ) ;", GrammarDefinitionFormat.EBNF).Success);

            Assert.Empty(TreeHelper.Errors(grammar.Parse("a b")));
            Assert.NotEmpty(TreeHelper.Errors(grammar.Parse("a c")));

            // The same grammar imports a second definition; the test then parses with the new
            // start symbol s.
            Assert.True(grammar.Import("w ?TERMINAL_SYMBOL? = \"[a-z]+\" ?REGEX? ;\n?START? s = \"c\" , w - \"if\" , \";\" ;", GrammarDefinitionFormat.EBNF).Success);
            Assert.Equal(ParseErrorReason.Negation, Assert.Single(TreeHelper.Errors(grammar.Parse("c if;"))).Reason);
        }

        [Fact]
        public void CustomNotationImportsItsOwnSyntax()
        {
            // SlashNotation changes only the symbols it overrides, so the definition still uses
            // the default ',' for concatenation.
            GrammarImporter importer = new GrammarImporter(new SlashNotation());
            Assert.True(importer.Load("?START? s ::= \"a\" , << \"b\" / \"c\" >> .").Success);
            Assert.Empty(TreeHelper.Errors(importer.Grammar.Parse("a c")));

            // The GrammarImporter constructor rejects a notation in which two operators share a
            // symbol. Here concatenation takes '|', which alternation uses by default.
            Exception refused = Assert.Throws<Exception>(() => new GrammarImporter(new ClashingNotation()));
            Assert.Equal("The notation property 'ConcatenationOperatorSymbol' has the value '|', which 'AlternationOperatorSymbol' already uses.", refused.Message);
        }

        [Fact]
        public void ImporterAnswersEditorQueries()
        {
            GrammarImporter importer = new GrammarImporter();
            importer.Load(Small);
            NonTerminalSymbol t = importer.Grammar.NonTerminalSymbols["t"];

            Symbol symbol;
            Assert.IsType<NonTerminalSymbolDeclaration>(importer.FindToken(8, out symbol));
            Assert.Equal("s", symbol.Name);
            // Index 26 is the literal "b" inside t's rule, so the symbol returned is t, the symbol
            // whose rule contains it, not a terminal.
            Assert.Equal("TerminalSymbol ('b')", importer.FindToken(26, out symbol).ToString());
            Assert.Same(t, symbol);
            // A position at the end of the text finds no token.
            Assert.Null(importer.FindToken(Small.Length));
            Assert.Equal(22, importer.FindSymbolDeclaration(t).CharacterPosition);
            Assert.IsType<TerminalSymbolDeclaration>(importer.FindSymbolDeclaration(importer.Grammar.TerminalSymbols["num"]));
            // Rules[1] of the start concatenation is the reference to t, whose token begins at
            // index 18.
            SyntaxRuleBase reference = ((ConcatenationRule)importer.Grammar.StartSymbol.Rules[0]).Rules[1];
            Assert.Equal(18, importer.TokenFromRule(reference).CharacterPosition);

            Assert.Equal(2, importer.FindSymbolDeclaration(t).LineNumber);
            ImportError duplicate = importer.Load("?START? s = \"a\" ;\n\n\ns = \"b\" ;").Errors[0];
            Assert.Equal(4, duplicate.LineNumber);
            Assert.Equal(1, duplicate.Column);
        }

        /// <summary>
        /// SlashNotation overrides five symbols and inherits the rest from GrammarNotation.
        /// </summary>
        private class SlashNotation : GrammarNotation
        {
            public override string AssignmentSymbol { get { return "::="; } }

            public override string EndOfStatementSymbol { get { return "."; } }

            public override string AlternationOperatorSymbol { get { return "/"; } }

            public override string GroupingBlockOpeningSymbol { get { return "<<"; } }

            public override string GroupingBlockClosingSymbol { get { return ">>"; } }
        }

        private class ClashingNotation : GrammarNotation
        {
            public override string ConcatenationOperatorSymbol { get { return "|"; } }
        }
    }
}
