/*
 * Builds the shared fixture and the per-test files that the SBR2 client tests run against. StandIn
 * is shared by every class in the SBR2 collection. It starts a local gateway on a free loopback
 * port, points both host settings at it, and on Dispose writes back the registry data folder value
 * it read at start. Each DataFolder makes a fresh temporary root, records it in the registry, and
 * writes Client.xml and queued entries into its SBR2 subfolder. Run shows MainForm and pumps
 * messages until its QueueRun task ends or 60 seconds pass. Node, Exists and Report then read back
 * what the run left.
 */
using alnoNia.SBR2Client;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace SBR2Client.Tests
{
    // The gateways' stand-in on this machine, the settings pointed at it, and DataFolder put back afterwards.
    public class StandIn : IDisposable
    {
        /// <summary>
        /// This is read when the fixture is built, before any DataFolder overwrites the registry
        /// value, so Dispose can restore it.
        /// </summary>
        readonly string OldDataFolder = Common.GetRegKey(Global.REGKEY_32BIT_PATH_CLOUD, Global.REGKEY_DATA_FOLDER_REG_KEY);

        public StandIn()
        {
            // Port 0 lets the OS pick a free port. The listener is stopped before the gateway
            // starts so the gateway can bind that same port.
            TcpListener Free = new TcpListener(IPAddress.Loopback, 0);
            Free.Start();
            string Host = "http://127.0.0.1:" + ((IPEndPoint)Free.LocalEndpoint).Port;
            Free.Stop();
            SBR2Gateway.Gateway.Start(Host + "/", OzEDIHub.OZEDI_USERNAME, OzEDIHub.OZEDI_PASSWORD);
            // Both hosts get the same address, so OzEDI and SuperChoice calls reach the one local
            // gateway.
            alnoNia.SBR2Client.Properties.Settings.Default["OzEDIHost"] = Host;
            alnoNia.SBR2Client.Properties.Settings.Default["SuperChoiceHost"] = Host;
        }

        public void Dispose()
        {
            Registry.SetValue(Global.REGKEY_32BIT_PATH_CLOUD, Global.REGKEY_DATA_FOLDER_REG_KEY, OldDataFolder);
        }
    }

    /// <summary>
    /// Classes marked with Collection("SBR2") share one StandIn. xUnit runs a collection's tests
    /// one at a time, so they never change the registry or settings at the same time.
    /// </summary>
    [CollectionDefinition("SBR2")]
    public class SBR2Collection : ICollectionFixture<StandIn> { }

    // A DataFolder of the payroll program's, set in the registry, with the SBR2 client's files in it.
    class DataFolder
    {
        public readonly string SBR2;

        public DataFolder(string ClientXml)
        {
            // A GUID folder name gives each test its own empty root, so no files from earlier
            // tests are seen.
            string Root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            SBR2 = Path.Combine(Root, "SBR2");
            Directory.CreateDirectory(SBR2);
            // Each new DataFolder replaces this registry value, which StandIn saved before the
            // first test and restores after the last.
            Registry.SetValue(Global.REGKEY_32BIT_PATH_CLOUD, Global.REGKEY_DATA_FOLDER_REG_KEY, Root);
            // Null writes no Client.xml at all. Any string, even an empty one, is wrapped in a
            // Client element.
            if (ClientXml != null)
                File.WriteAllText(Path.Combine(SBR2, "Client.xml"), "<Client>" + ClientXml + "</Client>");
        }

        // An incoming entry as the payroll program queues it, with its payload.
        public string Entry(string Channel, string FilePath, string Payload, string Extra = "")
        {
            // The payload goes under the folder the entry's FilePath names. For example, FilePath
            // 0001 gives SBR2/Send/0001/Payload.dat and the trading name Trader 0001, with Extra
            // placed just after Channel.
            Directory.CreateDirectory(Path.Combine(SBR2, "Send", FilePath));
            File.WriteAllText(Path.Combine(SBR2, "Send", FilePath, "Payload.dat"), Payload);
            return "<STP><Channel>" + Channel + "</Channel>" + Extra + "<FilePath>" + FilePath + "</FilePath><Created /><Processed /><Cancelled /><TradingName>Trader " + FilePath +
                "</TradingName><Description>Pay run</Description><MessageID /><CompanyID>1</CompanyID><CompanyABN>12345678901</CompanyABN><Intermediary>N</Intermediary><TypeCode>P</TypeCode><SubmissionID>1</SubmissionID></STP>";
        }

        public void Queue(params string[] Entries)
        {
            // This replaces Process.xml whole, putting all entries under Incomming and leaving
            // Outgoing empty; the tests' XPath queries use these same element names.
            File.WriteAllText(Path.Combine(SBR2, "Process.xml"), "<SBR><Incomming>" + string.Concat(Entries) + "</Incomming><Outgoing /></SBR>");
        }

        // Starts the window as Program.Main does and lets it run the queue to its end.
        public static MainForm Run(Action<MainForm> WhileRunning = null)
        {
            // With this context, continuations posted by the form's tasks run on this thread
            // whenever DoEvents pumps messages.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            MainForm Form = new MainForm();
            Form.Show();
            Stopwatch Clock = Stopwatch.StartNew();
            // The loop keeps going while QueueRun has not been created yet or has not finished,
            // with a 60 second cap.
            while ((Form.QueueRun == null || !Form.QueueRun.IsCompleted) && Clock.Elapsed.TotalSeconds < 60)
            {
                Application.DoEvents();
                // WhileRunning is called once, on the first pass after QueueRun exists, and then
                // cleared.
                if (WhileRunning != null && Form.QueueRun != null)
                {
                    WhileRunning(Form);
                    WhileRunning = null;
                }
                Thread.Sleep(10);
            }
            Application.DoEvents();
            // A timeout, fault or cancel fails here; if QueueRun never appeared, reading its
            // Status throws instead.
            Assert.Equal(TaskStatus.RanToCompletion, Form.QueueRun.Status);
            return Form;
        }

        public static string Report(MainForm Form)
        {
            // Searches child controls at any depth and takes the first match; throws if none is
            // named RichTextReport.
            return Form.Controls.Find("RichTextReport", true)[0].Text;
        }

        public string Node(string XPath)
        {
            XmlDocument DocProcess = new XmlDocument();
            DocProcess.Load(Path.Combine(SBR2, "Process.xml"));
            XmlNode Node = DocProcess.SelectSingleNode(XPath);
            // Process.xml is reloaded on every call so it shows what the client wrote. A missing
            // node gives null, which tells it apart from an empty one.
            return Node == null ? null : Node.InnerText;
        }

        public bool Exists(params string[] Parts)
        {
            // Parts are joined under SBR2, so Exists("Receive", "0001", "Response.xml") checks
            // SBR2/Receive/0001/Response.xml.
            return File.Exists(Path.Combine(SBR2, Path.Combine(Parts)));
        }
    }
}
