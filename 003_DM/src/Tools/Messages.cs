/*
 * Defines this app's message keys on top of those inherited from the common Messages class. Each
 * value equals its constant's name, so a sender and a subscriber match only by using the same
 * string. The keys cover settings, document and folder clicks, refreshes, detail updates, comment
 * focus, load cancellation and opening task creation.
 */
using Common.CoreStandard.Tools;

namespace DM.Tools
{
    public class Messages : Common.CoreStandard.Tools.Messages
    {
        public const string OpenSettingsAction = "OpenSettingsAction";

        public const string DocumentClickedAction = "DocumentClickedAction";
        public const string FolderClickedAction = "FolderClickedAction";
        public const string UpdateActiveFolderCountAction = "UpdateActiveFolderCountAction";

        public const string RefreshDocumentsListAction = "RefreshDocumentsListAction";
        public const string ReloadFoldersAction = "ReloadFoldersAction";

        public const string DocumentDetailsUpdatedAction = "DocumentDetailsUpdatedAction";

        public const string ChangeResponsibleAction = "ChangeResponsibleAction";
        public const string UnfocusCommentAction = "UnfocusCommentAction";
        public const string FocusCommentAction = "FocusCommentAction";

        public const string CancelDocumentsLoadAction = "CancelDocumentsLoadAction";

        public const string OpenAddTaskAction = "OpenAddTaskAction";
        public const string RefreshFoldersAsyncAction = "RefreshFoldersAsyncAction";
    }
}
