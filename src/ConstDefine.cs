/// <summary>
/// Shared game constants: time conversion factors, board fall offsets, speeds and accelerations, ad
/// and share keys, activity panel ids, rich-text image tokens, and level and cooldown thresholds.
/// Entries marked const are compile-time values copied into the code that uses them. The static
/// fields are ordinary mutable fields read at runtime, so they can be reassigned.
/// </summary>
public class ConstDefine
{
    public const int MSEC_PER_SECOND = 1000;           // 每秒毫秒数   
    /// <summary>
    /// Derived from the per-second value: 60 × 1000 = 60000.
    /// </summary>
    public const int MSEC_PER_MINUTE = 60000;          // 每分钟毫秒数
    /// <summary>
    /// 60 × 60000 = 3600000, well inside int range.
    /// </summary>
    public const int MSEC_PER_HOUR = 3600000;          // 每小时毫秒数
    public const int SEC_PER_MINUTE = 60;           // 每分钟秒数
    public const int SEC_PER_HOUR = 3600;        // 每小时秒数

    public const float UNIT_OFFSET = 1.0f;               // 方格偏移(输入精度)

    public const float FALLING_OFFSET = 1.0f;          // 开始下浮偏移(空位补开始)

    public const float UNIT_PORTAL_OFFSET = 0.6f;        // 传送门偏移(传送门偏移)

    public const float UNIT_FALL_INTERVAL = 0.15f;          // 下落间隔

    public const float SPEED_FALL_COL = 10f;            // 单列补位下落时速度

    public const float SPEED_FALL_COLROW = 14f;            // 行列补位下落时速度

    public const float SPEED_FALL_TRACK = 6f;             // 轨道补位下落时速度

    /// <summary>
    /// Each fill mode (column, row-and-column, track) has a speed above and an acceleration here;
    /// each acceleration pairs with the speed of the same suffix.
    /// </summary>
    public const float SPEED_FALL_ACC_COL = 0.1f;           // 单列下落加速度

    public const float SPEED_FALL_ACC_COLROW = 0.14f;           // 行列下落加速度

    public const float SPEED_FALL_ACC_TRACK = 0.6f;            // 轨道下落加速度

    /// <summary>
    /// Ad keys are plain strings, so the exact text, letter case included, identifies each
    /// placement, and renaming a value changes the key.
    /// </summary>
    public const string AD_MAIN = "MainReward";     //主界面奖励

    public const string AD_CONTINUE = "Continue";   //追加步骤

    public const string AD_POWERRECOVER = "PowerRecover";   //空闲界面体力回复

    public const string AD_RetryBoost = "RetryBoost"; //再次尝试

    public const string AD_DOUBLEPASSCOIN = "DoublePassCoin"; //双倍通关奖励

    public const string AD_DOUBLEDAILYMISSIONCOIN = "DoubleDailyMissionCoin";

    public const string AD_FirstBoost = "FirstBoost";     //首通增幅

    public const string AD_DOUBLESIGN = "DoubleSign";        //双倍签到

    public const string AD_DOUBLESCENSEUPGRADE = "DoubleScenseUpgrade"; //场景升级双倍

    public const string AD_PETUSE = "petUse"; //宠物皮肤替换

    public const string SHARE_MAIN = "ShareMain"; //主界面分享行为

    public const string SHARE_UPDATE = "ShareUpdate"; //更新前分享行为

    /// <summary>
    /// Activity panel ids run consecutively from 7 to 14 through the online activity entries below.
    /// </summary>
    public const int FirstActivity = 7; //第一个限时活动界面id

    public const int SecondActiviy = 8; //第二个限时活动界面id

    public const int ThirdActivity = 9; //第三个限时活动界面id

    public const int PoorActivity = 10; //缺钱活动界面id

    public const int onlineActivityLow = 11; //在线活动3点界面

    public const int onlineActivityMedium = 12; //在线活动6点界面

    public const int onlineActivityHigh = 13; //在线活动9点界面

    public const int onlineActivityTop = 14; //在线活动12点界面

    public static string[] dynamicRichText = { "gold_02", "lock", "gemstone", "lock_main", "right", "heart", "prop3" }; //以后增加图片需要在最后增加，否则前面值对应图片会变换，已经变换过的DYNAMIC值需要按照新顺序重新修改

    /// <summary>
    /// These tokens are static rather than const, so they can be reassigned at runtime.
    /// </summary>
    public static string DYNAMIC_GOLD = "[#004]"; //金币图片

    public static string DYNAMIC_MONEY = "[#014]";//钻石图片

    public static string DYNAMIC_GEM = "[#024]";//宝石图片

    public static string DYNAMIC_LOCK = "[#014]";//体力锁定图标

    public static string DYNAMIC_MAINLOCK = "[#034]";//体力锁定图标

    public static string DYNAMIC_RIGHT = "[#044]";//判断正确图标

    public static string DYNAMIC_HEART = "[#054]";//体力值对应图片

    public static float COUNTRY_MAX_CAPACITY = 120f; //乡村最大消耗容量

    public static float COUNTRY_MAX_SPEED = 20f; //乡村最大增加速度

    public static int GEM_LEVEL = 26; //宝石给予关卡

    /// <summary>
    /// The three shop levels rise in order: 21, 36, 54.
    /// </summary>
    public static int FIRST_GIFT = 21; //第一次出现普通商城关卡

    public static int SECOND_GIFT = 36; //第二次出现普通商城关卡

    public static int THIRD_GIFT = 54; //第三次出现普通商城关卡

    /// <summary>
    /// 1440 minutes = 24 hours; BUY_WAIT below is twice this, 2880 minutes = 48 hours.
    /// </summary>
    public static int NOT_BUY_WAIT = 1440; //未购买活动冷却(分钟)

    public static int BUY_WAIT = 2880;  //购买活动冷却(分钟)

    /// <summary>
    /// 120 minutes = 2 hours; POOR_LAST is half that, at 60 minutes.
    /// </summary>
    public static int ACTIVITY_LAST = 120;      //活动存活时间(分钟)

    public static int POOR_LAST = 60;         //缺失物品存活时间(分钟)

    public static string PopPack = "PopPack"; //弹出商店

    public static string MagicTime = "magic_time"; //魔法时间关卡

    public static string LowWin = "win_level03"; //1到4星

    public static string SimpleWin = "win_level"; //7岁奖励

    public static string BigWin = "win_level02"; //5到6星

    public static string NoMatch = "no_more_match"; //无可消除提示
}
