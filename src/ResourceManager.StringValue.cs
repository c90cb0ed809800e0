/// <summary>
/// String table ids the screens read by name.
/// </summary>
public partial class ResourceManager
{
    public static class RESOURCE_STRING_VALUE
    {
        /// <summary>
        /// Title of every message box.
        /// </summary>
        public const int MESSAGE_BOX_TITLE = 17;
        /// <summary>
        /// The stage cannot be played yet.
        /// </summary>
        public const int MESSAGE_BOX_CAN_NOT_SUPPORT = 44;
        /// <summary>
        /// Format string: {0} is the level a tower stage needs.
        /// </summary>
        public const int MESSAGE_USER_LEVEL2 = 30;
        /// <summary>
        /// The stage or puzzle is not reached yet.
        /// </summary>
        public const int MESSAGE_BOX_HAVE_NOT_CLEARED = 101;
        /// <summary>
        /// The feature (remove ads) is not supported.
        /// </summary>
        public const int MESSAGE_BOX_NOT_SUPPORTED = 102;
        public const int MESSAGE_BOX_ALREADY_BOUGHT = 103;
        public const int MESSAGE_BOX_ALREADY_EQUIPED = 104;
        /// <summary>
        /// Format string: {0} is the item now worn.
        /// </summary>
        public const int MESSAGE_BOX_EQUIPED = 105;
        public const int MESSAGE_BOX_LACKOFGOLD = 106;
        public const int MESSAGE_BOX_LACKOFLEVEL = 107;
        public const int MESSAGE_BOX_NO_ITEM = 108;
        /// <summary>
        /// Format string: {0} is the item bought.
        /// </summary>
        public const int MESSAGE_BOX_PURCHASE_COMPLETED = 109;
        public const int ASK_CHANGE_EQUIP = 110;
        public const int ASK_RESET = 111;
        public const int SHOP_UI_TITLE = 112;
        public const int SHOP_UI_BUTTON_EQUIP = 113;
        /// <summary>
        /// Format string: {0} is the level an item needs.
        /// </summary>
        public const int SHOP_UI_MESSAGE_LEVEL = 114;
        public const int SETTING_UI_TITLE = 115;
        public const int SETTING_HELP_BUTTON_TEXT = 11;
        /// <summary>
        /// Label of the sound toggle; the music and vibrate toggles show the same On and Off words.
        /// </summary>
        public const int SETTING_SOUND_ON_OFF_BUTTON_TEXT = 13;
        public const int SETTING_SOUND_ON_OFF_OFF = 14;
        public const int SETTING_SOUND_ON_OFF_ON = 15;
        public const int SETTING_MUSIC_ON_OFF_BUTTON_TEXT = 116;
        public const int VIBRATE_ON_OFF_BUTTON_TEXT = 117;
        public const int SETTING_REMOVE_AD_BUTTON_TEXT = 118;
        public const int SETTING_REVIEW_BUTTON_TEXT = 119;
        public const int SETTING_RESET_BUTTON_TEXT = 120;
        public const int ACHIEVEMENT_BUTTON_TEXT = 121;
        public const int LEADERBOARD_BUTTON_TEXT = 122;
        public const int MESSAGE_BOX_NOT_BOUGHT = 123;
    }
}
