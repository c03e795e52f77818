/*
 * Central audio hub: maps enum samples and material tags to clips set in the Inspector, plays 2D
 * UI sounds through NGUI and 3D one-shots through spawned AudioSources. Initialize must run before
 * any static play method, because it fills the static dictionaries and subscribes to level-load
 * and level-complete events. The static Update must be called once per frame. It advances active
 * looped effects and fades the loud and weapon volume factors back toward their targets after
 * ReceiveLoudSound ducks them. It also eases weapon and voice pitch toward the slow-motion value.
 * LoopedTripleSound chains intro, loop and outro clips on three sources of one holder object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using ArrayExtension;



[Serializable]
public class SoundController : BaseController {

	#region atributos estaticos
	/// <summary>
	/// Material tag strings used as keys in GroundWalkTags and ImpactHitTags.
	/// </summary>
	public const string MAT_CONCRETE = "mat_Concrete";
	public const string MAT_FLESH = "mat_Flesh";
	public const string MAT_GROUND = "mat_Ground";
	public const string MAT_METAL = "mat_Metal";
	public const string MAT_WOOD = "mat_Wood";

	/// <summary>
	/// Ducking hold of 0.2 s after a regular loud sound. Play3DRandomSound also passes this value
	/// as the pitch spread, giving pitches from 0.8 to 1.2.
	/// </summary>
	public const float LOUD_RELAX_TIME = 200e-3f;
	public const float LOUD_RELAX_ROCKET_TIME = 1f;
	/// <summary>
	/// Factor units per second, so a full fade from 1 to 0 takes 0.1 s.
	/// </summary>
	public const float LOUD_FADE_SPEED = 10f;

	public static SoundController		Instance;
	/// <summary>
	/// Public multipliers for other code to read. Update writes the loud, feet, weapon-volume and
	/// both pitch factors every frame they differ from their targets.
	/// </summary>
	public static float					MasterLoudVolumeFactor = 1f;
	public static float					MasterFeetVolumeFactor = 1f;
	public static float					MasterVoiceVolumeFactor = 1f;
	public static float					MasterWeaponVolumeFactor = 1f;
	public static float					MasterWeaponPitchFactor = 1f;
	public static float					MasterVoicePitchFactor = 1f;
	public static AudioListener			Listener { get; private set; }
	public static Transform				ListenerTransform { get; private set; }
	/// <summary>
	/// Absolute Time.time values after which Update restores the loud and weapon volume targets to
	/// 1.
	/// </summary>
	public static float					LoudSoundReleaseTime { get; private set; }
	public static float					LoudWeaponReleaseTime { get; private set; }
	
	/// <summary>
	/// Targets that Update moves the matching public factors toward; ReceiveLoudSound lowers them.
	/// </summary>
	private static float					m_MasterLoudVolumeFactorTarget = 1f;
	private static float					m_MasterWeaponVolumeFactorTarget = 1f;
	private static float					m_MasterWeaponPitchFactorTarget = 1f;
	/// <summary>
	/// Looped effects started by PlayFX. Update ticks them and drops any that are silent or whose
	/// sources are gone.
	/// </summary>
	private static BetterList<LoopedTripleSound>	m_ActiveFXList = new BetterList<LoopedTripleSound>();
	#endregion
	
	public JukeBox.Controller			MusicController;
	public AudioClip	Advisor;
	public AudioClip	BonusCollectSound;
	public AudioClip	BossAlarm;
	public AudioClip	BuySound;
	public AudioClip	BuyMercenaryVoiceSound;
	public AudioClip	ChallengeWaveComplete;
	public AudioClip	CrystalCollect;
	public AudioClip	DefaultError;
	public AudioClip	DefaultSelect;
	public AudioClip	DefaultTap;
	public AudioClip	EquipSound;
	public AudioClip	ItemBonusPickUp;
	public AudioClip	LetsGo;
	public AudioClip	LevelUpSound;
	public AudioClip	MissionDefeatSound;
	public AudioClip	MissionWinSound;
	public AudioClip	UpgradeSound;
	public AudioClip	OverheatSound;
	public AudioClip	GrenadeBeep;
	public AudioClip[]	HumanHitDie;

	public AudioClip[]	BulletAirTrails;
	public AudioClip[]	WalkHitConcrete;
	public AudioClip[]	WalkHitGround;
	public AudioClip[]	WalkHitMetal;
	public AudioClip[]	WalkHitWood;

	public AudioClip[]	ImpactHitConcrete;
	public AudioClip[]	ImpactHitFlesh;
	public AudioClip[]	ImpactHitGround;
	public AudioClip[]	ImpactHitMetal;
	public AudioClip[]	ImpactHitWood;

	/// <summary>
	/// Holds the last picked index per clip array. Array keys compare by reference, so each
	/// distinct array has its own history.
	/// </summary>
	private static Dictionary<AudioClip[], int>	m_ArrayRandomizer;

	public LoopedTripleSound	SlowMotion;
	private static Dictionary<FXSample, LoopedTripleSound>	m_fxHolder;

	private static Dictionary<SoundSample, AudioClip> m_ClipHolder;
	private Dictionary<string, AudioClip[]>	GroundWalkTags;
	private Dictionary<string, AudioClip[]>	ImpactHitTags;

	public override void Initialize () {
		// On each level load, finds the scene's AudioListener and rebuilds every looped effect's
		// holder under it. When no listener exists, the effects stay without new holders.
		GameEvents.OnLevelLoadComplete.Subscribe(GameEventFlag.Global, delegate(GameEvents.LevelSettingsInfo e) {
			Listener = FindObjectOfType<AudioListener>();
			ListenerTransform = Listener ? Listener.transform : null;
			m_ActiveFXList.Clear();
			if (ListenerTransform != null) {
				foreach(KeyValuePair<FXSample, LoopedTripleSound> pair in m_fxHolder) {
					pair.Value.Initiate(ListenerTransform);
				}
			}
		});
		// On level complete, fades out active looped effects and stops every looping AudioSource
		// whose object name does not start with '@'. LoopedTripleSound names its holders
		// "@loopSoundHolder", so their fading sources are spared.
		GameEvents.OnLevelComplete.Subscribe(GameEventFlag.Global, delegate(GameEvents.LevelInfo e) {
			foreach (LoopedTripleSound fx in m_ActiveFXList) {
				fx.CleanUp();
			}
			AudioSource[] asArray = FindObjectsOfType<AudioSource>();
			for(int i = 0; i < asArray.Length; i++) {
				if(asArray[i].loop) {
					string sourceName = asArray[i].gameObject.name;
					if (sourceName == null || sourceName[0] != '@') {
						asArray[i].Stop();
					}
				}
			}
		});
		base.Initialize ();
		// Instance is assigned only here, so code that reads SoundController.Instance sees null
		// before Initialize.
		Instance = this;
		m_ArrayRandomizer = new Dictionary<AudioClip[], int>();
		// Dictionary.Add throws on a duplicate key, so each SoundSample may appear only once here.
		Dictionary<SoundSample, AudioClip> clipHolder = new Dictionary<SoundSample, AudioClip>();
		clipHolder.Add(SoundSample.DefaultTap, DefaultTap);
		clipHolder.Add(SoundSample.DefaultError, DefaultError);
		clipHolder.Add(SoundSample.DefaultSelect, DefaultSelect);
		clipHolder.Add(SoundSample.BuySound, BuySound);
		clipHolder.Add(SoundSample.EquipSound, EquipSound);
		clipHolder.Add(SoundSample.UpgradeSound, UpgradeSound);
		clipHolder.Add(SoundSample.MissionDefeat, MissionDefeatSound);
		clipHolder.Add(SoundSample.MissionWin, MissionWinSound);
		clipHolder.Add(SoundSample.BossAlarm, BossAlarm);
		clipHolder.Add(SoundSample.LetsGo, LetsGo);
		clipHolder.Add(SoundSample.Advisor, Advisor);
		clipHolder.Add(SoundSample.BuyMercenaryVoice, BuyMercenaryVoiceSound);
		clipHolder.Add(SoundSample.CrystalCollect, CrystalCollect);
		clipHolder.Add(SoundSample.LevelUp, LevelUpSound);
		clipHolder.Add(SoundSample.BonusCollect, BonusCollectSound);
		clipHolder.Add(SoundSample.ChallengeWaveComplete, ChallengeWaveComplete);
		clipHolder.Add(SoundSample.ItemBonusCollect, ItemBonusPickUp);
		clipHolder.Add(SoundSample.GunOverheat, OverheatSound);
		m_ClipHolder = clipHolder;
		// Needs Gui.GuiController.Instance to exist already.
		AttachButttonSounds();
		GroundWalkTags = new Dictionary<string, AudioClip[]>() {
			{ MAT_GROUND, 	WalkHitGround },
			{ MAT_WOOD, 	WalkHitWood },
			{ MAT_CONCRETE, WalkHitConcrete },
			{ MAT_METAL, 	WalkHitMetal }
		};
		ImpactHitTags = new Dictionary<string, AudioClip[]>() {
			{ MAT_GROUND, 	ImpactHitGround },
			{ MAT_WOOD, 	ImpactHitWood },
			{ MAT_CONCRETE, ImpactHitConcrete },
			{ MAT_METAL, 	ImpactHitMetal },
			{ MAT_FLESH,	ImpactHitFlesh }
		};
		m_fxHolder = new Dictionary<FXSample, LoopedTripleSound>() {
			{ FXSample.SlowMotion, 	SlowMotion }
		};
		// The music controller is rooted at this controller's root object.
		MusicController.Initiate(GetRoot());
	}
	
	/// <summary>
	/// Clears the no-repeat history and the active effect list. Effects already playing are not
	/// stopped here.
	/// </summary>
	public void CleanUp () {
		m_ArrayRandomizer.Clear();
		m_ActiveFXList.Clear();
	}
#region Static Methods
	
	/// <summary>
	/// Ducks loud sounds to 0. Math.Max only ever extends the release time, so a short hold
	/// arriving during a longer one does not cut it short. A rocket launch also holds for 1 s,
	/// halves the weapon volume target for 1 s and calls JukeBox.Controller.Supress.
	/// </summary>
	public static void ReceiveLoudSound ( LoudSoundType mode = LoudSoundType.Regular ) {
		float releaseTime = 0f;
		if (mode == LoudSoundType.RocketLaunch) {
			releaseTime = LOUD_RELAX_ROCKET_TIME;
			JukeBox.Controller.Supress(1f, 0.25f);
			LoudWeaponReleaseTime = Math.Max(LoudWeaponReleaseTime, Time.time + LOUD_RELAX_ROCKET_TIME);
			m_MasterWeaponVolumeFactorTarget = 0.5f;
		}
		else {
			releaseTime = LOUD_RELAX_TIME;
		}
		LoudSoundReleaseTime = Math.Max(LoudSoundReleaseTime, Time.time + releaseTime);
		m_MasterLoudVolumeFactorTarget = 0f;
	}
	
	public static void Update () {
		// Iterates backwards so RemoveAt does not skip the element that moves into the freed
		// index.
		for(int i = m_ActiveFXList.size-1; i >= 0; i--) {
			LoopedTripleSound fx = m_ActiveFXList[i];
			fx.Update();
			if(fx.IsReadyToCollect() || !fx.IsActive()) {
				m_ActiveFXList.RemoveAt(i);
			}
		}
		// Steps toward the target and snaps onto it on overshoot. For example, with a factor of
		// 0.05, a target of 0 and a frame time of 0.016 s, the step is 0.16 and gives -0.11. The
		// direction flips from -1 to +1, so the factor is set to 0. Feet volume then follows in
		// the range 0.5 to 1.
		if (m_MasterLoudVolumeFactorTarget != MasterLoudVolumeFactor) {
			float direction = m_MasterLoudVolumeFactorTarget > MasterLoudVolumeFactor ? 1f : -1f;
			MasterLoudVolumeFactor += direction * Time.deltaTime * LOUD_FADE_SPEED;
			float newDirection = m_MasterLoudVolumeFactorTarget > MasterLoudVolumeFactor ? 1f : -1f;
			if (newDirection != direction) {
				MasterLoudVolumeFactor = m_MasterLoudVolumeFactorTarget;
			}
			MasterFeetVolumeFactor = 0.5f + MasterLoudVolumeFactor * 0.5f;
		}
		if (m_MasterWeaponVolumeFactorTarget != MasterWeaponVolumeFactor) {
			float direction = m_MasterWeaponVolumeFactorTarget > MasterWeaponVolumeFactor ? 1f : -1f;
			MasterWeaponVolumeFactor += direction * Time.deltaTime * LOUD_FADE_SPEED;
			float newDirection = m_MasterWeaponVolumeFactorTarget > MasterWeaponVolumeFactor ? 1f : -1f;
			if (newDirection != direction) {
				MasterWeaponVolumeFactor = m_MasterWeaponVolumeFactorTarget;
			}
		}
		// Targets return to 1 only after the release time passes. Update then fades the factors
		// back up at LOUD_FADE_SPEED.
		if (Time.time > LoudSoundReleaseTime) {
			m_MasterLoudVolumeFactorTarget = 1f;
		}
		if (Time.time > LoudWeaponReleaseTime) {
			m_MasterWeaponVolumeFactorTarget = 1f;
		}
		// Below a time scale of 0.95, pitch heads toward 0.8. MoveTowards with unscaledDeltaTime
		// moves it at 1 unit per real second whatever the time scale, and voice pitch copies
		// weapon pitch.
		m_MasterWeaponPitchFactorTarget = Time.timeScale < 0.95 ? 0.8f : 1f;
		MasterWeaponPitchFactor = Mathf.MoveTowards(MasterWeaponPitchFactor, m_MasterWeaponPitchFactorTarget, Time.unscaledDeltaTime);
		MasterVoicePitchFactor = MasterWeaponPitchFactor;
		JukeBox.Controller.Update();
	}

	/// <summary>
	/// An unknown tag falls back to the ground walk sounds.
	/// </summary>
	public AudioClip[] DispatchGroundSounds ( string tag ) {
		AudioClip[] value;
		if (GroundWalkTags.TryGetValue(tag, out value)) {
			return value;
		}
		return WalkHitGround;
	}
	/// <summary>
	/// An unknown tag falls back to the ground impact sounds.
	/// </summary>
	public AudioClip[] DispatchImpactSounds ( string tag ) {
		AudioClip[] value;
		if (ImpactHitTags.TryGetValue(tag, out value)) {
			return value;
		}
		return ImpactHitGround;
	}

	/// <summary>
	/// An unknown sample leaves value null and does nothing. Otherwise the effect is played and
	/// tracked so that Update drives it.
	/// </summary>
	public static void PlayFX ( FXSample sample ) {
		LoopedTripleSound value;
		m_fxHolder.TryGetValue(sample, out value);
		if (value != null) {
			value.Play();
			m_ActiveFXList.Add(value);
		}
	}

	/// <summary>
	/// Stops the effect only while it is in the active list.
	/// </summary>
	public static void StopFX ( FXSample sample ) {
		LoopedTripleSound value;
		m_fxHolder.TryGetValue(sample, out value);
		if (m_ActiveFXList.Contains(value)) {
			value.Stop();
		}
	}

	public static void Play2DSound ( AudioClip clip, float volume = 1f, float pitch = 1f ) {
		NGUITools.PlaySound(clip, volume, pitch);
	}
	/// <summary>
	/// Avoids repeating the previous pick for the same array by moving a repeat to the next index,
	/// wrapping at the end. For example, with 3 clips and a last pick of 2, a new pick of 2 becomes
	/// 0. A single-clip array always plays index 0.
	/// </summary>
	public static void Play2DRandomSound ( AudioClip[] clips ) {
		int length = clips.GetLength();
		if (length > 0) {
			int pick = UnityEngine.Random.Range(0, length);
			int lastPick = -1;
			if(!m_ArrayRandomizer.TryGetValue(clips, out lastPick)) {
				m_ArrayRandomizer.Add(clips, pick);
			}
			else {
				if(pick == lastPick) {
					pick += 1;
					if(pick >= length) {
						pick = 0;
					}
				}
				m_ArrayRandomizer[clips] = pick;
			}
			NGUITools.PlaySound(clips[pick]);
		}
	}
	/// <summary>
	/// Same no-repeat choice as Play2DRandomSound, and shares its history, but returns the clip, or
	/// null for an empty array.
	/// </summary>
	public static AudioClip GetRandom ( AudioClip[] clips ) {
		int length = clips.GetLength();
		if (length > 0) {
			int pick = UnityEngine.Random.Range(0, length);
			int lastPick = -1;
			if(!m_ArrayRandomizer.TryGetValue(clips, out lastPick)) {
				m_ArrayRandomizer.Add(clips, pick);
			}
			else {
				if(pick == lastPick) {
					pick += 1;
					if(pick >= length) {
						pick = 0;
					}
				}
				m_ArrayRandomizer[clips] = pick;
			}
			return clips[pick];
		}
		return null;
	}

	/// <summary>
	/// With the default pitchRandom of 0.2, pitch is drawn from 0.8 to 1.2.
	/// </summary>
	public static void Play3DSound ( AudioClip clip, Vector3 position , float volume = 1f, float pitchRandom = 0.2f) {
		if (clip != null) {
			SpawnSource(clip, position, volume, pitchRandom);
		}
	}
	public static void Play3DRandomSound ( AudioClip[] clips, Vector3 position ,  float volume = 1f ) {
		AudioClip clip = GetRandom(clips);
		if (clip != null) {
			SpawnSource(clip, position, volume, LOUD_RELAX_TIME);
		}
	}
	/// <summary>
	/// Attaches the source to the given transform's object, so the sound follows it.
	/// </summary>
	public static void Play3DRandomSound ( AudioClip[] clips, Transform position ,  float volume = 1f ) {
		AudioClip clip = GetRandom(clips);
		if (clip != null) {
			SpawnSource(clip, position, volume, LOUD_RELAX_TIME);
		}
	}

	/// <summary>
	/// The m_ClipHolder indexer throws KeyNotFoundException for a sample not added in Initialize.
	/// The return value is clip.length multiplied by pitch.
	/// </summary>
	public static float Play2DSound ( SoundSample sample, float volume = 1f, float pitch = 1f) {
		AudioClip clip = m_ClipHolder[sample];
		NGUITools.PlaySound(m_ClipHolder[sample], volume, pitch);
		return clip.length * pitch;
	}

	/// <summary>
	/// Only sets the signal; the static Update ticks JukeBox.Controller every frame.
	/// </summary>
	public static void PlayMusic( JukeBox.MusicSignal signal ) {
		JukeBox.Controller.ActiveSignal = signal;
	}
#endregion

	/// <summary>
	/// Walks all buttons, event triggers and toggles under the GUI, including inactive ones. It
	/// skips objects marked UIDontPlaySound, keeps any existing UIPlaySound, and otherwise adds one
	/// that plays DefaultTap on press.
	/// </summary>
	private void AttachButttonSounds () {
		Gui.GuiController target = Gui.GuiController.Instance;
		UIButton[] buttons = target.GetComponentsInChildren<UIButton>(true);
		UIEventTrigger[] triggers = target.GetComponentsInChildren<UIEventTrigger>(true);
		UIToggle[] toggles = target.GetComponentsInChildren<UIToggle>(true);
		Action<GameObject[]> LoanSound = delegate(GameObject[] objects) {
			for(int i = 0; i < objects.Length; i++) {
				GameObject go = objects[i].gameObject;
				UIDontPlaySound skip = go.GetComponent<UIDontPlaySound>();
				if (skip != null) continue;
				UIPlaySound uiSound = go.GetComponent<UIPlaySound>();
				if(uiSound == null) {
					uiSound = go.AddComponent<UIPlaySound>();
					if (uiSound == null) continue;
					uiSound.audioClip = DefaultTap;
					uiSound.trigger = UIPlaySound.Trigger.OnPress;
				}
			}
		};
		LoanSound(buttons.Select(button=>button.gameObject).ToArray());
		LoanSound(triggers.Select(trigger=>trigger.gameObject).ToArray());
		LoanSound(toggles.Select(toggle=>toggle.gameObject).ToArray());
	}

	/// <summary>
	/// Creates a short-lived object that plays the clip once and is destroyed after its length
	/// divided by its pitch.
	/// </summary>
	private static AudioSource SpawnSource ( AudioClip clip, Vector3 position , float volume = 1f, float pitchRandom = 0.2f) {
		GameObject go = new GameObject("One shot");
		go.transform.position = position;
		AudioSource _as = go.AddComponent<AudioSource>();
		// A minDistance of 200 keeps the clip at full volume within 200 units of the listener
		// before rolloff starts.
		_as.minDistance = 200f;
		_as.volume = volume;
		_as.clip = clip;
		_as.pitch = UnityEngine.Random.Range(1f - pitchRandom, 1f + pitchRandom);
		_as.Play ();
		// Dividing by pitch matches the real playback time; for example, a 1 s clip at pitch 0.8
		// lasts 1.25 s.
		Destroy(go, clip.length / _as.pitch);
		return _as;
	}
	/// <summary>
	/// Adds the source to an existing object and destroys only that component after playback,
	/// leaving the object itself in place.
	/// </summary>
	private static AudioSource SpawnSource ( AudioClip clip, Transform position, float volume = 1f, float pitchRandom = 0.2f) {
		GameObject go = position.gameObject;
		AudioSource _as = go.AddComponent<AudioSource>();
		_as.minDistance = 200f;
		_as.volume = volume;
		_as.clip = clip;
		_as.pitch = UnityEngine.Random.Range(1f - pitchRandom, 1f + pitchRandom);
		_as.Play ();
		Destroy(_as, clip.length / _as.pitch);
		return _as;
	}
}

/// <summary>
/// A three-part effect: Initiate builds three sources on one holder under the given parent, Play
/// and Stop hand off between the parts, and CleanUp followed by Update destroys the holder once all
/// three are silent.
/// </summary>
[Serializable]
public class LoopedTripleSound {
	public	AudioClip	Intro;
	public	AudioClip	Loop;
	public	AudioClip	Outro;

	private GameObject	m_MyGO;
	private bool		m_CleanUpMode;
	private bool		m_Initiated;
	
	private FXSoundSample	m_Intro = new FXSoundSample();
	private FXSoundSample	m_Loop = new FXSoundSample();
	private FXSoundSample	m_Outro = new FXSoundSample();

	public bool IsActive () {
		return m_Intro.Status != FXSoundSample.SampleStatus.Silent
			|| m_Loop.Status != FXSoundSample.SampleStatus.Silent
			|| m_Outro.Status != FXSoundSample.SampleStatus.Silent;
	}
	/// <summary>
	/// True once Update has destroyed the holder and cleared all three sources after a cleanup.
	/// </summary>
	public bool IsReadyToCollect () { 
		return m_Intro.AudioSource == null
			&& m_Loop.AudioSource == null
			&& m_Outro.AudioSource == null;
	}
	
	public void Initiate ( Transform m_Holder ) {
		m_CleanUpMode = false;
		m_Initiated = true;
		// The '@' prefix exempts these sources from the loop-stopping pass on level complete.
		m_MyGO = new GameObject("@loopSoundHolder");
		m_MyGO.transform.SetParent(m_Holder);
		AudioSource _as = m_MyGO.AddComponent<AudioSource>();
		_as.clip = Intro;
		m_Intro.AudioSource = _as;
		_as = m_MyGO.AddComponent<AudioSource>();
		_as.clip = Loop;
		_as.loop = true;
		m_Loop.AudioSource = _as;
		_as = m_MyGO.AddComponent<AudioSource>();
		_as.clip = Outro;
		m_Outro.AudioSource = _as;
	}
	/// <summary>
	/// Fades all three parts over 0.1 s. Update destroys the holder once they are all silent.
	/// </summary>
	public void CleanUp () {
		m_Initiated = false;
		m_CleanUpMode = true;
		m_Intro.Stop(0.1f);
		m_Loop.Stop(0.1f);
		m_Outro.Stop(0.1f);
	}
	
	/// <summary>
	/// Ignored until Initiate runs, or while the loop is already playing. The intro starts
	/// immediately, the loop is given the intro's length and any outro is stopped.
	/// </summary>
	public void Play () {
		if (!m_Initiated) return;
		if (m_Loop.Status == FXSoundSample.SampleStatus.Play) return;
		m_Intro.Play(0f);
		m_Loop.Play(Intro.length);
		m_Outro.Stop(0.1f);
	}

	/// <summary>
	/// Parts are ticked while initiated or cleaning up. After a cleanup, once all three are silent,
	/// the holder is destroyed at once and the sources are nulled so IsReadyToCollect turns true.
	/// </summary>
	public void Update () {
		if (m_Initiated || m_CleanUpMode) {
			m_Intro.Update();
			m_Loop.Update();
			m_Outro.Update();
		}
		if (m_CleanUpMode) {
			if (m_Intro.Status == FXSoundSample.SampleStatus.Silent
			    && m_Loop.Status == FXSoundSample.SampleStatus.Silent
			    && m_Outro.Status == FXSoundSample.SampleStatus.Silent) {
				GameObject.DestroyImmediate(m_MyGO);
				m_Intro.AudioSource = null;
				m_Loop.AudioSource = null;
				m_Outro.AudioSource = null;
				m_CleanUpMode = false;
			}
		}
	}
	
	/// <summary>
	/// Ignored when the loop is already silent. The loop's Stop is given Outro.length while the
	/// outro starts at 0, mirroring how Play hands the loop Intro.length.
	/// </summary>
	public void Stop () {
		if (!m_Initiated) return;
		if (m_Loop.Status == FXSoundSample.SampleStatus.Silent) return;
		m_Intro.Stop(0.1f);
		m_Loop.Stop(Outro.length);
		m_Outro.Play(0f);
	}
}
