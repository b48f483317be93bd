/*
 * Locates the e-PayDay BE data folder through the registry and keeps a Process.xml log under an
 * SBR2 root folder. In that log, each STP submission gets an entry under SBR/Outgoing, and the
 * entry is later stamped with its outcome. UpdateProcessFileNewOutgoingNode appends the entry. The
 * two Update methods reload the file, find the entry whose FilePath equals one of the queue item's
 * folders and fill in status fields, so the entry must already exist when they run. Each method
 * loads, edits and saves the whole file on its own and retries a failed save once after a pause,
 * while the nested classes and enums carry session, credential, queue and result data between
 * these calls.
 */
using Microsoft.Win32;
using RestSharp;
using System;
using System.Net;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data;
using System.Xml;
using System.IO;
using System.Threading;
using System.Data.SqlTypes;

namespace alnoNia.SBR2Client
{
    public class Common
    {
        /// <summary>
        /// Default for Session.Delay; Config.Load falls back to it when the Client.xml value is
        /// missing, unparsable or not positive.
        /// </summary>
        public const int TRANSACTION_DELAY = 2;

        /// <summary>
        /// Checks registry locations in order and returns a full key path ending in the DataFolder
        /// value name rather than the folder itself. Unlike ReturnApplicationRootPath it does not
        /// check HKLM without Wow6432Node, and when nothing is found it still returns the HKCU
        /// Wow6432Node path.
        /// </summary>
        public static string ReturnApplicationRegPath()
        {
            if (GetRegKey(@"HKEY_CURRENT_USER\SOFTWARE\Wow6432Node\e-PayDay\e-PayDay BE", @"DataFolder") != "")
                return @"HKEY_CURRENT_USER\SOFTWARE\Wow6432Node\e-PayDay\e-PayDay BE\DataFolder";
            else if (GetRegKey(@"HKEY_CURRENT_USER\SOFTWARE\e-PayDay\e-PayDay BE", @"DataFolder") != "")
                return @"HKEY_CURRENT_USER\SOFTWARE\e-PayDay\e-PayDay BE\DataFolder";
            else if (GetRegKey(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\e-PayDay\e-PayDay BE", @"DataFolder") != "")
                return @"HKEY_CURRENT_USER\SOFTWARE\Wow6432Node\e-PayDay\e-PayDay BE\DataFolder";
            else
                return @"HKEY_CURRENT_USER\SOFTWARE\Wow6432Node\e-PayDay\e-PayDay BE\DataFolder";
        }

        public static string ReturnApplicationRootPath()
        {
            // Tries four locations in order (HKCU Wow6432Node, HKCU, HKLM Wow6432Node, HKLM) and
            // keeps the first non-empty DataFolder; because GetRegKey maps a missing value to "",
            // the result is "" when none is set.
            string ProductPath = GetRegKey(@"HKEY_CURRENT_USER\SOFTWARE\Wow6432Node\e-PayDay\e-PayDay BE", @"DataFolder");
            if (ProductPath == "")
            {
                ProductPath = GetRegKey(@"HKEY_CURRENT_USER\SOFTWARE\e-PayDay\e-PayDay BE", @"DataFolder");
                if (ProductPath == "")
                {
                    ProductPath = GetRegKey(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\e-PayDay\e-PayDay BE", @"DataFolder");
                    if (ProductPath == "")
                    {
                        ProductPath = GetRegKey(@"HKEY_LOCAL_MACHINE\SOFTWARE\e-PayDay\e-PayDay BE", @"DataFolder");
                    }
                }
            }
            return ProductPath;
        }

        //Returns the registry value for the given key path, or an empty string when missing
        public static string GetRegKey(string RegKeyPath, string RegKey)
        {
            // Registry.GetValue returns the supplied default null when the value name or key is
            // absent; the cast needs a string value, so a non-string registry type such as a DWORD
            // throws InvalidCastException.
            string RegValue = (string)Registry.GetValue(RegKeyPath, RegKey, null);

            if (RegValue != null)
            {
                return RegValue;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Appends one entry recording channel, credentials, receive folder and company and
        /// submission identifiers. Processed, Cancelled, ErrorLevel and ErrorAt start empty and are
        /// filled later by UpdateProcessFileUpdateOutgoingProcessed, which finds this entry by
        /// FilePath.
        /// </summary>
        public static void UpdateProcessFileNewOutgoingNode(QueueItem QI, ProcessTypeEnum ProcessType,string SBR2RootPath)
        {
            string ProcessTypeAsString = "";
            XmlDocument XMLdata;
            XmlNode RootOutgoingNode, Entry;

            // Only STP is mapped; any other ProcessType leaves the element name empty.
            switch (ProcessType)
            {
                case ProcessTypeEnum.STP:
                    ProcessTypeAsString = "STP";
                    break;
            }

            XMLdata = new XmlDocument();
            XMLdata.Load(SBR2RootPath + @"\Process.xml");
            // Process.xml must already contain an SBR root with an Outgoing child; the file is
            // loaded fresh so entries written by earlier calls are kept.
            RootOutgoingNode = XMLdata.SelectSingleNode("SBR/Outgoing");
            
            Entry = XMLdata.CreateElement(ProcessTypeAsString);
            RootOutgoingNode.AppendChild(Entry);

            InsertNewNode(XMLdata, Entry, "Channel", QI.ChannelType);
            // Username and Password are written only when non-empty, so readers of the file must
            // allow for them to be absent.
            if (QI.Credentials.Username != string.Empty)
            {
                InsertNewNode(XMLdata, Entry, "Username", QI.Credentials.Username);
            }

            if (QI.Credentials.Password != string.Empty)
                InsertNewNode(XMLdata, Entry, "Password", QI.Credentials.Password);

            // FilePath holds the receive folder, which is the key
            // UpdateProcessFileUpdateOutgoingProcessed matches against.
            InsertNewNode(XMLdata, Entry, "FilePath", QI.ReceiveDataFolder);

            // The "/" in a custom format is replaced by the current culture's date separator, so
            // the stored text can differ between machines; the time comes first, e.g. 9:05 in the
            // morning is written as "09:05 " followed by the date.
            InsertNewNode(XMLdata, Entry, "Created", DateTime.Now.ToString("HH:mm dd/MM/yyyy"));
            InsertNewNode(XMLdata, Entry, "Processed");
            InsertNewNode(XMLdata, Entry, "Cancelled");
            InsertNewNode(XMLdata, Entry, "TradingName", QI.CompanyTradingName);
            InsertNewNode(XMLdata, Entry, "Description", QI.Description);
            InsertNewNode(XMLdata, Entry, "ErrorLevel");
            InsertNewNode(XMLdata, Entry, "ErrorAt");

            InsertNewNode(XMLdata, Entry, "MessageID", QI.MessageID);
            InsertNewNode(XMLdata, Entry, "CompanyID", QI.CompanyID);
            InsertNewNode(XMLdata, Entry, "ClientID", QI.Credentials.ClientID);
            InsertNewNode(XMLdata, Entry, "CompanyABN", QI.CompanyABN);

            InsertNewNode(XMLdata, Entry, "Intermediary", QI.Intermediary);
            InsertNewNode(XMLdata, Entry, "TypeCode", QI.TypeCode);
            InsertNewNode(XMLdata, Entry, "SubmissionID", QI.SubmissionID);
            // On a save failure the thread blocks for 20 seconds and saves once more; a second
            // failure propagates to the caller.
            try
            {
                XMLdata.Save(SBR2RootPath + @"\Process.xml");
            }
            catch (Exception ex)
            {
                //If file failes to save due to being used wait for 20 seconds and then try to save agian
                System.Threading.Thread.Sleep(20000);
                XMLdata.Save(SBR2RootPath + @"\Process.xml");
            }
        }
        private static void InsertNewNode(XmlDocument xmlDoc, XmlNode NewRootNode, string ElementName, string InnerText)
        {
            //Insert new element node to specified outer node with given Inner Text
            XmlNode ChildEntry = xmlDoc.CreateElement(ElementName);
            ChildEntry.InnerText = InnerText;
            NewRootNode.AppendChild(ChildEntry);
        }
        private static void InsertNewNode(XmlDocument xmlDoc, XmlNode NewRootNode, string ElementName)
        {
            //Insert new element node to specified outer node with no Inner Text i.e. blank
            XmlNode ChildEntry = xmlDoc.CreateElement(ElementName);
            NewRootNode.AppendChild(ChildEntry);
        }

        /// <summary>
        /// Stamps Processed and overwrites MessageID on SBR/Incomming/STP entries whose FilePath
        /// equals the item's SendDataFolder. It does not stop at the first match, so every matching
        /// entry is updated and the file is saved once per match; with no match nothing is saved.
        /// </summary>
        public static void UpdateProcessFileSaveIncommingProcessed(QueueItem QueueItem, ProcessTypeEnum ProcessType,string SBR2RootPath)
        {
            string ProcessTypeAsString = "";
            XmlDocument DocProcess;
            XmlNodeList ListProcess;

            switch (ProcessType)
            {
                case ProcessTypeEnum.STP:
                    ProcessTypeAsString = @"SBR/Incomming/STP";
                    break;
            }
            //Process File - update Processed time to current time

            DocProcess = new XmlDocument();
            DocProcess.Load(SBR2RootPath + @"\Process.xml");
            ListProcess = DocProcess.SelectNodes(ProcessTypeAsString);

            foreach (XmlNode EntryX in ListProcess)
            {
                XmlNode EntryY = EntryX.SelectSingleNode("FilePath");
                if (EntryY.InnerText == QueueItem.SendDataFolder)
                {
                    XmlNode tEntry = EntryX.SelectSingleNode("Processed");
                    tEntry.InnerText = DateTime.Now.ToString("HH:mm dd/MM/yyyy");

                    tEntry = EntryX.SelectSingleNode("MessageID");
                    tEntry.InnerText = QueueItem.MessageID;

                    // Same single retry after 20 seconds as the other save points.
                    try
                    {
                        DocProcess.Save(SBR2RootPath + @"\Process.xml");
                    }
                    catch (Exception ex)
                    {
                        //If file failes to save due to being used wait for 20 seconds and then try to save agian
                        System.Threading.Thread.Sleep(20000);
                        DocProcess.Save(SBR2RootPath + @"\Process.xml");
                    }

                }
            }

        }

        /// <summary>
        /// Records the item's result on the SBR/Outgoing/STP entry whose FilePath equals
        /// ReceiveDataFolder, the value written by UpdateProcessFileNewOutgoingNode; with no match
        /// the file is left untouched.
        /// </summary>
        public static void UpdateProcessFileUpdateOutgoingProcessed(QueueItem QueueItem, ProcessTypeEnum ProcessType,string SBR2RootPath)
        {
            string ProcessTypeAsString = "";
            XmlDocument DocProcess;
            XmlNodeList ListProcess;

            switch (ProcessType)
            {
                case ProcessTypeEnum.STP:
                    ProcessTypeAsString = @"SBR/Outgoing/STP";
                    break;
            }

            //Process File - update Processed time to current time
            DocProcess = new XmlDocument();
            DocProcess.Load(SBR2RootPath + @"\Process.xml");
            ListProcess = DocProcess.SelectNodes(ProcessTypeAsString);
          
            foreach (XmlNode EntryX in ListProcess)
            {
                XmlNode EntryY = EntryX.SelectSingleNode("FilePath");
                if (EntryY.InnerText == QueueItem.ReceiveDataFolder)
                {
                    XmlNode tEntry = EntryX.SelectSingleNode("ErrorLevel");
                    // Convert.ToString on an enum writes the member name, e.g.
                    // ErrorTypeEnum.StatusATOWarning becomes "StatusATOWarning", not 15.
                    tEntry.InnerText = Convert.ToString(QueueItem.ReturnInfo.ErrorType);

                    tEntry = EntryX.SelectSingleNode("ErrorAt");
                    tEntry.InnerText = Convert.ToString(QueueItem.ReturnInfo.ErrorAt);

                    // Decides whether the entry counts as finished. Internal, Token and Send leave
                    // Processed blank, and Received stamps it only for the outcomes listed below.
                    // Every other ErrorAt value, including None, Authenticate and
                    // PayloadValidation, stamps it.
                    switch (QueueItem.ReturnInfo.ErrorAt)
                    {
                        case ErrorAtEnum.Internal:
                        case ErrorAtEnum.Token:
                        case ErrorAtEnum.Send:
                            break;
                        case ErrorAtEnum.Received:
                            // For example, Received with StatusTryAgainLater, Connection or
                            // TimeOut reaches the default and leaves Processed blank, while
                            // StatusATOPartial stamps the current time.
                            switch (QueueItem.ReturnInfo.ErrorType)
                            {
                                case ErrorTypeEnum.None:
                                case ErrorTypeEnum.StatusError:
                                case ErrorTypeEnum.StatusCancelled:
                                case ErrorTypeEnum.StatusFailed:
                                case ErrorTypeEnum.StatusATOError:
                                case ErrorTypeEnum.StatusATOPartial:
                                case ErrorTypeEnum.StatusATOWarning:
                                    tEntry = EntryX.SelectSingleNode("Processed");
                                    tEntry.InnerText = DateTime.Now.ToString("HH:mm dd/MM/yyyy");
                                    break;
                                default:
                                    break;
                            }
                            break;
                        default:
                                    tEntry = EntryX.SelectSingleNode("Processed");
                                    tEntry.InnerText = DateTime.Now.ToString("HH:mm dd/MM/yyyy");
                            break;
                    }

                    try
                    {
                        DocProcess.Save(SBR2RootPath + @"\Process.xml");
                    }
                    catch (Exception ex)
                    {
                        //If file failes to save due to being used wait for 20 seconds and then try to save agian
                        System.Threading.Thread.Sleep(20000);
                        DocProcess.Save(SBR2RootPath + @"\Process.xml");
                    }

                    // Returns after the first match, so later entries with the same FilePath are
                    // not touched.
                    return;
                }
            }

        }

        /// <summary>
        /// Builds paths by plain concatenation with backslashes, e.g. root C:\Data, folder F1 and
        /// file a.xml give C:\Data\Send\F1\a.xml; nothing is trimmed, so a trailing backslash on
        /// RootPath is doubled.
        /// </summary>
        public static string ReturnSendPayLoadPath(string RootPath, string PayloadFolder, string File)
        {
            return RootPath + @"\Send\" + PayloadFolder + @"\" + File;
        }
        public static string ReturnReceivePayLoadPath(string RootPath, string PayloadFolder)
        {
            return RootPath + @"\Receive\" + PayloadFolder;
        }
        public static string ReturnReceivePayLoadPath(string RootPath, string PayloadFolder, string File)
        {
            return RootPath + @"\Receive\" + PayloadFolder + @"\" + File;
        }
        /// <summary>
        /// Only an exact uppercase "Y" maps to "true"; "y", "" and any other text give "false".
        /// </summary>
        public static string ReturnTrueFalseValue(string Value) 
        {
            if (Value == "Y")
            {
                return "true";
            }
            else
                return "false";
        }

        public class App
        {
            public bool Closed { get; set;}
        }

        public class Credentials
        {
            public string Password { get; set; }
            public string Username { get; set; }
            public string ClientID { get; set; }
        }

        public class Channel
        {
            public bool IsActive { get; set; }
            public bool MissingValues { get; set; }
        }

        /// <summary>
        /// Filled by Config.Load, which needs OzEDI already constructed because it assigns
        /// OzEDI.ClientID directly.
        /// </summary>
        public class SessionInformation
        {
            public Credentials OzEDI { get; set; }
            public Credentials SuperChoice { get; set; }

            public string Token { get; set; }
            public int Delay { get; set; }
            public bool DemoMode { get; set; }

            public Channel OzEDIChannel { get; set; }
            public Channel SuperChoiceChannel { get; set; }
        }

        /// <summary>
        /// Combines the transport outcome of a call (RestSharp response status and HTTP code) with
        /// the parsed response message, plus the ErrorAt and ErrorType pair that
        /// UpdateProcessFileUpdateOutgoingProcessed writes into Process.xml.
        /// </summary>
        public class ReturnInformation
        {
            public Boolean APIIsSucessful { get; set; }
            public HttpStatusCode APIStatusCode { get; set; }
            public string APIErrorMessage { get; set; }
            public ResponseStatus APIResponseStatus { get; set; }

            public string ResponseMsgTitle { get; set; }
            public string ResponseMsgStatus { get; set; }
            public string ResponseMsgDetail { get; set; }
            public string ResponseMsgMessage { get; set; }

            public ErrorAtEnum ErrorAt { get; set; }
            public ErrorTypeEnum ErrorType { get; set; }
            public string ErrorDescription { get; set; }
        }

        public class ResponseDataInfo
        {
            public String FullFileContents { get; set; }
            public bool DisplayError { get; set; }
            public String Error { get; set; }
            public String Severity { get; set; }
            public String Description { get; set; }
        }

        /// <summary>
        /// Carries one submission through the process-file methods: ReceiveDataFolder keys outgoing
        /// entries and SendDataFolder keys incoming ones. Credentials and ReturnInfo must be set
        /// before the methods that read them.
        /// </summary>
        public class QueueItem
        {
            public TransactionStatus TransactionStatus { get; set; }
            public TransactionTypeEnum TransactionAction { get; set; }
            public Credentials Credentials { get; set; }
            public string ChannelType { get; set; }
            public string SendDataFolder { get; set; }
            public string ReceiveDataFolder { get; set; }
            public string CompanyTradingName { get; set; }
            public string Description { get; set; }
            public string MessageID { get; set; }
            public string MessageStatus { get; set; }
            public string CompanyID { get; set; }
            public string CompanyABN { get; set; }
            public string Intermediary { get; set; }
            public string TypeCode { get; set; }
            public string SubmissionID { get; set; }

            public int QueuePostionNumber { get; set; }

            public ReturnInformation ReturnInfo { get; set; }
            public ResponseDataInfo ResponseInfo { get; set; }
        }

        /// <summary>
        /// Written to Process.xml as member names, so renaming a member changes the stored text.
        /// </summary>
        public enum ErrorAtEnum
        {
            None = 0,
            Internal = 1,
            Authenticate = 2,
            Token = 3,
            PayloadValidation = 4,
            Send = 5,
            Received = 6
        }
        /// <summary>
        /// Also stored by member name in the ErrorLevel element; the Received branch of the
        /// outgoing update depends on which of these cases it lists.
        /// </summary>
        public enum ErrorTypeEnum
        {
            None = 0,
            Authenticate = 1,
            PayloadValidation = 2,
            PayloadValidationContentsError = 3,
            Connection = 4,
            TimeOut = 5,
            FileError = 6,
            FolderError = 7,
            NoReponse = 8,
            ResponseContentsError = 9,
            StatusError = 10,
            StatusCancelled = 11,
            StatusFailed = 12,
            StatusATOError = 13,
            StatusATOPartial = 14,
            StatusATOWarning = 15,
            StatusTryAgainLater = 16
        }

        public enum TransactionStatus
        {
            UnProcessed = 0,
            Error = 1,
            OK = 2,
            NoResponse = 3
        }

        public enum ProcessTypeEnum
        {
            None = 0,
            STP = 1,
            Error = 2
        }
        public enum TransactionTypeEnum
        {
            None = 0,
            STPIncomming = 1,
            STPOutgoing = 2
        }
    }
}
