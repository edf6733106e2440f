/*
 * Checks that messages from Resources can be overridden through the process-wide
 * Resources.Customizer, then restored either by key or all at once. It also checks that GetString
 * formats its arguments into the message.
 */
using System;
using Infragistics.SyntaxParsing;
using Xunit;

namespace SyntaxParsing.Tests
{
    public class ResourcesTests
    {
        private const string Unrecognized = "SyntaxValidationError_Description_UnrecognizedContent";

        [Fact]
        public void CustomizedStringsReplaceMessagesUntilReset()
        {
            Grammar grammar = new Grammar();
            TreeHelper.AddLiterals(TreeHelper.StartConcatenation(grammar), grammar, "a");
            // The error is created before any customization, yet its Description follows later
            // changes, so the text is looked up each time it is read.
            ErrorToken leftover = TreeHelper.Errors(grammar.Parse("a b"))[0];
            try
            {
                Assert.Equal("Regular expression pattern 'x(' is invalid.", Resources.GetString("TerminalSymbol_BadRegex", "x("));
                // In this description format, {0} receives the line and {1} the column.
                Resources.Customizer.SetCustomizedString(Unrecognized, "Extra text on line {0} at {1}");
                Resources.Customizer.SetCustomizedString("Grammar_Exception_NoStartSymbol", "Nothing to start from.");

                Assert.Equal("Extra text on line 1 at 3", leftover.Description);
                Assert.Equal("Nothing to start from.", Assert.Throws<Exception>(() => new Grammar().Parse("a")).Message);
                Resources.Customizer.ResetCustomizedString(Unrecognized);
                Assert.Equal("Found unrecognized content at line 1 column 3", leftover.Description);
                Resources.Customizer.ResetAllCustomizedStrings();
                Assert.Equal("The grammar has no start symbol.", Assert.Throws<Exception>(() => new Grammar().Parse("a")).Message);
            }
            finally
            {
                // Resetting here as well means a failed assertion cannot leave customized messages
                // in place for later tests.
                Resources.Customizer.ResetAllCustomizedStrings();
            }
        }
    }
}
