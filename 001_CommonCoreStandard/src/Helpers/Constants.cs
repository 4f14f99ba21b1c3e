namespace Common.CoreStandard.Helpers
{
	public static class Constants
	{
		/// <summary>
		/// Kinds of sign-in other than by password, sent as "type" with LOGINALTERNATIVE. The
		/// OAuth2 ones equal the matching AccountType values.
		/// </summary>
		public static class AltLoginTypes
		{
			public const int Sms = 1;
			public const int Email = 2;
			public const int Google = 3;
			public const int Facebook = 4;
			public const int SignCertificateLogin = 5;
		}
	}
}
