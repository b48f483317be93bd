/*
 * Pulls the ATO event XML out of the response text in queueItem.ResponseInfo.FullFileContents,
 * saves it, and copies the first event item's error code, severity and description back onto
 * ResponseInfo. ExtractXML cuts the event element out of the surrounding text, SaveAndCheck writes
 * either that cut or the whole contents to disk, and ExtractData parses the cut through
 * ExtractSimpleXML. When no event element is found or it cannot be parsed, fixed placeholder
 * values are set and the failure is recorded through Process.ReturnInfo as RecieveFileProcess.
 */
using System.IO;
using System.Xml;

namespace alnoNia.SBR2Client
{
    public class ProcessATOReponse
    {
        const string XML_NS_PAYLOAD = @"http://sbr.gov.au/comn/event.02.data";
        const string XML_NODE_EVENT = @"tns:Event";
        const string XML_NODE_EVENT_ITEMS = @"tns:EventItems";
        const string XML_NODE_EVENT_ITEM = @"tns:EventItem";
        const string XML_NODE_ERROR_CODE = @"tns:Error.Code";
        const string XML_NODE_SEVERITY_CODE = @"tns:Severity.Code";
        const string XML_NODE_DESCRIPTION = @"tns:Short.Description";

        /// <summary>
        /// Keeps the text from the first "&lt;tns:Event " up to the next one or to the end:
        /// "hdr&lt;tns:Event a='1'&gt;x&lt;/tns:Event&gt;" gives "&lt;tns:Event
        /// a='1'&gt;x&lt;/tns:Event&gt;". The trailing space stops EventItems and EventItem tags
        /// from matching, and an Event tag with no attributes is not found, giving "".
        /// </summary>
        private static string ExtractXML(string FileContents)
        {
            if (FileContents.IndexOf(@"<tns:Event ") != -1)
            {
                string[] Split = FileContents.Split(new string[] { @"<tns:Event " }, System.StringSplitOptions.None);
                return @"<tns:Event " + Split[1];
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Relative to the document, so the extracted root must itself be tns:Event.
        /// </summary>
        private const string XML_NODE_LIST_BASE_ITEMS = @"tns:Event/tns:EventItems/tns:EventItem";
        private const string ERROR_CODE_OK = @"CMN.ATO.GEN.OK";

        /// <summary>
        /// With SaveXML set, nothing is written when no event element is found; without it the full
        /// contents are written.
        /// </summary>
        public static bool SaveAndCheck(string FilePath, Common.QueueItem queueItem, bool SaveXML)
        {
            bool success = false;

            if (SaveXML)
            {
                if (ExtractXML(queueItem.ResponseInfo.FullFileContents) != "")
                {
                    File.WriteAllText(FilePath, ExtractXML(queueItem.ResponseInfo.FullFileContents));
                    success = true;
                }
            }
            else
            {
                File.WriteAllText(FilePath, queueItem.ResponseInfo.FullFileContents);
                success = true;
            }
            if (success)
            {
                if (!File.Exists(FilePath))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Does nothing when the step already failed, so earlier error fields stay as they are.
        /// </summary>
        public static void ExtractData(Common.QueueItem queueItem, bool ErrorInStep)
        {
            if (!ErrorInStep)
            {
                if (ExtractXML(queueItem.ResponseInfo.FullFileContents) != "")
                {
                    ExtractSimpleXML(queueItem);
                }
                else
                {
                    queueItem.ResponseInfo.Error = @"UNKOWN.ERROR";
                    queueItem.ResponseInfo.DisplayError = true;
                    queueItem.ResponseInfo.Severity = @"Error";
                    queueItem.ResponseInfo.Description = @"Refer to Response.dat";
                    Process.ReturnInfo(queueItem, Process.Stage.RecieveFileProcess);
                }
            }

        }

        private static void ExtractSimpleXML(Common.QueueItem queueItem)
        {
            try
            {
                XmlDocument Response = new XmlDocument();
                // Only the cut text is parsed, so the tns prefix must be declared on the Event
                // element itself; a declaration outside it is cut away, and LoadXml then throws
                // into the catch below.
                Response.LoadXml(ExtractXML(queueItem.ResponseInfo.FullFileContents));

                XmlNamespaceManager Namespace = new XmlNamespaceManager(Response.NameTable);
                // XPath matches by namespace URI, so elements are found only if they are in the
                // payload namespace.
                Namespace.AddNamespace("tns", XML_NS_PAYLOAD);

                XmlNodeList NodeList = Response.SelectNodes(XML_NODE_LIST_BASE_ITEMS, Namespace);

                foreach (XmlNode ItemNode in NodeList)
                {
                    XmlNode Node = ItemNode.SelectSingleNode(XML_NODE_ERROR_CODE, Namespace);
                    if (Node != null)
                    {
                        queueItem.ResponseInfo.Error = Node.InnerText;
                        queueItem.ResponseInfo.DisplayError = true;
                        // Only the OK code hides the error; any other code, warnings included,
                        // sets DisplayError.
                        if (Node.InnerText == ERROR_CODE_OK)
                        {
                            queueItem.ResponseInfo.DisplayError = false;
                        }
                    }

                    Node = ItemNode.SelectSingleNode(XML_NODE_SEVERITY_CODE, Namespace);
                    if (Node != null)
                    {
                        queueItem.ResponseInfo.Severity = Node.InnerText;
                    }

                    Node = ItemNode.SelectSingleNode(XML_NODE_DESCRIPTION, Namespace);
                    if (Node != null)
                    {
                        queueItem.ResponseInfo.Description = Node.InnerText;
                    }
                    // only want to check first response, don't support multiple errors or warnings
                    if (queueItem.ResponseInfo.Error != "")
                    {
                        break;
                    }
                }
            }
            catch
            {
                // Any parse or XPath failure lands here; severity is Information, unlike the Error
                // used when no event element is found.
                queueItem.ResponseInfo.Error = @"ERROR.READ";
                queueItem.ResponseInfo.DisplayError = true;
                queueItem.ResponseInfo.Severity = @"Information";
                queueItem.ResponseInfo.Description = @"Refer to Response.dat";
                Process.ReturnInfo(queueItem, Process.Stage.RecieveFileProcess);
            }
        }

    }
}
