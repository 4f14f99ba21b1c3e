/*
 * Label subclass with a bindable DataLinkType chosen from its own LinkType enum, defaulting to
 * None.
 */
using Xamarin.Forms;

namespace Common.CoreStandard.Controls
{
	public class LinkDetectingLabel : Label
	{
		/// <summary>
		/// The numbers are explicit and not in declaration order, so casting an int uses these
		/// values: 3 is None and 0 is All.
		/// </summary>
		public enum LinkType
		{
			None = 3,
			All = 0,
			Url = 5,
			Phone = 4,
			Email = 1,
			Map = 2
		}

		public static readonly BindableProperty DataLinkTypeProperty = BindableProperty.Create(
			propertyName: nameof(DataLinkType),
			returnType: typeof(LinkType),
			declaringType: typeof(LinkDetectingLabel),
			defaultValue: LinkType.None);

		public LinkType DataLinkType
		{
			get { return (LinkType)GetValue(DataLinkTypeProperty); }
			set { SetValue(DataLinkTypeProperty, value); }
		}
	}
}
