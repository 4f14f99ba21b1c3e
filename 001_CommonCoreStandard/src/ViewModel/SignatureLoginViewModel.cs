using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Common.CoreStandard.Helpers;
using Common.CoreStandard.Model;
using Common.CoreStandard.Properties;
using Common.CoreStandard.Repository;
using EUSignStandardCommon;
using EUSignStandardCommon.Model;
using Plugin.NetStandardStorage.Abstractions.Interfaces;
using Xamarin.Forms;

namespace Common.CoreStandard.ViewModel
{
	/// <summary>
	/// Sign-in with an electronic signature: the server's GUID (GETAUTHGUID) is signed with a key
	/// file or a hardware key of the chosen certification centre, or by the phone's Mobile ID, and
	/// the signature goes to the server's alternative sign-in (SingInHelper.LogIn). SignedIn is
	/// raised once the session is open.
	/// </summary>
	public class SignatureLoginViewModel : BaseViewModel
	{
		private IList<KCC> _kccs = new List<KCC>();
		private KCC _certificationCenter;
		private KeyBase _key;
		private string _keyName;
		private List<IFile> _keysFiles;
		private IFile _keyFile;
		private string _password;
		private bool _useHardwareKey;
		private bool _isMobileID;
		private MobileOperator _selectedOperator;
		private string _phoneNumber;

		private ICommand _signIn;

		public event EventHandler<EventArgs> SignedIn;

		public SignatureLoginViewModel()
		{
			_keyName = Resources.Key + " " + Resources.NotSpecifiedLower;
			_certificationCenter = EUSettings.CertificationCenter;

			Operators = new List<MobileOperator>
			{
				new MobileOperator { OperatorName = "Kyivstar" },
				new MobileOperator { OperatorName = "Vodafone" },
				new MobileOperator { OperatorName = "lifecell" }
			};
		}

		#region Properties

		/// <summary>
		/// The certification centres, in the order of KCCsNames.
		/// </summary>
		public IList<KCC> KCCs
		{
			get { return _kccs; }
			set
			{
				if (SetPropertyChanged(ref _kccs, value))
				{
					OnPropertyChanged(nameof(KCCsNames));
				}
			}
		}

		public List<string> KCCsNames
		{
			get { return KCCs?.Select(k => k.Names?.FirstOrDefault() ?? string.Empty).ToList(); }
		}

		public KCC CertificationCenter
		{
			get { return _certificationCenter; }
			set { SetPropertyChanged(ref _certificationCenter, value); }
		}

		/// <summary>
		/// The key to sign with: a picked key file (PrivateKey) or the hardware key.
		/// </summary>
		public KeyBase Key
		{
			get { return _key; }
			set { SetPropertyChanged(ref _key, value); }
		}

		public string KeyName
		{
			get { return _keyName; }
			set { SetPropertyChanged(ref _keyName, value); }
		}

		/// <summary>
		/// Key files of the signature storage folder (iOS).
		/// </summary>
		public List<IFile> KeysFiles
		{
			get { return _keysFiles; }
			set { SetPropertyChanged(ref _keysFiles, value); }
		}

		/// <summary>
		/// The key file chosen from KeysFiles; it replaces the key picked before.
		/// </summary>
		public IFile KeyFile
		{
			get { return _keyFile; }
			set
			{
				if (SetPropertyChanged(ref _keyFile, value) && value != null)
				{
					Key = null;
					KeyName = value.Name;
				}
			}
		}

		public string Password
		{
			get { return _password; }
			set { SetPropertyChanged(ref _password, value); }
		}

		public bool UseHardwareKey
		{
			get { return _useHardwareKey; }
			set { SetPropertyChanged(ref _useHardwareKey, value); }
		}

		public bool IsMobileID
		{
			get { return _isMobileID; }
			set { SetPropertyChanged(ref _isMobileID, value); }
		}

		public List<MobileOperator> Operators { get; }

		public MobileOperator SelectedOperator
		{
			get { return _selectedOperator; }
			set { SetPropertyChanged(ref _selectedOperator, value); }
		}

		public string PhoneNumber
		{
			get { return _phoneNumber; }
			set { SetPropertyChanged(ref _phoneNumber, value); }
		}

		public Color ButtonColor
		{
			get { return ApplicationBase.Current.MainAppColor; }
		}

		#endregion

		#region Commands

		public ICommand SignIn
		{
			get { return _signIn ?? (_signIn = new Command(signIn)); }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Loads the certification centres kept on the device: the server's list downloaded last
		/// time (CertificationUpdateHelper), else the signing library's own list.
		/// </summary>
		public Task OnAppearinng()
		{
			var kccs = SignatureManager.GetKCCs(true, null, Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
			if (kccs.Count == 0)
			{
				kccs = SignatureManager.GetKCCs(false, null, null);
			}

			KCCs = kccs;

			// The centre chosen before is kept when it is in the list.
			var current = CertificationCenter?.Names?.FirstOrDefault();
			CertificationCenter = kccs.FirstOrDefault(k => k.Names?.FirstOrDefault() == current) ?? CertificationCenter;

			return Task.CompletedTask;
		}

		private async void signIn()
		{
			if (IsBusy)
			{
				return;
			}

			if (IsMobileID)
			{
				await signInByMobileID();
			}
			else
			{
				await signInByKey();
			}
		}

		private async Task signInByKey()
		{
			var key = Key ?? readKeyFile(KeyFile);
			if (key == null)
			{
				ApplicationBase.Current.ShowToast(Resources.Key + " " + Resources.NotSpecifiedLower);
				return;
			}

			if (CertificationCenter == null)
			{
				ApplicationBase.Current.ShowToast(Resources.Choose + " " + Resources.CA);
				return;
			}

			if (string.IsNullOrEmpty(Password))
			{
				ApplicationBase.Current.ShowToast(Resources.SpecifyPassword);
				return;
			}

			string guid;
			SignatureResult result;
			using (new Busy(this))
			{
				guid = await SingInHelper.GetGuid();
				if (guid == null)
				{
					return;
				}

				// The library signs with the centre of the settings and with the key it has
				// loaded, so the chosen ones replace them.
				EUSettings.CertificationCenter = CertificationCenter;
				SignatureManager.ResetPrivateKey();

				var repository = DependencyService.Get<ISignatureRepository>();
				var password = Password;
				result = await Task.Run(() => repository.Sign(Encoding.UTF8.GetBytes(guid), key, password));
			}

			if (!result.Success)
			{
				UserDialogs.Instance.Alert(result.Error, Resources.ErrorWhileKeyOpening);
				return;
			}

			Password = string.Empty;
			SingInHelper.LogIn(guid, result.Signature, SignedIn, this);
		}

		private async Task signInByMobileID()
		{
			if (SelectedOperator == null)
			{
				ApplicationBase.Current.ShowToast(Resources.ChooseAnOperator);
				return;
			}

			var phoneNumber = new string((PhoneNumber ?? string.Empty).Where(char.IsDigit).ToArray());
			if (phoneNumber.Length != 12 || !phoneNumber.StartsWith("380"))
			{
				ApplicationBase.Current.ShowToast(Resources.CheckThePhoneNumberIsCorrect);
				return;
			}

			string guid;
			MobileIDResult result;
			using (new Busy(this))
			{
				guid = await SingInHelper.GetGuid();
				if (guid == null)
				{
					return;
				}

				result = await AltLoginRepository.MobileIDSign(new MobileModel
				{
					PhoneNumber = phoneNumber,
					Operator = SelectedOperator.OperatorName,
					Guid = guid
				});
			}

			if (result == null)
			{
				ApplicationBase.Current.ShowToast(Resources.CannotConnectToServer);
				return;
			}

			if (!result.Success || string.IsNullOrEmpty(result.Sign))
			{
				UserDialogs.Instance.Alert(string.IsNullOrEmpty(result.ErrorMessage) ? Resources.VerificationError : result.ErrorMessage);
				return;
			}

			SingInHelper.LogIn(guid, result.Sign, SignedIn, this);
		}

		/// <summary>
		/// A key file of the storage folder as a key; null for no file.
		/// </summary>
		private static PrivateKey readKeyFile(IFile file)
		{
			if (file == null)
			{
				return null;
			}

			using (var stream = file.Open(FileAccess.Read))
			using (var data = new MemoryStream())
			{
				stream.CopyTo(data);
				return new PrivateKey { Name = file.Name, KeyData = data.ToArray() };
			}
		}

		#endregion

		/// <summary>
		/// A mobile operator offering Mobile ID.
		/// </summary>
		public class MobileOperator
		{
			public string OperatorName { get; set; }
		}
	}
}
