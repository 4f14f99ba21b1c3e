/*
 * Holds the outcome of a password change: a success flag and optional failure text.
 */
namespace Common.CoreStandard
{
    public class ChangePasswordInfo
    {
        public bool Success { get; set; }

        public string FailReason { get; set; }
    }
}
