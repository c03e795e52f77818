/// <summary>
/// 货币来源
/// </summary>
public enum MoneySource
{
	/// <summary>
	/// Values are explicit, so reordering members does not change their numbers.
	/// </summary>
	GooglePlay = 1,
	Alipay = 2,
	InternetBank = 3,
	TenPay = 4,
    Mobile = 5,
    Unicom = 6,
    Telecom = 7,
    Paypal = 8,
    Unknown = 9
} 
#region Object Pool
public enum PoolTypes
{
    ObjectsPool,
    Enemies,
    DecorativePool,
    HAZARDS,
    MainPlayer,
    CHARACTER_POOL,
    Capsule,
    Vfx
}
#endregion
/// <summary>
/// 特殊物品名称定义（货币等）
/// </summary>
public static class SpecialItemName
{
    public const string Diamonds = "Diamonds";
    public const string Gold = "Gold";
    public const string Energy = "Energy";
}

public static class LevelName
{
    public const string SCENE_MAIN = "MainScene_new";
    public const string SCENE_LEVEL = "LevelScene";
}

/// <summary>
/// 货币收入来源类别
/// </summary>
public enum BonusSource
{
    /// <summary>
    /// Void is 0, the default for an unset BonusSource.
    /// </summary>
    Void,
    System,				//系统
	Achievement,		//成就
	Roulette,			//转盘
	PromoCode,			//礼包兑换
	DailyReward,		//每日奖励
	CrystalCollect,
    BattleReward,
    ChallengeCards,
    MINE				// bought by the player in the shop
};
