/*
 * Represents a property declaration statement whose Key is a GUID string generated per instance,
 * so the keys of two property statements differ.
 */
using System;

namespace Infragistics.SyntaxParsing.Importing
{
    /// <summary>
    /// Represents an EBNF Property declaration statement.
    /// </summary>
    public class GrammarPropertyStatement : GrammarStatement
    {
        System.Guid id = System.Guid.NewGuid();
        internal GrammarPropertyStatement(GrammarImporter importer, string text, int charPos)
            : base(importer, text, charPos)
        {
        }

        internal override string Key
        {
            // Not applicable...
            get { return this.id.ToString(); }
        }
    }
}
