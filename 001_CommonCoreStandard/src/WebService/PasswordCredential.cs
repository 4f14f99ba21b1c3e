namespace Common.CoreStandard.WebService
{
	/// <summary>
	/// A login and password kept in memory only (LoginInfo.MemoryPassword).
	/// </summary>
	public class PasswordCredential
	{
		public string UserName { get; set; }

		public string Password { get; set; }
	}
}
