/// <summary>
/// The game's static data, one loader per asset. Each loader reads its asset on first use, so the
/// saved state can reach the data while it loads, in whatever order.
/// </summary>
public class StaticData
{
	/// <summary>
	/// Energy one PvP battle costs, the LevelObjectContainer's MultiplayerEnergyRequirments default.
	/// </summary>
	public const int EnergyOnPvpBattle = 10;

	/// <summary>
	/// Created by the static initializer, so the one shared instance exists before Instance is
	/// first read; its loaders do not.
	/// </summary>
	private static readonly StaticData m_Instance = new StaticData();

	/// <summary>
	/// Gives the shared instance whose properties hold the loaders.
	/// </summary>
	public static StaticData Instance { get { return m_Instance; } }

	/// <summary>
	/// Each field stays null until its property is first read; none is created up front.
	/// </summary>
	private ShopSettingsData m_ShopSettingsData;
	private DailyRewardData m_DailyRewardData;
	private ExpTableData m_ExpTableData;
	private InventoryItemUnlocksData m_InventoryItemUnlocksData;
	private ItemObjectData m_ItemObjectData;
	private LanguagesData m_LanguagesData;
	private LeaguesData m_LeaguesData;
	private LevelObjectData m_LevelObjectData;
	private PromoRewardData m_PromoRewardData;
	private UpgradeWeaponInfoData m_UpgradeWeaponInfoData;
	private WeaponInfoData m_WeaponInfoData;
	private PrefabPoolSettingsData m_PrefabPoolSettingsData;

	/// <summary>
	/// The ?? with assignment builds the loader on the first read and returns that same object on
	/// each later read.
	/// </summary>
	public ShopSettingsData ShopSettingsData { get { return m_ShopSettingsData ?? (m_ShopSettingsData = new ShopSettingsData()); } }
	public DailyRewardData DailyRewardData { get { return m_DailyRewardData ?? (m_DailyRewardData = new DailyRewardData()); } }
	public ExpTableData ExpTableData { get { return m_ExpTableData ?? (m_ExpTableData = new ExpTableData()); } }
	public InventoryItemUnlocksData InventoryItemUnlocksData { get { return m_InventoryItemUnlocksData ?? (m_InventoryItemUnlocksData = new InventoryItemUnlocksData()); } }
	public ItemObjectData ItemObjectData { get { return m_ItemObjectData ?? (m_ItemObjectData = new ItemObjectData()); } }
	public LanguagesData LanguagesData { get { return m_LanguagesData ?? (m_LanguagesData = new LanguagesData()); } }
	public LeaguesData LeaguesData { get { return m_LeaguesData ?? (m_LeaguesData = new LeaguesData()); } }
	public LevelObjectData LevelObjectData { get { return m_LevelObjectData ?? (m_LevelObjectData = new LevelObjectData()); } }
	public PromoRewardData PromoRewardData { get { return m_PromoRewardData ?? (m_PromoRewardData = new PromoRewardData()); } }
	public UpgradeWeaponInfoData UpgradeWeaponInfoData { get { return m_UpgradeWeaponInfoData ?? (m_UpgradeWeaponInfoData = new UpgradeWeaponInfoData()); } }
	public WeaponInfoData WeaponInfoData { get { return m_WeaponInfoData ?? (m_WeaponInfoData = new WeaponInfoData()); } }
	/// <summary>
	/// Exposed as PrefabToolSettingsData, while its type and backing field are named
	/// PrefabPoolSettingsData; callers use the property name.
	/// </summary>
	public PrefabPoolSettingsData PrefabToolSettingsData { get { return m_PrefabPoolSettingsData ?? (m_PrefabPoolSettingsData = new PrefabPoolSettingsData()); } }
}
