using Common.CoreStandard.Helpers;

namespace Common.CoreStandard.Interfaces
{
	/// <summary>
	/// How an account signs in; the OAuth2 ones are sent as the LOGINALTERNATIVE type.
	/// </summary>
	public enum AccountType
	{
		Password = 0,
		Google = Constants.AltLoginTypes.Google,
		Facebook = Constants.AltLoginTypes.Facebook
	}
}
