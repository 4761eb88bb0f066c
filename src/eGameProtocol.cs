/*
 * Lists game protocol codes, and the Packet attribute pairs each code with a packet class and a
 * path string.
 */
using UnityEngine;

public enum eGameProtocol 
{
	[Packet(typeof(PK_Base),"")]
	NONE = 0,

	[Packet(typeof(PK_CreateAccount),"api/account/create")]
	CREATE_ACCOUNT = 1,
	
	[Packet(typeof(PK_CreateUsers),"api/character_data/create")]
	CREATE_CHARACTER = 2,
	
	/// <summary>
	/// From CREATE_STAGE onward every code uses PK_Base as its packet class, and only the path
	/// differs.
	/// </summary>
	[Packet(typeof(PK_Base), "game/stage_data/create")]
	CREATE_STAGE = 3,
	
	[Packet(typeof(PK_Base), "game/material_data/create")]
	CREATE_MATERIAL = 4,
	
	[Packet(typeof(PK_Base), "game/account/update")]
	UPDATE_ACCOUNT = 5,
	
	[Packet(typeof(PK_Base), "game/character_data/update")]
	UPDATE_CHARACTER = 6,
	
	[Packet(typeof(PK_Base), "game/stage_data/update")]
	UPDATE_STAGE = 7,
	
	[Packet(typeof(PK_Base), "game/material_data/update")]
	UPDATE_MATERIAL = 8
	
}
