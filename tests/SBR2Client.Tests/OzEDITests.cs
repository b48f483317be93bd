using alnoNia.SBR2Client;
using SBR2Gateway;
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SBR2Client.Tests
{
    [Collection("SBR2")]
    public class OzEDITests
    {
        const string PAYLOAD = "<PAYEVNT><Rp><ABN>12345678901</ABN></Rp></PAYEVNT>";

        [Fact]
        public void QueuedSubmissionIsSentAndAnswered()
        {
            DataFolder Data = new DataFolder("<ClientUUID>client-1</ClientUUID>");
            Data.Queue(Data.Entry("O", "0001", PAYLOAD));
            MainForm Form = DataFolder.Run();

            Assert.NotEqual("", Data.Node("SBR/Incomming/STP/Processed"));
            Assert.Equal(Data.Node("SBR/Incomming/STP/MessageID"), Data.Node("SBR/Outgoing/STP/MessageID"));
            Assert.NotEqual("", Data.Node("SBR/Outgoing/STP/MessageID"));
            Assert.NotEqual("", Data.Node("SBR/Outgoing/STP/Processed"));
            Assert.Equal("None", Data.Node("SBR/Outgoing/STP/ErrorLevel"));
            Assert.True(Data.Exists("Receive", "0001", "Response.dat"));
            Assert.True(Data.Exists("Receive", "0001", "Response.xml"));
            Assert.True(Data.Exists("Receive", "0001", "Transaction.log"));
            Assert.Contains("1 transaction was processed sucessfully.", DataFolder.Report(Form));
            // The client stamps Processed as "HH:mm dd/MM/yyyy"; the window of five minutes allows
            // for the run's length.
            Assert.InRange(DateTime.ParseExact(Data.Node("SBR/Outgoing/STP/Processed"), "HH:mm dd/MM/yyyy", null), DateTime.Now.AddMinutes(-5), DateTime.Now);
            Assert.Contains(Application.OpenForms.Cast<Form>(), Open => Open.GetType().Name == "BalloonWindow");
            Form.Close();
        }

        [Fact]
        public void ATOErrorIsReportedAndItemsWithoutClientIDAreSkipped()
        {
            // No Client.xml: 0001 carries its own ClientID and reaches the gateway, which rejects
            // the payload; 0002 has no ID anywhere and is skipped.
            DataFolder Data = new DataFolder(null);
            Data.Queue(Data.Entry("O", "0001", "not xml", "<ClientID>client-1</ClientID>"), Data.Entry("O", "0002", PAYLOAD));
            string Report = DataFolder.Report(DataFolder.Run());

            Assert.Contains("GATEWAY.PAYLOAD.NOT.XML (Error)", Report);
            Assert.Equal("StatusATOError", Data.Node("SBR/Outgoing/STP/ErrorLevel"));
            Assert.Contains("The OzEDI Client ID is missing.", Report);
            Assert.Equal("", Data.Node("SBR/Incomming/STP[FilePath='0002']/Processed"));
            Assert.Contains("1 transaction FAILED", Report);
            Assert.Contains("1 transaction was skipped.", Report);
        }

        [Fact]
        public void WrongPasswordLeavesTheSubmissionQueued()
        {
            DataFolder Data = new DataFolder("<ClientUUID>client-1</ClientUUID>");
            Data.Queue(Data.Entry("O", "0001", PAYLOAD));
            // Gateway statics outlive the test, so the password is put back in finally even when
            // the run fails.
            Gateway.Password = "another";
            string Report;
            try
            {
                Report = DataFolder.Report(DataFolder.Run());
            }
            finally
            {
                Gateway.Password = OzEDIHub.OZEDI_PASSWORD;
            }

            Assert.Contains("Error connecting to remote server.", Report);
            Assert.Contains("Unauthorized: Bad credentials", Report);
            // A failed login leaves the entry unprocessed and writes no Outgoing record.
            Assert.Equal("", Data.Node("SBR/Incomming/STP/Processed"));
            Assert.Null(Data.Node("SBR/Outgoing/STP"));
        }

        [Fact]
        public void AnswerNotReadyIsCollectedByALaterRun()
        {
            DataFolder Data = new DataFolder("<ClientUUID>client-1</ClientUUID>");
            Data.Queue(Data.Entry("O", "0001", PAYLOAD));
            // With Polls at 1 this run gets no answer; reset to 0 so the next run and other tests
            // get one at once.
            Gateway.Polls = 1;
            string Report;
            try
            {
                Report = DataFolder.Report(DataFolder.Run());
            }
            finally
            {
                Gateway.Polls = 0;
            }
            Assert.Contains("1 transaction was processed but no response was recieved.", Report);
            Assert.Equal("StatusTryAgainLater", Data.Node("SBR/Outgoing/STP/ErrorLevel"));
            Assert.Equal("", Data.Node("SBR/Outgoing/STP/Processed"));

            // Same DataFolder, so the second run finds the Outgoing entry still waiting.
            Report = DataFolder.Report(DataFolder.Run());
            Assert.Contains("1 transaction was processed sucessfully.", Report);
            Assert.NotEqual("", Data.Node("SBR/Outgoing/STP/Processed"));
        }

        [Fact]
        public void ClosingTheWindowSkipsTheItemsNotReached()
        {
            DataFolder Data = new DataFolder("<ClientUUID>client-1</ClientUUID>");
            Data.Queue(Data.Entry("O", "0001", PAYLOAD), Data.Entry("O", "0002", PAYLOAD));
            // The box is taken before Close, because the form is disposed afterwards.
            System.Windows.Forms.Control Box = null;
            MainForm Form = DataFolder.Run(Running =>
            {
                Box = Running.Controls.Find("RichTextReport", true)[0];
                // Closed once the run has started: the first item finishes, the second is never
                // reached.
                Running.Close();
            });
            // Pumps the close through so the form is disposed.
            System.Windows.Forms.Application.DoEvents();

            Assert.Contains("1 transaction was skipped.", Box.Text);
            Assert.NotEqual("", Data.Node("SBR/Outgoing/STP[FilePath='0001']/Processed"));
            Assert.Equal("", Data.Node("SBR/Incomming/STP[FilePath='0002']/Processed"));
            Assert.True(Form.IsDisposed);
        }
    }
}
