namespace LORNEREX
{
	/// <summary>
	/// The world menu's entries that are not story areas. They share the area ID the world menu
	/// steps through (-1..13), after the areas: GlobalData.GetGameMode counts 11, 12 and 13 as
	/// the non-basic modes, and the world UI hides the area stats for 11 and 12.
	/// </summary>
	public enum UI_MAINMENU_ID
	{
		ORIGINAL = GameConst.ORIGINAL_AREA_ID,
		EDIT = 12,
		CHALLENGE = GameConst.CHALLENGE_AREA_ID,
	}
}
