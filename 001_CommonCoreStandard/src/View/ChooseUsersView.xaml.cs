using System;
using Common.CoreStandard.ViewModel;
using Common.CoreStandard.Model;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Common.CoreStandard.View
{
  public class ChooseUsersPageXaml : BaseContentPage<ChooseUsersViewModel>
  {
    public ChooseUsersPageXaml()
    {
    }
  }

  #region EventArgs Class

  /// <summary>
  /// The parameterless constructor leaves SelectedItems null until it is set.
  /// </summary>
  public class UsersChooseEventArgs : System.EventArgs
  {
    /// <summary>
    ///   Модель выбранного элемента
    /// </summary>
    public ObservableCollection<User> SelectedItems { get; set; }

    /// <summary>
    /// Конструктор по умолчанию
    /// </summary>
    public UsersChooseEventArgs() { }

    /// <summary>
    /// Конструктор с параметрами - выбранными пользователями
    /// </summary>
    public UsersChooseEventArgs(ObservableCollection<User> selectedItems)
    {
      // Stores the caller's collection itself, not a copy, so later edits to that collection show
      // up here.
      SelectedItems = selectedItems;
    }
  }

  #endregion EventArgs Class
}
