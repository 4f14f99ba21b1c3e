/*
 * Label subclass that adds bindable LineSpacing and LineHeightMultiple values; it only stores them
 * and applies no spacing itself.
 */
using System;
using Xamarin.Forms;

namespace Common.CoreStandard.Controls
{
	public class LabelEx : Label
	{
		/// <summary>
		/// Defaults to 0.0.
		/// </summary>
		public static readonly BindableProperty LineSpacingProperty = BindableProperty.Create(
			propertyName: nameof(LineSpacing),
			returnType: typeof(Double),
			declaringType: typeof(LabelEx),
			defaultValue: 0.0);

		public Double LineSpacing
		{
			get { return (Double)GetValue(LineSpacingProperty); }
			set { SetValue(LineSpacingProperty, value); }
		}

		/// <summary>
		/// Defaults to 1.0, which leaves a height unchanged when used as a multiplier.
		/// </summary>
		public static readonly BindableProperty LineHeightMultipleProperty = BindableProperty.Create(
			propertyName: nameof(LineHeightMultiple),
			returnType: typeof(Double),
			declaringType: typeof(LabelEx),
			defaultValue: 1.0);

		public Double LineHeightMultiple
		{
			get { return (Double)GetValue(LineHeightMultipleProperty); }
			set { SetValue(LineHeightMultipleProperty, value); }
		}
	}
}
