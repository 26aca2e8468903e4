/*
 * Fills an item-get panel from a player skill: item icon, name and level badge, skill icon, name,
 * description and a count line. Init with no argument looks up the current area's presented skill
 * and does nothing when there is no area data.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace LORNEREX
{
	public class ItemGetUI : UIPartController
	{
		#region inspector
		[SerializeField]
		Image				baseImg				;

		[SerializeField]
		Image				itemImg				;
		[SerializeField]
		Image				itemLvImg			;
		[SerializeField]
		Sprite[]			itemLvSprites		;

		[SerializeField]
		Image						skillIconImg		;

		[SerializeField]
		TranslationTMP				skillNameTMP		;			
		[SerializeField]
		TextMeshProUGUI				skillNumTxt			;
		
		[SerializeField]
		TranslationTMP				skillInfoTMP		;

		[SerializeField]
		TranslationTMP				itemNameTMP			;
		#endregion

#region Unity function

		// Start is called before the first frame update
		void Start()
		{
		}

		void Awake()
		{
			itemImg.sprite = null;
			skillNameTMP.SetText();
			skillInfoTMP.SetText();
		}

#endregion

		override public void Init()
		{
			AreaData areaData = GlobalData.Instance.GetAreaData();
			if( areaData != null ){
				PlayerSkillInfo skillInfo = GlobalData.Instance.GetSkillInfo( areaData.presentSkill );
				Init( skillInfo );
			}
		}

		public void Init( PlayerSkillInfo info )
		{
			if( info != null ){
				int skillLvNow = GlobalData.Instance.GetSkillLevel( info.kind );
				// The level is clamped to the badge sprite range, so with three sprites a level of
				// 5 shows sprite 2 and a level of -1 shows sprite 0; the count line below uses the
				// same clamped level.
				if( skillLvNow < 0 )							skillLvNow = 0;
				if( skillLvNow >= itemLvSprites.Length )		skillLvNow = itemLvSprites.Length-1;

				baseImg.sprite = info.iconL;

				itemImg.sprite = info.itemIcon;
				itemNameTMP.SetTextID( info.itemNameID );
				itemLvImg.sprite = itemLvSprites[ skillLvNow ];

				skillIconImg.sprite = info.iconS;

				skillNameTMP.SetTextID( info.skillNameID );
				skillNumTxt.SetText( "× " + info.GetSkillNum( skillLvNow ).ToString() );
				skillInfoTMP.SetTextID( info.skillTextID );
			}
		}
	}
}
