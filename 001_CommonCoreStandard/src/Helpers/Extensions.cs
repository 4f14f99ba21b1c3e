using System;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Forms;

namespace Common.CoreStandard.Helpers
{
	public static class Extensions
	{
		private static int _loadingCount;

		/// <summary>
		/// True while a loading dialog of ExecuteWithLoading is shown.
		/// </summary>
		public static bool IsBusy
		{
			get { return _loadingCount > 0; }
		}

		/// <summary>
		/// Download address of a file stored on the server:
		/// "{service folder}/getfile.ashx?file={name}", keeping the query of Settings.Url.
		/// </summary>
		public static string GetFileUrl(this string fileName)
		{
			return getFileUrl(fileName, null);
		}

		/// <summary>
		/// Address of a file in the server's content folder (e.g. a user's photo).
		/// </summary>
		public static string GetContentFileUrl(this string fileName)
		{
			return getFileUrl(fileName, "content");
		}

		/// <summary>
		/// Shows a loading dialog with the title until the task ends, and gives its result.
		/// </summary>
		public static async Task<T> ExecuteWithLoading<T>(this Task<T> task, string title)
		{
			using (showLoading(title))
			{
				return await task;
			}
		}

		public static async Task ExecuteWithLoading(this Task task, string title)
		{
			using (showLoading(title))
			{
				await task;
			}
		}

		/// <summary>
		/// Reads a version string such as "2020.04" for comparison (see VersionHelper).
		/// </summary>
		public static Version StringToCompactedVersion(this string version)
		{
			return VersionHelper.StringToCompactedVersion(version);
		}

		/// <summary>
		/// Puts the page in a navigation page coloured by the app, so it can push further pages.
		/// Without a navigation bar the page itself shows no bar; pages pushed later still do.
		/// </summary>
		public static Page WithinNavigationPage(this Page page, bool hasNavigationBar)
		{
			NavigationPage.SetHasNavigationBar(page, hasNavigationBar);

			var navigationPage = new NavigationPage(page)
			{
				BarTextColor = Color.White
			};

			var app = ApplicationBase.Current;
			if (app != null && !string.IsNullOrEmpty(app.MainAppColorHex))
			{
				navigationPage.BarBackgroundColor = app.MainAppColor;
			}

			return navigationPage;
		}

		private static string getFileUrl(string fileName, string folder)
		{
			var urlParts = Settings.Url.Split('?');
			var path = urlParts[0];
			var directory = path.EndsWith("webservice.asmx", StringComparison.OrdinalIgnoreCase)
				? path.Substring(0, path.Length - "webservice.asmx".Length)
				: path.TrimEnd('/') + "/";

			var url = directory + "getfile.ashx?file=" + Uri.EscapeDataString(fileName ?? string.Empty);
			if (!string.IsNullOrEmpty(folder))
			{
				url += "&folder=" + folder;
			}
			if (urlParts.Length > 1 && !string.IsNullOrEmpty(urlParts[1]))
			{
				url += "&" + urlParts[1];
			}
			return url;
		}

		private static IDisposable showLoading(string title)
		{
			Interlocked.Increment(ref _loadingCount);
			var dialog = UserDialogs.Instance.Loading(title);
			return new LoadingScope(dialog);
		}

		private class LoadingScope : IDisposable
		{
			private IProgressDialog _dialog;

			public LoadingScope(IProgressDialog dialog)
			{
				_dialog = dialog;
			}

			public void Dispose()
			{
				if (_dialog == null)
				{
					return;
				}

				_dialog.Hide();
				_dialog = null;
				Interlocked.Decrement(ref _loadingCount);
			}
		}
	}
}
