/*
 * Holds one non-terminal declaration and turns its right-hand side into a tree of operation
 * groups. ScanHelper reads the text up to the end-of-statement symbol into a flat token list,
 * logging self-references and unrecognized content. Reduce folds that list into nested
 * OperationGroup tokens one operator type at a time. TransformGroups rewrites groups bottom-up and
 * pairs negation groups with their left neighbours, and Validate walks the list and nested groups
 * logging misplaced operators and operands through the owning importer.
 */
using System;
using System.Collections.Generic;

namespace Infragistics.SyntaxParsing.Importing
{
    /// <summary>
    /// Represents an EBNF Non-terminal Symbol Declaration statement.
    /// </summary>
    public class NonTerminalSymbolDeclarationStatement : GrammarStatement
    {
        #region Private Members
        /// <summary>
        /// Offset of the assignment symbol within Text; it is -1 until SetNonTerminalSymbolName
        /// runs, and Assignment returns an empty string while it stays negative.
        /// </summary>
        private int indexOfAssignment = -1;
        private NonTerminalSymbolDeclaration ntsDeclaration;
        #endregion //Private Members

        #region Constructor
        internal NonTerminalSymbolDeclarationStatement(GrammarImporter importer, string text, int charPos)
            : base(importer, text, charPos)
        {
        } 
        #endregion //Constructor

        #region Internal Properties

        /// <summary>
        /// Absolute position in the grammar input; for example, a statement starting at 120 with
        /// the assignment at offset 5 gives 125.
        /// </summary>
        internal int CharPosOfAssignment { get { return this.CharacterPosition + indexOfAssignment; } }

        /// <summary>
        /// Text from the assignment symbol to the end, symbol included: for "expr = a | b;" with
        /// offset 5 this is "= a | b;".
        /// </summary>
        internal string Assignment { get { return (indexOfAssignment >= 0) ? this.Text.Substring(indexOfAssignment) : String.Empty; } }

        #endregion //Internal Properties

        #region Public Properties

        public NonTerminalSymbolDeclaration NonTerminalSymbolDeclaration { get { return ntsDeclaration; } }

        /// <summary>
        /// Returns the <see cref="NonTerminalSymbol"/> that is defined by this declaration statement.
        /// </summary>
        public NonTerminalSymbol NonTerminalSymbol { get { return this.Importer.Grammar.NonTerminalSymbols[this.key]; } }

        /// <summary>
        /// Key comes from the declaration's symbol name, while the NonTerminalSymbol property looks
        /// up the grammar by the key field; SetNonTerminalSymbolName sets both sources together.
        /// Key is empty until a declaration is set.
        /// </summary>
        internal override string Key { get { return ntsDeclaration != null ? ntsDeclaration.NonTerminalSymbol.Name : String.Empty; } }
        #endregion //Public Properties

        /// <summary>
        /// Exposes the declaration through the base-class property so code holding a
        /// GrammarStatement can reach it.
        /// </summary>
        internal override SymbolToken DeclarationToken { get { return this.NonTerminalSymbolDeclaration; } }

        #region SetNonTerminalSymbolName
        /// <summary>
        /// Stores the name, declaration and assignment offset in one step, so Key,
        /// NonTerminalSymbol and Assignment become usable together.
        /// </summary>
        internal void SetNonTerminalSymbolName(string name, NonTerminalSymbolDeclaration ntsDeclaration, int indexOfAssignment)
        {
            this.key = name;
            this.ntsDeclaration = ntsDeclaration;
            this.indexOfAssignment = indexOfAssignment;
        } 
        #endregion //SetNonTerminalSymbolName

        #region TokenizeGroups
        internal void TokenizeGroups()
        {
            this.TokenizeGroups(_tokens);
        }

        /// <summary>
        /// Visits only the tokens of the given list, not nested ones; each OperationGroup rescans
        /// itself from its own character position with processGroups set to true.
        /// </summary>
        private void TokenizeGroups(List<StatementToken> tokens)
        {
            OperationGroup group;
            foreach (StatementToken token in tokens)
            {
                group = token as OperationGroup;
                if (group != null)
                {
                    group.Scan(this.Importer, this, group.CharacterPosition, true);
                }
            }
        } 
        #endregion //TokenizeGroups

        #region Validate
        internal void Validate()
        {
            NonTerminalSymbolDeclarationStatement.Validate(this, this.Importer, TokenList);
        }

        /// <summary>
        /// Checks each token against its neighbours in this list, then recurses into any group that
        /// has tokens and whose ShouldValidate is true, so nested tokens are judged against their
        /// own neighbours. An empty list logs nothing.
        /// </summary>
        internal static void Validate(NonTerminalSymbolDeclarationStatement statement, GrammarImporter importer, List<StatementToken> operators)
        {
            int count = operators.Count;
            StatementToken token, prev, next;
            for (int i = 0, lastIndex = count - 1; i <= lastIndex; i++)
            {
                // prev and next are null at the ends of the list, which is what the
                // missing-operand checks look for.
                prev = i > 0 ? operators[i - 1] : null;
                next = (i < lastIndex) ? operators[i + 1] : null;
                token = operators[i];

                NonTerminalSymbolDeclarationStatement.Validate(statement, importer, count, token, prev, next);
                OperationGroup group = token as OperationGroup;
                if (group != null && group.HasTokens && group.ShouldValidate)
                    Validate(statement, importer, group.GetTokenList());
            }
        }

        /// <summary>
        /// Applies the checks in order and may log more than one error for the same token. A unary
        /// token followed by anything returns at once; with nothing after it, it logs
        /// MissingOperand and goes on to the later checks.
        /// </summary>
        private static void Validate(NonTerminalSymbolDeclarationStatement statement, GrammarImporter importer, int count, StatementToken token, StatementToken prev, StatementToken next)
        {
            int arity = StatementToken.GetArity(token);
            if (arity == (int)StatementTokenArity.Unary)
            {
                if (next == null)
                    importer.LogError(token.CharacterPosition, ImportErrorReason.MissingOperand, token.Text);
                else
                    return;
            }

            // An operator token that begins or ends the list lacks an operand on one side and logs
            // MissingOperand.
            if (StatementToken.IsOperator(token))
            {
                if ((prev == null) ||
                    (next == null))
                    importer.LogError(token.CharacterPosition, ImportErrorReason.MissingOperand, token.Text);
            }

            // Two operands in a row log MissingOperator at the second one.
            if (StatementToken.IsOperand(prev) &&
                StatementToken.IsOperand(token))
                importer.LogError(token.CharacterPosition, ImportErrorReason.MissingOperator, token.Text);

            // Two operators in a row log MissingOperand at the second one.
            if (StatementToken.IsOperator(prev) &&
                StatementToken.IsOperator(token))
                importer.LogError(token.CharacterPosition, ImportErrorReason.MissingOperand, token.Text);

            SymbolToken symbolToken = token as SymbolToken;
            if (symbolToken != null)
            {
                NonTerminalSymbol nts = symbolToken.Symbol as NonTerminalSymbol;
                // A reference to the statement's own symbol is logged as circular. The match uses
                // invariant culture and ignores case, so "Expr" inside the declaration of "expr"
                // is caught, unlike the exact comparison in ScanHelper.
                if (nts != null && nts.Name.Equals(statement.Key, StringComparison.InvariantCultureIgnoreCase))
                    importer.LogError(symbolToken.CharacterPosition, ImportErrorReason.CircularNonTerminalReference, token.Text);
            }
        } 
        #endregion //Validate

        #region ScanHelper (initial)
        /// <summary>
        /// Consumes input, whose first character lies at initialCharPos, until it is empty or
        /// starts with eos, appending tokens to operatorList. StatementToken.Scan advances input
        /// and overallCharPos by reference, so error positions stay absolute. Scanning stops at the
        /// first content that neither scans nor is whitespace.
        /// </summary>
        internal static void ScanHelper(NonTerminalSymbolDeclarationStatement statement, int initialCharPos, string input, GrammarImporter importer, string eos, bool processGroups, ref List<StatementToken> operatorList)
        {
            string name = statement.Key;
            int overallCharPos = initialCharPos;

            while (input.Length > 0)
            {
                // The end-of-statement symbol itself is never tokenized; anything after it is left
                // unread.
                if (input.StartsWith(eos)) return;

                StatementToken token = null;
                // A successful scan can still yield no token, in which case nothing is added.
                if (StatementToken.Scan(importer, statement, processGroups, ref input, ref overallCharPos, out token))
                {
                    if (token != null)
                    {
                        bool add = true;
                        // Groups are transformed as soon as they are scanned, before being added.
                        if (token.TokenType == StatementTokenType.Group)
                            token = OperationGroup.Transform(token as OperationGroup);
                        else
                            if (token.TokenType == StatementTokenType.NonTerminalSymbol &&
                                name.Equals(token.Text))
                            {
                                // A token naming this statement's own symbol, matched exactly, is
                                // logged as circular and left out of the list, so later steps
                                // never see it.
                                add = false;
                                importer.LogError(token.CharacterPosition, ImportErrorReason.CircularNonTerminalReference, token.Text);
                            }

                        if (add) operatorList.Add(token);
                    }
                }
                else
                {
                    // Could be whitespace...
                    overallCharPos += importer.HandleWhitespace(ref input);

                    // No more content, get out of the loop...
                    if (input.StartsWith(eos)) break;

                    // A closing group, optional or repetition symbol here had no opening symbol to
                    // match, so only that symbol is reported, as GroupingSymbolMismatch.
                    int closingSymbolLen = LengthOfGroupClosingSymbol(importer, input);
                    if (closingSymbolLen > 0)
                    {
                        importer.LogError(overallCharPos, ImportErrorReason.GroupingSymbolMismatch, input.Substring(0, closingSymbolLen));
                        return;
                    }

                    // Otherwise the whole remaining input is reported as unrecognized and scanning
                    // ends, giving at most one such error per call.
                    importer.LogError(overallCharPos, ImportErrorReason.UnrecognizedContent, input);
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the length of the closing symbol that input starts with, checking grouping,
        /// optional and repetition closers in that order. It returns 0 when none matches or no
        /// importer or notation is available; with the default notation, input ")a" gives 1.
        /// </summary>
        private static int LengthOfGroupClosingSymbol(GrammarImporter importer, string input)
        {
            GrammarNotation notation = importer != null ? importer.Notation : null;
            if (notation == null)
                return 0;

            if (input.StartsWith(notation.GroupingBlockClosingSymbol))
                return notation.GroupingBlockClosingSymbol.Length;
            else if (input.StartsWith(notation.OptionalBlockClosingSymbol))
                return notation.OptionalBlockClosingSymbol.Length;
            else if (input.StartsWith(notation.RepetitionBlockClosingSymbol))
                return notation.RepetitionBlockClosingSymbol.Length;

            return 0;
        } 
        #endregion //ScanHelper (initial)

        #region Reduce
        /// <summary>
        /// The static overload clears and refills this same list object, so _tokens holds the
        /// reduced tokens afterwards.
        /// </summary>
        internal void Reduce()
        {
            List<StatementToken> tokenList = _tokens;
            NonTerminalSymbolDeclarationStatement.Reduce(this, ref tokenList);
        }

        /// <summary>
        /// Works on a copy, folding one operator type at a time from SyntacticFactor to
        /// AlternationOperator, so earlier types bind tighter. Tracing a , b | c: the concatenation
        /// pass replaces a , b with a group holding [a, b], giving [G, |, c]; the alternation pass
        /// then makes one group holding [G, c].
        /// </summary>
        internal static void Reduce(NonTerminalSymbolDeclarationStatement statement, ref List<StatementToken> tokenList)
        {
            List<StatementToken> clone = new List<StatementToken>(tokenList.Count);
            clone.AddRange(tokenList);

            List<StatementTokenType> types = new List<StatementTokenType>(new[] { StatementTokenType.SyntacticFactor, StatementTokenType.NegationOperator, StatementTokenType.ConjunctionOperator, StatementTokenType.ConcatenationOperator, StatementTokenType.AlternationOperator });
            foreach (StatementTokenType type in types)
                Reduce(statement, ref clone, type);

            // Copies the result back into the caller's list object rather than replacing the
            // reference.
            tokenList.Clear();
            tokenList.AddRange(clone);
            OperationGroup group;
            List<StatementToken> groupTokens;
            // Every group now in the list, including those just created, has its own tokens
            // reduced the same way.
            foreach (StatementToken token in tokenList)
            {
                group = token as OperationGroup;
                if (group != null)
                {
                    groupTokens = group.GetTokenList();
                    Reduce(statement, ref groupTokens);
                }
            }
        }

        /// <summary>
        /// Repeatedly asks GetRange for the first run of this operator type and replaces that run
        /// with one group at the same index. This stops when no run remains or CreateGroup returns
        /// null. A chain such as a , b , c becomes a single group holding [a, b, c], since operator
        /// tokens never enter the replacement.
        /// </summary>
        private static void Reduce(NonTerminalSymbolDeclarationStatement statement, ref List<StatementToken> operators, StatementTokenType operatorType)
        {
            bool keepGoing = true;
            while (keepGoing == true)
            {
                int start = -1, end = -1;
                List<StatementToken> replacement = null;
                keepGoing = NonTerminalSymbolDeclarationStatement.GetRange(operatorType, operators, out start, out end, out replacement);
                if (keepGoing && start >= 0)
                {
                    // Removes start through end inclusive; for start 0 and end 2 that is three
                    // tokens.
                    operators.RemoveRange(start, (end - start) + 1);

                    object factor = null;
                    if (operatorType == StatementTokenType.SyntacticFactor)
                    {
                        // For a factor, the leading SyntacticFactor token is dropped from the
                        // operands, and its Factor value, if any, is passed to CreateGroup.
                        if (replacement.Count > 0 &&
                            replacement[0].TokenType == StatementTokenType.SyntacticFactor)
                        {
                            SyntacticFactor sf = replacement[0] as SyntacticFactor;
                            if (sf.Factor != null)
                                factor = sf.Factor;
                            replacement.RemoveAt(0);
                        }
                    }
                    else
                        if (operatorType == StatementTokenType.NegationOperator &&
                            replacement.Count > 0 &&
                            replacement[0].TokenType == StatementTokenType.NegationOperator)
                        {
                            // A leading negation operator is dropped likewise, leaving only its
                            // operand.
                            replacement.RemoveAt(0);
                        }


                    // The group receives the operands after creation and takes the place of the
                    // removed run.
                    OperationGroup group = OperationGroup.CreateGroup(replacement, statement, operatorType, factor);
                    if (group != null)
                    {
                        group.GetTokenList().AddRange(replacement);
                        operators.Insert(start, group);
                    }
                    else
                        keepGoing = false;
                }
            }
        }
        #endregion //Reduce

        #region TransformGroups
        /// <summary>
        /// Starts with no parent, so the negation rules can apply to the top-level list.
        /// </summary>
        internal void TransformGroups(ref List<StatementToken> tokenList)
        {
            OperationGroup parentGroup = null;
            this.TransformGroups(parentGroup, ref tokenList);
        }
        /// <summary>
        /// Walks the list, transforming each group after its contents have been transformed. If any
        /// token originally in the list was a NegationGroup and the list does not belong to a
        /// ConjunctionGroup, ParentNegationRules then pairs negation groups with their left
        /// neighbours.
        /// </summary>
        internal void TransformGroups(OperationGroup parent, ref List<StatementToken> tokenList)
        {
            bool hasNegationGroup = false;
            for (int i = 0; i < tokenList.Count; i++)
            {
                StatementToken token = tokenList[i];
                OperationGroup group = token as OperationGroup;

                // Any negation group in the list makes the negation rules apply after the loop.
                hasNegationGroup |= token is NegationGroup;

                if (group != null)
                {
                    // Recurse first, so the group's contents are final when it is transformed...
                    if (group.HasTokens)
                    {
                        List<StatementToken> groupTokens = group.GetTokenList();
                        // The group is passed as parent, so its own list sees whether it sits
                        // inside a ConjunctionGroup.
                        this.TransformGroups(group, ref groupTokens);
                    }

                    // Perform transform...
                    if (group.CanTransform)
                        tokenList[i] = OperationGroup.Transform(group);
                }
            }

            // Apply parent negation rules last...
            if (hasNegationGroup)
            {
                // A list directly inside a ConjunctionGroup is left as it is.
                ConjunctionGroup conjParent = parent as ConjunctionGroup;
                if (conjParent == null)
                    this.ParentNegationRules(ref tokenList);
            }
        }
        #endregion //TransformGroups

        #region ParentNegationRules
        /// <summary>
        /// Finds the first NegationGroup that has a left neighbour, replaces the pair with a
        /// ConjunctionGroup holding [left, negation] at the neighbour's position, then starts over.
        /// For example, [a, N1, N2] becomes [C(a, N1), N2] and then [C(C(a, N1), N2)]. A
        /// NegationGroup at index 0 stays as it is, and each pass shortens the list by one, so the
        /// recursion ends.
        /// </summary>
        private void ParentNegationRules(ref List<StatementToken> tokenList)
        {
            bool removedToken = false;
            for (int i = 0; i < tokenList.Count; i++)
            {
                // Get 'prevToken'...
                int prevIndex = (i - 1);
                StatementToken prevToken = i > 0 ? tokenList[prevIndex] : null;

                // Get 'negGroup at index 'i'...
                NegationGroup negGroup = tokenList[i] as NegationGroup;
                if (negGroup != null &&
                   prevToken != null)
                {
                    // Remove both tokens...
                    tokenList.RemoveRange(prevIndex, 2);

                    // Create a new conjunction group to replace the two removed tokens...
                    ConjunctionGroup conj = new ConjunctionGroup(this, null, prevToken.CharacterPosition);
                    conj.GetTokenList().Add(prevToken);
                    conj.GetTokenList().Add(negGroup);

                    // Insert the new token...
                    if (prevIndex >= tokenList.Count)
                        tokenList.Add(conj);
                    else
                        tokenList.Insert(prevIndex, conj);

                    removedToken = true;
                    // The list has changed under the loop, so the scan restarts from the beginning
                    // through recursion.
                    break;
                }
            }

            // Recurse...
            if (removedToken) ParentNegationRules(ref tokenList);
        }

        #endregion //ParentNegationRules

        #region GetRange
        /// <summary>
        /// Finds the first run of tokens for operatorType and returns its inclusive bounds and its
        /// operand tokens, returning false when there is none. Both branches set start and end in
        /// finally blocks, and a run that reaches the end of the list ends at the last index.
        /// </summary>
        private static bool GetRange(StatementTokenType operatorType, List<StatementToken> operators, out int start, out int end, out List<StatementToken> replacement)
        {
            replacement = null;
            start = end = -1;

            int? startIndex = null, endIndex = null;
            int lastIndex = operators.Count - 1;
            StatementToken token = null;
            bool rangeClosed = false;
            int arity = StatementToken.GetArity(operatorType);
            // Unary branch: the run is the first token of this type plus the token right after it,
            // so [x, op, a, b] gives start 1, end 2 and replacement [op, a]. An operator in last
            // place gives a one-token run.
            if (arity == (int)StatementTokenArity.Unary)
            {
                try
                {
                    for (int i = 0; i <= lastIndex; i++)
                    {
                        token = operators[i];

                        if (token.TokenType == operatorType)
                        {
                            // Only the first matching token opens the run.
                            if (startIndex == null)
                            {
                                startIndex = i;

                                if (replacement == null) replacement = new List<StatementToken>();
                                replacement.Add(token);
                            }
                        }
                        else
                            if (startIndex != null)
                            {
                                if (replacement == null) replacement = new List<StatementToken>();
                                replacement.Add(token);

                                endIndex = i;
                                rangeClosed = true;
                                break;
                            }
                    }
                }
                finally
                {
                    if (startIndex != null && endIndex == null)
                        endIndex = (operators.Count - 1);

                    start = startIndex != null ? (int)startIndex : -1;
                    end = endIndex != null ? (int)endIndex : -1;
                }
            }
            else
                try
                {
                    // Binary branch: the run starts at the operand left of the first operator of
                    // this type and takes every group or symbol after it, skipping further
                    // operators of the same type, until any other token ends it.
                    for (int i = 0; i <= lastIndex; i++)
                    {
                        token = operators[i];

                        // Operands before the first matching operator are skipped; after it, they
                        // become part of the replacement.
                        if (token is OperationGroup || token is SymbolToken)
                        {
                            if (startIndex != null)
                                replacement.Add(token);
                        }
                        else
                            if (token.TokenType == operatorType)
                            {
                                if (startIndex == null)
                                {
                                    // The run begins one place left of the operator; at index 0
                                    // that is -1, which makes the call return false.
                                    startIndex = i - 1;

                                    if (replacement == null) replacement = new List<StatementToken>();

                                    StatementToken leftOperand = i > 0 ? operators[i - 1] : null;
                                    if (leftOperand != null)
                                        replacement.Add(leftOperand);
                                }
                            }
                            else
                                if (startIndex != null)
                                {
                                    // A token of another type ends the run at the index before
                                    // itself and stays outside the run.
                                    endIndex = i - 1;
                                    rangeClosed = true;
                                    break;
                                }
                    }
                }
                finally
                {
                    // With no closing token, the run extends to the last index.
                    if (startIndex != null && endIndex == null)
                        endIndex = (operators.Count - 1);

                    start = startIndex != null ? (int)startIndex : -1;
                    end = endIndex != null ? (int)endIndex : -1;
                }

            // Returns true whenever a range with a start was found. A binary operator at index 0
            // has no left operand, so its range starts at -1 and is not returned.
            return ((rangeClosed || end >= 0) && start >= 0) ? true : false;
        } 
        #endregion //GetRange
    }//class
}
