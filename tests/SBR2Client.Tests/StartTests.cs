/*
 * Checks how the main window shows and saves the client ID, and how Config.Load reads Client.xml.
 * Each test builds its own DataFolder, runs the window until its queue task ends, then drives
 * controls that it finds by name. A save is checked two ways: by reading Client.xml back through
 * Config.Load, and through the form's Session.
 */
using alnoNia.SBR2Client;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace SBR2Client.Tests
{
    [Collection("SBR2")]
    public class StartTests
    {
        [Fact]
        public void WindowShowsTheClientIDAndSaveWritesIt()
        {
            DataFolder Data = new DataFolder("<ClientUUID>client-1</ClientUUID>");
            MainForm Form = DataFolder.Run();
            TextBox ClientID = (TextBox)Form.Controls.Find("TextClientID", true)[0];
            Assert.Equal("client-1", ClientID.Text);

            ClientID.Text = "client-2";
            ((Button)Form.Controls.Find("ButtonSave", true)[0]).PerformClick();
            // OzEDI must be set before Config.Load fills it. The same object is reused further
            // down, so the second load overwrites these values.
            Common.SessionInformation Loaded = new Common.SessionInformation { OzEDI = new Common.Credentials() };
            Config.Load(Data.SBR2, Loaded);
            Assert.Equal("client-2", Loaded.OzEDI.ClientID);
            Assert.Equal("client-2", Form.Session.OzEDI.ClientID);

            // Client.xml is rewritten outside the form with only a Delay. The second save must
            // keep that Delay of 5 while storing the new ID.
            File.WriteAllText(Path.Combine(Data.SBR2, "Client.xml"), "<Client><Delay>5</Delay></Client>");
            ClientID.Text = "client-4";
            ((Button)Form.Controls.Find("ButtonSave", true)[0]).PerformClick();
            Config.Load(Data.SBR2, Loaded);
            Assert.Equal("client-4", Loaded.OzEDI.ClientID);
            Assert.Equal(5, Loaded.Delay);
            Form.Close();
        }

        [Fact]
        public void SaveErrorIsShownAndTheSessionKeepsItsID()
        {
            DataFolder Data = new DataFolder(null);
            // With the SBR2 folder gone, the save has nowhere to write.
            Directory.Delete(Data.SBR2);
            MainForm Form = DataFolder.Run();
            ((TextBox)Form.Controls.Find("TextClientID", true)[0]).Text = "client-3";

            string Shown = null;
            // PerformClick does not return while the message box is open. This timer ticks inside
            // the box's message loop, finds the box by its type name, reads its text from a
            // private field by reflection, and closes it.
            Timer Closer = new Timer { Interval = 100 };
            Closer.Tick += (sender, e) =>
            {
                Form Box = Application.OpenForms.Cast<Form>().FirstOrDefault(Open => Open.GetType().Name == "MessageBoxForm");
                // Ticks before the box opens do nothing, and the timer stops after closing one
                // box.
                if (Box == null)
                    return;
                Shown = (string)Box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Box);
                Box.Close();
                Closer.Stop();
            };
            Closer.Start();
            ((Button)Form.Controls.Find("ButtonSave", true)[0]).PerformClick();

            Assert.StartsWith("Problem saving data", Shown);
            // The session keeps the empty ID from the missing Client.xml, not the typed client-3,
            // because the save failed.
            Assert.Equal("", Form.Session.OzEDI.ClientID);
            Form.Close();
        }

        [Fact]
        public void ConfigLoadRules()
        {
            DataFolder Data = new DataFolder(null);
            // Each tuple holds the Client.xml content, the expected Delay and the expected
            // DemoMode. A missing, zero or non-numeric delay gives 2, while Delay 5 with DemoMode
            // y gives 5 and true.
            foreach (var Case in new[] { Tuple.Create("", 2, false), Tuple.Create("<Delay>0</Delay>", 2, false), Tuple.Create("<Delay>soon</Delay>", 2, false),
                Tuple.Create("<Delay>5</Delay><DemoMode>y</DemoMode>", 5, true) })
            {
                File.WriteAllText(Path.Combine(Data.SBR2, "Client.xml"), "<Client>" + Case.Item1 + "</Client>");
                Common.SessionInformation Session = new Common.SessionInformation { OzEDI = new Common.Credentials() };
                Config.Load(Data.SBR2, Session);
                Assert.Equal(Case.Item2, Session.Delay);
                Assert.Equal(Case.Item3, Session.DemoMode);
                // With no ClientUUID, the ID is empty rather than null.
                Assert.Equal("", Session.OzEDI.ClientID);
            }
        }
    }
}
