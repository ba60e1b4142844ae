using System.Windows.Controls;

namespace Organizer
{
    /// <summary>
    /// The WPF elements that StatsConst holds. Kept apart so the rest of StatsConst has no WPF type.
    /// The explicit static constructor makes them be created on first use, which is MainWindow's
    /// constructor on the UI thread.
    /// </summary>
    public static partial class StatsConst
    {
        static StatsConst() { }

        public static StackPanel stkpnl_AllPhotoControls = new StackPanel(), stkpnl_UC_AddNEwFolder_ForUpload = new StackPanel();
        public static WrapPanel dynamicWrapPanel_dateView = new WrapPanel(), dynamicWrapPanel_placeView = new WrapPanel(),
                                dynamicWrapPanel_customView = new WrapPanel(), wrap_loc = new WrapPanel(), wrap_global;
        public static Grid gridOLD_uc_AddCustom = new Grid();
        public static Image temp_arrowIcon_date = new Image(), temp_arrowIcon_place = new Image(), temp_arrowIcon_custom = new Image();
    }
}
