/*
 * Builds an RTF fragment summarising a batch of transactions for display. AddProcessedText starts
 * the string with an overall count, and each other method takes the text so far, appends one
 * colour-coded paragraph for its count and returns the result. The RTF control word \cfN picks
 * entry N of the surrounding document's colour table and \par starts a new paragraph, which is why
 * every appended piece begins with two \par.
 */
namespace alnoNia.SBR2Client
{
    class UpdateDisplayText
    {
        public static string AddProcessedText(int UnProCount, int ProCount)
        {
            // The string is seeded with a colour switch and no paragraph break, so this must be
            // the first piece; later pieces add their own breaks.
            string MessageText = @"\cf2 ";
            if (UnProCount == 0)
            {
                MessageText += "All transactions have been processed.";
            }
            else
            {
                // For example UnProCount 2 and ProCount 3 give "3 of 5 transactions have been
                // processed." When UnProCount is 0 the wording ignores ProCount, even if that is
                // also 0.
                MessageText += ProCount + " of " + (ProCount + UnProCount) + " transactions have been processed.";
            }

            return MessageText;
        }

        public static string AddOKText(string MessageText, int OKCount)
        {

            // A zero count adds nothing; 1 gets singular wording and every other value, negatives
            // included, gets plural wording.
            switch (OKCount)
            {
                case 0:
                    break;
                case 1:
                    MessageText += @"\cf4 \par \par " + OKCount;
                    MessageText += " transaction was processed sucessfully.";
                    break;
                default:
                    MessageText += @"\cf4 \par \par " + OKCount;
                    MessageText += " transactions were processed sucessfully.";
                    break;
            }

            return MessageText;
        }

        public static string AddNoRespText(string MessageText, int NoRespCount)
        {
            switch (NoRespCount)
            {
                case 0:
                    break;
                case 1:
                    MessageText += @"\cf4 \par \par " + NoRespCount;
                    MessageText += " transaction was processed but no response was recieved.";
                    break;
                default:
                    MessageText += @"\cf4 \par \par " + NoRespCount;
                    MessageText += " transactions were processed but no responses were recieved.";
                    break;
            }

            return MessageText;
        }

        public static string AddErrorText(string MessageText, int FailCount)
        {

            switch (FailCount)
            {
                case 0:
                    break;
                case 1:
                    // Failures and skipped transactions use colour 1, while successes and missing
                    // responses use colour 4.
                    MessageText += @"\cf1 \par \par " + FailCount;
                    MessageText += " transaction FAILED to be processed sucessfully.";
                    break;
                default:
                    MessageText += @"\cf1 \par \par " + FailCount;
                    MessageText += " transactions FAILED to be processed sucessfully.";
                    break;
            }

            return MessageText;
        }

        public static string AddUnProcessedText(string MessageText, int UnProCount)
        {
            switch (UnProCount)
            {
                case 0:
                    break;
                case 1:
                    MessageText += @"\cf1 \par \par " + UnProCount;
                    MessageText += " transaction was skipped.";
                    break;
                default:
                    MessageText += @"\cf1 \par \par " + UnProCount;
                    MessageText += " transactions were skipped.";
                    break;
            }

            return MessageText;
        }

        /// <summary>
        /// Adds closing advice based only on whether each count is non-zero, not on its size; when
        /// both apply, the no-response advice comes before the error advice.
        /// </summary>
        public static string AddFinalText(string MessageText, int ErrorCount, int NoRespCount)
        {
            if (NoRespCount != 0)
            {
                MessageText += @"\cf4 \par \par There were one or more transactions which did not recieve a response.";
                    MessageText += @"\par Please try again later.";
            }

            if (ErrorCount != 0)
            {
                MessageText += @"\cf1 \par \par There were one or more transactions where there where errors.";
                MessageText += @"\par You may need to contect e-PayDay Support for assistance.";
            }

            return MessageText;
        }
    }
}
