// Names the 001 files use without importing them: the nested
// connection view model, the autocomplete's selection event, and the signing settings.
global using static Common.CoreStandard.ViewModel.UrlSettingsViewModel;
global using SelectionChangedEventArgs = Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs;
global using EUSignStandardCommon.Helpers;
