/*
 * Builds and strips RTF markup: DOC_START opens a document with a four-colour table, the constants
 * switch colour and bold and break paragraphs, and RTStripAllControlCharacters turns text built
 * from them back into plain text.
 */
using System;

namespace alnoNia.SBR2Client
{
    class RT
    {
        public const string CRLF = @"\par ";
        public const string RED = @"\cf1 ";
        public const string BLUE = @"\cf2 ";
        public const string ORANGE = @"\cf3 ";
        public const string GREEN = @"\cf4 ";
        public const string BLACK = @"\cf0 ";
        public const string BOLD_START = @"\b ";
        public const string BOLD_END = @"\b0";

        public static string DOC_START()
        {
            // The table opens with an empty entry, so \cf0 is the default colour and \cf1 to \cf4
            // select the four listed colours in order.
            return @"{\rtf1\ansi {\colortbl ;\red255\green0\blue0;\red0\green77\blue187;\red255\green192\blue0;\red0\green176\blue80;}";
        }

        public static string DOC_END()
        {
            return @" }";
        }

        public static string RTBoldText(string Text)
        {
            return @"" + RT.BOLD_START + Text + RT.BOLD_END;
        }

        /// <summary>
        /// Removes only the markers defined here, the whole document header first, and turns each
        /// \par into a newline; other RTF codes stay in the text.
        /// </summary>
        public static string RTStripAllControlCharacters(string Text)
        {
            Text = Text.Replace(RT.DOC_START(), "");

            Text = Text.Replace(RT.RED, "");
            Text = Text.Replace(RT.BLUE, "");
            Text = Text.Replace(RT.ORANGE, "");
            Text = Text.Replace(RT.GREEN, "");
            Text = Text.Replace(RT.BLACK, "");
            Text = Text.Replace(RT.BOLD_START, "");
            Text = Text.Replace(RT.BOLD_END, "");
            Text = Text.Replace(RT.CRLF, Environment.NewLine);

            Text = Text.Replace(RT.DOC_END(), "");
            return Text;
        }

    }
}
