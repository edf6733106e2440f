/*
 * Declares the callback signatures for grammar import completion, import progress, and handling a
 * node of a ParseTree.
 */
namespace Infragistics.SyntaxParsing
{
    public delegate void GrammarImportCompleteHandler(object sender, GrammarImportCompleteEventArgs e);

    public delegate void ImportingHandler(object sender, GrammarImportingEventArgs e);

    public delegate void ParseNodeHandler(ParseTree tree, ParseNode node);
}
