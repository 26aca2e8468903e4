/*
 * Stores the player skill entries as an asset and looks one up by kind.
 */
using UnityEngine;

/* プレイヤースキル情報の管理 */
namespace LORNEREX
{
    [CreateAssetMenu(menuName = "ScriptableObject/PlayerSkillInfos", fileName = "PlayerSkillInfos")]
    public class PlayerSkillInfos : ScriptableObject
    {
        [SerializeField] private PlayerSkillInfo[] skillInfos = new PlayerSkillInfo[6];

        public PlayerSkillInfo GetSkillInfo(SKILL_KIND kind)
        {
            // Linear search that returns the first entry with a matching kind.
            foreach(var p in skillInfos)
            {
                if(p.kind == kind)
                {
                    return p;
                }
            }

            // An unknown kind gets a fresh default entry with kind NONE on each call, so changes
            // to it are not kept.
            return new PlayerSkillInfo().init();
        }
    }
}
