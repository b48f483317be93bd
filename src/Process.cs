/*
 * Records the outcome of each step of a submission on a queue item's ReturnInfo, with the Stage
 * enum naming the step. The three ReturnInfo overloads judge differently: the first sets fixed
 * error details for local and status outcomes and resets the API fields to a successful state, the
 * second copies a RestSharp response and an optional error body and judges by IsSuccessful, and
 * the third judges only by an exact 200 status. Each overload handles only some stages, and for
 * the rest it leaves ErrorAt and ErrorDescription as they were, so a stage must be paired with an
 * overload that has a case for it.
 */
using RestSharp;
using System.Net;

namespace alnoNia.SBR2Client
{
    public static class Process
    {
        /// <summary>
        /// A stage passed to an overload with no case for it changes only the fields that overload
        /// sets before its switch.
        /// </summary>
        public enum Stage { Initial, Authenticate, Token, ValidatePayload, ValidatePayloadCreate, Send, Recieve, CheckSendFileExists, RecieveFolderCreate, TimeOut, NoResponse, RecieveFileProcess, StatusError, StatusCancelled, StatusFailed, StatusATOError, StatusATOPartial, StatusATOWarning, StatusTryAgainLater };

        /// <summary>
        /// Gives outcomes fixed values with no HTTP response involved: the API fields are first
        /// reset to a successful 200 state, overwriting any HTTP failure recorded earlier on the
        /// item.
        /// </summary>
        public static void ReturnInfo(Common.QueueItem queueItem, Stage stage)
        {
            queueItem.ReturnInfo.APIIsSucessful = true;
            queueItem.ReturnInfo.APIStatusCode = System.Net.HttpStatusCode.OK;
            queueItem.ReturnInfo.APIErrorMessage = "";
            queueItem.ReturnInfo.APIResponseStatus = ResponseStatus.None;

            // Authenticate, Token, ValidatePayload, Send and Recieve have no case here, so for
            // them only the reset above takes effect.
            switch (stage)
            {
                // Initial clears the error type and description so the item starts with no error,
                // with ErrorAt set to Internal.
                case Stage.Initial:
                    queueItem.ReturnInfo.ErrorAt = Common.ErrorAtEnum.Internal;
                    queueItem.ReturnInfo.ErrorType = Common.ErrorTypeEnum.None;
                    queueItem.ReturnInfo.ErrorDescription = "";
                    break;
                case Stage.CheckSendFileExists:
                    queueItem.ReturnInfo.ErrorAt = Common.ErrorAtEnum.Send;
                    queueItem.ReturnInfo.ErrorType = Common.ErrorTypeEnum.FileError;
                    queueItem.ReturnInfo.ErrorDescription = "Submission file can not be found !";
                    break;
                case Stage.ValidatePayloadCreate:
                    queueItem.ReturnInfo.ErrorAt = Common.ErrorAtEnum.Send;
                    queueItem.ReturnInfo.ErrorType = Common.ErrorTypeEnum.PayloadValidationContentsError;
                    queueItem.ReturnInfo.ErrorDescription = "Submission Validation file could not processed !";
                    break;
                case Stage.RecieveFolderCreate:
                    queueItem.ReturnInfo.ErrorAt = Common.ErrorAtEnum.Send;
                    queueItem.ReturnInfo.ErrorType = Common.ErrorTypeEnum.FolderError;
                    queueItem.ReturnInfo.ErrorDescription = "Response folder could not be created !";
                    break;
                // TimeOut is the only case here besides Initial that leaves ErrorDescription
                // empty.
                case Stage.TimeOut:
                    queueItem.ReturnInfo.ErrorAt = Common.ErrorAtEnum.Received;
                    queueItem.ReturnInfo.ErrorType = Common.ErrorTypeEnum.TimeOut;
                    queueItem.ReturnInfo.ErrorDescription = "";
                    break;
                // NoResponse is the only case here with ErrorAt None rather than a step.
                case Stage.NoResponse:
                    queueItem.ReturnInfo.ErrorAt = Common.ErrorAtEnum.None;
                    queueItem.ReturnInfo.ErrorType = Common.ErrorTypeEnum.NoReponse;
                    queueItem.ReturnInfo.ErrorDescription = "No Response is available !";
                    break;
                case Stage.RecieveFileProcess:
                    queueItem.ReturnInfo.ErrorAt = Common.ErrorAtEnum.Received;
                    queueItem.ReturnInfo.ErrorType = Common.ErrorTypeEnum.ResponseContentsError;
                    queueItem.ReturnInfo.ErrorDescription = "Response file could not be processed !";
                    break;
                // StatusError shares its description with RecieveFileProcess, and StatusATOPartial
                // shares StatusATOError's, so ErrorType is what tells them apart.
                case Stage.StatusError:
                    queueItem.ReturnInfo.ErrorAt = Common.ErrorAtEnum.Received;
                    queueItem.ReturnInfo.ErrorType = Common.ErrorTypeEnum.StatusError;
                    queueItem.ReturnInfo.ErrorDescription = "Response file could not be processed !";
                    break;
                case Stage.StatusCancelled:
                    queueItem.ReturnInfo.ErrorAt = Common.ErrorAtEnum.Received;
                    queueItem.ReturnInfo.ErrorType = Common.ErrorTypeEnum.StatusCancelled;
                    queueItem.ReturnInfo.ErrorDescription = "There is no longer a response in the system.";
                    break;
                case Stage.StatusFailed:
                    queueItem.ReturnInfo.ErrorAt = Common.ErrorAtEnum.Received;
                    queueItem.ReturnInfo.ErrorType = Common.ErrorTypeEnum.StatusFailed;
                    queueItem.ReturnInfo.ErrorDescription = "The Submission failed validation.";
                    break;
                case Stage.StatusATOError:
                    queueItem.ReturnInfo.ErrorAt = Common.ErrorAtEnum.Received;
                    queueItem.ReturnInfo.ErrorType = Common.ErrorTypeEnum.StatusATOError;
                    queueItem.ReturnInfo.ErrorDescription = "The ATO have responded with one or more errors.";
                    break;
                case Stage.StatusATOPartial:
                    queueItem.ReturnInfo.ErrorAt = Common.ErrorAtEnum.Received;
                    queueItem.ReturnInfo.ErrorType = Common.ErrorTypeEnum.StatusATOPartial;
                    queueItem.ReturnInfo.ErrorDescription = "The ATO have responded with one or more errors.";
                    break;
                case Stage.StatusATOWarning:
                    queueItem.ReturnInfo.ErrorAt = Common.ErrorAtEnum.Received;
                    queueItem.ReturnInfo.ErrorType = Common.ErrorTypeEnum.StatusATOWarning;
                    queueItem.ReturnInfo.ErrorDescription = "The ATO have responded with one or more warnings.";
                    break;
                case Stage.StatusTryAgainLater:
                    queueItem.ReturnInfo.ErrorAt = Common.ErrorAtEnum.Received;
                    queueItem.ReturnInfo.ErrorType = Common.ErrorTypeEnum.StatusTryAgainLater;
                    queueItem.ReturnInfo.ErrorDescription = "There no response at the moment, try again later.";
                    break;
            }

        }

        /// <summary>
        /// Copies the response's success flag, status code, error message and transport status onto
        /// the item, then sets error details for Token, Send and Recieve by IsSuccessful, so a 2xx
        /// status on a completed request counts as success.
        /// </summary>
        public static void ReturnInfo(IRestResponse response, OzEDIHub.StatusError statusError, Common.QueueItem queueItem, Stage stage)
        {
            queueItem.ReturnInfo.APIIsSucessful = response.IsSuccessful;
            queueItem.ReturnInfo.APIStatusCode = response.StatusCode;
            queueItem.ReturnInfo.APIErrorMessage = response.ErrorMessage;
            queueItem.ReturnInfo.APIResponseStatus = response.ResponseStatus;

            // statusError must not be null; a non-null type is taken as the sign of an error body,
            // and otherwise the ResponseMsg fields keep their earlier values.
            if (statusError.type != null)
            {
                queueItem.ReturnInfo.ResponseMsgTitle = statusError.title;
                queueItem.ReturnInfo.ResponseMsgStatus = statusError.status;
                queueItem.ReturnInfo.ResponseMsgDetail = statusError.detail;
                queueItem.ReturnInfo.ResponseMsgMessage = statusError.message;
            }

            // For any stage other than Token, Send or Recieve only the API fields and message
            // fields above change, and ErrorType is not reset.
            switch (stage)
            {
                case Stage.Token:
                    queueItem.ReturnInfo.ErrorAt = Common.ErrorAtEnum.Token;
                    if (!response.IsSuccessful)
                    {
                        queueItem.ReturnInfo.ErrorType = Common.ErrorTypeEnum.Connection;
                        queueItem.ReturnInfo.ErrorDescription = "Error connecting to remote server.";
                    }
                    else
                    {
                        queueItem.ReturnInfo.ErrorType = Common.ErrorTypeEnum.None;
                        queueItem.ReturnInfo.ErrorDescription = "Connection accepted.";
                    }
                    break;
                case Stage.Send:
                    queueItem.ReturnInfo.ErrorAt = Common.ErrorAtEnum.Send;
                    if (!response.IsSuccessful)
                    {
                        queueItem.ReturnInfo.ErrorType = Common.ErrorTypeEnum.Connection;
                        queueItem.ReturnInfo.ErrorDescription = "Error sending data.";
                    }
                    else
                    {
                        queueItem.ReturnInfo.ErrorType = Common.ErrorTypeEnum.None;
                        queueItem.ReturnInfo.ErrorDescription = "Data sent.";
                    }
                    break;
                case Stage.Recieve:
                    queueItem.ReturnInfo.ErrorAt = Common.ErrorAtEnum.Received;
                    if (!response.IsSuccessful)
                    {
                        queueItem.ReturnInfo.ErrorType = Common.ErrorTypeEnum.Connection;
                        queueItem.ReturnInfo.ErrorDescription = "Error receiving response.";
                    }
                    else
                    {
                        queueItem.ReturnInfo.ErrorType = Common.ErrorTypeEnum.None;
                        queueItem.ReturnInfo.ErrorDescription = "Response Received.";
                    }
                    break;
            }

        }

        /// <summary>
        /// Judges Authenticate, ValidatePayload, Send and Recieve by an exact 200, so a 201 or 204
        /// is reported as a failure here even though IsSuccessful would accept it; the API fields
        /// are not touched.
        /// </summary>
        public static void ReturnInfo(IRestResponse response, Common.QueueItem queueItem, Stage stage)
        {
            // ErrorType starts at None for every stage, and for stages with no case below it is
            // the only field changed.
            queueItem.ReturnInfo.ErrorType = Common.ErrorTypeEnum.None;

            switch (stage)
            {
                case Stage.Authenticate:
                    queueItem.ReturnInfo.ErrorAt = Common.ErrorAtEnum.Authenticate;
                    queueItem.ReturnInfo.ErrorDescription = "Connection accepted.";

                    // Any non-200 code first marks bad credentials; the next check narrows the
                    // message.
                    if (response.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        queueItem.ReturnInfo.ErrorType = Common.ErrorTypeEnum.Authenticate;
                        queueItem.ReturnInfo.ErrorDescription = "Username or password is invalid.";
                    }
                    // Only 401 keeps the credentials message: 500 keeps ErrorType Authenticate but
                    // reports a connection error, and 200 leaves "Connection accepted.".
                    if (response.StatusCode != System.Net.HttpStatusCode.OK && response.StatusCode != System.Net.HttpStatusCode.Unauthorized)
                    {
                        queueItem.ReturnInfo.ErrorDescription = "Error connecting to remote server.";
                    }
                    break;
                case Stage.ValidatePayload:
                    queueItem.ReturnInfo.ErrorAt = Common.ErrorAtEnum.PayloadValidation;
                    queueItem.ReturnInfo.ErrorDescription = "Data has passed pre-submission validation.";
                    if (!(response.StatusCode == System.Net.HttpStatusCode.OK))
                    {
                        queueItem.ReturnInfo.ErrorType = Common.ErrorTypeEnum.PayloadValidation;
                        queueItem.ReturnInfo.ErrorDescription = "Data has failed pre-submission validation.";
                    }
                    break;
                case Stage.Send:
                    queueItem.ReturnInfo.ErrorAt = Common.ErrorAtEnum.Send;
                    queueItem.ReturnInfo.ErrorDescription = "Data sent.";
                    if (response.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        queueItem.ReturnInfo.ErrorType = Common.ErrorTypeEnum.Connection;
                        queueItem.ReturnInfo.ErrorDescription = "Error sending data.";
                    }
                    break;
                case Stage.Recieve:
                    queueItem.ReturnInfo.ErrorAt = Common.ErrorAtEnum.Received;
                    queueItem.ReturnInfo.ErrorDescription = "Response Received.";
                    if (response.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        queueItem.ReturnInfo.ErrorType = Common.ErrorTypeEnum.Connection;
                        queueItem.ReturnInfo.ErrorDescription = "Error receiving response.";
                    }
                    break;
            }

        }

    }
}
