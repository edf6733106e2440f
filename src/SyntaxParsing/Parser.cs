/*
 * Parses an input string against a grammar by recursive descent and builds a tree of ParseNode
 * objects, with error tokens wherever the input does not match. Parse resets the reused ParseTree
 * and the scanner, then runs Analyze on the start rule. Any leftover input is then handled as
 * whitespace, as priority symbols, or as one catch-all error node, before duplicate errors and
 * empty nodes are pruned. Analyze recurses over each rule type, moving the scanner forward on
 * matches and reverting it to try other paths. A call stack of non-terminals detects left
 * recursion and carries "return to" signals, and a single TokenAnalysisInfo instance is shared by
 * every call.
 */
using System;
using System.Collections.Generic;




namespace Infragistics.SyntaxParsing
{
    internal class Parser
    {
        /// <summary>
        /// Holds the input being parsed; its CharPos is the parse position, which Analyze saves and
        /// later reverts to when it backtracks.
        /// </summary>
        private Scanner scanner;
        private Grammar grammar;
        private TerminalSymbol.MatchComparer terminalSymbolMatchComparer;
        /// <summary>
        /// Whitespace runs skipped during the parse, keyed by starting character position. It stays
        /// null until the first run is recorded, and Parse hands the field to the ParseTree even
        /// when it is null.
        /// </summary>
        private Dictionary<int, WhitespaceToken> whitespace;
        /// <summary>
        /// Grammar.Version seen at the last full parse; together with the scanner's current string
        /// it decides whether Parse may return the existing tree unchanged.
        /// </summary>
        private int grammarVersion;
        /// <summary>
        /// Created on the first non-empty parse and then Reset for each new input, so every call
        /// after the first returns the same instance.
        /// </summary>
        private ParseTree parseTree;

        /// <summary>
        /// Shared by every Analyze and HandlePrioritySymbols call at every depth; each
        /// AnalyzeTokens resets it, so its counts describe only the most recently analyzed node
        /// list.
        /// </summary>
        private TokenAnalysisInfo tokenAnalysisInfo = new TokenAnalysisInfo();

        /// <summary>
        /// Scratch dictionary reused by RemoveDuplicates to spot repeated nodes; only its keys
        /// carry meaning.
        /// </summary>
        private Dictionary<ParseNode, object> duplicateChecker = new Dictionary<ParseNode, object>();

        



        /// <summary>
        /// Initializes a new instance of the Parser class.
        /// </summary>
        internal Parser(Grammar grammar)
        {
            // The grammar is required; the scanner starts without input and receives it in Parse.
            if (grammar == null)
                throw new ArgumentNullException("grammar");

            this.grammar = grammar;
            this.scanner = new Scanner();
        }



        internal TerminalSymbol.MatchComparer TerminalSymbolMatchComparer
        {
            get
            {
                // Built on first access and reused afterwards.
                if (this.terminalSymbolMatchComparer == null)
                    this.terminalSymbolMatchComparer = new TerminalSymbol.MatchComparer();

                return this.terminalSymbolMatchComparer;
            }
        }



        /// <summary>
        /// Returns a typed collection of all white space that was skipped during the parse.
        /// </summary>
        private Dictionary<int, WhitespaceToken> Whitespace
        {
            get
            {
                // Created lazily, so a parse that skips no whitespace leaves the field null.
                if (this.whitespace == null)
                    this.whitespace = new Dictionary<int, WhitespaceToken>();

                return this.whitespace;
            }
        }

        #region Methods

        #region Private Methods

        private void Initialize()
        {
            // Empties the recorded whitespace between parses while keeping the same dictionary
            // instance.
            if (this.whitespace != null)
                this.whitespace.Clear();
        }

        #endregion // Private Methods


        #region Internal Methods

        public ParseTree Parse(string input)
        {
            // Null or empty input short-circuits to the shared empty tree, without touching the
            // cached tree or the scanner.
            if (string.IsNullOrEmpty(input))
                return ParseTree.Empty;

            // The cached tree is returned only when the grammar is unchanged and the scanner
            // already holds the same string; any other case falls through to a full reparse into
            // the same tree object.
            if (this.parseTree == null)
                this.parseTree = new ParseTree(this.grammar, input);
            else if (this.grammar.Version == this.grammarVersion && this.scanner.IsSameString(input))
                return this.parseTree;

            // Remembered before parsing so that the next call can detect an unchanged grammar.
            this.grammarVersion = this.grammar.Version;

            this.parseTree.Reset(input);
            this.Initialize();

            this.scanner.Initialize(input);

            // Analyze allocates this list and fills it with the top-level nodes of the start rule.
            List<ParseNode> nodes = null;

            NonTerminalSymbol returnTo = null;

            NonTerminalRule startRule = this.grammar.StartSymbolRule;

            NonTerminalSymbolCallStack callStack = new NonTerminalSymbolCallStack();

            bool endOfStream = false;
            // Priority handling is enabled at the top level, so every terminal match first gives
            // priority symbols a chance at the current position.
            bool success = this.Analyze(this.parseTree, callStack, startRule, true, ref nodes, ref endOfStream, out returnTo);

            // Leftover input after the start rule may be priority symbols or whitespace. Those are
            // consumed before any remainder is reported as an error. Whitespace goes first, since a
            // priority non-terminal is tried only when its first terminal matches at the position.
            if (!this.IsExhausted)
            {
                this.HandleWhitespace(this.parseTree);

                this.HandlePrioritySymbols(this.parseTree, callStack, startRule, ref nodes, ref endOfStream);

                // Whatever is still unread after whitespace and priority symbols becomes a single
                // error node.
                this.VerifyUnconsumedContent(this.parseTree, nodes, startRule);
            }

            // Prunes repeated error leaves and token-less nodes left without children, before the
            // last unconsumed-content check runs.
            this.EliminateDuplicates(nodes);
            // Runs again after pruning; once the earlier call has consumed the remainder, this one
            // finds the scanner exhausted and adds nothing.
            this.VerifyUnconsumedContent(this.parseTree, nodes, startRule);

            // The whitespace field may be null here when no whitespace was recorded.
            this.parseTree.Initialize(nodes, this.whitespace);

            return this.parseTree;
        }

        private void VerifyUnconsumedContent(ParseTree parseTree, List<ParseNode> nodes, NonTerminalRule startRule)
        {
            // Trailing whitespace is consumed first, so input that ends in whitespace is not
            // reported as an error.
            this.HandleWhitespace(parseTree);
            if (!this.IsExhausted)
            {
                // The error token spans from the current position and is attributed to the start
                // rule, because no rule accepts the remainder.
                ErrorToken errorToken = ParseTreeTokenBase.CreateNoRuleFailure(parseTree, startRule, this.scanner.CharPos, this.scanner.Input);
                SyntaxRuleBase rule = startRule;

                ParseNode parseNode = new ParseNode(rule, errorToken);

                // The error is placed among the children of the first top-level node when there is
                // one, and otherwise directly in the top-level list.
                List<ParseNode> listToExamine = nodes.Count > 0 ? nodes[0].Nodes.List : nodes;
                listToExamine.Add(parseNode);
                // Consumes the length of the scanner's Input, so the remainder counts as read and
                // is not reported a second time.
                this.scanner.Consume(this.scanner.Input.Length);
            }
        }

        /// <summary>
        /// Matches one rule at the scanner's position and fills nodes with what it produced,
        /// returning true on a full match. Failures still produce nodes that carry error tokens.
        /// returnTo names a non-terminal that the unwinding should stop at, and endOfStream reports
        /// that the input ran out.
        /// </summary>
        private bool Analyze(ParseTree parseTree, NonTerminalSymbolCallStack callStack, SyntaxRuleBase rule, bool handlePriorityRules, ref List<ParseNode> nodes, ref bool endOfStream, out NonTerminalSymbol returnTo)
        {
            returnTo = null;

            // The caller's list is cleared and refilled, so callers reuse one scratch list per
            // sub-call (possibleNodes2) and must copy its contents before the next call.
            if (nodes == null)
                nodes = new List<ParseNode>();
            else
                nodes.Clear();

            endOfStream = false;

            SyntaxRule syntaxRule = rule as SyntaxRule;

            SyntaxRulesCollection rules = syntaxRule != null && syntaxRule.HasRules ? syntaxRule.Rules : null;

            int count = rules != null ? rules.Count : 0;

            // A composite rule with no sub-rules succeeds trivially, consumes nothing and yields
            // no nodes; terminals have no sub-rules and go on to match.
            if (rule.RuleType != SyntaxRuleType.Terminal && count == 0)
                return true;

            int charPos = this.scanner.CharPos;

            List<ParseNode> possibleNodes1 = new List<ParseNode>();
            List<ParseNode> possibleNodes2 = new List<ParseNode>();

            ParseNode parentNode = null;

            #region variable declarations
            int successCount = 0,
                failCount = 0;

            bool result = false;

            // Starts true and is switched off by an alternation once an alternative's required
            // terminal has matched, which freezes that alternative as the best failure.
            bool useFirstTerminalToDecideAlternation = true;

            if (this.tokenAnalysisInfo == null)
                this.tokenAnalysisInfo = new TokenAnalysisInfo();

            string matchValue = null;
            TerminalSymbolParseResult matchResult;
            bool success;

            ParseErrorReason errorReason;
            ErrorToken errorToken;

            ParseNode node;

            ParseTreeTokenBase token = null;

            int repCounter;

            NonTerminalSymbol pushedSymbol = null,
                              tempReturnTo = null;

            SyntaxRuleBase subRule;  

            #endregion // variable declarations

            switch (rule.RuleType)
            {
                // ALTERNATION
                case SyntaxRuleType.Alternation:
                    // Each alternative is tried from the same start position, and the first one
                    // that succeeds wins.
                    possibleNodes1.Clear();
                    result = false;

                    int nodeListEnd = -1;
                    List<ParseNode> nodeList = null;

                    // An alternative that yields no nodes does not trigger a revert, and its
                    // result can still be replaced by later alternatives.
                    for (int i = 0; i < count; ++i)
                    {
                        charPos = this.scanner.CharPos;
                        subRule = rules[i];

                        result = this.Analyze(parseTree, callStack, subRule, handlePriorityRules, ref possibleNodes2, ref endOfStream, out returnTo);
                        possibleNodes1.AddRange(possibleNodes2);

                        if (possibleNodes2.Count != 0)
                        {
                            // A successful alternative, or the only alternative, is taken as the
                            // answer and the scanner stays where it ended.
                            if (result || count == 1)
                            {
                                nodes.AddRange(possibleNodes2);
                                break;
                            }
                            else if (useFirstTerminalToDecideAlternation
                                 && !result 
                                 && count > 1)
                            {
                                // Among failing alternatives the first one is kept as a fallback,
                                // and it is replaced by a later one whose required terminal
                                // matched. For example, with A | B where A fails on its first
                                // token and B matches its required terminal before failing later,
                                // B's nodes and end position are kept.
                                bool hasRequiredTerminalSucceeded = this.tokenAnalysisInfo.HasRequiredTerminalSucceeded(subRule, possibleNodes2);
                                if (nodeList == null || hasRequiredTerminalSucceeded)
                                {
                                    nodeListEnd = this.scanner.CharPos;
                                    nodeList = new List<ParseNode>(possibleNodes2.Count);
                                    nodeList.AddRange(possibleNodes2);
                                    if (hasRequiredTerminalSucceeded)
                                        useFirstTerminalToDecideAlternation = false;
                                }
                            }

                            // Nothing is left to try other alternatives against once the input is
                            // exhausted.
                            if (endOfStream)
                                break;

                            // Rewinds so that the next alternative starts at the same position.
                            this.scanner.Revert(charPos, ref endOfStream);                        
                        }
                    }

                    if (!result)
                    {
                        // With no success, the scanner moves to where the chosen failing
                        // alternative stopped and its nodes (with their errors) are reported.
                        if (nodeListEnd >= 0)
                            scanner.Revert(nodeListEnd, ref endOfStream);

                        if (nodeList != null && nodeList.Count > 0)
                            nodes.AddRange(nodeList);
                    }
                    break;


                // CONCATENATION
                case SyntaxRuleType.Concatenation:
                    // Sub-rules run in order, each starting where the previous one stopped. The
                    // result is true only when every sub-rule succeeded.
                    result = true;

                    for (int i = 0; i < count; ++i)
                    {
                        subRule = rules[i];
                        NonTerminalRule subRuleAsNonTerminalRule = subRule as NonTerminalRule;

                        // A sub-rule that recurses back into a non-terminal already on the call
                        // stack is not entered once an earlier sub-rule has failed, which keeps a
                        // failing parse from recursing without advancing.
                        if (subRuleAsNonTerminalRule != null 
                            && subRuleAsNonTerminalRule.HasCircularReference
                            && subRuleAsNonTerminalRule.NonTerminalSymbol.IsCircularReference(callStack.Items)
                            && failCount > 0)
                        {
                            result = false;
                            // These are the previous sub-rule's nodes, which were already
                            // appended; RemoveDuplicates at the end of Analyze collapses the
                            // repeated entries.
                            nodes.AddRange(possibleNodes1);
                            break;
                        }

                        result = this.Analyze(parseTree, callStack, subRule, handlePriorityRules, ref possibleNodes1, ref endOfStream, out tempReturnTo);
                        nodes.AddRange(possibleNodes1);
                        
                        if (result)
                            ++successCount;
                        else
                            ++failCount;

                        // Under StopOnFirstError the first failing sub-rule ends the sequence;
                        // otherwise later sub-rules still run, for error recovery.
                        if (this.Abort(result, subRuleAsNonTerminalRule))
                            break;

                        // A return-to signal aimed at a non-terminal above this sub-rule ends the
                        // concatenation at once, and the signal is passed up to the caller.
                        if (!this.HandleRequiredTerminalFailure(tempReturnTo, subRule, ref returnTo))
                            return false;
                    }

                    result = successCount == count;

                    break;


                // NEGATION
                case SyntaxRuleType.Negation:
                    // Succeeds, without consuming input, only when none of the sub-rules match. A
                    // match keeps its nodes and consumption, and its last token is turned into a
                    // Negation error.
                    for (int i = 0; i < count; ++i)
                    {
                        charPos = this.scanner.CharPos;
                        subRule = rules[i];

                        result = this.Analyze(parseTree, callStack, subRule, handlePriorityRules, ref possibleNodes2, ref endOfStream, out tempReturnTo);
                        if (result)
                        {
                            nodes.AddRange(possibleNodes2);
                            this.HandleRuleFailure(rule, ref nodes);
                            break;
                        }

                        // A failed attempt is undone, so a successful negation leaves the position
                        // unchanged.
                        this.scanner.Revert(charPos, ref endOfStream);
                    }

                    result = !result;
                    break;


                // CONJUNCTION
                case SyntaxRuleType.Conjunction:
                    // Every sub-rule must match at the same start position, and the first sub-rule
                    // alone decides how much input is consumed and which nodes are kept.
                    possibleNodes1.Clear();

                    charPos = this.scanner.CharPos;
                    subRule = rules[0];

                    result = this.Analyze(parseTree, callStack, subRule, handlePriorityRules, ref possibleNodes2, ref endOfStream, out tempReturnTo);
                    
                    if (!result || count == 1)
                    {
                        nodes.AddRange(possibleNodes2);
                        break;
                    }

                    // For example, if the first sub-rule runs from 10 to 15, this is 5; the
                    // remaining sub-rules are checked from 10, and on success the scanner ends at
                    // 15.
                    int firstCharsConsumed = this.scanner.CharPos - charPos;

                    possibleNodes1.Clear();
                    possibleNodes1.AddRange(possibleNodes2);


                    // Rewinds so that the remaining sub-rules start where the first one did.
                    this.scanner.Revert(charPos, ref endOfStream);
                    charPos = this.scanner.CharPos;

                    for (int i = 1; i < count; ++i)
                    {
                        charPos = this.scanner.CharPos;
                        subRule = rules[i];

                        result = this.Analyze(parseTree, callStack, subRule, handlePriorityRules, ref possibleNodes2, ref endOfStream, out tempReturnTo);
                        // A failing check keeps its nodes and leaves the scanner where that check
                        // stopped, and the conjunction fails.
                        if (!result)
                        {
                            nodes.AddRange(possibleNodes2);
                            break;
                        }
                        
                        // Each passing check is undone so that the next one starts from the same
                        // position.
                        this.scanner.Revert(charPos, ref endOfStream);
                    }

                    if (result)
                    {
                        nodes.AddRange(possibleNodes1);
                        // Replays the first sub-rule's consumption from the restored start
                        // position.
                        this.scanner.Consume(firstCharsConsumed);
                    }
                    break;


                // OPTIONAL  
            
                // REPETITION
                case SyntaxRuleType.Optional:
                case SyntaxRuleType.Repetition:

                    #region Optional/Repetition

                    // Bounds on the number of repetitions; when the maximum has no value, iRep
                    // never advances and the loop ends only through one of its breaks.
                    int minimumOccurrences = rule._MinimumOccurrences;
                    int? maximumOccurrences = rule._MaximumOccurrences;
                    repCounter = 0;


                    possibleNodes1.Clear();

                    for (int iRep = 0; iRep < ((maximumOccurrences.HasValue) ? maximumOccurrences.Value : 1); )
                    {
                        bool handlerSucceeded = false;
                        
                        charPos = this.scanner.CharPos;
                        // One iteration runs the sub-rules in order. possibleNodes2 and
                        // tokenAnalysisInfo hold only the last sub-rule analyzed, and the
                        // decisions below rest on that one.
                        for (int iRule = 0; iRule < count; ++iRule)
                        {
                            subRule = rules[iRule];

                            result = this.Analyze(parseTree, callStack, subRule, handlePriorityRules, ref possibleNodes2, ref endOfStream, out tempReturnTo);
                            this.tokenAnalysisInfo.AnalyzeTokens(subRule, possibleNodes2);
                            
                            // An iteration counts as handled when its sub-rule matched fully, or
                            // when its required or first terminal matched even though later tokens
                            // failed.
                            handlerSucceeded = result || this.tokenAnalysisInfo.HasRequiredTerminalSucceeded(subRule, possibleNodes2, false);

                            if (!result || endOfStream || false == this.HandleRequiredTerminalFailure(tempReturnTo, subRule, ref returnTo))
                                break;
                        }

                        bool addPossibleNodes = true;
                        bool breakOut = false;

                        if (this.tokenAnalysisInfo.Failed > 0)
                        {
                            // A failing iteration whose leading terminal did not match, after the
                            // minimum count is reached, is undone and ends the repetition
                            // successfully. For example, with a minimum of 1 and input "a a b",
                            // the third attempt fails on "b", is reverted, and the rule succeeds
                            // with two matches.
                            if (!handlerSucceeded && repCounter >= minimumOccurrences)
                            {
                                this.scanner.Revert(charPos, ref endOfStream);
                                addPossibleNodes = false;

                                result = true;
                                breakOut = true;
                            }
                            else
                            {
                                // Otherwise the failure stands. Repetition continues past it only
                                // when the leading terminal matched, so a partly matching item is
                                // reported while parsing goes on.
                                result = false;
                                breakOut = !handlerSucceeded;
                            }
                        }
                        else
                        {
                            result = true;
  
                            ++repCounter;
                        }

                        // An iteration that produced no tokens ends the loop before its nodes are
                        // added, which keeps an unbounded repetition from spinning in place.
                        if (this.tokenAnalysisInfo.TokenCount == 0)
                            break;

                        if (addPossibleNodes)
                            nodes.AddRange(possibleNodes2);

                        // Also stops under StopOnFirstError on failure, or once the input is
                        // exhausted.
                        if (breakOut || this.Abort(result, rule as NonTerminalRule) || endOfStream)
                            break;

                        iRep += maximumOccurrences.HasValue ? 1 : 0;
                    }

                    #endregion // Optional/Repetition
                    break;


                // TERMINAL
                case SyntaxRuleType.Terminal:
                    token = null;

                    TerminalRule terminalRule = rule as TerminalRule;

                    TerminalSymbol terminalSymbol = terminalRule.TerminalSymbol;
                    charPos = this.scanner.CharPos;

                    // Leading whitespace is skipped before matching, except when this terminal is
                    // itself the whitespace symbol.
                    HandleWhitespace(parseTree, terminalSymbol);

                    // Priority symbols found here are placed into nodes ahead of the terminal's
                    // own node. handlePriorityRules is false while analyzing a priority symbol,
                    // which prevents nested priority handling.
                    if (handlePriorityRules)
                        this.HandlePrioritySymbols(this.parseTree, callStack, rule.Parent, ref nodes, ref endOfStream);

                    endOfStream = this.IsExhausted;
                    matchValue = null;

                    // At end of input the terminal fails without calling the matcher.
                    matchResult = endOfStream ? TerminalSymbolParseResult.NoMatch : terminalSymbol.ParseHelper(this.scanner.Input, terminalRule, true, out matchValue);
                    success = Utilities.ToBoolean(matchResult);

                    if (success)
                    {
                        result = true;
                        if (terminalSymbol.GeneratesToken)
                        {
                            // Tokens matched while analyzing a priority symbol are created as
                            // optional; elsewhere they are plain successes. Terminals that do not
                            // generate tokens still succeed but add no node.
                            token = handlePriorityRules
                                ? ParseTreeTokenBase.CreateSuccess(this.parseTree, this.scanner.CharPos, terminalRule, matchValue)
                                : ParseTreeTokenBase.CreateOptional(this.parseTree, this.scanner.CharPos, terminalRule, matchValue);
                        }
                    }
                    else
                    {
                        result = false;

                        // The failure reason is EndOfStream when input ran out, NoParseBoundary
                        // when the text matched but not at a boundary, and Invalid otherwise.
                        errorReason = endOfStream
                            ? ParseErrorReason.EndOfStream
                            : matchResult == TerminalSymbolParseResult.MatchWithoutBoundary
                            ? ParseErrorReason.NoParseBoundary
                            : ParseErrorReason.Invalid;
                            

                        errorToken = ParseTreeTokenBase.CreateFailure(this.parseTree, this.scanner.CharPos, terminalRule, null, errorReason);
                        matchValue = null;
                        token = errorToken;

                        // When the innermost non-terminal on the call stack requires this very
                        // terminal, its failure becomes a return-to signal that unwinds the
                        // enclosing rules up to that non-terminal.
                        NonTerminalSymbol lastNonTerminalSymbol = callStack.Last;
                        if (lastNonTerminalSymbol != null && (object)lastNonTerminalSymbol.RequiredTerminalSymbol == (object)terminalSymbol)
                            returnTo = lastNonTerminalSymbol;
                    }

                    // matchValue is cleared on failure, so only successful matches advance the
                    // scanner.
                    if (!string.IsNullOrEmpty(matchValue))
                        this.scanner.Consume(matchValue.Length);

                    if (token != null)
                    {
                        node = new ParseNode(terminalRule, token);
                        nodes.Add(node);
                    }
                    break;


                // NON-TERMINAL
                case SyntaxRuleType.NonTerminal:
                    NonTerminalRule nonTerminalRule = rule as NonTerminalRule;

                    NonTerminalSymbol nonTerminalSymbol = nonTerminalRule.NonTerminalSymbol;

                    charPos = this.scanner.CharPos;

                    int charsConsumed = 0;
                    // A cached outcome for this rule at this position and scanner version is
                    // replayed: its node, the characters it consumed and its result. The call
                    // returns before anything is pushed on the call stack.
                    bool cacheReturn = nonTerminalRule.GetCachedNodes(charPos, this.scanner.Version, out charsConsumed, out result, out parentNode);

                    if (cacheReturn)
                    {
                        if (parentNode != null)
                            nodes.Add(parentNode);

                        if (charsConsumed > 0)
                            this.scanner.Consume(charsConsumed);

                        return result;
                    }

                    bool isLeftRecursion = false;

                    // Add fails when the symbol is already on the stack. A recursive entry at a
                    // new position still proceeds, but it is not pushed and so is not popped.
                    if (callStack.Add(nonTerminalSymbol, this.scanner.CharPos))
                    {
                        pushedSymbol = nonTerminalSymbol;
                    }
                    else 
                    {
                        // Re-entering a symbol at the position where it was entered is left
                        // recursion. It yields an error node for the rule's first terminal instead
                        // of recursing, and the rule fails because successCount stays 0.
                        if (callStack[nonTerminalSymbol] == this.scanner.CharPos)
                        {
                            this.HandleLeftRecursion(parseTree, nonTerminalRule, this.scanner.CharPos, ref possibleNodes1);
                            isLeftRecursion = true;
                        }
                    }


                    if (!isLeftRecursion)
                    {
                        successCount = failCount = 0;
                        possibleNodes1.Clear();

                        // Sub-rules run in sequence as in a concatenation, but a return-to signal
                        // breaks the loop instead of returning, so the pop and caching below still
                        // happen.
                        for (int i = 0; i < count; ++i)
                        {
                            subRule = rules[i];

                            result = this.Analyze(parseTree, callStack, subRule, handlePriorityRules, ref possibleNodes2, ref endOfStream, out tempReturnTo);
                            if (result)
                                ++successCount;
                            else
                                ++failCount;

                            possibleNodes1.AddRange(possibleNodes2);

                            if (this.Abort(result, rule as NonTerminalRule))
                                break;

                            if (this.HandleRequiredTerminalFailure(tempReturnTo, subRule, ref returnTo) == false)
                                break;

                            if (result == false && endOfStream)
                                break;
                        }
                    }

                    // All children, including error nodes, are wrapped under one node for this
                    // rule; without children no node is added and the cache stores a null node.
                    if (possibleNodes1.Count > 0)
                    {
                        parentNode = new ParseNode(rule);
                        parentNode.Nodes.AddRange(possibleNodes1);
                        nodes.Add(parentNode);
                    }

                    result = successCount == count;

                    int totalCharsConsumed = this.scanner.CharPos - charPos;
                    // Caches the outcome, including the consumed length, so a later visit at the
                    // same position and scanner version skips the analysis.
                    nonTerminalRule.SetCachedNodes(charPos, this.scanner.Version, totalCharsConsumed, parentNode, result);
                    break;
            }

            // Pops only what this call pushed, which keeps the pushes and pops in reverse order.
            if (pushedSymbol != null)
                callStack.Remove(pushedSymbol);

            RemoveDuplicates(nodes);

            return result;
        }

        /// <summary>
        /// Collapses repeated ParseNode entries, as judged by the dictionary's key equality; the
        /// list is left untouched unless a repeat is found.
        /// </summary>
        private void RemoveDuplicates(List<ParseNode> nodes)
        {
            if (nodes.Count < 2)
                return;

            duplicateChecker.Clear();

            bool removeNodes = false;

            foreach (ParseNode node in nodes)
            {
                if (!duplicateChecker.ContainsKey(node))
                    duplicateChecker.Add(node, null);
                else
                    removeNodes = true;
            }

            if (!removeNodes)
                return;

            nodes.Clear();
            // Rebuilds the list from the dictionary keys, one entry per distinct node.
            nodes.AddRange(duplicateChecker.Keys);
        }

        /// <summary>
        /// Returns true when parsing should continue. A missing signal, or a signal that names the
        /// sub-rule's own non-terminal, lets it continue, and the latter clears returnTo because
        /// the unwinding stops there. Any other signal is copied into returnTo and returns false.
        /// </summary>
        private bool HandleRequiredTerminalFailure(NonTerminalSymbol returnToCheck, SyntaxRuleBase syntaxRule, ref NonTerminalSymbol returnTo)
        {
            if (returnToCheck == null || syntaxRule == null)
                return true;

            NonTerminalRule subRuleAsNonTerminalRule = syntaxRule as NonTerminalRule;

            bool abort = false;

            if (subRuleAsNonTerminalRule == null || (object)returnToCheck != (object)subRuleAsNonTerminalRule.NonTerminalSymbol)
            {
                abort = true;
                returnTo = returnToCheck;
            }
            else
            {
                returnTo = null;
            }

            return !abort;
        }


        private bool IsExhausted
        {
            get { return this.scanner.IsEmpty; }
        }

        /// <summary>
        /// Consumes every priority symbol that matches at the current position, in repeated passes,
        /// and appends their nodes. Rules are resolved relative to parentRule's sub-rules.
        /// </summary>
        private void HandlePrioritySymbols(ParseTree parseTree, NonTerminalSymbolCallStack callStack, SyntaxRule parentRule, ref List<ParseNode> nodes, ref bool endOfStream)
        {
            if (!this.grammar.HasPrioritySymbols)
                return;

            bool successful = false;
            SymbolsCollection prioritySymbols = this.grammar.PrioritySymbols;
            int totalSuccessful = 0;

            List<ParseNode> possibleNodes = new List<ParseNode>();

            string matchValue = null;

            foreach (Symbol symbol in prioritySymbols)
            {
                bool success = false;

                SyntaxRuleBase rule = symbol.GetRule(parentRule.Rules);

                NonTerminalRule nonTerminalRule = rule as NonTerminalRule;
                if (nonTerminalRule != null)
                {
                    // A non-terminal priority symbol is tried only when at least one of its
                    // possible first terminals matches the current input, so a full analysis is
                    // skipped in most positions.
                    List<FirstTerminalHelper> list = nonTerminalRule.FirstTerminalHelper.FlatList;

                    bool noMatch = true;

                    foreach (FirstTerminalHelper firstTerminalHelper in list)
                    {
                        TerminalRule terminalRule = firstTerminalHelper.TerminalRule;
                        TerminalSymbol ts = terminalRule.TerminalSymbol;
                        TerminalSymbolParseResult tsResult = ts.ParseHelper(this.scanner.Input, terminalRule, false, out matchValue);

                        if (Utilities.ToBoolean(tsResult))
                        {
                            noMatch = false;
                            break;
                        }
                    }

                    if (noMatch)
                        continue;
                }

                bool repeat = true;

                // A symbol is matched over and over while each analysis succeeds and its required
                // terminal matched; the first failing attempt is undone.
                while (repeat)
                {
                    int charPos = this.scanner.CharPos;

                    NonTerminalSymbol returnTo = null;
                    // Priority handling is off inside this analysis, so terminals do not recurse
                    // back into this method.
                    repeat = this.Analyze(parseTree, callStack, rule, false, ref possibleNodes, ref endOfStream, out returnTo);

                    // This re-analyzes the tokens, which overwrites the shared tokenAnalysisInfo.
                    if (!this.tokenAnalysisInfo.HasRequiredTerminalSucceeded(rule, possibleNodes))
                        repeat = false;

                    if (repeat)
                    {
                        success = true;
                        successful = true;
                        nodes.AddRange(possibleNodes);
                    }
                    else
                    {
                        this.scanner.Revert(charPos, ref endOfStream);
                    }
                }

                if (success)
                    ++totalSuccessful;
            }

            if (successful)
                this.HandleWhitespace(parseTree);

            // After any match, another pass runs so that priority symbols that follow one another,
            // possibly separated by whitespace, are all consumed; recursion ends on a pass with no
            // match.
            if (totalSuccessful > 0)
                this.HandlePrioritySymbols(parseTree, callStack, parentRule, ref nodes, ref endOfStream);
            
        }

        private void HandleLeftRecursion(ParseTree parseTree, NonTerminalRule nonTerminalRule, int charPos, ref List<ParseNode> nodes)
        {
            // The error is reported against the first of the rule's possible first terminals, at
            // the position where the recursion was found.
            TerminalRule tr = nonTerminalRule.FirstTerminalHelper.FlatList[0].TerminalRule;
            ErrorToken errorToken = ParseTreeTokenBase.CreateFailure(parseTree, charPos, tr, null, ParseErrorReason.Invalid);
            nodes.Add(new ParseNode(tr, errorToken));
        }

        /// <returns>True if we should abort.</returns>
        private bool Abort(bool result, NonTerminalRule ntr)
        {
            // Successes never abort; failures abort only under StopOnFirstError.
            if (result)
                return false;

            return this.grammar.SyntaxValidationErrorAction == SyntaxValidationErrorAction.StopOnFirstError;
        }

        /// <summary>
        /// Only a negation does anything here: the last token in nodes is replaced by a copy marked
        /// as a Negation failure. Returns whether a token was replaced, and false for an empty or
        /// null list.
        /// </summary>
        private bool HandleRuleFailure(SyntaxRuleBase rule, ref List<ParseNode> nodes)
        {
            int count = nodes != null ? nodes.Count : 0;

            if (count == 0)
                return false;

            ErrorToken errorToken = null;

            bool ret = false;

            switch (rule.RuleType)
            {
                case SyntaxRuleType.Negation:
                    ParseNode node;
                    ParseTreeTokenBase lastToken = ParseNodesCollection.GetLastToken(nodes, out node);
                    if (lastToken != null)
                    {
                        errorToken = lastToken.CreateFailure(ParseErrorReason.Negation);
                        node.Token = errorToken;
                        ret = true;
                    }
                    break;

                case SyntaxRuleType.Terminal:
                    break;

                case SyntaxRuleType.NonTerminal:
                    break;

                case SyntaxRuleType.Alternation:
                    break;

                case SyntaxRuleType.Concatenation:
                    break;

                case SyntaxRuleType.Conjunction:
                    break;

                case SyntaxRuleType.Optional:
                    break;

                case SyntaxRuleType.Repetition:
                    break;
            }

            return ret;
        }

        private int HandleWhitespace(ParseTree parseTree)
        {
            return this.HandleWhitespace(parseTree, null);
        }

        private int HandleWhitespace(ParseTree parseTree, TerminalSymbol ts)
        {
            // The whitespace terminal is not pre-skipped, so that it can match the whitespace
            // itself.
            if (ts != null && (object)ts == (object)this.grammar.WhitespaceRegexSymbol)
                return 0;

            // Whitespace is consumed only in Automatic mode; in any other mode this returns 0 and
            // the grammar must match whitespace explicitly.
            if (this.grammar.WhitespaceParsingMode == WhitespaceParsingMode.Automatic)
            {
                string matchValue = null;
                TerminalSymbolParseResult matchResult = this.grammar.WhitespaceRegexSymbol.ParseHelper(this.scanner.Input, null, false, out matchValue);
                if (Utilities.ToBoolean(matchResult))
                {
                    int charPos = this.scanner.CharPos;

                    // Backtracking can rescan the same position; only the first run recorded there
                    // is kept.
                    if (!this.Whitespace.ContainsKey(charPos))
                        this.Whitespace.Add(charPos, new WhitespaceToken(parseTree, charPos, matchValue));

                    this.scanner.Consume(matchValue.Length);

                    // Returns the number of characters skipped, or 0 when no whitespace matched.
                    return matchValue.Length;
                }
            }

            return 0;
        }

        /// <summary>
        /// Removes error leaves that repeat an earlier error with the same position and text, then
        /// removes token-less nodes that have no children left.
        /// </summary>
        private void EliminateDuplicates(List<ParseNode> nodes)
        {
            Dictionary<int, ParseNode> table = new Dictionary<int, ParseNode>();

            EliminateDuplicateLeaves(nodes, table);
            EliminateChildlessNodes(ref nodes);
        }

        private static void EliminateDuplicateLeaves(List<ParseNode> nodes, Dictionary<int, ParseNode> table)
        {
            // Removals are collected first and applied afterwards, because the recursive walk
            // enumerates the same lists.
            List<ParseNode> remove = new List<ParseNode>();
            EliminateDuplicateLeaves(nodes, table, ref remove);

            foreach (ParseNode node in remove)
            {
                // Each node is removed from the collection it belongs to, which may lie at any
                // depth of the tree.
                ParseNodesCollection list = node.ParentCollection;
                if (list != null)
                {
                    int i = list.List.IndexOf(node);
                    if (i >= 0)
                        list.List.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Walks the tree depth-first, visiting token-less nodes' children and skipping successful
        /// tokens. The table keeps the first error seen at each character position across the whole
        /// tree. A later error at that position with the same text is marked for removal, for
        /// example two alternatives that both report the same error at position 7; one with
        /// different text is kept but not stored.
        /// </summary>
        private static void EliminateDuplicateLeaves(List<ParseNode> nodes, Dictionary<int, ParseNode> table, ref List<ParseNode> remove)
        {
            foreach (ParseNode node in nodes)
            {
                ParseTreeTokenBase token = node.Token;
                if (token != null && token.IsError)
                {
                    ParseTreeTokenBase tokenStored = null;

                    ParseNode nodeStored = null;
                    table.TryGetValue(token.CharacterPosition, out nodeStored);
                    tokenStored = nodeStored != null ? nodeStored.Token : null;

                    if (tokenStored != null)
                    {
                        if (string.Equals(token.Text, tokenStored.Text))
                            remove.Add(node);
                    }
                    else
                    {
                        table.Add(token.CharacterPosition, node);
                    }
                }
                else if (token == null)
                {
                    List<ParseNode> childNodes = node.Nodes.ListRef;
                    EliminateDuplicateLeaves(childNodes, table, ref remove);
                }
            }
        }

        /// <summary>
        /// Iterates backwards so that removing an entry does not skip the next one.
        /// </summary>
        private static void EliminateChildlessNodes(ref List<ParseNode> nodes)
        {
            for (int i = nodes.Count - 1; i >= 0; --i)
            {
                ParseNode node = nodes[i];
                if (node.Token == null)
                {
                    if (node.HasNodes)
                    {
                        List<ParseNode> children = node.Nodes.ListRef;
                        // Children are pruned first, so a node whose children all vanish is
                        // removed as well.
                        EliminateChildlessNodes(ref children);
                    }

                    if (!node.HasNodes)
                        nodes.Remove(node);
                }
            }
        }

        #endregion // Internal Methods

        #endregion // Methods

        #region TokenAnalysisInfo

        /// <summary>
        /// Summarizes the tokens under a node list: counts of passed and failed tokens, characters
        /// consumed, whether the first non-optional token failed, and whether anything failed up to
        /// the rule's required terminal.
        /// </summary>
        internal class TokenAnalysisInfo
        {
            private int passed,
                        failed;
            private bool firstTerminalFailed;
            /// <summary>
            /// Null until the rule's required terminal symbol is seen among the tokens; after that
            /// it records whether any token failed up to and including that one.
            /// </summary>
            private bool? requiredTerminalFailed = null;
            private List<ParseTreeTokenBase> tokens;
            private int consumed;


            internal void Initialize(TokenAnalysisInfo source)
            {
                if (source == null)
                    return;

                // Copies the counts and flags but not the token list.
                this.Initialize(source.passed, source.failed, source.firstTerminalFailed, source.requiredTerminalFailed);
            }

            internal void Initialize(int passed, int failed, bool firstTerminalFailed, bool? requiredTerminalFailed)
            {
                this.passed = passed;
                this.failed = failed;
                this.firstTerminalFailed = firstTerminalFailed;
                this.requiredTerminalFailed = requiredTerminalFailed;
                // The consumed count is always reset, whatever the source.
                this.consumed = 0;
            }

            private void Reset()
            {
                this.Initialize(0, 0, false, null);
            }

            public int Passed
            {
                get { return this.passed; }
            }

            public int Failed
            {
                get { return this.failed; }
            }

            public int TokenCount
            {
                get
                {
                    if (this.tokens == null)
                        return 0;

                    return this.tokens.Count;
                }
            }

            public int TotalCharsConsumed
            {
                get { return this.consumed; }
            }

            /// <summary>
            /// Passed tokens over all tokens, rounded to two places; for example 2 of 3 gives 0.67.
            /// With no tokens it returns 0, so FailureRatio returns 1.
            /// </summary>
            public double SuccessRatio
            {
                get
                {
                    int total = this.TokenCount;
                    if (total == 0)
                        return 0;

                    return Math.Round((double)this.passed / total, 2);
                }
            }

            public double FailureRatio
            {
                get
                {
                    return 1.0 - this.SuccessRatio;
                }
            }

            public List<ParseTreeTokenBase> Tokens
            {
                get
                {
                    if (this.tokens == null)
                        this.tokens = new List<ParseTreeTokenBase>();

                    return this.tokens;
                }
            }

            public bool HasRequiredTerminalSucceeded(SyntaxRuleBase rule, List<ParseNode> nodes)
            {
                return this.HasRequiredTerminalSucceeded(rule, nodes, true);
            }

            /// <summary>
            /// For a non-terminal whose required terminal was seen, the answer is whether nothing
            /// failed up to it. Otherwise it is whether the first non-optional token succeeded. For
            /// example, with required "(" and tokens "(" then a failed ")", this returns true.
            /// </summary>
            public bool HasRequiredTerminalSucceeded(SyntaxRuleBase rule, List<ParseNode> nodes, bool analyze)
            {
                // Passing false reuses the counts from the last AnalyzeTokens call, which must
                // have been made for the same nodes.
                if (analyze)
                    this.AnalyzeTokens(rule, nodes);

                NonTerminalRule nonTerminalRule = rule as NonTerminalRule;

                if (nonTerminalRule == null)
                    return !this.firstTerminalFailed;

                if (!this.requiredTerminalFailed.HasValue)
                    return !this.firstTerminalFailed;

                return !this.requiredTerminalFailed.Value;
            }

            internal void AnalyzeTokens(SyntaxRuleBase rule, List<ParseNode> nodes)
            {
                this.Reset();

                NonTerminalRule nonTerminalRule = rule as NonTerminalRule;
                TerminalSymbol ts = nonTerminalRule != null ? nonTerminalRule.RequiredTerminalSymbol : null;
                bool? firstTerminalFailed = null;

                if (this.tokens == null)
                    this.tokens = new List<ParseTreeTokenBase>();
                else
                    this.tokens.Clear();

                // Flattens the nodes into their tokens in depth-first order.
                GetTokens(nodes, ref this.tokens);

                int totalFailed = 0;

                if (this.tokens != null && this.tokens.Count > 0)
                {
                    for (int i = 0; i < this.tokens.Count; ++i)
                    {
                        ParseTreeTokenBase token = this.tokens[i];
                        bool tokenFailed = token.IsError;
                        totalFailed += tokenFailed ? 1 : 0;

                        // Optional tokens, made while analyzing priority symbols, do not count as
                        // the first terminal.
                        if (firstTerminalFailed == null && !token.IsOptional)
                            firstTerminalFailed = tokenFailed;

                        if (token.IsError)
                            ++this.failed;
                        else
                            ++this.passed;

                        this.consumed += token.Length;

                        // Compares terminal symbols by reference, and only at the first token of
                        // the required symbol.
                        if (ts != null && this.requiredTerminalFailed == null && (object)ts == (object)token.TerminalSymbol)
                            this.requiredTerminalFailed = totalFailed > 0;
                    }
                }

                // With no non-optional token, the first terminal is treated as not failed.
                this.firstTerminalFailed = firstTerminalFailed != null ? firstTerminalFailed.Value : false;
            }

            /// <summary>
            /// A node that carries a token contributes only that token; its children are visited
            /// only when it has none.
            /// </summary>
            private static void GetTokens(IEnumerable<ParseNode> nodes, ref List<ParseTreeTokenBase> tokens)
            {
                foreach (ParseNode node in nodes)
                {
                    if (node.Token != null)
                        tokens.Add(node.Token);
                    else if (node.HasNodes)
                        GetTokens(node.Nodes, ref tokens);
                }
            }

            public override string ToString()
            {
                return string.Format("Passed = {0}, Failed = {1}, FirstTerminalFailed = {2}, TotalCharsConsumed = {3}",
                    this.passed, this.failed, this.firstTerminalFailed, this.TotalCharsConsumed);
            }
        }

        #endregion // TokenAnalysisInfo

        #region NonTerminalSymbolCallStack

        /// <summary>
        /// Tracks the non-terminals currently being analyzed, each with the character position
        /// where it was entered. The table answers membership and position, and the list keeps push
        /// order for Last.
        /// </summary>
        internal class NonTerminalSymbolCallStack
        {
            /// <summary>
            /// Refuses a symbol already present, so each symbol appears at most once with its first
            /// entry position.
            /// </summary>
            internal bool Add(NonTerminalSymbol symbol, int charPos)
            {
                if (this.table.ContainsKey(symbol))
                    return false;

                this.table.Add(symbol, charPos);
                this.list.Add(symbol);
                return true;
            }

            internal bool Remove(NonTerminalSymbol symbol)
            {
                if (!this.table.ContainsKey(symbol))
                    return false;

                this.table.Remove(symbol);
                // Drops the list's last entry rather than searching for the symbol, so Removes
                // must undo Adds in reverse order, as Analyze does.
                this.list.RemoveAt(this.list.Count - 1);
                return true;
            }

            internal bool Contains(NonTerminalSymbol symbol)
            {
                return this.table.ContainsKey(symbol);
            }

            /// <summary>
            /// Used to test whether a symbol's circular references reach any symbol now on the
            /// stack.
            /// </summary>
            internal IEnumerable<NonTerminalSymbol> Items
            {
                get
                {
                    return this.table.Keys;
                }
            }

            internal int this[NonTerminalSymbol symbol]
            {
                get
                {
                    // Throws KeyNotFoundException for a symbol that is not on the stack, so
                    // callers check Add's result first.
                    return this.table[symbol];
                }
            }

            internal NonTerminalSymbol Last
            {
                get
                {
                    // Returns null for an empty stack, which means no return-to target applies.
                    if (this.list == null || this.list.Count <= 0)
                        return null;

                    return this.list[this.list.Count - 1];
                }
            }

            private Dictionary<NonTerminalSymbol, int> table = new Dictionary<NonTerminalSymbol, int>();
            private List<NonTerminalSymbol> list = new List<NonTerminalSymbol>();
        }

        #endregion // NonTerminalSymbolCallStack
    }
}
