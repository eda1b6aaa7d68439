/*
 * Notification names shared across the game's PureMVC parts. Senders and observers match on the
 * string value, not the constant's name.
 */
using PureMVC.Patterns;
using PureMVC.Interfaces;

public class GameNotify
{
    /// <summary>
    /// Currency, energy, round and move counters; observers refresh their displays when these are
    /// sent.
    /// </summary>
    public const string GoldChange = "GoldChange";
    public const string PowerChange = "PowerChange";
    public const string PowerTimeChange = "PowerTimeChange";
    public const string GemChange = "GemChange";
    public const string GoldScroll = "GoldScroll";
    public const string RoundChange = "RoundChange";
    public const string RainbowChange = "RainbowChange";
    public const string LevelCoinChange = "LevelCoinChange";
    public const string MoveUseChange = "MoveUseChange";
    public const string LotteryTimeChange = "LotteryTimeChange";

    /// <summary>
    /// Sent under the same name as its constant; listeners register for BattleContinue.
    /// </summary>
    public const string BattleContinue = "BattleContinue";

    /// <summary>
    /// Mission progress states, from processing through reward collection.
    /// </summary>
    public const string MissionProcessed = "MissionProcessed";
    public const string MissionComplete = "MissionComplete";
    public const string MissionChanged = "MissionChanged";
    public const string MissionRewardGet = "MissionRewardGet";

    /// <summary>
    /// Pet equipment, unlocking and skill gain and use.
    /// </summary>
    public const string PetUnEquipped = "PetUnEquipped";
    public const string PetEquipped = "PetEquipped";
    public const string PetUnlocked = "PetUnlocked";
    public const string PetSkillGet = "PetSkillGet";
    public const string PetSkillUse = "PetSkillUse";

    public const string ItemGet = "ItemGet";
    public const string ItemRemove = "ItemRemove";

    /// <summary>
    /// Country unlock and upgrade, each with a separate finish name.
    /// </summary>
    public const string CountryUnlock = "CountryUnlock";
    public const string CountryUpgrade = "CountryUpgrade";
    public const string CountryUnlockFinish = "CountryUnlockFinish";
    public const string CountryUpgradeFinish = "CountryUpgradeFinish";

    public const string ShopItemGet = "ShopItemGet";
    public const string GoldCollect = "GoldCollect";
    public const string GoldCollectTime = "GoldCollectTime";
    public const string PetSkillStart = "PetSkillStart";
    public const string PetSkillEnd = "PetSkillEnd";
    public const string Item3DUnlock = "Item3DUnlock";
    public const string ScenseLoad = "ScenseLoad";
    public const string CheckOver = "CheckOver";
    public const string CameraMoveEnd = "CameraMoveEnd";
    public const string CountrySelect = "CountrySelect";
    /// <summary>
    /// Its value is LoadingClosed, so observers must listen for that string rather than the
    /// constant's name.
    /// </summary>
    public const string LoadingClose = "LoadingClosed";
    /// <summary>
    /// Its value is SignRewardGet, so listeners match that string.
    /// </summary>
    public const string RefreshSignReward = "SignRewardGet";

    /// <summary>
    /// Timed gift, unlimited-time, progression and rank events each have change, start and end
    /// names where shown.
    /// </summary>
    public const string GiftTimeChange = "GiftTimeChange";
    public const string GiftStart = "GiftStart";
    public const string GiftEnd = "GiftEnd";

    public const string UnlimitedTimeChange = "UnlimitedTimeChange";
    public const string UnlimitedTimeStart = "UnlimitedTimeStart";
    public const string UnlimitedTimeEnd = "UnlimitedTimeEnd";

    public const string ProgressionTimeChange = "ProgressionTimeChange";
    public const string ProgressionTimeStart = "ProgressionTimeStart";
    public const string ProgressionTimeEnd = "ProgressionTimeEnd";
    public const string ProgressionTargetComplete = "ProgressionTargetComplete";

    public const string RankTimeChange = "RankTimeChange";
    public const string RankStateChange = "RankStateChange";

    public const string ActivityStart = "ActivityStart";
    public const string ActivityEnd = "ActivityEnd";

    /// <summary>
    /// Advert cooldown, display, count and readiness states.
    /// </summary>
    public const string AdCDStart = "AdCDStart";
    public const string AdCDFinish = "AdCDFinish";
    public const string AdShowFinish = "AdShowFinish";
    public const string AdCDChange = "AdCDChange";
    public const string AdCountFull = "AdCountFull";
    public const string AdCountClear = "AdCountClear";
    public const string AdShowError = "AdShowError";
    public const string AdDispose = "AdDispose";
    public const string AdReady = "AdReady";

    /// <summary>
    /// Task completion and reward names, including a separate seven-task reward.
    /// </summary>
    public const string TaskComplete = "TaskComplete";
    public const string TaskRewardGet = "TaskRewardGet";
    public const string TaskRewardGetSeven = "TaskRewardGetSeven";

    public const string CollectShowPreview = "CollectShowPreview";
    public const string CollectHidePreview = "CollectHidePreview";

    /// <summary>
    /// Its value is MailGet, which differs from the constant's name.
    /// </summary>
    public const string MailChange = "MailGet";
    public const string MailRead = "MailRead";
    public const string LanguageChange = "LanguageChange";
    public const string PlayerNameChange = "PlayerNameChange";

    public const string SupplyGet = "SupplyGet";

    public const string DungeonUnlock = "DungeonUnlock";
    public const string DungeonRewardGet = "DungeonRewardGet";

    public const string PlayerFlagChange = "PlayerFlagChange";
    public const string NetWorkError = "NetWorkError";
    /// <summary>
    /// Its value is BombExplode, so observers match that string.
    /// </summary>
    public const string BombFirstExplode = "BombExplode";
    public const string DifficultyRoundChange = "DifficultyRoundChange";
    public const string ShareSuccess = "ShareSuccess";
}
