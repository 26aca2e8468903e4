namespace LORNEREX
{
	/// <summary>
	/// The level a skill is stored at in the save data: 0 while it is not obtained, then 1 to
	/// GameConst.SKILL_LV_MAX.
	/// </summary>
	public enum SKILL_LEVEL
	{
		NONE = 0,
		LV1,
		LV2,
		LV3,
	}
}
