// Rewritten from its callers: popup button kinds and popup layouts.
namespace Selririx.Moefan.Views.UI.PopupWindow
{
    public enum PopupWindowActionType
    {
        OK,
        Yes,
        No,
        Cancel,
        OfficialSite,
        AppStore,
        Summon,
        PremiumSummon,
        Enhancement,
        Evolution
    }

    public enum PopupWindowStyle
    {
        Normal,
        NormalWithMiddleCenter,
        Alert,
        Custom
    }
}
