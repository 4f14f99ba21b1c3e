/*
 * Holds two flags describing a handled request's outcome.
 */
namespace Common.CoreStandard.Tools.RequestHandling
{
    public class RequestHandlingResult
    {
        public bool IsNull { get; set; } = false;
        public bool HasError { get; set; } = false;
    }
}
