namespace Common.CoreStandard.ViewModel
{
	/// <summary>
	/// View model of the Mobile ID page, which binds nothing of its own; the Mobile ID sign-in
	/// itself runs in SignatureLoginViewModel.
	/// </summary>
	public class MobileIDPageViewModel : BaseViewModel
	{
	}
}
