/*
 * Defines fixed command ids, state, size and item numbers, and a set of window class name strings,
 * all as constants or static readonly fields with no methods and no mutable state. Each command
 * class builds its CommandId values from its own private BaseId plus a small offset, so each
 * class's ids fall in a separate numeric block. The CommandId fields are created once, during type
 * initialization of their class, and every caller shares the same instances.
 */
namespace App
{
    // ===================================================
    internal class ShellCommandIds
    {
        /// <summary>
        /// Shell ids run from 5632 + 1 = 5633 (PlacesBarCommand) to 5632 + 10 = 5642 (HelpCommand).
        /// A new shell offset must stay below 513, because 5632 + 513 is 6145, the value of
        /// PaneCommandIds.PaneOpenCommand.
        /// </summary>
        private const int BaseId = 5632;

        /// <summary>
        /// StateNormal, StateHot and StatePressed all equal 1, as do SizeSmall and SizeLarge. Code
        /// that receives one of these values cannot tell which name it came from, and a C# switch
        /// cannot list two of them as separate case labels.
        /// </summary>
        public const int StateNormal = 1;
        public const int StateHot = 1;
        public const int StatePressed = 1;
        public const int StateDisabled = 2;
        public const int StateChecked = 3;
        public const int StateIndeterminate = 4;
        public const int StateFocused = 5;
        public const int SizeSmall = 1;
        public const int SizeLarge = 1;

        public static readonly CommandId PlacesBarCommand = new CommandId(BaseId + 1);
        public static readonly CommandId StartMenuCommand = new CommandId(BaseId + 2);
        public static readonly CommandId TaskBarCommand = new CommandId(BaseId + 3);
        public static readonly CommandId TrayCommand = new CommandId(BaseId + 4);
        public static readonly CommandId ClockCommand = new CommandId(BaseId + 5);
        public static readonly CommandId VolumeCommand = new CommandId(BaseId + 6);
        public static readonly CommandId NetworkCommand = new CommandId(BaseId + 7);
        public static readonly CommandId PowerCommand = new CommandId(BaseId + 8);
        public static readonly CommandId SearchCommand = new CommandId(BaseId + 9);
        public static readonly CommandId HelpCommand = new CommandId(BaseId + 10);
    }

    // ===================================================
    internal class PaneCommandIds
    {
        /// <summary>
        /// Pane ids are 6145, 6146 and 6147. A new pane offset must stay below 257, because 6144 +
        /// 257 is 6401, the value of MenuCommandIds.MenuNew.
        /// </summary>
        private const int BaseId = 6144;

        /// <summary>
        /// These have the same values as the matching constants in ToolbarCommandIds, but they are
        /// separate constants. Changing one class's value does not change the other's.
        /// </summary>
        public const int StateNormal = 1;
        public const int StateSelected = 2;

        public static readonly CommandId PaneOpenCommand = new CommandId(BaseId + 1);
        public static readonly CommandId PaneCloseCommand = new CommandId(BaseId + 2);
        public static readonly CommandId PaneToggleCommand = new CommandId(BaseId + 3);
    }

    // ===================================================
    internal class MenuCommandIds
    {
        /// <summary>
        /// Menu ids run from 6401 (MenuNew, offset 1) to 6437 (MenuExport, offset 37). The next
        /// free offset is 38. An offset of 258 would reach 6658, the value of
        /// ToolbarCommandIds.ToolbarCommand.
        /// </summary>
        private const int BaseId = 6400;

        /// <summary>
        /// Item numbers restart at 1 in every group, so GroupAItem1, GroupFItem1 and GroupNItem1
        /// all equal 1, and a number alone does not say which group it belongs to. Group A has two
        /// items, groups B to D have three, and groups E to N have four.
        /// </summary>
        public const int GroupAItem1 = 1;
        public const int GroupAItem2 = 2;
        public const int GroupBItem1 = 1;
        public const int GroupBItem2 = 2;
        public const int GroupBItem3 = 3;
        public const int GroupCItem1 = 1;
        public const int GroupCItem2 = 2;
        public const int GroupCItem3 = 3;
        public const int GroupDItem1 = 1;
        public const int GroupDItem2 = 2;
        public const int GroupDItem3 = 3;
        public const int GroupEItem1 = 1;
        public const int GroupEItem2 = 2;
        public const int GroupEItem3 = 3;
        public const int GroupEItem4 = 4;
        public const int GroupFItem1 = 1;
        public const int GroupFItem2 = 2;
        public const int GroupFItem3 = 3;
        public const int GroupFItem4 = 4;
        public const int GroupGItem1 = 1;
        public const int GroupGItem2 = 2;
        public const int GroupGItem3 = 3;
        public const int GroupGItem4 = 4;
        public const int GroupHItem1 = 1;
        public const int GroupHItem2 = 2;
        public const int GroupHItem3 = 3;
        public const int GroupHItem4 = 4;
        public const int GroupIItem1 = 1;
        public const int GroupIItem2 = 2;
        public const int GroupIItem3 = 3;
        public const int GroupIItem4 = 4;
        public const int GroupJItem1 = 1;
        public const int GroupJItem2 = 2;
        public const int GroupJItem3 = 3;
        public const int GroupJItem4 = 4;
        public const int GroupKItem1 = 1;
        public const int GroupKItem2 = 2;
        public const int GroupKItem3 = 3;
        public const int GroupKItem4 = 4;
        public const int GroupLItem1 = 1;
        public const int GroupLItem2 = 2;
        public const int GroupLItem3 = 3;
        public const int GroupLItem4 = 4;
        public const int GroupMItem1 = 1;
        public const int GroupMItem2 = 2;
        public const int GroupMItem3 = 3;
        public const int GroupMItem4 = 4;
        public const int GroupNItem1 = 1;
        public const int GroupNItem2 = 2;
        public const int GroupNItem3 = 3;
        public const int GroupNItem4 = 4;

        /// <summary>
        /// Each value is BaseId plus the listed offset, so MenuSave is 6400 + 3 = 6403 and
        /// MenuSelectAll is 6400 + 14 = 6414.
        /// </summary>
        public static readonly CommandId MenuNew = new CommandId(BaseId + 1);
        public static readonly CommandId MenuOpen = new CommandId(BaseId + 2);
        public static readonly CommandId MenuSave = new CommandId(BaseId + 3);
        public static readonly CommandId MenuSaveAs = new CommandId(BaseId + 4);
        public static readonly CommandId MenuPrint = new CommandId(BaseId + 5);
        public static readonly CommandId MenuPrintPreview = new CommandId(BaseId + 6);
        public static readonly CommandId MenuExit = new CommandId(BaseId + 7);
        public static readonly CommandId MenuUndo = new CommandId(BaseId + 8);
        public static readonly CommandId MenuRedo = new CommandId(BaseId + 9);
        public static readonly CommandId MenuCut = new CommandId(BaseId + 10);
        public static readonly CommandId MenuCopy = new CommandId(BaseId + 11);
        public static readonly CommandId MenuPaste = new CommandId(BaseId + 12);
        public static readonly CommandId MenuDelete = new CommandId(BaseId + 13);
        public static readonly CommandId MenuSelectAll = new CommandId(BaseId + 14);
        public static readonly CommandId MenuFind = new CommandId(BaseId + 15);
        public static readonly CommandId MenuReplace = new CommandId(BaseId + 16);
        public static readonly CommandId MenuZoomIn = new CommandId(BaseId + 17);
        public static readonly CommandId MenuZoomOut = new CommandId(BaseId + 18);
        public static readonly CommandId MenuZoomReset = new CommandId(BaseId + 19);
        public static readonly CommandId MenuToolbar = new CommandId(BaseId + 20);
        public static readonly CommandId MenuStatusBar = new CommandId(BaseId + 21);
        public static readonly CommandId MenuHelp = new CommandId(BaseId + 22);
        public static readonly CommandId MenuAbout = new CommandId(BaseId + 23);
        public static readonly CommandId MenuOptions = new CommandId(BaseId + 24);
        public static readonly CommandId MenuRefresh = new CommandId(BaseId + 25);
        public static readonly CommandId MenuProperties = new CommandId(BaseId + 26);
        public static readonly CommandId MenuRename = new CommandId(BaseId + 27);
        public static readonly CommandId MenuMoveUp = new CommandId(BaseId + 28);
        public static readonly CommandId MenuMoveDown = new CommandId(BaseId + 29);
        public static readonly CommandId MenuSort = new CommandId(BaseId + 30);
        public static readonly CommandId MenuFilter = new CommandId(BaseId + 31);
        public static readonly CommandId MenuGroup = new CommandId(BaseId + 32);
        public static readonly CommandId MenuPin = new CommandId(BaseId + 33);
        public static readonly CommandId MenuUnpin = new CommandId(BaseId + 34);
        public static readonly CommandId MenuLock = new CommandId(BaseId + 35);
        public static readonly CommandId MenuUnlock = new CommandId(BaseId + 36);
        /// <summary>
        /// Offsets in this list are unique and consecutive. Appending a command with offset 38
        /// leaves every existing id unchanged. Inserting one in the middle and renumbering the rest
        /// would change the ids of the commands after it.
        /// </summary>
        public static readonly CommandId MenuExport = new CommandId(BaseId + 37);
    }

    // ===================================================
    internal class ToolbarCommandIds
    {
        private const int BaseId = 6656;

        public const int StateNormal = 1;
        public const int StateSelected = 2;

        /// <summary>
        /// ToolbarCommand is 6656 + 2 = 6658, the highest command id in the namespace.
        /// </summary>
        public static readonly CommandId ToolbarCommand = new CommandId(BaseId + 2);
    }

    // ===================================================
    internal sealed class ShellWindowNames
    {
        /// <summary>
        /// Holds only string constants. Because they are const, their values are compiled into each
        /// place that uses them. The class is sealed, so it cannot be derived from.
        /// </summary>
        public const string ExplorerBarClass = "ExplorerBar";
        /// <summary>
        /// The value is "Placesbar" with a lowercase b, while the field name has an uppercase B. A
        /// case-sensitive comparison must use the value's casing.
        /// </summary>
        public const string PlacesBarClass = "Placesbar";
        public const string StartClass = "Start";
        public const string StartMenuClass = "StartMenu";
        public const string TaskBandClass = "TaskBand";
        /// <summary>
        /// Several names begin with a shorter one: TaskBand is a prefix of TaskBandGroupMenu and
        /// TaskBandVert, and TrayNotify is a prefix of its four variants. A prefix or contains test
        /// on the short name therefore also matches the longer ones.
        /// </summary>
        public const string TaskBandGroupMenuClass = "TaskBandGroupMenu";
        public const string TaskBandVertClass = "TaskBandVert";
        public const string TaskBarClass = "TaskBar";
        public const string TaskBarVertClass = "TaskBarVert";
        public const string TrayNotifyClass = "TrayNotify";
        public const string TrayNotifyHorizClass = "TrayNotifyHoriz";
        public const string TrayNotifyHorizOpenClass = "TrayNotifyHorizOpen";
        public const string TrayNotifyVertClass = "TrayNotifyVert";
        public const string TrayNotifyVertOpenClass = "TrayNotifyVertOpen";
        public const string ShellClass = "Shell";
    }
}
