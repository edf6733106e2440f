/*
 * Keeps a table of replacement texts keyed by resource name; SR checks it before the embedded
 * resources, so a value set here overrides the stored string.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace Infragistics.SyntaxParsing
{
    #region GrammarResourceCustomizer Class

    [ComVisible(false)]
    public sealed class GrammarResourceCustomizer
    {
        #region Fields
        private Hashtable customizedStrings;
        #endregion //Fields

        #region Constructor
        public GrammarResourceCustomizer()
        {
        }
        #endregion //Constructor

        #region CustomizedStrings
        /// <summary>
        /// Created on first access, so a customizer with nothing set holds no table.
        /// </summary>
        private Hashtable CustomizedStrings
        {
            get
            {
                if (this.customizedStrings == null)
                    this.customizedStrings = new Hashtable();

                return this.customizedStrings;
            }
        }
        #endregion //CustomizedStrings

        #region Methods

        public string GetCustomizedString(string name)
        {
            // A missing name, or a stored value that is not a string, gives null, and SR then
            // falls back to the resource.
            if (this.CustomizedStrings.Contains(name))
                return this.CustomizedStrings[name] as string;

            return null;
        }

        public void ResetAllCustomizedStrings()
        {
            // Uses the field, not the property, so a reset never creates an empty table.
            if (this.customizedStrings != null)
                this.customizedStrings.Clear();
        }

        public void ResetCustomizedString(string name)
        {
            this.SetCustomizedString(name, null);
        }

        public void SetCustomizedString(string name, string customizedText)
        {
            // Removing first lets Add succeed for an existing name, since Hashtable.Add throws on
            // a duplicate key; null text therefore only removes the entry.
            if (this.CustomizedStrings.Contains(name))
                this.CustomizedStrings.Remove(name);

            if (customizedText != null)
                this.CustomizedStrings.Add(name, customizedText);
        }

        #endregion //Methods
    }
    #endregion //GrammarResourceCustomizer Class
}
