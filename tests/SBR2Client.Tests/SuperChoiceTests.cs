/*
 * Runs SuperChoice entries (channel S) through the window against the local gateway, then checks
 * the files and Process.xml nodes left behind, for one successful submission and for a queue of
 * failing ones.
 */
using alnoNia.SBR2Client;
using Xunit;

namespace SBR2Client.Tests
{
    [Collection("SBR2")]
    public class SuperChoiceTests
    {
        const string PAYLOAD = "<PAYEVNT><Rp><ABN>12345678901</ABN></Rp></PAYEVNT>";
        /// <summary>
        /// Login elements travel in each entry's Extra. The password is escaped because it is
        /// spliced straight into the XML text.
        /// </summary>
        static readonly string Login = "<Username>" + OzEDIHub.OZEDI_USERNAME + "</Username><Password>" + System.Security.SecurityElement.Escape(OzEDIHub.OZEDI_PASSWORD) + "</Password>";

        [Fact]
        public void QueuedSubmissionIsSentAndAnswered()
        {
            DataFolder Data = new DataFolder(null);
            Data.Queue(Data.Entry("S", "0001", PAYLOAD, Login));
            MainForm Form = DataFolder.Run();

            // A successful pass leaves FileValidation.xml in the entry's Send folder, stamps
            // Processed, adds an Outgoing entry with the same MessageID, and writes the response
            // under Receive.
            Assert.True(Data.Exists("Send", "0001", "FileValidation.xml"));
            Assert.NotEqual("", Data.Node("SBR/Incomming/STP/Processed"));
            Assert.Equal(Data.Node("SBR/Incomming/STP/MessageID"), Data.Node("SBR/Outgoing/STP/MessageID"));
            Assert.NotEqual("", Data.Node("SBR/Outgoing/STP/Processed"));
            Assert.Equal("None", Data.Node("SBR/Outgoing/STP/ErrorLevel"));
            Assert.True(Data.Exists("Receive", "0001", "Response.xml"));
            Assert.Contains("1 transaction was processed sucessfully.", DataFolder.Report(Form));
            Form.Close();
        }

        [Fact]
        public void FailedLoginOrValidationUploadsNothing()
        {
            DataFolder Data = new DataFolder(null);
            // One queue holds three problems: a bad login, a payload that is not XML, and an entry
            // with no login at all.
            Data.Queue(Data.Entry("S", "0001", PAYLOAD, "<Username>nobody</Username><Password>wrong</Password>"),
                Data.Entry("S", "0002", "not xml", Login), Data.Entry("S", "0003", PAYLOAD));
            string Report = DataFolder.Report(DataFolder.Run());

            Assert.Contains("Username or password is invalid.", Report);
            // The rejected login stops the entry before any validation file is written.
            Assert.False(Data.Exists("Send", "0001", "FileValidation.xml"));
            Assert.Contains("Data has failed pre-submission validation.", Report);
            Assert.Contains("PRE_SUBMISSION_FAILED_VALIDATION", System.IO.File.ReadAllText(System.IO.Path.Combine(Data.SBR2, "Send", "0002", "FileValidation.xml")));
            Assert.Contains("The SuperChoice Username is missing. The SuperChoice Password is missing.", Report);
            // The predicate selects the 0002 entry, whose Processed stays empty after it fails
            // validation.
            Assert.Equal("", Data.Node("SBR/Incomming/STP[FilePath='0002']/Processed"));
            // The result is null, not empty: no Outgoing entry is made when nothing is uploaded.
            Assert.Null(Data.Node("SBR/Outgoing/STP"));
            Assert.Contains("2 transactions FAILED", Report);
            Assert.Contains("1 transaction was skipped.", Report);
        }
    }
}
