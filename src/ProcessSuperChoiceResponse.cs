/*
 * Reads the messageStatus value from a response XML document and writes response text to a file.
 */
using System.IO;
using System.Xml;

namespace alnoNia.SBR2Client
{
    public class ProcessSuperChoiceResponse
    {
        const string XML_NS_RESPONSE = @"http://stp.superchoice.com.au/integration/v1/stpResponse";
        const string XML_NODE_ROOT = @"ns2:payrollReportingResponse";
        const string XML_NODE_MESSAGE_STATUS = @"messageStatus";

        /// <summary>
        /// Looks for messageStatus directly under the root element, without passing the namespace
        /// manager, so only an element in no namespace matches; a missing element or any parse
        /// failure returns "STATUS_ERROR".
        /// </summary>
        public static string GetMessageStatus(Common.QueueItem queueItem)
        {
            try
            {
                XmlDocument Response = new XmlDocument();

                Response.LoadXml(queueItem.ResponseInfo.FullFileContents);

                XmlNamespaceManager Namespace = new XmlNamespaceManager(Response.NameTable);
                Namespace.AddNamespace("ns2", XML_NS_RESPONSE);

                System.Xml.XmlElement RootNode = Response.DocumentElement;
                System.Xml.XmlNode Node = RootNode.SelectSingleNode(XML_NODE_MESSAGE_STATUS);

                if (Node != null)
                {
                    return Node.InnerText;
                }
                else
                {
                    return "STATUS_ERROR";
                }
            }
            catch
            {
                return "STATUS_ERROR";
            }
        }

        public static bool SaveFile(string FilePath, string FileContents)
        {
            try
            {
                // WriteAllText creates the file or overwrites an existing one.
                File.WriteAllText(FilePath, FileContents);
                if (!File.Exists(FilePath))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return true;
            }
        }

    }
}
