/*
 * Reads and writes the Client.xml settings file in the SBR2 root folder. Load fills a session with
 * the client id, demo flag and delay, starting from defaults so that a missing file or element
 * leaves those defaults in place. Save writes only the ClientUUID element, creating the file with
 * a Client root when it does not exist, and reports failure as a returned message rather than an
 * exception.
 */
using System;

using System.Xml;
using System.IO;

namespace alnoNia.SBR2Client
{
    class Config
    {
        /// <summary>
        /// Session and Session.OzEDI must be non-null.
        /// </summary>
        public static void Load(string SBR2RootPath,Common.SessionInformation Session)
        {
            Session.OzEDI.ClientID = "";
            Session.Delay = Common.TRANSACTION_DELAY;
            Session.DemoMode = false;

            if (File.Exists(SBR2RootPath + @"\Client.xml"))
            {
                XmlDocument DocClient = new XmlDocument();
                DocClient.Load(SBR2RootPath + @"\Client.xml");

                // Presence is tested by tag name anywhere in the document, but the value is read
                // from the Client/ClientUUID path.
                if( DocClient.GetElementsByTagName("ClientUUID").Count >0 )
                {
                    XmlNode EntryX = DocClient.SelectSingleNode("Client/ClientUUID");
                    Session.OzEDI.ClientID = EntryX.InnerText;
                }
                if (DocClient.GetElementsByTagName("DemoMode").Count > 0)
                {
                    XmlNode EntryX = DocClient.SelectSingleNode("Client/DemoMode");
                    try
                    {
                        // Case-insensitive, so "y" or "Y" turns demo mode on; any other text
                        // leaves it false.
                        if (EntryX.InnerText.ToUpper() == "Y")
                        {
                            Session.DemoMode = true;
                        }
                    }
                    catch (Exception)
                    {
                        Session.DemoMode = false;
                    }
                }
                if (DocClient.GetElementsByTagName("Delay").Count > 0)
                {
                    XmlNode EntryX = DocClient.SelectSingleNode("Client/Delay");
                    try
                    {
                        // Non-numeric text such as "abc" makes int.Parse throw, and the catch
                        // restores the default.
                        Session.Delay = int.Parse(EntryX.InnerText);
                    }
                    catch (Exception)
                    {
                        Session.Delay = Common.TRANSACTION_DELAY;
                    }
                }

            }
            // Also applies when there is no file, and replaces parsed values of zero or below: "0"
            // or "-3" become TRANSACTION_DELAY, which is 2.
            if (Session.Delay <=0 )
            {
                Session.Delay = Common.TRANSACTION_DELAY;
            }
        }

        
        /// <summary>
        /// Returns "" on success; any exception from loading, editing or saving is caught and
        /// returned as "Problem saving data" plus the exception message.
        /// </summary>
        public static string Save(string SBR2RootPath, string ClientID)
        {
            XmlDocument DocClient = new XmlDocument();
            String ErrorMessage;
            try
            {
                ErrorMessage = "";

              if (File.Exists(SBR2RootPath + @"\Client.xml"))
               { 
                    DocClient.Load(SBR2RootPath + @"\Client.xml");

                    if (DocClient.GetElementsByTagName("ClientUUID").Count > 0)
                    {
                        XmlNode EntryX = DocClient.SelectSingleNode("Client/ClientUUID");
                        EntryX.InnerText = ClientID;
                    }
                    else
                    {
                        XmlElement elC = DocClient.CreateElement("ClientUUID");
                        elC.InnerText = ClientID;
                        // Expects an existing Client root element.
                        DocClient.SelectSingleNode("Client").AppendChild(elC);
                    }

                } else {
                    // Create Xml declaration
                    XmlDeclaration xmldecl;
                    xmldecl = DocClient.CreateXmlDeclaration("1.0", "UTF-8", null);
                    // A new document has no DocumentElement, so root is null, and InsertBefore
                    // with a null reference node appends the declaration; it therefore comes
                    // before the Client element added next.
                    XmlElement root = DocClient.DocumentElement;
                    DocClient.InsertBefore(xmldecl, root);

                    // Create the root element node and insert it after the xml declaration.
                    XmlElement el1 = DocClient.CreateElement("Client");
                    DocClient.AppendChild(el1);
                    XmlElement elC = DocClient.CreateElement("ClientUUID");
                    elC.InnerText =ClientID;
                    el1.AppendChild(elC);
                }
                DocClient.Save(SBR2RootPath + @"\Client.xml");
            } catch (Exception  ex ) {
                ErrorMessage = "Problem saving data" + Environment.NewLine + ex.Message;
            }
            return ErrorMessage;
        }

    }
}
