/*
 * Bit flags, one per bit from 0 to 10, with None as zero. They combine with bitwise OR and are
 * tested by masking or HasFlag. New members need an unused bit to stay independent.
 */
using UnityEngine;
using XtraOps;



[System.Flags]
public enum GameConfigFlags
{
	None                					= 0,
	StartFirstTime							= 1 << 0,
	IsUsingSteamOS							= 1 << 1,
	DevConsole								= 1 << 2,
	Startup_SteamInviteChecked				= 1 << 3,
	IsRunningOnSteamDeck					= 1 << 4,
	
	/// <summary>
	/// Plain letter-named flags occupying bits 5–7.
	/// </summary>
	FlagF                 					= 1 << 5,
	FlagG                 					= 1 << 6,
	FlagH                 					= 1 << 7,
	LOAD_OG_SHIELD_IN_TUTORIAL				= 1 << 8,
	IsLucidUI								= 1 << 9,
	TutorialPassed							= 1 << 10,
}
