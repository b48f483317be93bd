/*
 * Sends payroll-reporting XML to a remote REST service through RestSharp. A caller can
 * authenticate, pre-validate a payload, upload it and later fetch its processing result, each as
 * an async GET or POST whose typed response RestSharp deserialises into T. Endpoint URLs are built
 * once from the configured host setting. The validate, upload and result calls share one header
 * builder that sends Basic credentials, the client ID and the queue item's message and alias IDs.
 * Credentials come from the queue item, falling back to the session's when blank, and ValidateFile
 * sets the message ID that UploadFile and GetResponse later send.
 */
using System;

using static alnoNia.SBR2Client.Common;
using RestSharp;

namespace alnoNia.SBR2Client
{
    public class SuperChoice
    {
        public const string SUPERCHOICE_TEST = "";
        /// <summary>
        /// Computed once, when the type is initialised, by appending a fixed path to the configured
        /// host setting.
        /// </summary>
        public static readonly string SUPERCHOICE_AUTHENTICATE = Properties.Settings.Default.SuperChoiceHost + "/v1/xml/authenticateCredential";
        public static readonly string SUPERCHOICE_PAYEVENT_UPLOAD = Properties.Settings.Default.SuperChoiceHost + "/v1/xml/payrollReporting";
        public static readonly string SUPERCHOICE_UPDATE_UPLOAD = Properties.Settings.Default.SuperChoiceHost + "/v1/xml/payrollReportingUpdate";
        public static readonly string SUPERCHOICE_PAYEVENT_VALIDATE = Properties.Settings.Default.SuperChoiceHost + "/v1/xml/payrollReportingPreSubmission";
        public static readonly string SUPERCHOICE_UPDATE_VALIDATE = Properties.Settings.Default.SuperChoiceHost + "/v1/xml/payrollReportingUpdatePreSubmission";
        public static readonly string SUPERCHOICE_RESPONSE = Properties.Settings.Default.SuperChoiceHost + "/v1/xml/payrollReportingResult";

        public const string SUPERCHOICE_CLIENT_ID = "YOUR_CLIENT_ID";
        public const string SUPERCHOICE_PRODUCT_ID = "YOUR_PRODUCT_ID";

        public const string SUPERCHOICE_BMS_NAME = "YOUR_BMS_NAME";
        public const string SUPERCHOICE_BMS_VENDOR = "garvitix";
        public const string SUPERCHOICE_BMS_VERSION = "1820";

        public const string STATUS_ERROR = "STATUS_ERROR";
        public const string STATUS_PRE_SUBMISSION_PASSED = "PRE_SUBMISSION_PASSED_VALIDATION";
        public const string STATUS_SUBMISSION = "SUBMISSION_INITIATED";
        public const string STATUS_FAILED_VALIDATION = "SUBMISSION_FAILED_SECONDARY_VALIDATION";

        public const string STATUS_ATO_RECEIPT = "ATO_RECEIPT";
        public const string STATUS_ATO_ERROR = "ATO_ERROR";
        public const string STATUS_ATO_PARTIAL_SUCCESS = "ATO_PARTIAL_SUCCESS";
        public const string STATUS_ATO_SUCCESS = "ATO_SUCCESS";
        public const string STATUS_ATO_WARNING = "ATO WARNING";

        public const string STATUS_CANCELLED = "CANCELLED";

        public static class API
        {
            /// <summary>
            /// Checks credentials with a GET to the authenticate endpoint. It builds its own
            /// smaller header set rather than using UpdateCommonHeaderItems, and its message ID is
            /// a fresh GUID that is not stored on QI. The response is returned without checking its
            /// status.
            /// </summary>
            public static async System.Threading.Tasks.Task<IRestResponse<T>> Authenticate<T>(SessionInformation SI, QueueItem QI) where T : new()
            {
                var client = new RestClient(SUPERCHOICE_AUTHENTICATE);
                var request = new RestRequest(Method.GET);

                request.AddHeader("Cache-Control", "no-cache");
                request.AddHeader("Authorization", GetUserNamePassword(GetUsername(SI, QI), GetPassword(SI, QI)));
                request.AddHeader("X-Client-ID", SI.SuperChoice.ClientID);
                request.AddHeader("X-Message-ID", GenerateMessageID());

                IRestResponse<T> response = await client.ExecuteTaskAsync<T>(request);

                return response;
            }

            public static async System.Threading.Tasks.Task<IRestResponse<T>> ValidateFile<T>(SessionInformation SI, QueueItem QI, byte[] payload) where T : new()
            {
                // Each validation creates a new message ID and stores it on the item, so a later
                // UploadFile or GetResponse for that item sends this ID; validating again replaces
                // it.
                QI.MessageID = GenerateMessageID();

                RestClient client;
                // Payrun and FFR items go to the pay-event pre-submission endpoint; every other
                // type code, including unrecognised ones, goes to the update pre-submission
                // endpoint.
                switch (QI.TypeCode)
                {
                    case Global.TYPE_CODE_PAYRUN:
                    case Global.TYPE_CODE_FFR:
                        client = new RestClient(SUPERCHOICE_PAYEVENT_VALIDATE);
                        break;
                    default:
                        client = new RestClient(SUPERCHOICE_UPDATE_VALIDATE);
                        break;
                }

                var request = new RestRequest(Method.POST);

                UpdateCommonHeaderItems(request, SI, QI);

                request.AddParameter("application/xml", payload, ParameterType.RequestBody);

                IRestResponse<T> response = await client.ExecuteTaskAsync<T>(request);

                return response;
            }

            /// <summary>
            /// Uses the same type-code rule as ValidateFile but posts to the submission paths. It
            /// creates no message ID, so the header carries whatever QI.MessageID already holds,
            /// which ValidateFile sets.
            /// </summary>
            public static async System.Threading.Tasks.Task<IRestResponse<T>> UploadFile<T>(SessionInformation SI, QueueItem QI, byte[] payload) where T : new()
            {
                RestClient client;
                switch (QI.TypeCode)
                {
                    case Global.TYPE_CODE_PAYRUN:
                    case Global.TYPE_CODE_FFR:
                        client = new RestClient(SUPERCHOICE_PAYEVENT_UPLOAD);
                        break;
                    default:
                        client = new RestClient(SUPERCHOICE_UPDATE_UPLOAD);
                        break;
                }
                var request = new RestRequest(Method.POST);

                UpdateCommonHeaderItems(request, SI, QI);

                request.AddParameter("application/xml", payload, ParameterType.RequestBody);

                IRestResponse<T> response = await client.ExecuteTaskAsync<T>(request);

                return response;
            }

            /// <summary>
            /// The request has no body, so the only item-specific data it sends are the headers,
            /// chiefly X-Message-ID and X-Alias-ID taken from QI.
            /// </summary>
            public static async System.Threading.Tasks.Task<IRestResponse<T>> GetResponse<T>(SessionInformation SI, QueueItem QI) where T : new()
            {
                var client = new RestClient(SUPERCHOICE_RESPONSE);
                var request = new RestRequest(Method.GET);

                UpdateCommonHeaderItems(request, SI, QI);

                IRestResponse<T> response = await client.ExecuteTaskAsync<T>(request);

                return response;
            }

            /// <summary>
            /// The credential getters run here on every call, so building the headers can also
            /// write the session's credentials onto QI.
            /// </summary>
            private static void UpdateCommonHeaderItems(RestRequest request, SessionInformation SI, QueueItem QI)
            {
                request.AddHeader("Cache-Control", "no-cache");
                request.AddHeader("Authorization", GetUserNamePassword(GetUsername(SI, QI), GetPassword(SI, QI)));
                request.AddHeader("X-Client-ID", SI.SuperChoice.ClientID);
                request.AddHeader("X-Message-ID", QI.MessageID);
                request.AddHeader("X-Alias-ID", QI.Description);
                request.AddHeader("X-Product-ID", SUPERCHOICE_PRODUCT_ID);
                request.AddHeader("X-BMS-VENDOR", SUPERCHOICE_BMS_VENDOR);
                request.AddHeader("X-BMS-NAME", SUPERCHOICE_BMS_NAME);
                request.AddHeader("X-BMS-VERSION", SUPERCHOICE_BMS_VERSION);
            }

            /// <summary>
            /// Builds an HTTP Basic value from the UTF-8 bytes of username:password in Base64; for
            /// example username a and password b give a:b, bytes 61 3A 62, and the header Basic
            /// YTpi.
            /// </summary>
            private static string GetUserNamePassword(string Username, string Password)
            {
                var authenticationBytes = System.Text.Encoding.UTF8.GetBytes(Username + ":" + Password);
                return "Basic " + System.Convert.ToBase64String(authenticationBytes);
            }

            /// <summary>
            /// Only an exactly empty username is replaced: the session's value is copied onto the
            /// item, so once a non-empty value is copied, later calls keep it even if the session
            /// changes. A null username is returned unchanged.
            /// </summary>
            public static string GetUsername(SessionInformation Session, QueueItem queueItem)
            {
                if (queueItem.Credentials.Username == string.Empty)
                {
                    queueItem.Credentials.Username = Session.SuperChoice.Username;
                }

                return queueItem.Credentials.Username;
            }

            /// <summary>
            /// Same fallback and write-back as GetUsername, applied to the password.
            /// </summary>
            public static string GetPassword(SessionInformation Session, QueueItem queueItem)
            {
                if (queueItem.Credentials.Password == string.Empty)
                {
                    queueItem.Credentials.Password = Session.SuperChoice.Password;
                }

                return queueItem.Credentials.Password;
            }

            /// <summary>
            /// A new random GUID in its default hyphenated form of 36 characters.
            /// </summary>
            private static string GenerateMessageID()
            {
                return System.Guid.NewGuid().ToString();
            }
        }
    }
}
