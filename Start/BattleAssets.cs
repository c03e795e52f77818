// The start's battle assets: the project's layers and the prefabs that the battle code and its data files name
// (player, camera track, weapon models, bullets, grenades, effects, enemies, allies), built blank as the editor saved them.
using System;
using System.Collections.Generic;
using RootMotion.FinalIK;
using UnityEngine;
using static SceneKit;

/// <summary>
/// Register must run before Fill, because Fill reads the static fields that Register's build
/// callback sets. The prefabs are also built in a fixed order: the effects, then the grenades, then
/// the characters that hold them.
/// </summary>
public static class BattleAssets
{
	// The character animator's parameters, as AnimationControllerParametrs names them.
	static readonly string[] s_Triggers = { "Fire", "Reloading", "Throw", "StopReloading", "SwitchWeapon", "StartMove", "StopMove" };
	/// <summary>
	/// These names must match the strings in Parametrs. Every trigger, bool and float listed here
	/// is added to the character animator, so a name missing here would give that parameter no
	/// entry in the controller.
	/// </summary>
	static readonly string[] s_Bools = { "Death", "Aiming", "Standing" };
	static readonly string[] s_Floats = { "AxisX", "AxisZ", "BaseSpeed" };

	/// <summary>
	/// Fill puts this single prefab into both sides' player arrays.
	/// </summary>
	public static GameObject Player;
	/// <summary>
	/// Built first inside the build callback, since Body assigns it to every character's Animator.
	/// </summary>
	static RuntimeAnimatorController s_Character;
	/// <summary>
	/// s_Fire is shared by the molotov, the heal particles and both effect nodes in Fill. s_Frag
	/// and s_Molotov must exist before any character gets an in-hand grenade.
	/// </summary>
	static GameObject s_Impact, s_Explosion, s_Fire, s_Opponent, s_Frag, s_Molotov;
	static AICharacterController s_BonusHolder;
	/// <summary>
	/// One bank and one lock set are shared by every Soldier's voice. Both are created before the
	/// first Soldier.
	/// </summary>
	static VoiceSystem.SoundBank s_Bank;
	static VoiceSystem.SoundLocksInfo s_Locks;

	public static void Register()
	{
		// The names are given layer indices 8 to 15 in this order: "Player" is 8, "HitBox" is 11
		// and "Ragdoll" is 15. This happens before the build, whose Layer calls place objects by
		// these names.
		string[] layers = { "Player", "Character", "Environment", "HitBox", "PlayerHitBox", "Transport", "AimHelper", "Ragdoll" };
		for (int i = 0; i < layers.Length; i++) EngineHost.SetLayerName(8 + i, layers[i]);

		// Order inside the callback matters: the effects come before the rocket and grenades that
		// reference them, and the grenades come before the player and the enemies that carry them.
		EngineHost.Build(() =>
		{
			s_Character = CharacterAnimator();
			s_Bank = ScriptableObject.CreateInstance<VoiceSystem.SoundBank>();
			// The chained assignment gives all five voice categories the same one-clip array. The
			// next line likewise gives them one shared lock descriptor.
			s_Bank.CallMedic = s_Bank.Death = s_Bank.Grenade = s_Bank.Panic = s_Bank.Reload = new[] { new AudioClip() };
			s_Locks = ScriptableObject.CreateInstance<VoiceSystem.SoundLocksInfo>();
			s_Locks.CallMedic = s_Locks.Death = s_Locks.Grenade = s_Locks.Panic = s_Locks.Reload = new VoiceSystem.SoundLockInfoDescriptor();
			s_Impact = Prefab(Go("BulletImpact", null), "Prefabs/Effects/BulletImpact");
			s_Explosion = Prefab(Go("Explosion", null, typeof(ParticleSystem)), "Prefabs/Effects/Explosion");
			s_Fire = Prefab(Go("Fire", null, typeof(ParticleSystem)), "Prefabs/Effects/Fire");
			// This prefab is kept in no field; Fill loads it back by the same path.
			Prefab(Go("Hazard", null), "Prefabs/Effects/Hazard");
			// Registers five weapon models, each under Prefabs/Weapons/ followed by its name.
			foreach (string model in new[] { "Carbine", "Shotgun", "MachineGun", "SniperRifle", "RocketLauncher" })
			{
				Prefab(WeaponModel(model), "Prefabs/Weapons/" + model);
			}
			Prefab(Go("Bullet", null, typeof(SimpleBulletScript)), "Prefabs/Bullets/Bullet");
			// The rocket's Particles reuse s_Explosion, so the explosion prefab must already exist
			// at this point.
			SimpleRocketScript rocket = Add<SimpleRocketScript>("Rocket", null);
			rocket.DamageType = DamageType.EXPLOSION;
			rocket.Speed = 60f;
			rocket.Radius = 4f;
			rocket.Particles = s_Explosion;
			Prefab(rocket.gameObject, "Prefabs/Bullets/Rocket");
			// Passing EXPLOSION gives the frag no effect over time. DOT_FIRE gives the molotov a
			// fire effect and fire particles.
			s_Frag = Grenade("Frag", DamageType.EXPLOSION);
			s_Molotov = Grenade("Molotov", DamageType.DOT_FIRE);
			Prefab(CamTrack(), "Prefabs/CamTrackPlayer");
			// Built after both grenades because PlayerModel's grenade container reads s_Frag and
			// s_Molotov.
			Player = Prefab(PlayerModel(), "Prefabs/Player");
			// LevelScenes loads this prefab by path as every wave's default enemy.
			Prefab(Enemy("Trooper", "Weapons/Npc/HostileRifle", 80).gameObject, "Prefabs/Enemies/Trooper");
			AICharacterController grenadier = Enemy("Grenadier", "Weapons/Npc/HostileRifle", 80);
			grenadier.Specialization = AICharacterController.AISpecializationType.Grenadier;
			grenadier.AIParams = new AIProbabilityVector { ToUseItem = 0.5f };
			// The grenadier carries only the frag; the player and the opponent carry both
			// grenades.
			grenadier.WeaponController.GrenadeContainer = new List<WeaponController.GrenadeContainerItem> { InHand(grenadier, WeaponController.GrenadeType.FRAG, s_Frag) };
			Prefab(grenadier.gameObject, "Prefabs/Enemies/Grenadier");
			Prefab(SkillUser("Medic", AICharacterController.AIBasicTypeEnum.Medic, AICharacterController.AISpecializationType.Medic, "MedicHeal").gameObject, "Prefabs/Enemies/Medic");
			Prefab(SkillUser("Commander", AICharacterController.AIBasicTypeEnum.Commander, AICharacterController.AISpecializationType.Commander, "CommanderProtection").gameObject, "Prefabs/Enemies/Commander");
			AICharacterController captain = SkillUser("Captain", AICharacterController.AIBasicTypeEnum.Commander, AICharacterController.AISpecializationType.Commander, "CaptainAttackPower");
			// Not preloaded: he comes in a later wave, and the level's start draws no random numbers for him.
			captain.PoolSize = 0;
			Prefab(captain.gameObject, "Prefabs/Enemies/Captain");
			// 600 base hp, against 80 for the troopers and the skill users.
			AICharacterController boss = Enemy("Boss", "Weapons/Npc/HostileRifle", 600);
			boss.Specialization = AICharacterController.AISpecializationType.Boss;
			// Not preloaded: the boss takes the stage (and its health panel) when it spawns.
			boss.PoolSize = 0;
			Prefab(boss.gameObject, "Prefabs/Enemies/Boss");
			// MT_SNIPER is also the type that the scenarios' ally spawn asks for.
			Prefab(Ally("Hawk", "Weapons/Longshot", MercenaryType.MT_SNIPER).gameObject, "Prefabs/Mercenaries/Hawk");
			// The bonus holder gets no resource path. Its controller is read back from the prefab
			// result and kept for Fill.
			s_BonusHolder = Prefab(BonusHolder().gameObject).GetComponent<AICharacterController>();
			AICharacterController opponent = Enemy("Opponent", "Weapons/Carbine", 400);
			opponent.Specialization = AICharacterController.AISpecializationType.Opponent;
			// The other player's hero throws the grenades and fires the rocket launcher its player takes up.
			opponent.WeaponController.RocketLauncherContainer = Resources.Load<WeaponInfoContainer>("Weapons/RocketLauncher");
			opponent.WeaponController.GrenadeContainer = new List<WeaponController.GrenadeContainerItem>
			{
				InHand(opponent, WeaponController.GrenadeType.FRAG, s_Frag),
				InHand(opponent, WeaponController.GrenadeType.MOLOTOV, s_Molotov)
			};
			// Kept only in s_Opponent, which Fill hands to the network client as the enemy prefab.
			s_Opponent = Prefab(opponent.gameObject);
			// Called last in the same callback, because the scenarios load Trooper, Grenadier,
			// Captain, Medic, Commander and Boss by the paths registered above.
			LevelScenes.Register();
		});
	}

	// The battle prefab fields of the main scene's controllers.
	public static void Fill(MainController main)
	{
		main.BattleController.ImpactEffectsSettings.DefaultImpact = s_Impact;
		main.BattleController.BonusController.ExploBulletFX = s_Explosion;
		// The stored bonus holder component, not the GameObject.
		main.BattleController.BonusController.BonusHolderPrefab = s_BonusHolder;
		main.HazardWarningController.HazardPrefab = Resources.Load<GameObject>("Prefabs/Effects/Hazard");
		NetClient.Core.NetworkClient network = main.GetComponentInChildren<NetClient.Core.NetworkClient>();
		// Both sides get the same one-element array instance, and so does the enemy line below.
		network.HumanSidePrefabs = network.AlienSidePrefabs = new[] { Player };
		network.HumanEnemyPrefabs = network.AlienEnemyPrefabs = new[] { s_Opponent };
		// Each Relations call makes a new instance. Allies oppose only Enemy; enemies oppose
		// Player and Ally.
		network.AllyRelations = Relations(CharacterGroup.Ally, CharacterGroup.Enemy);
		network.EnemyRelations = Relations(CharacterGroup.Enemy, CharacterGroup.Player, CharacterGroup.Ally);
		// Fire damage over time and healing both show the s_Fire particles.
		main.EffectsController.Particles = new EffectsController.EffectNode[]
		{
			new EffectsController.EffectNode { EffectType = DamageType.DOT_FIRE, Particles = s_Fire },
			new EffectsController.EffectNode { EffectType = DamageType.HEAL, Particles = s_Fire }
		};
	}

	/// <summary>
	/// Relations(CharacterGroup.Player, CharacterGroup.Enemy) gives Group Player, Enemies [Enemy]
	/// and Friends empty. Friends is never left null, and a caller may replace it on its own
	/// instance.
	/// </summary>
	public static CharacterRelations Relations(CharacterGroup group, params CharacterGroup[] enemies)
	{
		CharacterRelations relations = ScriptableObject.CreateInstance<CharacterRelations>();
		relations.Group = group;
		relations.Enemies = enemies;
		relations.Friends = new CharacterGroup[0];
		return relations;
	}

	// A blank model: a renderer with a plain material.
	static MeshRenderer Model(GameObject go)
	{
		MeshRenderer renderer = go.AddComponent<MeshRenderer>();
		// The cast picks the Shader overload of the Material constructor.
		renderer.sharedMaterial = new Material((Shader)null);
		return renderer;
	}

	static AnimationEvent Event(float time, string function)
	{
		// For example, Event(0.4f, "ThrowEvent") fires 0.4 into the 1-long Throw clip.
		return new AnimationEvent { time = time, functionName = function };
	}

	// Base layer: idle, the throw (its event releases the grenade), the heal cast and death; the body overlay swaps the
	// weapon (its event takes the new one); the custom layer holds the win taunts.
	static RuntimeAnimatorController CharacterAnimator()
	{
		// The four layers get indices 0 to 3 in the order listed, which matches BodyAddLayer 1,
		// BodyOvrLayer 2 and CustomLayer 3 in Parametrs. Only Custom starts at weight 0.
		RuntimeAnimatorController c = new RuntimeAnimatorController();
		foreach (string p in s_Triggers) EngineHost.Parameter(c, p, AnimatorControllerParameterType.Trigger);
		foreach (string p in s_Bools) EngineHost.Parameter(c, p, AnimatorControllerParameterType.Bool);
		// The floats default to 1, so BaseSpeed starts at 1.
		foreach (string p in s_Floats) EngineHost.Parameter(c, p, AnimatorControllerParameterType.Float, 1f);
		EngineHost.Parameter(c, "CoverType", AnimatorControllerParameterType.Int);
		foreach (string l in new[] { "Base", "BodyAdd", "BodyOvr", "Custom" }) EngineHost.Layer(c, l, l == "Custom" ? 0f : 1f);
		EngineHost.State(c, 0, "Idle", EngineHost.Clip("Idle", 1f, true));
		EngineHost.State(c, 0, "Throw", EngineHost.Clip("Throw", 1f, false, Event(0.4f, "ThrowEvent")));
		EngineHost.State(c, 0, "Death", EngineHost.Clip("Death", 1f, false));
		// Throw and Death are entered from no named source state, each on its own parameter. Throw
		// returns to Idle, and Death leaves only on the "!Death" condition.
		EngineHost.Transition(c, 0, null, "Throw", 0.1f, -1f, "Throw");
		EngineHost.Transition(c, 0, "Throw", "Idle", 0.1f, 1f);
		// HealCast gets a way back to Idle here but no transition into it.
		EngineHost.State(c, 0, "HealCast", EngineHost.Clip("HealCast", 1f, false));
		EngineHost.Transition(c, 0, "HealCast", "Idle", 0.1f, 1f);
		EngineHost.Transition(c, 0, null, "Death", 0.1f, -1f, "Death");
		EngineHost.Transition(c, 0, "Death", "Idle", 0.1f, -1f, "!Death");
		// Layer 1 holds only a clipless Idle state.
		EngineHost.State(c, 1, "Idle", null);
		EngineHost.State(c, 2, "Weapon", EngineHost.Clip("Weapon", 1f, true));
		// The 0.5-long switch clip fires GetNewWeaponEvent halfway through, at 0.25.
		EngineHost.State(c, 2, "SwitchWeapon", EngineHost.Clip("SwitchWeapon", 0.5f, false, Event(0.25f, "GetNewWeaponEvent")));
		EngineHost.Transition(c, 2, null, "SwitchWeapon", 0f, -1f, "SwitchWeapon");
		EngineHost.Transition(c, 2, "SwitchWeapon", "Weapon", 0f, 1f);
		EngineHost.State(c, 3, "Empty", null);
		// These taunts have the same names and the same 3.5 length as the camera track's states.
		EngineHost.State(c, 3, "Win_Taunt", EngineHost.Clip("Win_Taunt", 3.5f, false));
		EngineHost.State(c, 3, "Win_Taunt2", EngineHost.Clip("Win_Taunt2", 3.5f, false));
		return c;
	}

	static AnimationControllerParametrs Parametrs()
	{
		// Every name here must equal a parameter registered in CharacterAnimator, and the layer
		// indices follow its layer order.
		return new AnimationControllerParametrs
		{
			AxisXParametrName = "AxisX", AxisZParametrName = "AxisZ", FireParametrName = "Fire", ReloadingParametrName = "Reloading",
			DeathParametrName = "Death", ThrowParametrName = "Throw", StopReloadingName = "StopReloading",
			SwitchWeaponParametrName = "SwitchWeapon", CoverTypeParametrName = "CoverType", StartMoveParametrName = "StartMove",
			StopMoveParametrName = "StopMove", AimingParametrName = "Aiming", StandingParametrName = "Standing",
			BaseSpeedParametrName = "BaseSpeed", BodyAddLayer = 1, BodyOvrLayer = 2, CustomLayer = 3, CrouchTime = 0.3f
		};
	}

	static GameObject WeaponModel(string name)
	{
		WeaponScript weapon = Add<WeaponScript>(name, null);
		weapon.WeaponRenderer = Model(weapon.gameObject);
		weapon.MuzzleFlashTransform = Go("Muzzle", weapon.transform).transform;
		// The muzzle sits 0.6 ahead along the model's local z and 0.05 up.
		weapon.MuzzleFlashTransform.localPosition = new Vector3(0f, 0.05f, 0.6f);
		weapon.LeftHandIkTarget = Go("LeftHand", weapon.transform).transform;
		return weapon.gameObject;
	}

	static GameObject CamTrack()
	{
		CamTrackPlayer track = Add<CamTrackPlayer>("CamTrackPlayer", null);
		// The camera track has its own single-layer controller. Its taunt states mirror the
		// character's Custom layer by name and length.
		RuntimeAnimatorController c = new RuntimeAnimatorController();
		EngineHost.Layer(c, "Base", 1f);
		EngineHost.State(c, 0, "Idle", null);
		EngineHost.State(c, 0, "Win_Taunt", EngineHost.Clip("Win_Taunt", 3.5f, false));
		EngineHost.State(c, 0, "Win_Taunt2", EngineHost.Clip("Win_Taunt2", 3.5f, false));
		track.gameObject.AddComponent<Animator>().runtimeAnimatorController = c;
		track.CamPos = Go("CamPos", track.transform).transform;
		// The camera sits 1.6 up and 3 along local z, looking at a point 1.4 up.
		track.CamPos.localPosition = new Vector3(0f, 1.6f, 3f);
		track.CamLook = Go("CamLook", track.transform).transform;
		track.CamLook.localPosition = new Vector3(0f, 1.4f, 0f);
		return track.gameObject;
	}

	// A character body: animator, IK, rigidbody, capsule and the hit box that explosions find on the root; hips, head and
	// chest bones, the weapon hand, a blank model, and hit boxes (on hitBoxLayer) on head and body.
	static T Body<T>(string name, string layer, string hitBoxLayer) where T : BaseCharacterController
	{
		GameObject go = Layer(Go(name, null, typeof(Animator), typeof(AimIK), typeof(LookAtIK), typeof(Rigidbody), typeof(EffectOverTimeManager), typeof(HitBox)), layer);
		// s_Character must already be built; a Body made before CharacterAnimator would get a null
		// controller.
		go.GetComponent<Animator>().runtimeAnimatorController = s_Character;
		T body = go.AddComponent<T>();
		body.MovementType = CharacterMovementSystemEnum.Ground;
		body.RunSpeed = 4f;
		body.RotationSpeed = 360f;
		body.TargetThreshold = 0.2f;
		// Center 0.9 with height 1.8 makes the capsule span 0 to 1.8 above the root.
		body.Capsule = go.AddComponent<CapsuleCollider>();
		body.Capsule.center = new Vector3(0f, 0.9f, 0f);
		body.Capsule.height = 1.8f;
		body.Capsule.radius = 0.35f;
		// The bones stack hips at 1, chest at 1.3 and head at 1.7 above the root. The head hit
		// sphere (radius 0.15) is centered at 1.7.
		body.Root = Go("Hips", go.transform);
		body.Root.transform.localPosition = new Vector3(0f, 1f, 0f);
		body.ChestBone = Go("Chest", body.Root.transform).transform;
		body.ChestBone.localPosition = new Vector3(0f, 0.3f, 0f);
		body.HeadBone = Go("Head", body.ChestBone).transform;
		body.HeadBone.localPosition = new Vector3(0f, 0.4f, 0f);
		body.Renderer = new Renderer[] { Model(Go("Model", go.transform)) };
		SphereCollider head = Layer(Go("HeadHitBox", body.HeadBone, typeof(HitBox), typeof(SphereCollider)), hitBoxLayer).GetComponent<SphereCollider>();
		head.radius = 0.15f;
		head.GetComponent<HitBox>().BodyPart = BodyPart.HEAD;
		// The body hit capsule is centered 0.45 below the chest, at 0.85; its height of 1.3 spans
		// about 0.2 to 1.5.
		CapsuleCollider chest = Layer(Go("BodyHitBox", body.ChestBone, typeof(HitBox), typeof(CapsuleCollider)), hitBoxLayer).GetComponent<CapsuleCollider>();
		chest.radius = 0.3f;
		chest.height = 1.3f;
		chest.center = new Vector3(0f, -0.45f, 0f);
		WeaponController weapons = body.WeaponController;
		// In-hand grenade models parent under this, so InHand needs the body to be built first.
		weapons.WeaponParent = Go("RightHand", body.ChestBone).transform;
		weapons.WeaponParent.localPosition = new Vector3(0.25f, 0f, 0.3f);
		// A linear 0-to-1 curve over the 0.1 flash time.
		weapons.FireFlashCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		weapons.FireFlashTime = 0.1f;
		weapons.HideWeaponTime = 0.3f;
		weapons.GetWeaponTime = 0.3f;
		weapons.ThrowDistance = 30f;
		body.AnimationController.Parametrs = Parametrs();
		return body;
	}

	static GameObject PlayerModel()
	{
		// The player's body is on "Player" with hit boxes on "PlayerHitBox"; AI bodies use
		// "Character" and "HitBox".
		MainCharacterController player = Body<MainCharacterController>("Player", "Player", "PlayerHitBox");
		player.Relations = Relations(CharacterGroup.Player, CharacterGroup.Enemy);
		player.HealParticles = s_Fire;
		// The drone prefab has ally relations, so it fights only Enemy.
		player.DronePrefab = Prefab(Drone("Drone", "Weapons/Npc/HostileRifle", Relations(CharacterGroup.Ally, CharacterGroup.Enemy)).gameObject).GetComponent<AICharacterController>();
		player.InvisibilityMaterial = new Material((Shader)null);
		// Fury fills by damage dealt and kills and cools down; full fury starts a rampage. Kills within 4 s make a combo.
		CharacteristicsController fury = player.CharacteristicsController;
		fury.MaxFury = 100f;
		fury.FuryByKill = 25f;
		fury.FuryDamageFactor = 0.1f;
		fury.CoolSpeed = 1f;
		fury.RampageTime = 10f;
		fury.TimeBetweenCombo = 4f;
		WeaponController weapons = player.WeaponController;
		// The same rocket launcher asset that the opponent loads.
		weapons.RocketLauncherContainer = Resources.Load<WeaponInfoContainer>("Weapons/RocketLauncher");
		weapons.GrenadeContainer = new List<WeaponController.GrenadeContainerItem>
		{
			InHand(player, WeaponController.GrenadeType.FRAG, s_Frag),
			InHand(player, WeaponController.GrenadeType.MOLOTOV, s_Molotov)
		};
		return player.gameObject;
	}

	// A grenade thrown from the pool; the firebomb sets fire to what it hits.
	static GameObject Grenade(string name, DamageType effect)
	{
		GrenadeScript grenade = Add<GrenadeScript>(name, null);
		// Both grenades deal 300.
		grenade.Damage = 300;
		grenade.Particles = effect == DamageType.DOT_FIRE ? s_Fire : s_Explosion;
		// Any type but EXPLOSION adds an effect. For the molotov that is power 20 over 5 ticks of
		// 1, shown with fire particles.
		if (effect != DamageType.EXPLOSION)
		{
			grenade.Effects.Add(new EffectOverTimeType { EffectType = effect, Power = 20, TickDuration = 1, TicksCount = 5, Particles = s_Fire, Visible = true });
		}
		return Prefab(grenade.gameObject, "Prefabs/Grenades/" + name);
	}

	// A grenade of the character's, shown in its hand until thrown.
	static WeaponController.GrenadeContainerItem InHand(BaseCharacterController host, WeaponController.GrenadeType type, GameObject grenade)
	{
		return new WeaponController.GrenadeContainerItem
		{
			Type = type,
			GrenadePrefab = grenade,
			ObjectInHand = Model(Go(grenade.name + "InHand", host.WeaponController.WeaponParent)).gameObject
		};
	}

	// An AI character: its weapon, the aim helper capsule the player's aim finds it by, a marker for the HUD and a voice.
	static AICharacterController Soldier(string name, string weapon, CharacterRelations relations, string hitBoxLayer)
	{
		AICharacterController soldier = Body<AICharacterController>(name, "Character", hitBoxLayer);
		soldier.Relations = relations;
		soldier.AIBasicType = AICharacterController.AIBasicTypeEnum.StormTrooper;
		// Default pool of 4. The drone is set to 1 and the captain and boss to 0 after this.
		soldier.PoolSize = 4;
		// A null weapon path gives an empty slot array; the bonus holder uses this.
		soldier.WeaponController.WeaponSlots = weapon == null ? new WeaponSlot[0] : new[] { new WeaponSlot { WeaponInfoContainer = Resources.Load<WeaponInfoContainer>(weapon) } };
		// Allies have none: the player's aim is drawn to the others only.
		if (relations.Group != CharacterGroup.Ally)
		{
			// The aim capsule (radius 1, height 2.4, centered 1 up) is much wider than the 0.35
			// body capsule.
			CapsuleCollider aim = Layer(Go("AimHelper", soldier.transform, typeof(AimHelper), typeof(CapsuleCollider)), "AimHelper").GetComponent<CapsuleCollider>();
			aim.center = new Vector3(0f, 1f, 0f);
			aim.height = 2.4f;
			aim.radius = 1f;
		}
		soldier.gameObject.AddComponent<BaseCharacterMarkerComponent>().Offset = new Vector3(0f, 0.4f, 0f);
		VoiceSystem.CharacterVoice voice = soldier.gameObject.AddComponent<VoiceSystem.CharacterVoice>();
		voice.Bank = s_Bank;
		voice.LocksInfo = s_Locks;
		return soldier;
	}

	static AICharacterController Enemy(string name, string weapon, int hp)
	{
		// Each enemy gets its own relations instance, so per-enemy edits such as SkillUser's
		// Friends stay local.
		AICharacterController enemy = Soldier(name, weapon, Relations(CharacterGroup.Enemy, CharacterGroup.Player, CharacterGroup.Ally), "HitBox");
		enemy.CharacteristicsController.BaseHp = hp;
		// Per level, health grows by 0.1 and damage by 0.05 as factors.
		enemy.CharacteristicsController.HealthFactorPerLvl = 0.1f;
		enemy.CharacteristicsController.DamageFactorPerLvl = 0.05f;
		enemy.AimParameters = new AimParams { AccurateAimBaseTime = 2f, AccurateAimRandomTime = 2f, BurstFireBaseTime = 0.5f, BurstFireRandomTime = 0.5f };
		return enemy;
	}

	// A hovering drone: the player's (an ally that shoots) or the bonus holder (carries a bonus model per type).
	// An enemy that uses its skill on the comrades of its side near him, cooldown after cooldown: the medic heals the
	// wounded who call for it; the commander raises their protection, the captain their attack power.
	static AICharacterController SkillUser(string name, AICharacterController.AIBasicTypeEnum type, AICharacterController.AISpecializationType specialization, string skill)
	{
		AICharacterController enemy = Enemy(name, "Weapons/Npc/HostileRifle", 80);
		enemy.AIBasicType = type;
		enemy.Specialization = specialization;
		// Set on this enemy's own relations, so other enemies keep an empty Friends list.
		enemy.Relations.Friends = new[] { CharacterGroup.Enemy };
		// Loads the skill from Skills/Active/ followed by the skill name.
		enemy.SkillTemplates = new[] { Resources.Load<SkillInfoContainer>("Skills/Active/" + skill) };
		return enemy;
	}

	static AICharacterController Drone(string name, string weapon, CharacterRelations relations)
	{
		AICharacterController drone = Soldier(name, weapon, relations, "HitBox");
		drone.MovementType = CharacterMovementSystemEnum.Hover;
		drone.AIBasicType = AICharacterController.AIBasicTypeEnum.Drone;
		drone.Specialization = AICharacterController.AISpecializationType.Drone;
		drone.BalancerLength = 1f;
		// A pool of 1, replacing Soldier's 4.
		drone.PoolSize = 1;
		return drone;
	}

	static AICharacterController BonusHolder()
	{
		// The Civil group has no enemies, and a null weapon leaves no slots. Civil is not Ally, so
		// the holder still gets an aim helper.
		AICharacterController drone = Drone("BonusHolder", null, Relations(CharacterGroup.Civil));
		BonusHolderController holder = drone.gameObject.AddComponent<BonusHolderController>();
		holder.BonusNode = Go("BonusNode", drone.transform).transform;
		// A drone has no head: a hit on its hull, where the aim magnet draws the view, is the head hit that drops the bonus.
		drone.ChestBone.Find("BodyHitBox").GetComponent<HitBox>().BodyPart = BodyPart.HEAD;
		// One child model per BonusType value, named after it and tagged with its type through the
		// selector.
		foreach (BonusType type in Enum.GetValues(typeof(BonusType)))
		{
			Model(Go(type.ToString(), holder.BonusNode, typeof(BonusHolderNodeSelector))).GetComponent<BonusHolderNodeSelector>().type = type;
		}
		return drone;
	}

	static AICharacterController Ally(string name, string weapon, MercenaryType type)
	{
		// Allies get no aim helper, and their hit boxes stay on "HitBox".
		AICharacterController ally = Soldier(name, weapon, Relations(CharacterGroup.Ally, CharacterGroup.Enemy), "HitBox");
		ally.AIBasicType = AICharacterController.AIBasicTypeEnum.Mercenary;
		ally.MercenaryType = type;
		return ally;
	}
}
