/*
 * Declares event flags, a generic handler delegate, and interfaces for game events and enemy
 * sources. Battle (1) and OneCall (2) combine, so BattleOneCall is 3, while Global is 0 and
 * GlobalOneCall equals OneCall.
 */
using System;

[Flags]
public enum GameEventFlag
{ 
	Global			= 0,
	Battle			= 1,
	
	OneCall			= 2,
	GlobalOneCall	= 2,
	BattleOneCall	= 3,
}

public delegate void GameEventHandler<in TEventArgs>(TEventArgs e);
public interface IGameEvent
{
	uint     GetID         ();
	void     CleanUp       (GameEventFlag Flags);

	uint     Subscribe     (GameEventHandler<GameEvents.EventInfo> Callback);
	uint     Subscribe     (GameEventFlag Flags, GameEventHandler<GameEvents.EventInfo> Callback);
	void     Unsubscribe   (uint ID);
}

public interface IEnemySource
{
	GameEvent<GameEvents.EventInfo>	OnDeactivation		{ get; } 
	BaseCharacterController			ExtractEnemyPointer	();
}
