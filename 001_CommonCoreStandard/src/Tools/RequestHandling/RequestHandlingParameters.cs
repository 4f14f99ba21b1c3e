/*
 * Holds options for handling a request: its result, default error and success messages, and flags
 * for awaiting each message's closure.
 */
using Common.CoreStandard.Model;

namespace Common.CoreStandard.Tools.RequestHandling
{
    public class RequestHandlingParameters
    {
        public RequestResult RequestResult { get; set; } = null;
        public string DefaultErrorMessage { get; set; }
        public string DefaultSuccessMessage { get; set; }
        public bool IsAwaitingClosureOnErrorMessage { get; set; } = false;
        public bool IsAwaitingClosureOnSuccessMessage { get; set; } = false;
    }
}
