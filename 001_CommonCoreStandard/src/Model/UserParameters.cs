using System.Collections.Generic;

namespace Common.CoreStandard.Model
{
	/// <summary>
	/// Reply of MP.USERPARAM: the user's parameters by name, as the server sends them.
	/// </summary>
	public class UserParameters : Dictionary<string, object>
	{
	}
}
