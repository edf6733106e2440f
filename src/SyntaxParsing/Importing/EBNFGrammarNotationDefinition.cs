namespace Infragistics.SyntaxParsing.Importing
{
    /// <summary>
    /// Defines the EBNF grammar notation.  This not intended for public use.
    /// </summary>
    public class EBNFGrammarNotationDefinition: GrammarNotation
    {
        //Set instance of the Singleton Pattern
        private static EBNFGrammarNotationDefinition instance = null;

        // Implement Singleton Pattern.
        private EBNFGrammarNotationDefinition()
        {
        }
        
        /// <summary>
        /// Gets an instance of an object of this type.  This class is a singleton type.
        /// </summary>
        public static EBNFGrammarNotationDefinition Instance
        {
            get
            {
                // Created on the first read of Instance; every later read returns this same shared
                // object.
                if (instance == null)
                {
                    // The constructor is private, so this is the only place an instance is made.
                    instance = new EBNFGrammarNotationDefinition();
                }
                return instance;
            }
        }

	}
}
