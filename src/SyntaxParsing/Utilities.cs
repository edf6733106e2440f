/*
 * Static helpers for reading embedded code templates, padding and quoting text, finding the line
 * and column after a span of text, collecting newline positions, building regular expressions,
 * reading terminal match results, guarding properties during a parse, and reversing strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Infragistics.SyntaxParsing
{
    #region Utilities Class

    internal class Utilities
    {
        #region GetSourceCode
        internal static string GetSourceCode(string filename)
        {
            string source = null;
            // Passing typeof(Grammar) prefixes the name with Grammar's namespace, so templates are
            // found under that namespace followed by "CodeTemplates.".
            string resourceName = string.Format("CodeTemplates.{0}", filename);
            Assembly assembly = typeof(Grammar).Module.Assembly;

            using (Stream stream = assembly.GetManifestResourceStream(typeof(Grammar), resourceName))
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    source = reader.ReadToEnd();
                }
            }

            return source;
        }
        #endregion //GetSourceCode

        #region Pad
        internal static string Pad(int num)
        {
            return Pad(num, "\t");
        }

        /// <summary>
        /// Repeats padChar num times; zero or a negative count returns an empty string, and Pad(2)
        /// gives two tabs.
        /// </summary>
        internal static string Pad(int num, string padChar)
        {
            string result = string.Empty;

            for (int i = 0; i < num; i++)
                result += padChar;

            return result;
        }
        #endregion //Pad

        #region Quoting
        internal static string SingleQuote(string s)
        {
            return string.Format("'{0}'", s);
        }

        internal static string DoubleQuote(string s)
        {
            return string.Format("\"{0}\"", s);
        }

        /// <summary>
        /// Strips one quote from each end only when the value is long enough for two quotes and has
        /// one at both ends; Unquote("'", "'ab'") gives "ab", while "'" alone comes back unchanged.
        /// </summary>
        internal static string Unquote(string quote, string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            if (value.Length < quote.Length * 2)
                return value;

            if (!value.StartsWith(quote) || !value.EndsWith(quote))
                return value;

            return value.Substring(quote.Length, value.Length - quote.Length * 2);
        }
        #endregion //Quoting

        #region GetLineNumber
        /// <summary>
        /// Treats s as the text before a position and returns the 1-based line of the point just
        /// after it, with column set to that point's 1-based column.
        /// </summary>
        internal static int GetLineNumber(string s, string newLine, out int column)
        {
            column = 1;

            if (string.IsNullOrEmpty(s))
                return 1;

            if (string.IsNullOrEmpty(newLine))
                newLine = Environment.NewLine;

            // newLine is used as a regular expression pattern, not a literal, so characters with
            // regex meaning keep that meaning.
            Regex regex = new Regex(newLine, RegexOptions.Compiled);
            Match lastMatch = regex.Match(s);

            if (!lastMatch.Success)
            {
                column = s.Length + 1;
                return 1;
            }

            int lineNumber = 1;
            for (Match match = lastMatch; match.Success; match = match.NextMatch())
            {
                lastMatch = match;
                lineNumber++;
            }

            if (lineNumber > 1)
            {
                // For s "ab\ncd" and newLine "\n", there is one match at index 2, so the line is
                // 2, lineStart is 3 and the column is 5 - 3 + 1 = 3.
                int lineStart = lastMatch.Index + lastMatch.Length;
                column = s.Length - lineStart + 1;
            }

            return lineNumber;
        }
        #endregion //GetLineNumber

        #region GetNewLines
        /// <summary>
        /// Appends the start index of every newline match; nothing is added when list is null, s is
        /// empty or nothing matches.
        /// </summary>
        internal static void GetNewLines(string s, string newLine, ref List<int> list)
        {
            if (list == null || string.IsNullOrEmpty(s))
                return;

            if (string.IsNullOrEmpty(newLine))
                newLine = Environment.NewLine;

            Regex regex = new Regex(newLine, RegexOptions.Compiled);
            Match firstMatch = regex.Match(s);

            if (!firstMatch.Success)
                return;

            for (Match match = firstMatch; match.Success; match = match.NextMatch())
                list.Add(match.Index);
        }
        #endregion //GetNewLines

        #region VerifyRegex
        /// <summary>
        /// Returns the compiled regex, or null when the pattern is invalid and no message is given;
        /// with a message, the failure is thrown again with the original exception wrapped inside.
        /// </summary>
        internal static Regex VerifyRegex(string value, string exceptionMessage)
        {
            Regex regex = null;

            try
            {
                regex = new Regex(value, RegexOptions.Compiled);
            }
            catch (Exception ex)
            {
                if (!string.IsNullOrEmpty(exceptionMessage))
                    throw new Exception(exceptionMessage, ex);
            }

            return regex;
        }
        #endregion //VerifyRegex

        #region ToBoolean
        /// <summary>
        /// True only for ExactMatch, CaseInsensitiveMatch and PatternMatch.
        /// </summary>
        internal static bool ToBoolean(TerminalSymbolParseResult parseResult)
        {
            return parseResult != TerminalSymbolParseResult.NoMatch &&
                parseResult != TerminalSymbolParseResult.MatchWithoutBoundary;
        }
        #endregion //ToBoolean

        #region VerifyPropertySet
        /// <summary>
        /// Throws while the grammar is in a parse and names the property in the message; a null
        /// grammar passes.
        /// </summary>
        internal static void VerifyPropertySet(Grammar grammar, string propertyName)
        {
            if (grammar != null && grammar.IsInParse)
                throw new Exception(Infragistics.Shared.SR.GetString("Exception_ParseInProgress", propertyName));
        }
        #endregion //VerifyPropertySet

        #region Reverse
        /// <summary>
        /// Null and one-character strings come back as they are; otherwise the characters are
        /// copied in reverse, so "abc" gives "cba".
        /// </summary>
        internal static string Reverse(string s)
        {
            if (s == null || s.Length < 2)
                return s;

            char[] chars = new char[s.Length];
            for (int i = 0, length = s.Length; i < length; i++)
                chars[i] = s[length - i - 1];

            return new string(chars);
        }
        #endregion //Reverse
    }
    #endregion //Utilities Class
}
