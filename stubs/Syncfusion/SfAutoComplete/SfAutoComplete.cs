// Stand-in for the Syncfusion.Xamarin.SfAutoComplete package (not served here): the auto-complete box as a plain Forms view with its settings.
using System;
using Xamarin.Forms;

namespace Syncfusion.SfAutoComplete.XForms
{
    public enum AutoCompleteMode
    {
        Suggest,
        Append
    }

    public enum MultiSelectMode
    {
        None,
        Token
    }

    public enum TokensWrapMode
    {
        None,
        Wrap
    }

    public enum SuggestionMode
    {
        StartsWith,
        Contains
    }

    public enum SuggestionBoxPlacement
    {
        Bottom,
        None
    }

    public class TokenSettings
    {
        public double FontSize { get; set; }
    }

    public class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(object value)
        {
            Value = value;
        }

        /// <summary>
        /// With MultiSelectMode.Token, the tokens as a List of object.
        /// </summary>
        public object Value { get; }
    }

    /// <summary>
    /// The view draws nothing of its own and filters nothing: DataSource, ItemTemplate, the modes,
    /// the watermark and the drop-down settings are only stored, so no suggestion list or tokens
    /// appear, unlike Syncfusion's control, which lists the DataSource items that match the typed
    /// Text.
    /// </summary>
    public class SfAutoComplete : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text), typeof(string), typeof(SfAutoComplete), string.Empty, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
                ((SfAutoComplete)bindable).ValueChanged?.Invoke(bindable, new ValueChangedEventArgs((string)newValue)));

        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(
            nameof(DataSource), typeof(System.Collections.IEnumerable), typeof(SfAutoComplete));

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
            nameof(SelectedItem), typeof(object), typeof(SfAutoComplete), null, BindingMode.TwoWay);

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
            nameof(ItemTemplate), typeof(DataTemplate), typeof(SfAutoComplete));

        public static readonly BindableProperty DisplayMemberPathProperty = BindableProperty.Create(
            nameof(DisplayMemberPath), typeof(string), typeof(SfAutoComplete));

        public static readonly BindableProperty WatermarkProperty = BindableProperty.Create(
            nameof(Watermark), typeof(string), typeof(SfAutoComplete));

        public static readonly BindableProperty WatermarkColorProperty = BindableProperty.Create(
            nameof(WatermarkColor), typeof(Color), typeof(SfAutoComplete), Color.Default);

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
            nameof(TextColor), typeof(Color), typeof(SfAutoComplete), Color.Default);

        public static readonly BindableProperty TextSizeProperty = BindableProperty.Create(
            nameof(TextSize), typeof(double), typeof(SfAutoComplete), 14d);

        public static readonly BindableProperty DropDownItemHeightProperty = BindableProperty.Create(
            nameof(DropDownItemHeight), typeof(double), typeof(SfAutoComplete), 48d);

        public static readonly BindableProperty IsSelectedItemsVisibleInDropDownProperty = BindableProperty.Create(
            nameof(IsSelectedItemsVisibleInDropDown), typeof(bool), typeof(SfAutoComplete), true);

        public static readonly BindableProperty AutoCompleteModeProperty = BindableProperty.Create(
            nameof(AutoCompleteMode), typeof(AutoCompleteMode), typeof(SfAutoComplete), AutoCompleteMode.Suggest);

        public static readonly BindableProperty MultiSelectModeProperty = BindableProperty.Create(
            nameof(MultiSelectMode), typeof(MultiSelectMode), typeof(SfAutoComplete), MultiSelectMode.None);

        public static readonly BindableProperty TokensWrapModeProperty = BindableProperty.Create(
            nameof(TokensWrapMode), typeof(TokensWrapMode), typeof(SfAutoComplete), TokensWrapMode.None);

        public static readonly BindableProperty SuggestionModeProperty = BindableProperty.Create(
            nameof(SuggestionMode), typeof(SuggestionMode), typeof(SfAutoComplete), SuggestionMode.StartsWith);

        public static readonly BindableProperty SuggestionBoxPlacementProperty = BindableProperty.Create(
            nameof(SuggestionBoxPlacement), typeof(SuggestionBoxPlacement), typeof(SfAutoComplete), SuggestionBoxPlacement.Bottom);

        public static readonly BindableProperty ShowBorderProperty = BindableProperty.Create(
            nameof(ShowBorder), typeof(bool), typeof(SfAutoComplete), true);

        public static readonly BindableProperty ShowClearButtonProperty = BindableProperty.Create(
            nameof(ShowClearButton), typeof(bool), typeof(SfAutoComplete), true);

        public static readonly BindableProperty TokenSettingsProperty = BindableProperty.Create(
            nameof(TokenSettings), typeof(TokenSettings), typeof(SfAutoComplete));

        /// <summary>
        /// Raised on every change of Text.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs> ValueChanged;

        /// <summary>
        /// Raised when the user adds or removes a token in the box, which this host does not draw.
        /// </summary>
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public System.Collections.IEnumerable DataSource
        {
            get => (System.Collections.IEnumerable)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        /// <summary>
        /// This changes only when it is set from code or a binding: the stub never sets it from a
        /// pick in a list and never raises SelectionChanged, unlike Syncfusion's control, which
        /// does both when the user picks an item.
        /// </summary>
        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public string DisplayMemberPath
        {
            get => (string)GetValue(DisplayMemberPathProperty);
            set => SetValue(DisplayMemberPathProperty, value);
        }

        public string Watermark
        {
            get => (string)GetValue(WatermarkProperty);
            set => SetValue(WatermarkProperty, value);
        }

        public Color WatermarkColor
        {
            get => (Color)GetValue(WatermarkColorProperty);
            set => SetValue(WatermarkColorProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public double TextSize
        {
            get => (double)GetValue(TextSizeProperty);
            set => SetValue(TextSizeProperty, value);
        }

        public double DropDownItemHeight
        {
            get => (double)GetValue(DropDownItemHeightProperty);
            set => SetValue(DropDownItemHeightProperty, value);
        }

        public bool IsSelectedItemsVisibleInDropDown
        {
            get => (bool)GetValue(IsSelectedItemsVisibleInDropDownProperty);
            set => SetValue(IsSelectedItemsVisibleInDropDownProperty, value);
        }

        public AutoCompleteMode AutoCompleteMode
        {
            get => (AutoCompleteMode)GetValue(AutoCompleteModeProperty);
            set => SetValue(AutoCompleteModeProperty, value);
        }

        public MultiSelectMode MultiSelectMode
        {
            get => (MultiSelectMode)GetValue(MultiSelectModeProperty);
            set => SetValue(MultiSelectModeProperty, value);
        }

        public TokensWrapMode TokensWrapMode
        {
            get => (TokensWrapMode)GetValue(TokensWrapModeProperty);
            set => SetValue(TokensWrapModeProperty, value);
        }

        public SuggestionMode SuggestionMode
        {
            get => (SuggestionMode)GetValue(SuggestionModeProperty);
            set => SetValue(SuggestionModeProperty, value);
        }

        public SuggestionBoxPlacement SuggestionBoxPlacement
        {
            get => (SuggestionBoxPlacement)GetValue(SuggestionBoxPlacementProperty);
            set => SetValue(SuggestionBoxPlacementProperty, value);
        }

        public bool ShowBorder
        {
            get => (bool)GetValue(ShowBorderProperty);
            set => SetValue(ShowBorderProperty, value);
        }

        public bool ShowClearButton
        {
            get => (bool)GetValue(ShowClearButtonProperty);
            set => SetValue(ShowClearButtonProperty, value);
        }

        public TokenSettings TokenSettings
        {
            get => (TokenSettings)GetValue(TokenSettingsProperty);
            set => SetValue(TokenSettingsProperty, value);
        }
    }
}
