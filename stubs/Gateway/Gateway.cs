// Stand-in for the two gateways that the SBR2 Client sends through, which can't be reached from here:
// the OzEDI hub (api/...) and the SuperChoice STP gateway (v1/xml/...). Written from the callers in
// src/OzEDIHub.cs and src/SuperChoice.cs. It keeps its state in memory and makes the ATO's answer
// from the payload itself: well-formed XML is accepted, anything else is answered with an error.
// Start: mono Gateway.exe http://127.0.0.1:8085/ USERNAME PASSWORD [POLLS]
// POLLS: how many OzEDI status polls answer PUSHED before the message is RESPONDED (default 0).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Script.Serialization;
using System.Xml;

namespace SBR2Gateway
{
    public static class Gateway
    {
        public static string Username, Password;
        public static int Polls;

        class Message
        {
            public int Id, PollCount;
            public string Uuid, Created, Abn, ClientId, MessageType, Intermediary, Payload;
        }

        static readonly List<string> Tokens = new List<string>();
        static readonly Dictionary<string, Message> Messages = new Dictionary<string, Message>();
        static readonly Dictionary<string, string> Submissions = new Dictionary<string, string>();
        static readonly JavaScriptSerializer Json = new JavaScriptSerializer();

        public static void Main(string[] Args)
        {
            Polls = Args.Length > 3 ? int.Parse(Args[3]) : 0;
            Start(Args[0], Args[1], Args[2]);
            Console.WriteLine("Gateway stand-in listening on " + Args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static void Start(string Prefix, string User, string Pass)
        {
            Username = User;
            Password = Pass;
            HttpListener Listener = new HttpListener();
            Listener.Prefixes.Add(Prefix);
            Listener.Start();
            new Thread(() => { while (true) Answer(Listener.GetContext()); }) { IsBackground = true }.Start();
        }

        static void Answer(HttpListenerContext Context)
        {
            string[] Path = Context.Request.Url.AbsolutePath.Trim('/').Split('/');
            MemoryStream Body = new MemoryStream();
            Context.Request.InputStream.CopyTo(Body);
            string Text;
            try
            {
                if (Path[0] == "api")
                    Context.Response.StatusCode = OzEDI(Context, Path, Body.ToArray(), out Text);
                else
                    Context.Response.StatusCode = SuperChoice(Context, Path[Path.Length - 1], Encoding.UTF8.GetString(Body.ToArray()), out Text);
            }
            catch (Exception ex)
            {
                Context.Response.StatusCode = 500;
                Text = ex.Message;
            }
            byte[] Bytes = Encoding.UTF8.GetBytes(Text);
            Context.Response.OutputStream.Write(Bytes, 0, Bytes.Length);
            Context.Response.Close();
        }

        static int OzEDI(HttpListenerContext Context, string[] Path, byte[] Body, out string Text)
        {
            Context.Response.ContentType = "application/json";
            string Method = Context.Request.HttpMethod;
            if (Method == "POST" && Path.Length == 2 && Path[1] == "authenticate")
            {
                Dictionary<string, string> Login = Json.Deserialize<Dictionary<string, string>>(Encoding.UTF8.GetString(Body));
                string User, Pass;
                if (!Login.TryGetValue("username", out User) || !Login.TryGetValue("password", out Pass) || User != Username || Pass != Password)
                    return Problem(401, "Unauthorized", "Bad credentials", out Text);
                string Token = Guid.NewGuid().ToString("N");
                Tokens.Add(Token);
                Text = Json.Serialize(new Dictionary<string, string> { { "id_token", Token } });
                return 200;
            }
            if (!Tokens.Contains((Context.Request.Headers["Authorization"] ?? "").Replace("Bearer ", "")))
                return Problem(401, "Unauthorized", "Full authentication is required to access this resource", out Text);

            Message Found;
            if (Method == "POST" && Path.Length == 2 && Path[1] == "message")
            {
                Dictionary<string, string> Form = ReadMultipart(Context.Request.ContentType, Body);
                Found = new Message { Id = Messages.Count + 1, Uuid = Guid.NewGuid().ToString(), Created = DateTime.Now.ToString("s"), Abn = Form["abn"], ClientId = Form["clientId"], MessageType = Form["messageType"], Intermediary = Form["intermediary"], Payload = Form["payloadFile"] };
                Messages[Found.Uuid] = Found;
                return Status(Found, "QUEUED", out Text);
            }
            if (Method != "GET" || Path.Length != 5 || !Messages.TryGetValue(Path[4], out Found) || Found.ClientId != Path[3])
                return Problem(404, "Not Found", "No message at " + Context.Request.Url.AbsolutePath, out Text);
            if (Path[2] == "status")
            {
                Found.PollCount++;
                return Status(Found, Found.PollCount > Polls ? "RESPONDED" : "PUSHED", out Text);
            }
            Context.Response.ContentType = "application/octet-stream";
            Text = AtoAnswer(Found);
            return 200;
        }

        static int Problem(int Code, string Title, string Detail, out string Text)
        {
            Text = Json.Serialize(new Dictionary<string, object> { { "type", "about:blank" }, { "title", Title }, { "status", Code }, { "detail", Detail }, { "message", "error.http." + Code } });
            return Code;
        }

        static int Status(Message Found, string MessageStatus, out string Text)
        {
            Text = Json.Serialize(new Dictionary<string, object> { { "id", Found.Id }, { "messageCreated", Found.Created }, { "messageAbn", Found.Abn }, { "messageType", Found.MessageType }, { "messageUuid", Found.Uuid }, { "pollCount", Found.PollCount }, { "lastTimePolled", DateTime.Now.ToString("s") }, { "messageStatus", MessageStatus } });
            return 200;
        }

        static Dictionary<string, string> ReadMultipart(string ContentType, byte[] Body)
        {
            Dictionary<string, string> Fields = new Dictionary<string, string>();
            string Boundary = "--" + ContentType.Substring(ContentType.IndexOf("boundary=") + 9).Trim('"');
            foreach (string Part in Encoding.UTF8.GetString(Body).Split(new[] { Boundary }, StringSplitOptions.None))
            {
                int HeaderEnd = Part.IndexOf("\r\n\r\n");
                Match Name = Regex.Match(HeaderEnd < 0 ? "" : Part.Substring(0, HeaderEnd), "name=\"([^\"]*)\"");
                if (Name.Success)
                    Fields[Name.Groups[1].Value] = Part.Substring(HeaderEnd + 4, Part.Length - HeaderEnd - 6);
            }
            return Fields;
        }

        // The ATO's answer as the hub hands it on: a header part, then the ATO's event.
        static string AtoAnswer(Message Found)
        {
            string Code = "CMN.ATO.GEN.OK", Severity = "Information", Description = "Message received successfully.";
            string Failure = NotWellFormed(Found.Payload);
            if (Failure != null)
            {
                Code = "GATEWAY.PAYLOAD.NOT.XML";
                Severity = "Error";
                Description = "The payload is not well-formed XML: " + Failure;
            }
            return "Content-Type: application/xml\r\nMessage-ID: " + Found.Uuid + "\r\nABN: " + Found.Abn + "\r\n\r\n" +
                "<tns:Event xmlns:tns=\"http://sbr.gov.au/comn/event.02.data\"><tns:MaximumSeverity.Code>" + Severity + "</tns:MaximumSeverity.Code><tns:EventItems><tns:EventItem>" +
                "<tns:Error.Code>" + Code + "</tns:Error.Code><tns:Severity.Code>" + Severity + "</tns:Severity.Code><tns:Short.Description>" + SecurityElement.Escape(Description) + "</tns:Short.Description>" +
                "</tns:EventItem></tns:EventItems></tns:Event>";
        }

        static string NotWellFormed(string Xml)
        {
            try
            {
                new XmlDocument().LoadXml(Xml);
                return null;
            }
            catch (XmlException ex)
            {
                return ex.Message;
            }
        }

        static int SuperChoice(HttpListenerContext Context, string Call, string Body, out string Text)
        {
            Context.Response.ContentType = "application/xml";
            string MessageID = Context.Request.Headers["X-Message-ID"] ?? "";
            string Failure = NotWellFormed(Body), Kept;
            if (Context.Request.Headers["Authorization"] != "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(Username + ":" + Password)))
                return Result(401, "UNAUTHORIZED", "Username or password is invalid.", out Text);
            switch (Call)
            {
                case "authenticateCredential":
                    return Result(200, "AUTHENTICATED", null, out Text);
                case "payrollReportingPreSubmission":
                case "payrollReportingUpdatePreSubmission":
                    if (Failure != null)
                        return Result(400, "PRE_SUBMISSION_FAILED_VALIDATION", Failure, out Text);
                    return Result(200, "PRE_SUBMISSION_PASSED_VALIDATION", null, out Text);
                case "payrollReporting":
                case "payrollReportingUpdate":
                    Submissions[MessageID] = Body;
                    return Result(200, "SUBMISSION_INITIATED", null, out Text);
                case "payrollReportingResult":
                    if (!Submissions.TryGetValue(MessageID, out Kept))
                        return Result(200, "STATUS_ERROR", "Unknown message " + MessageID, out Text);
                    Failure = NotWellFormed(Kept);
                    return Result(200, Failure == null ? "ATO_SUCCESS" : "ATO_ERROR", Failure, out Text);
            }
            return Result(404, "STATUS_ERROR", "Unknown call " + Call, out Text);
        }

        static int Result(int Code, string MessageStatus, string Detail, out string Text)
        {
            Text = "<ns2:payrollReportingResponse xmlns:ns2=\"http://stp.superchoice.com.au/integration/v1/stpResponse\"><messageStatus>" + MessageStatus + "</messageStatus>" +
                (Detail == null ? "" : "<errorMessage>" + SecurityElement.Escape(Detail) + "</errorMessage>") + "</ns2:payrollReportingResponse>";
            return Code;
        }
    }
}
