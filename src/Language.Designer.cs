// Strongly typed access to Language.resx. Keep one property per <data> entry there.
namespace DalleRex.BrowseControl
{
    using System.Globalization;
    using System.Resources;

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Runtime.CompilerServices.CompilerGenerated]
    internal class Language
    {
        private static ResourceManager resourceMan;

        internal Language()
        {
        }

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("BrowseControl.Language", typeof(Language).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>Culture used for lookups; null means the current UI culture.</summary>
        internal static CultureInfo Culture { get; set; }

        internal static string srAddGroup => ResourceManager.GetString("srAddGroup", Culture);
        internal static string srAddSite => ResourceManager.GetString("srAddSite", Culture);
        internal static string srAddSubGroup => ResourceManager.GetString("srAddSubGroup", Culture);
        internal static string srAnd => ResourceManager.GetString("srAnd", Culture);
        internal static string srAre => ResourceManager.GetString("srAre", Culture);
        internal static string srAreYouSure => ResourceManager.GetString("srAreYouSure", Culture);
        internal static string srAssociatedSite => ResourceManager.GetString("srAssociatedSite", Culture);
        internal static string srBulkDelete => ResourceManager.GetString("srBulkDelete", Culture);
        internal static string srBulkDeleteMsg => ResourceManager.GetString("srBulkDeleteMsg", Culture);
        internal static string srBulkMove => ResourceManager.GetString("srBulkMove", Culture);
        internal static string srBulkMoveMsg => ResourceManager.GetString("srBulkMoveMsg", Culture);
        internal static string srConfirm => ResourceManager.GetString("srConfirm", Culture);
        internal static string srConfirmDeletion => ResourceManager.GetString("srConfirmDeletion", Culture);
        internal static string srCreateDerivedSite => ResourceManager.GetString("srCreateDerivedSite", Culture);
        internal static string srDalleRex => ResourceManager.GetString("srDalleRex", Culture);
        internal static string srDataBase => ResourceManager.GetString("srDataBase", Culture);
        internal static string srDelete => ResourceManager.GetString("srDelete", Culture);
        internal static string srDeleteGroup => ResourceManager.GetString("srDeleteGroup", Culture);
        internal static string srDeleteLoggingFunction => ResourceManager.GetString("srDeleteLoggingFunction", Culture);
        internal static string srDeleteSite => ResourceManager.GetString("srDeleteSite", Culture);
        internal static string srDeleteSubGroup => ResourceManager.GetString("srDeleteSubGroup", Culture);
        internal static string srDeletionof => ResourceManager.GetString("srDeletionof", Culture);
        internal static string srDependent_on_this_node_and_will_be_removed_as_well => ResourceManager.GetString("srDependent_on_this_node_and_will_be_removed_as_well", Culture);
        internal static string srDerivedSite => ResourceManager.GetString("srDerivedSite", Culture);
        internal static string srDestinationNotSelected => ResourceManager.GetString("srDestinationNotSelected", Culture);
        internal static string srDuplicateView => ResourceManager.GetString("srDuplicateView", Culture);
        internal static string srDuplicateViewNames => ResourceManager.GetString("srDuplicateViewNames", Culture);
        internal static string srEditViews => ResourceManager.GetString("srEditViews", Culture);
        internal static string srFormatDataType => ResourceManager.GetString("srFormatDataType", Culture);
        internal static string srFromDataBase => ResourceManager.GetString("srFromDataBase", Culture);
        internal static string srGroup => ResourceManager.GetString("srGroup", Culture);
        internal static string srHaveBeenFound => ResourceManager.GetString("srHaveBeenFound", Culture);
        internal static string srIs => ResourceManager.GetString("srIs", Culture);
        internal static string srMap => ResourceManager.GetString("srMap", Culture);
        internal static string srMatchesWithString => ResourceManager.GetString("srMatchesWithString", Culture);
        internal static string srMoveError => ResourceManager.GetString("srMoveError", Culture);
        internal static string srNameContainsIllegalCharacters => ResourceManager.GetString("srNameContainsIllegalCharacters", Culture);
        internal static string srNeedsRemoving => ResourceManager.GetString("srNeedsRemoving", Culture);
        internal static string srNoSuitableDataFound => ResourceManager.GetString("srNoSuitableDataFound", Culture);
        internal static string srNode => ResourceManager.GetString("srNode", Culture);
        internal static string srNotSelected => ResourceManager.GetString("srNotSelected", Culture);
        internal static string srOr => ResourceManager.GetString("srOr", Culture);
        internal static string srPhoneNumberAreYouSure => ResourceManager.GetString("srPhoneNumberAreYouSure", Culture);
        internal static string srPleaseReType => ResourceManager.GetString("srPleaseReType", Culture);
        internal static string srPleaseTypeSearchText => ResourceManager.GetString("srPleaseTypeSearchText", Culture);
        internal static string srProperties => ResourceManager.GetString("srProperties", Culture);
        internal static string srRefreshDatabase => ResourceManager.GetString("srRefreshDatabase", Culture);
        internal static string srRemovePhoneNumber => ResourceManager.GetString("srRemovePhoneNumber", Culture);
        internal static string srRemoveSerialNumber => ResourceManager.GetString("srRemoveSerialNumber", Culture);
        internal static string srRename => ResourceManager.GetString("srRename", Culture);
        internal static string srSearch => ResourceManager.GetString("srSearch", Culture);
        internal static string srSearchError => ResourceManager.GetString("srSearchError", Culture);
        internal static string srSearchFinished => ResourceManager.GetString("srSearchFinished", Culture);
        internal static string srSearchNext => ResourceManager.GetString("srSearchNext", Culture);
        internal static string srSearchPrevious => ResourceManager.GetString("srSearchPrevious", Culture);
        internal static string srSelectedSameToDestination => ResourceManager.GetString("srSelectedSameToDestination", Culture);
        internal static string srSerialNumberAreYouSure => ResourceManager.GetString("srSerialNumberAreYouSure", Culture);
        internal static string srSite => ResourceManager.GetString("srSite", Culture);
        internal static string srSites => ResourceManager.GetString("srSites", Culture);
        internal static string srSubGroup => ResourceManager.GetString("srSubGroup", Culture);
        internal static string srThe_derived => ResourceManager.GetString("srThe_derived", Culture);
        internal static string srTo => ResourceManager.GetString("srTo", Culture);
        internal static string srUnableToCreateTreeStructure => ResourceManager.GetString("srUnableToCreateTreeStructure", Culture);
        internal static string srUnableToFindMatch => ResourceManager.GetString("srUnableToFindMatch", Culture);
        internal static string srUnableToRemove => ResourceManager.GetString("srUnableToRemove", Culture);
        internal static string srView => ResourceManager.GetString("srView", Culture);
        internal static string srViews => ResourceManager.GetString("srViews", Culture);
        internal static string srWishToRename => ResourceManager.GetString("srWishToRename", Culture);
    }
}
