/*
 * Reports the outcome of an import from the list of errors it is given. Success is true when that
 * list is null or empty. Errors creates the list if needed, sorts it by character position and
 * returns a read-only view. ToString reports the count.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Infragistics.SyntaxParsing.Importing
{
    /// <summary>
    /// Returns information regarding the success of the 'Import' method for the <see cref="GrammarImporter"/> class, such as listing of any errors encountered while importing the grammar.
    /// </summary>
    public class ImportResult
    {
        #region Private Members
        /// <summary>
        /// Null stands for no errors; ErrorList replaces it with an empty list on first use.
        /// </summary>
        List<ImportError> errors = null;
        #endregion //Private Members

        #region Constructor
        internal ImportResult(List<ImportError> errors)
        {
            this.errors = errors;
        }
        #endregion //Constructor

        #region Public Properties

        public bool Success { get { return errors == null || errors.Count == 0 ? true : false; } }

        #region ErrorListSortComparer
        /// <summary>
        /// Orders errors by ascending CharacterPosition; errors at the same position compare equal,
        /// and List.Sort keeps no fixed order between them.
        /// </summary>
        class _ErrorListSortComparer : IComparer<ImportError>
        {
            #region IComparer<ImportError>
            int IComparer<ImportError>.Compare(ImportError x, ImportError y)
            {
                if (x == null || y == null) return 0; // Can't happen...
                return x.CharacterPosition.CompareTo(y.CharacterPosition);
            }
            #endregion //IComparer<ImportError>
        } 
        #endregion //ErrorListSortComparer

        #region SortComparer
        _ErrorListSortComparer sortComparer;
        private _ErrorListSortComparer SortComparer
        {
            get
            {
                if (this.sortComparer == null)
                    this.sortComparer = new _ErrorListSortComparer();
                return this.sortComparer;
            }
        } 
        #endregion //SortComparer

        #region Errors

        public ReadOnlyCollection<ImportError> Errors
        {
            get
            {
                List<ImportError> list = this.ErrorList;
                // Sorting happens in place on the stored list, which is the same list object
                // passed to the constructor.
                list.Sort(this.SortComparer);
                return list.AsReadOnly();
            }
        }

        private List<ImportError> ErrorList
        {
            get
            {
                if (this.errors == null)
                    this.errors = new List<ImportError>();

                return this.errors;
            }
        } 
        #endregion //Errors

        #endregion //Public Properties

        #region ToString
        public override string ToString()
        {
            // When Success is true, 0 is reported without touching the list.
            int count = this.Success ? 0 : this.ErrorList.Count;
            return string.Format("{0} error(s).", count);
        } 
        #endregion //ToString
    }
}
