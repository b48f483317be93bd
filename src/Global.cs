/*
 * Holds the shared constant strings for the client. These cover the registry keys and value name
 * for finding a data folder, the folder and file names for the send and receive areas, the element
 * names and paths for the process and client XML, a timestamp format, and the one-letter channel
 * and type codes. Every member is a const, so code that uses these values has them copied in at
 * build time, and changing one means rebuilding the code that uses it.
 */
using System;
using System.Windows.Forms;

using static alnoNia.SBR2Client.Common;
using alnoNia.SBR2Client.Properties;

namespace alnoNia.SBR2Client
{
    public static class Global
    {
        /// <summary>
        /// The four keys differ by hive (machine-wide here, current user in the _CLOUD pair) and by
        /// Wow6432Node, the registry view that 32-bit programs see on 64-bit Windows.
        /// </summary>
        public const string REGKEY_32BIT_PATH = @"HKEY_LOCAL_MACHINE\SOFTWARE\e-PayDay\e-PayDay BE";
        public const string REGKEY_64BIT_PATH = @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\e-PayDay\e-PayDay BE";
        public const string REGKEY_32BIT_PATH_CLOUD = @"HKEY_CURRENT_USER\SOFTWARE\e-PayDay\e-PayDay BE";
        public const string REGKEY_64BIT_PATH_CLOUD = @"HKEY_CURRENT_USER\SOFTWARE\Wow6432Node\e-PayDay\e-PayDay BE";
        /// <summary>
        /// Value name to read under any of the four keys above.
        /// </summary>
        public const string REGKEY_DATA_FOLDER_REG_KEY = @"DataFolder";

        /// <summary>
        /// Each folder name starts with a backslash, so it can be appended straight onto a base
        /// path: a base of C:\Data plus these gives C:\Data\SBR2\Send.
        /// </summary>
        public const string FOLDER_SBR2_ROOT = @"\SBR2";
        public const string FOLDER_SEND = @"\Send";
        public const string FOLDER_RECEIVE = @"\Receive";

        public const string FILE_PROCESS_XML = "Process.xml";
        public const string FILE_CLIENT_DATA_XML = "Client.xml";
        public const string FILE_PAYLOAD = "Payload.dat";
        public const string FILE_VALIDATION = "FileValidation.xml";
        public const string FILE_RESPONSE_FULL = "Response.dat";
        public const string FILE_RESPONSE_XML = "Response.xml";
        public const string FILE_LOG = "Transaction.log";

        // New Xml Node Paths for Queue Items.
        public const string XML_NODE_ROOT_PROCESS_SBR = "SBR";
        public const string XML_NODE_ROOT_PROCESS_INCOMMING = "Incomming";
        public const string XML_NODE_ROOT_PROCESS_OUTGOING = "Outgoing";
        public const string XML_NODE_ROOT_PROCESS_STP = "STP";

        /// <summary>
        /// Slash-separated paths built from the root names above, so SBR plus Incomming gives
        /// SBR/Incomming; the spelling must match the element names exactly.
        /// </summary>
        public const string XML_NODE_LIST_PROCESS_INCOMMING = "SBR/Incomming";
        public const string XML_NODE_LIST_PROCESS_OUTGOING = "SBR/Outgoing";
        public const string XML_NODE_LIST_PROCESS_STP_INCOMMING = "SBR/Incomming/STP";
        public const string XML_NODE_LIST_PROCESS_STP_OUTGOING = "SBR/Outgoing/STP";

        public const string XML_NODE_PROCESS_CHANNEL = "Channel";
        public const string XML_NODE_PROCESS_FILEPATH = "FilePath";
        public const string XML_NODE_PROCESS_CREATED = "Created";
        public const string XML_NODE_PROCESS_PROCESSED = "Processed";
        public const string XML_NODE_PROCESS_CANCELLED = "Cancelled";
        public const string XML_NODE_PROCESS_TRADINGNAME = "TradingName";
        public const string XML_NODE_PROCESS_DESCRIPTION = "Description";
        public const string XML_NODE_PROCESS_MESSAGE_ID = "MessageID";
        public const string XML_NODE_PROCESS_COMPANY_ID = "CompanyID";
        public const string XML_NODE_PROCESS_CLIENT_ID = "ClientID";
        public const string XML_NODE_PROCESS_USERNAME = "Username";
        public const string XML_NODE_PROCESS_PASSWORD = "Password";
        public const string XML_NODE_PROCESS_COMPANY_ABN = "CompanyABN";
        public const string XML_NODE_PROCESS_INTERMEDIARY = "Intermediary";
        public const string XML_NODE_PROCESS_TYPE_CODE = "TypeCode";
        public const string XML_NODE_PROCESS_SUBMISSION_ID_REF = "SubmissionID";
        public const string XML_NODE_PROCESS_ERROR_LEVEL = "ErrorLevel";
        public const string XML_NODE_PROCESS_ERROR_AT = "ErrorAt";

        public const string XML_NODE_ROOT_CLIENT_ROOT = "Client";
        public const string XML_NODE_CLIENT_ID = "ClientUUID";

        public const string XML_NODE_Delay = "Delay";
        public const string XML_NODE_DEMO = "DemoMode";

        /// <summary>
        /// Twenty-four-hour time, then day before month. In .NET custom formats a "/" becomes the
        /// culture's date separator unless an invariant culture is used.
        /// </summary>
        public const string XML_EVENT_FORMAT = "HH:mm dd/MM/yyyy";

        // Channels
        public const string CHANNEL_CODE_OZEDI = "O";
        public const string CHANNEL_CODE_SUPERCHOICE = "S";

        // Types
        public const string TYPE_CODE_UNKOWN = "X";
        public const string TYPE_CODE_PAYRUN = "P";
        public const string TYPE_CODE_FFR = "R";
        public const string TYPE_CODE_UPDATE = "U";
        public const string TYPE_CODE_UPDATE_EOFY = "E";
        public const string TYPE_CODE_EOFY_FILE = "F";
    }
}
