/*
 * Wraps the REST API of the host named by the OzEDIHost setting using RestSharp. Endpoint
 * addresses are built from that setting, the nested classes give the JSON shapes for a token, a
 * message status and an error, and API sends the requests. UploadFile, GetStatus and
 * DownloadResponse send SessionInformation.Token as a bearer token, so a token, as obtained by
 * posting credentials through GetToken, must be in place before they are called. Each method
 * returns RestSharp's raw response typed by the caller's T and leaves all status checks to the
 * caller.
 */
using RestSharp;
using System.Net;
using System.Threading.Tasks;

namespace alnoNia.SBR2Client
{
    public class OzEDIHub
    {
        #region Constants
        public const string OZEDI_TEST = "";
        public const string OZEDI_USERNAME = @"api@payroll-client.example";
        public const string OZEDI_PASSWORD = @"<OZEDI_PASSWORD>";
        
        /// <summary>
        /// Built once, when the class is first used, by appending a path to the OzEDIHost setting;
        /// a setting changed later at runtime does not reach these fields.
        /// </summary>
        public static readonly string OZEDI_AUTHENTICATE = Properties.Settings.Default.OzEDIHost + @"/api/authenticate";
        
        public static readonly string OZEDI_UPLOAD = Properties.Settings.Default.OzEDIHost + @"/api/message";

        // https://dashboard-api.ozedi.com.au/api/message/status/client/message_id
        public static readonly string OZEDI_STATUS = Properties.Settings.Default.OzEDIHost + @"/api/message/status";

        /// <summary>
        /// Holds the same address as OZEDI_UPLOAD.
        /// </summary>
        public static readonly string OZEDI_RESPONSE = Properties.Settings.Default.OzEDIHost + @"/api/message";

        // https://dashboard-api.ozedi.com.au/api/message/payload/client/message_id
        public static readonly string OZEDI_DOWNLOAD = Properties.Settings.Default.OzEDIHost + @"/api/message/payload";

        /// <summary>
        /// UploadFile picks one of these two message types from the queue item's TypeCode.
        /// </summary>
        public const string OZEDI_STP_MESSAGE_SUBMIT = "Submit.003.00";
        public const string OZEDI_STP_MESSAGE_UPDATE = "Update.003.00";

        public const string STATUS_QUEUED = "QUEUED";
        public const string STATUS_PUSHED = "PUSHED";
        public const string STATUS_RESPONDED = "RESPONDED";
        public const string STATUS_NO_RESPONSE = "NORESPONSEAVAILABLE";

        #endregion

        #region Public Classes

        /// <summary>
        /// Shape for a token response: RestSharp maps JSON fields onto these properties by name
        /// when this class is given as T.
        /// </summary>
        public class Token
        {
            public string id_Token { get; set; }
        }

        /// <summary>
        /// Every field is a string, pollCount and the times included, so numbers and dates arrive
        /// unparsed.
        /// </summary>
        public class Status
        {
            public string id { get; set; }
            public string messageCreated { get; set; }
            public string messageAbn { get; set; }
            public string messageType { get; set; }
            public string messageUuid { get; set; }
            public string pollCount { get; set; }
            public string lastTimePolled { get; set; }
            public string messageStatus { get; set; }
        }

        /// <summary>
        /// Error body shape; Process.ReturnInfo copies title, status, detail and message only when
        /// type is non-null.
        /// </summary>
        public class StatusError
        {
            public string type { get; set; }
            public string title { get; set; }
            public string status { get; set; }
            public string detail { get; set; }
            public string message { get; set; }
        }

        #endregion

        #region Public Methods

        public static class API
        {
            /// <summary>
            /// Posts the session's OzEDI username and password as a JSON object and returns the raw
            /// response for the caller to read as T and check.
            /// </summary>
            public static async Task<IRestResponse<T>> GetToken<T>(Common.SessionInformation SI) where T : new()
            {
                // Sets the protocol for the whole process, not just this client; the other calls
                // in API do not set it, so they depend on it having been set here or elsewhere
                // first.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                var client = new RestClient(OzEDIHub.OZEDI_AUTHENTICATE);

                var request = new RestRequest(Method.POST);
                request.AddHeader("Cache-Control", "no-cache");
                request.AddHeader("Content-Type", "application/json");
                request.AddParameter("undefined", new RestSharp.Serialization.Json.JsonSerializer().Serialize(new { username = SI.OzEDI.Username, password = SI.OzEDI.Password }), ParameterType.RequestBody);

                IRestResponse<T> response = await client.ExecuteTaskAsync<T>(request);
                return response;
            }

            /// <summary>
            /// Sends the payload as a multipart file named payloadFile together with the ABN, the
            /// client id, the message type and the intermediary flag.
            /// </summary>
            public static async Task<IRestResponse<T>> UploadFile<T>(Common.SessionInformation SI, Common.QueueItem QI, byte[] payload) where T : new()
            {
                var client = new RestClient(OzEDIHub.OZEDI_UPLOAD);

                var request = new RestRequest(Method.POST);

                request.AddHeader("Cache-Control", "no-cache");
                // A null token gives the header value "Bearer " with nothing after it, and the
                // request is still sent.
                request.AddHeader("Authorization", "Bearer " + (SI.Token ?? ""));
                request.AddParameter("abn", QI.CompanyABN);
                request.AddParameter("clientId", GetClientIDToUse(SI, QI), ParameterType.RequestBody);
                // Pay runs and FFR items go as Submit; every other TypeCode, unknown ones
                // included, goes as Update.
                switch (QI.TypeCode)
                {
                    case Global.TYPE_CODE_PAYRUN:
                    case Global.TYPE_CODE_FFR:
                        request.AddParameter("messageType", OZEDI_STP_MESSAGE_SUBMIT);
                        break;
                    default:
                        request.AddParameter("messageType", OZEDI_STP_MESSAGE_UPDATE);
                        break;
                }
                request.AddParameter("intermediary", Common.ReturnTrueFalseValue(QI.Intermediary));
                request.AddFileBytes("payloadFile", payload, @"file", "application/octet-stream");

                IRestResponse<T> response = await client.ExecuteTaskAsync<T>(request);
                return response;
            }

            public static async Task<IRestResponse<T>> GetStatus<T>(Common.SessionInformation SI, Common.QueueItem QI) where T : new()
            {
                // The client id and message id become path segments: client id C1 and message 42
                // give OZEDI_STATUS + "/C1/42".
                var client = new RestClient(OzEDIHub.OZEDI_STATUS + @"/" + GetClientIDToUse(SI, QI) + @"/" + QI.MessageID);

                var request = new RestRequest(Method.GET);

                request.AddHeader("Cache-Control", "no-cache");
                request.AddHeader("Authorization", "Bearer " + (SI.Token ?? ""));
                request.AddHeader("Content-Type", "application/json");

                IRestResponse<T> response = await client.ExecuteTaskAsync<T>(request);
                return response;
            }

            public static async Task<IRestResponse<T>> DownloadResponse<T>(Common.SessionInformation SI, Common.QueueItem QI) where T : new()
            {
                // Same path layout as GetStatus, but under the payload address.
                var client = new RestClient(OzEDIHub.OZEDI_DOWNLOAD + @"/" + GetClientIDToUse(SI, QI) + @"/" + QI.MessageID);

                var request = new RestRequest(Method.GET);

                request.AddHeader("Cache-Control", "no-cache");
                request.AddHeader("Authorization", "Bearer " + (SI.Token ?? ""));

                IRestResponse<T> response = await client.ExecuteTaskAsync<T>(request);
                return response;
            }

            /// <summary>
            /// A queue item's own ClientID wins; only an exactly empty one falls back to the
            /// session's, so a null ClientID is returned as null.
            /// </summary>
            public static string GetClientIDToUse(Common.SessionInformation Session, Common.QueueItem queueItem)
            {
                if (queueItem.Credentials.ClientID != string.Empty)
                {
                    return queueItem.Credentials.ClientID;
                }
                else
                {
                    return Session.OzEDI.ClientID;
                }
            }
        }
        #endregion
    }
}
