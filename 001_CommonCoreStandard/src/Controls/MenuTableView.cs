/*
 * TableView subclass with no added behaviour, plus a SearchBar subclass carrying an autocorrection
 * flag.
 */
using Xamarin.Forms;

namespace Common.CoreStandard.Controls
{
	public class MenuTableView : TableView
	{
		public MenuTableView()
		{
		}
	}
}


namespace Common.CoreStandard.Controls
{
    public class MinimalSearchBar: SearchBar
    {
        /// <summary>
        /// A plain property, not bindable, defaulting to true.
        /// </summary>
        public bool IsAutocorrection { get; set; } = true;
    }
}
