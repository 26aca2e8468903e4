/*
 * Holds the enemy prefab table asset and returns the prefab whose own GetKind matches a requested
 * ENEMY_KIND, so slot order in the array does not decide the match.
 */
using UnityEngine;

namespace LORNEREX
{
    [CreateAssetMenu(menuName = "ScriptableObject/EnemyPrefabs", fileName = "EnemyPrefabs")]
    public class EnemyPrefabs : ScriptableObject
    {
        [SerializeField]
        [NamedArray(typeof(ENEMY_KIND))]
        EnemyObject[] enemyPrefabs = new EnemyObject[23];

        public EnemyObject GetEnemyPrefab(ENEMY_KIND kind)
        {
            foreach (var enemyPrefab in enemyPrefabs)
            {
                if (enemyPrefab != null && kind == enemyPrefab.GetKind())
                {
                    return enemyPrefab;
                }
            }
            // With no match it falls back to the STAND prefab, and if STAND is also missing the
            // recursion ends with null.
            EnemyObject result = kind != ENEMY_KIND.STAND ? GetEnemyPrefab(ENEMY_KIND.STAND) : null;
            if (result)
            {
                return result;
            }
            return null;
        }
    }

}
