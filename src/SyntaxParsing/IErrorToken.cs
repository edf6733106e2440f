/*
 * Describes an error found in parsed text through its character position, line, column, offending
 * text and description.
 */
using System.ComponentModel;

namespace Infragistics.SyntaxParsing
{
    #region IErrorToken Interface

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [Browsable(false)]
    public interface IErrorToken
    {
        int CharacterPosition { get; }

        string Text { get; }

        string Description { get; }

        int LineNumber { get; }

        int Column { get; }
    }
    #endregion //IErrorToken Interface
}
