/*
 * Keeps per-level progress for each level database (difficulty tier) and saves and loads it as a
 * binary stream. LevelStatistics holds the counters for one level, with ways to keep the best of
 * two records (Absorb), find what changed between two records (GetDelta) and add two records.
 * LevelStateInfo pairs a level's Stats and GlobalStats with its flags. StateLevels keeps one
 * name-keyed dictionary of LevelStateInfo per ELevelDatabase value, plus crystal and
 * challenge-mode state. The constructor builds the dictionaries before SetDefaults clears them,
 * and PostLoad makes the other databases share the DEFAULT database's tutorial entry.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

using ArrayExtension;
using StreamUtils;

public class LevelStatistics
{
//Состояние на уровне
	public int[] ItemsUsed;
	/// <summary>
	/// Stays null until Clear calls SetupWeaponTypeKilledArray, because the constructor only
	/// allocates ItemsUsed.
	/// </summary>
	public int[] WeaponTypeKilled;
	public int CrystalCollected = 0;
	public int HeadShootKills = 0;
	public int CoverChanged = 0;
	public int ShootsDone = 0;
	public int ShootsInTarget = 0;
	public int WeaponReloaded = 0;

	public int Scores = 0;
	public float InflictedDamage = 0;
	public int EnemyKills = 0;
	public int ExploBurrels = 0;    //Взорвано бочек
	/// <summary>
	/// Always 7 entries: Clear passes the array to MapMut(x =&gt; 0) without reassigning it, so the
	/// same array keeps its length.
	/// </summary>
	public int[] KillsWithCombo = new int[7]; //Убито N врагов за раз
	/// <summary>
	/// Null until Clear or a reader sets it, with one flag per objective index.
	/// </summary>
	public bool[] FinishedObjectives;
	public float LowestHealthPercent = 1;  //Самое низкое хп игрока, в долях от максимума
	/// <summary>
	/// PositiveInfinity marks an unfinished level, so Absorb's minimum lets any real time replace
	/// it and GetDelta treats it as "no time".
	/// </summary>
	public float FinishedTime = float.PositiveInfinity;
	public int CoinsRecived;

	public LevelStatistics()
	{
        // Sized by the number of ItemEnum values, while Clear sizes it by the highest value + 1;
        // for values {0,1,5} that gives 3 here and 6 after Clear.
        ItemsUsed = new int[Enum.GetValues(typeof(ItemEnum)).Length];
	}

	/// <summary>
	/// Returns every field to its starting value, and ObjectivesCount sets the length of the new
	/// FinishedObjectives array.
	/// </summary>
	public void Clear(int ObjectivesCount)
	{
		Scores = 0;
		CrystalCollected = 0;
		HeadShootKills = 0;
		InflictedDamage = 0;
		EnemyKills = 0;
		ExploBurrels = 0;
		CoverChanged = 0;
		LowestHealthPercent = 1;
		ShootsDone = 0;
		ShootsInTarget = 0;
		WeaponReloaded = 0;
		CoinsRecived = 0;
		FinishedTime = float.PositiveInfinity;
		FinishedObjectives = new bool[ObjectivesCount];

		KillsWithCombo.MapMut(x => 0);
		SetupItemsUsedArray();
        SetupWeaponTypeKilledArray();
	}
	
	/// <summary>
	/// Keeps the best of both records: the maximum for Scores, HeadShootKills, InflictedDamage,
	/// EnemyKills and ExploBurrels, the minimum FinishedTime, and objective flags OR-ed together.
	/// Other fields are left alone. Example: this has 500 points in 90s and other has 400 in 60s,
	/// giving 500 points and 60s.
	/// </summary>
	public void Absorb(LevelStatistics other)
    {
        Scores = Mathf.Max(Scores, other.Scores);
        HeadShootKills = Mathf.Max(HeadShootKills, other.HeadShootKills);
        InflictedDamage = Mathf.Max(InflictedDamage, other.InflictedDamage);
        EnemyKills = Mathf.Max(EnemyKills, other.EnemyKills);
        ExploBurrels = Mathf.Max(ExploBurrels, other.ExploBurrels);
        FinishedTime = Mathf.Min(FinishedTime, other.FinishedTime);
		if (other.FinishedObjectives.IsNonEmpty())
		{
			// Grows to the longer length so neither side loses flags. Because this array is now at
			// least as long as other's, the loop count below equals other's length. Example: [T,F]
			// absorbing [F,T,T] becomes [T,T,T].
			this.FinishedObjectives = this.FinishedObjectives.Resize(Math.Max(FinishedObjectives.GetLength(), other.FinishedObjectives.Length));
			for (int i = 0, count = Mathf.Min(this.FinishedObjectives.GetLength(), other.FinishedObjectives.Length); i < count; i++)
			{
				if (other.FinishedObjectives[i])
					this.FinishedObjectives[i] = true;
			}
		}
    }

	/// <summary>
	/// Returns other minus this for Scores, HeadShootKills, InflictedDamage, EnemyKills and
	/// ExploBurrels. For FinishedTime: if other is unfinished the result is 0; if only this is
	/// unfinished it is other's time; otherwise it is this minus other, so 90s against 60s gives
	/// 30.
	/// </summary>
	public LevelStatistics GetDelta(LevelStatistics other)
	{
		LevelStatistics res = new LevelStatistics();
		res.Scores = other.Scores - Scores;
		res.HeadShootKills = other.HeadShootKills - HeadShootKills;
		res.InflictedDamage = other.InflictedDamage - InflictedDamage;
		res.EnemyKills = other.EnemyKills - EnemyKills;
		res.ExploBurrels = other.ExploBurrels - ExploBurrels;
		res.FinishedTime = (other.FinishedTime == float.PositiveInfinity) 
				? 0 : 
				(FinishedTime == float.PositiveInfinity) ? other.FinishedTime : FinishedTime - other.FinishedTime;
		
		// Indices past other's length stay false. Only flags set in other and not already set in
		// this come out true: [T,F] against [T,T,T] gives [F,T,T].
		res.FinishedObjectives = new bool[Math.Max(this.FinishedObjectives.GetLength(), other.FinishedObjectives.GetLength())];
		int thisTotalOb = this.FinishedObjectives.GetLength();
		for (int i = 0, totalOb = other.FinishedObjectives.GetLength(); i < totalOb; i++)
		{
			// An index beyond this record's array counts as not completed before.
			bool isNotPreviouslyComplete = i >= thisTotalOb || !this.FinishedObjectives[i];
			res.FinishedObjectives[i] = isNotPreviouslyComplete && other.FinishedObjectives[i];
		}

		return res;
	}

    /// <summary>
    /// Adds only the listed fields plus ItemsUsed; Scores, InflictedDamage and the rest keep their
    /// defaults. If either FinishedTime is infinite, the sum is infinite. ItemsUsed takes
    /// lvlStat1's length and reads lvlStat2 at the same indices, so lvlStat2's array must be at
    /// least as long.
    /// </summary>
    public static LevelStatistics operator +(LevelStatistics lvlStat1, LevelStatistics lvlStat2)
    {
        var res = new LevelStatistics()
        {
            ExploBurrels = lvlStat1.ExploBurrels + lvlStat2.ExploBurrels,
            EnemyKills = lvlStat1.EnemyKills + lvlStat2.EnemyKills,
            FinishedTime = lvlStat1.FinishedTime + lvlStat2.FinishedTime,
            HeadShootKills = lvlStat1.HeadShootKills + lvlStat2.HeadShootKills,
            ShootsDone = lvlStat1.ShootsDone + lvlStat2.ShootsDone,
            ShootsInTarget = lvlStat1.ShootsInTarget + lvlStat2.ShootsInTarget,
            ItemsUsed = new int[lvlStat1.ItemsUsed.Length],
            CoinsRecived = lvlStat1.CoinsRecived + lvlStat2.CoinsRecived
        };

        for (int i = 0; i < lvlStat1.ItemsUsed.Length; i++)
        {
            res.ItemsUsed[i] = lvlStat1.ItemsUsed[i] + lvlStat2.ItemsUsed[i];
        }

        return res;
    }

	/// <summary>
	/// Sizes the array so that each ItemEnum value can be used directly as an index: values 0,1,4
	/// give length 5. maxIndex starts at 0, so the length is at least 1.
	/// </summary>
	private void SetupItemsUsedArray()
	{
		Array items = Enum.GetValues(typeof(ItemEnum));
		int maxIndex = 0;
		for (int i = 0; i < items.Length; i++)
			if ((int)items.GetValue(i) > maxIndex)
				maxIndex = (int)items.GetValue(i);

		ItemsUsed = new int[maxIndex+1];
        
        for (int i = 0; i <= maxIndex; i++)
            ItemsUsed[i] = 0;
	}
    /// <summary>
    /// Same sizing rule as SetupItemsUsedArray, applied to the WeaponType values.
    /// </summary>
    private void SetupWeaponTypeKilledArray()
    {
        Array weaponsTypes = Enum.GetValues(typeof(WeaponType));
        int maxIndex = 0;
        for (int i = 0; i < weaponsTypes.Length; i++)
            if ((int)weaponsTypes.GetValue(i) > maxIndex)
                maxIndex = (int)weaponsTypes.GetValue(i);

        WeaponTypeKilled = new int[maxIndex + 1];

        for (int i = 0; i <= maxIndex; i++)
            WeaponTypeKilled[i] = 0;
    }

}
//Используется как в синглплеере так и в мультиплеере
//Глобальное состояние об уровне
public class LevelStateInfo
{
	public bool Completed;    //Уровень пройден для рекорда для этой версии приложения
    public bool ShowBriefing;
	/// <summary>
	/// The readers fill only Scores, InflictedDamage, EnemyKills, FinishedTime and objectives in
	/// Stats, and only EnemyKills, HeadShootKills, ShootsDone, ItemsUsed and CoinsRecived in
	/// GlobalStats.
	/// </summary>
	public LevelStatistics Stats;
	public LevelStatistics GlobalStats;

	public LevelStateInfo() 
	{
		Completed = false;
		ShowBriefing = false;
		Stats = new LevelStatistics();
		GlobalStats = new LevelStatistics();
	}
}

////////////////////////////////////////////////////////////////////////////
// StateLevels
////////////////////////////////////////////////////////////////////////////
public sealed class StateLevels: IGameState
{
	/// <summary>
	/// Each value is an index into m_Levels; InitiateLevelDatabase sizes the array to the highest
	/// value + 1, which is 3 here.
	/// </summary>
	public enum ELevelDatabase
	{
		DEFAULT,
		HARD,
		VERYHARD
	}

	//Подземелье
	public HashSet<string> CollectedCrystals = new HashSet<string>(); //Собраны кристаллы
	public List<int> ChallengeLevelCalls = new List<int>();						//Бесконечный режим

	/// <summary>
	/// Of these, only MaxChallengeWave and ChallengeHighscore are saved; ChallengeWave lives only
	/// in memory and SetDefaults does not reset it.
	/// </summary>
	public int MaxChallengeWave, ChallengeWave, ChallengeHighscore;
	public int LastChallengeLevelIndex = -1;
	public int ChallengeLevelStage = 1;
	public int MaxChallengeLevelStage = 1;
	/// <summary>
	/// Health and armor start at 1.0, go back to 1.0 in SetDefaults, and are not written to the
	/// stream.
	/// </summary>
	public float ChallengeHeroHealth = 1.0f;
	public float ChallengeHeroArmor = 1.0f;
    public int ChallengeScore;

	public ELevelDatabase LevelActiveDatabase = ELevelDatabase.DEFAULT;
    /// <summary>
    /// True only when the active database is HARD or VERYHARD and the game is not in Challenge
    /// mode.
    /// </summary>
    public bool IsHardMode { get { return LevelActiveDatabase != ELevelDatabase.DEFAULT && MainController.GameMode != GameMode.Challenge; } }
	//база состояний для различных доменов локаций
	private Dictionary<string, LevelStateInfo>[] m_Levels;

	//Конструктор
	public StateLevels()
    {
		// Must run before SetDefaults, which loops over m_Levels and would hit a null array
		// otherwise.
		InitiateLevelDatabase();
		SetDefaults();

		// Streams in format 12 or 13 can be read, and format 13 is the only writer registered
		// here.
		RegisterReader(12, Reader_V12);
		RegisterReader(13, Reader_V13);
		RegisterWriter(13, Writer_V13);
    }

	/// <summary>
	/// Returns a live view of the active database, so later additions, such as those made by Info,
	/// show through it.
	/// </summary>
	public Dictionary<string, LevelStateInfo>.ValueCollection Infos()
	{
		return m_Levels[(int)LevelActiveDatabase].Values;
	}

	public Dictionary<string, LevelStateInfo>.ValueCollection Infos(ELevelDatabase database)
	{
		return m_Levels[(int)database].Values;
	}

	/// <summary>
	/// Попытка получить инфу по имени.
	/// Если ее нет - создается автоматическая запись.
	/// Такое может случиться, например, при удалении какого-то уровня и последующей загрузке базы
	/// </summary>
	public LevelStateInfo Info(string Name, ELevelDatabase? fromBase = null)
	{
		LevelStateInfo res;
		// With no explicit database, the currently active one is used.
		int db = (fromBase == null)?(int)LevelActiveDatabase:(int)fromBase;
		if (m_Levels[db].TryGetValue(Name, out res))
			return res;
		else
		{
			res = new LevelStateInfo();
			// A lookup of an unknown name stores a fresh entry right away, so later saves include
			// it.
			m_Levels[db].Add(Name, res);
			return res;
		} 
	}
	/// <summary>
	/// Проверка на прохождения последнего уровня для конкретного домена
	/// </summary>
	/// <param name="levelDB"></param>
	/// <returns></returns>
	public bool IsLastLevelComplete(ELevelDatabase levelDB)
	{
        //получаем имя последнего уровня, т.к. кол-во уровней может меняться
        var lastlevelName = StaticData.Instance.LevelObjectData.GetLastLevel().LevelName;
        LevelStateInfo info;
		// Unlike Info, a missing entry returns false without adding anything.
		if (m_Levels[(int)levelDB].TryGetValue(lastlevelName, out info))
			return info.Completed;
		else
			return false;
	}

    /// <summary>
    /// Количество выполненных и невыполненных задач за уровни(без туториала) 
    /// Для получения кол-ва сбитых задач берем модуль
    /// </summary>
    /// <returns></returns>
    public int GetComplitedObjectives()
	{
        // Info adds the tutorial entry if it is missing. LevelStateInfo does not override Equals,
        // so the filter below removes the tutorial by reference.
        var tutorialInfo = Info(StaticData.Instance.LevelObjectData.GetTutorialLevel().LevelName);
        var levels = Infos().Where(levelInfo => 
            levelInfo.Completed && !levelInfo.Equals(tutorialInfo))
            .ToArray();
        // Counts the true objective flags over completed non-tutorial levels, then subtracts one
        // per level; a null array counts as none. Example: [T,T,F] and [T,F,F] give 3 - 2 = 1.
        var res = levels.SelectMany(levelInfo =>
                levelInfo.Stats.FinishedObjectives ?? new bool[] { })
                .Count(objective => objective) - levels.GetLength();

        return res;
    }

	/// <summary>
	/// Инициализация базы данных локаций
	/// </summary>
	private void InitiateLevelDatabase()
	{
		Array domains = Enum.GetValues(typeof(ELevelDatabase));
		int maxIndex = 0;
		for (int i = 0; i < domains.Length; i++)
			if ((int)domains.GetValue(i) > maxIndex)
				maxIndex = (int)domains.GetValue(i);

		// One empty dictionary per index from 0 to the highest enum value.
		m_Levels = new Dictionary<string, LevelStateInfo>[maxIndex+1];
		for (int i = 0; i <= maxIndex; i++)
			m_Levels[i] = new Dictionary<string, LevelStateInfo>();
	}

	/// <summary>
	/// Format 12 has the same layout as format 13, plus an Int32 and an Int64 after each level's
	/// two flags, which are read and discarded.
	/// </summary>
	private void Reader_V12(Stream Stream)
	{
		int Dsize= Methods.ReadUInt16(Stream);
		bool wasLoadError = false;
        //Увеличилась база локаций
        if (Dsize > m_Levels.GetLength())
        {
            // When the stream holds more databases than exist, the array is replaced so every
            // record can still be read in sequence; the loaded level data is then cleared at the
            // end.
            Debug.LogError("StateLevels: DB reduced. Have no idea how to parse this! Clear DB...");
            wasLoadError = true;
            m_Levels = new Dictionary<string, LevelStateInfo>[Dsize];
    		for (int i = 0; i < Dsize; i++)
		    	m_Levels[i] = new Dictionary<string, LevelStateInfo>();
        }


		int count = 0;
		// Only the first Dsize databases are filled; any beyond that keep what they held.
		foreach (Dictionary<string, LevelStateInfo> db in m_Levels.Take(Dsize))
		{
	        count = Methods.ReadUInt16(Stream);
			if (count > 0)
			{ 
				for (int i = 0; i < count; i++)
				{
					string name = Methods.ReadUTF8String(Stream);
					LevelStateInfo info = new LevelStateInfo();
                    info.Completed = Methods.ReadBool(Stream);
					info.ShowBriefing = Methods.ReadBool(Stream);
					// These two values are discarded, but they must still be read so that the
					// stream stays aligned with the following fields.
					Methods.ReadInt32(Stream); //lvl stat version
					Methods.ReadInt64(Stream); //obj bitmask

					LevelStatistics stats = info.Stats;
					stats.Scores = Methods.ReadInt32(Stream);
					stats.InflictedDamage = Methods.ReadFloat(Stream);
					stats.EnemyKills = Methods.ReadInt32(Stream);
					stats.FinishedTime = Methods.ReadFloat(Stream);
					// Counts are single bytes here and in Writer_V13, so they range from 0 to 255.
					int objCnt = Methods.ReadUInt8(Stream);
					stats.FinishedObjectives = new bool[objCnt];
					if (objCnt > 0)
					{
						for (int obj = 0; obj < objCnt; obj++)
							stats.FinishedObjectives[obj] = Methods.ReadBool(Stream);
					}

					LevelStatistics globalStats = info.GlobalStats;
					globalStats.EnemyKills = Methods.ReadInt32(Stream);
					globalStats.HeadShootKills = Methods.ReadInt32(Stream);
                    globalStats.ShootsDone = Methods.ReadInt32(Stream);
					int itemCnt = Methods.ReadUInt8(Stream);
					globalStats.ItemsUsed = new int[itemCnt];
					if (itemCnt > 0)
					{
						for (int itm = 0; itm < itemCnt; itm++)
							globalStats.ItemsUsed[itm] = Methods.ReadInt32(Stream);
					}
					globalStats.CoinsRecived = Methods.ReadInt32(Stream);

					// Dictionary.Add throws if the name is already present, so the target
					// databases must be empty before loading, as SetDefaults leaves them.
					db.Add(name,info);
				}
			}
		}

        //Собраны кристаллы
        count = Methods.ReadUInt16(Stream);
        // The loaded crystal set replaces the current set instead of merging with it.
        CollectedCrystals.Clear();
		if (count > 0)
		{
			for (int i = 0; i < count; i++)
				CollectedCrystals.Add(Methods.ReadUTF8String(Stream));
		}

		count = Methods.ReadUInt16(Stream);
		ChallengeLevelCalls.Clear();
		if(count > 0)
		{
			for (int i = 0; i < count; i++)
				ChallengeLevelCalls.Add(Methods.ReadInt32(Stream));
		}

		LastChallengeLevelIndex = Methods.ReadInt32(Stream);
        MaxChallengeLevelStage = Methods.ReadInt32(Stream);
        MaxChallengeWave = Methods.ReadInt32(Stream);
        ChallengeHighscore = Methods.ReadInt32(Stream);

		// Only the level dictionaries are emptied; crystals and challenge values read from the
		// stream are kept.
		if (wasLoadError)
		{
			foreach (var db in m_Levels)
				db.Clear();
		}
	}

	/// <summary>
	/// Same as Reader_V12, minus the two discarded per-level fields.
	/// </summary>
	private void Reader_V13(Stream Stream)
	{
		int Dsize= Methods.ReadUInt16(Stream);
		bool wasLoadError = false;
        //Увеличилась база локаций
        if (Dsize > m_Levels.GetLength())
        {
            Debug.LogError("StateLevels: DB reduced. Have no idea how to parse this! Clear DB...");
            wasLoadError = true;
            m_Levels = new Dictionary<string, LevelStateInfo>[Dsize];
    		for (int i = 0; i < Dsize; i++)
		    	m_Levels[i] = new Dictionary<string, LevelStateInfo>();
        }


		int count = 0;
		foreach (Dictionary<string, LevelStateInfo> db in m_Levels.Take(Dsize))
		{
	        count = Methods.ReadUInt16(Stream);
			if (count > 0)
			{ 
				for (int i = 0; i < count; i++)
				{
					string name = Methods.ReadUTF8String(Stream);
					LevelStateInfo info = new LevelStateInfo();
                    info.Completed = Methods.ReadBool(Stream);
					info.ShowBriefing = Methods.ReadBool(Stream);

					LevelStatistics stats = info.Stats;
					stats.Scores = Methods.ReadInt32(Stream);
					stats.InflictedDamage = Methods.ReadFloat(Stream);
					stats.EnemyKills = Methods.ReadInt32(Stream);
					stats.FinishedTime = Methods.ReadFloat(Stream);
					int objCnt = Methods.ReadUInt8(Stream);
					stats.FinishedObjectives = new bool[objCnt];
					if (objCnt > 0)
					{
						for (int obj = 0; obj < objCnt; obj++)
							stats.FinishedObjectives[obj] = Methods.ReadBool(Stream);
					}

					LevelStatistics globalStats = info.GlobalStats;
					globalStats.EnemyKills = Methods.ReadInt32(Stream);
					globalStats.HeadShootKills = Methods.ReadInt32(Stream);
                    globalStats.ShootsDone = Methods.ReadInt32(Stream);
					int itemCnt = Methods.ReadUInt8(Stream);
					globalStats.ItemsUsed = new int[itemCnt];
					if (itemCnt > 0)
					{
						for (int itm = 0; itm < itemCnt; itm++)
							globalStats.ItemsUsed[itm] = Methods.ReadInt32(Stream);
					}
					globalStats.CoinsRecived = Methods.ReadInt32(Stream);

					db.Add(name,info);
				}
			}
		}

        //Собраны кристаллы
        count = Methods.ReadUInt16(Stream);
        CollectedCrystals.Clear();
		if (count > 0)
		{
			for (int i = 0; i < count; i++)
				CollectedCrystals.Add(Methods.ReadUTF8String(Stream));
		}

		count = Methods.ReadUInt16(Stream);
		ChallengeLevelCalls.Clear();
		if(count > 0)
		{
			for (int i = 0; i < count; i++)
				ChallengeLevelCalls.Add(Methods.ReadInt32(Stream));
		}

		LastChallengeLevelIndex = Methods.ReadInt32(Stream);
        MaxChallengeLevelStage = Methods.ReadInt32(Stream);
        MaxChallengeWave = Methods.ReadInt32(Stream);
        ChallengeHighscore = Methods.ReadInt32(Stream);

		if (wasLoadError)
		{
			foreach (var db in m_Levels)
				db.Clear();
		}
	}

	/// <summary>
	/// Writes fields in exactly the order Reader_V13 reads them, so any change here needs the
	/// matching change there.
	/// </summary>
	private void Writer_V13(Stream Stream)
	{
		// The database count goes first, and it becomes Dsize when the stream is read back.
		Methods.WriteUInt16(Stream, (ushort)m_Levels.GetLength());
        
		foreach (Dictionary<string, LevelStateInfo> db in m_Levels)
		{
            Methods.WriteUInt16(Stream, (ushort)db.Count);
			if (db.Count > 0)
			{ 
				foreach (var itm in db)
				{
                    Methods.WriteUTF8String(Stream, itm.Key);
					LevelStateInfo info = itm.Value;
					Methods.WriteBool(Stream, info.Completed);
					Methods.WriteBool(Stream, info.ShowBriefing);

					// Only the Stats and GlobalStats fields the readers restore are written; the
					// other counters are lost across a save and load.
					LevelStatistics stats = info.Stats;
                    Methods.WriteInt32(Stream, stats.Scores);
                    Methods.WriteFloat(Stream, stats.InflictedDamage);
                    Methods.WriteInt32(Stream, stats.EnemyKills);
                    Methods.WriteFloat(Stream, stats.FinishedTime);
					int objCnt = stats.FinishedObjectives.GetLength();
					// Written as one byte to match Reader_V13's ReadUInt8 count.
					Methods.WriteUInt8(Stream, (byte)objCnt);
					for(int obj = 0 ;obj < objCnt;obj++)
						Methods.WriteBool(Stream, stats.FinishedObjectives[obj]);

					LevelStatistics globalStats = info.GlobalStats;
					Methods.WriteInt32(Stream, globalStats.EnemyKills);
					Methods.WriteInt32(Stream, globalStats.HeadShootKills);
                    Methods.WriteInt32(Stream, globalStats.ShootsDone);
					Methods.WriteUInt8(Stream, (byte)globalStats.ItemsUsed.Length);
					for(int i = 0 ;i < globalStats.ItemsUsed.Length;i++)
						Methods.WriteInt32(Stream, globalStats.ItemsUsed[i]);
					Methods.WriteInt32(Stream, globalStats.CoinsRecived);
			
				}
			}
		}

        //Собраны кристаллы
        Methods.WriteUInt16(Stream, (ushort)CollectedCrystals.Count);
		foreach (var itm in CollectedCrystals)
            Methods.WriteUTF8String(Stream, itm);

		Methods.WriteUInt16(Stream, (ushort)ChallengeLevelCalls.Count);
		foreach (var itm in ChallengeLevelCalls)
			Methods.WriteInt32(Stream, itm);

		// ChallengeWave, ChallengeLevelStage, ChallengeScore and the hero health and armor values
		// are not saved.
		Methods.WriteInt32(Stream, LastChallengeLevelIndex);
        Methods.WriteInt32(Stream, MaxChallengeLevelStage);
        Methods.WriteInt32(Stream, MaxChallengeWave);
        Methods.WriteInt32(Stream, ChallengeHighscore);
	}
	public override void SetDefaults()
	{
		// The dictionaries are cleared but the array stays, so the number of databases is whatever
		// the constructor or a reader last built.
		foreach (var db in m_Levels)
			db.Clear();
        CollectedCrystals.Clear();
        ChallengeLevelCalls.Clear();
		LastChallengeLevelIndex = -1;
        ChallengeLevelStage = 1;
        MaxChallengeLevelStage = 1;
		MaxChallengeWave = 0;
		ChallengeHighscore = 0;
        ChallengeScore = 0;
		ChallengeHeroHealth = 1.0f;
		ChallengeHeroArmor = 1.0f;
	}
    /// <summary>
    /// Gives DEFAULT a tutorial entry if it lacks one, then stores that same object under the
    /// tutorial name in every other database, so tutorial progress is shared across difficulties.
    /// Nothing happens when only one database exists.
    /// </summary>
    public override void PostLoad()
    {
        var tutLevelDescr = StaticData.Instance.LevelObjectData.GetTutorialLevel();
        int dbLength = m_Levels.GetLength();
        if (dbLength > 1)
        {
            LevelStateInfo info;
            if (!m_Levels[(int)ELevelDatabase.DEFAULT].ContainsKey(tutLevelDescr.LevelName))
            {
                info = new LevelStateInfo();
                m_Levels[(int)ELevelDatabase.DEFAULT].Add(tutLevelDescr.LevelName, info);
            }
            else
            {
                info = m_Levels[(int)ELevelDatabase.DEFAULT][tutLevelDescr.LevelName];
            }
            for (int i = 1; i < dbLength; i++)
            {
                if (m_Levels[i].ContainsKey(tutLevelDescr.LevelName))
                {
                    // The old entry must be removed first because Add throws on an existing key;
                    // any progress stored there is dropped.
                    m_Levels[i].Remove(tutLevelDescr.LevelName);
                }
                m_Levels[i].Add(tutLevelDescr.LevelName, info);
            }

        }
    }
}
