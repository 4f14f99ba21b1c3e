/*
 * Offers a page whose only action closes it. That action pops the top modal page and returns to
 * whatever page lies beneath it.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Common.CoreStandard.View
{
	public class ExceptionPageXaml : ViewModel.MainBaseContentPage
	{
		public ExceptionPageXaml() { }
	}

	public partial class ExceptionPage : ExceptionPageXaml
	{
		public ExceptionPage()
		{
			InitializeComponent();
		}


		/// <summary>
		/// Pops the top modal page off the navigation stack, which closes this page.
		/// </summary>
		async void repeat(object sender, EventArgs args)
		{
			await Navigation.PopModalAsync();
		}
	}
}
