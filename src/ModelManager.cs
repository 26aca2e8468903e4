/*
 * Keeps one object pool of ModelController prefabs per model name and hands out pooled instances
 * for players, enemies, bosses, bullets, bubbles, food and stage blocks. Initialize must run
 * first: it registers every pool from the "share_model" bundle and builds the kind-to-name tables
 * that all Rent methods and CalcPool read. Before each area, CalcPool empties every pool, works
 * out how many instances each model needs, pre-fills the pools one frame at a time, and then bakes
 * each stage's static blocks into merged meshes. The Rent methods turn a gameplay kind into a pool
 * name, take an instance, reset its motion and apply kind-specific settings. CombineBlocks borrows
 * block models, merges their meshes by material and shadow flags, and gives them back to their
 * pools.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

namespace LORNEREX {
	public class ModelManager : MonoBehaviour {
		/// <summary>
		/// When ticked in the inspector, TracePools calls Count on every pool after each pool
		/// calculation.
		/// </summary>
		[SerializeField]
		private	bool				_tracePools		= false;

		/// <summary>
		/// Pool per model, keyed by the prefab name without ".prefab". Rent, the pre-fill loops and
		/// BlockList all read from this one dictionary, and it stays null until Initialize runs.
		/// </summary>
		private	Dictionary<string, ObjectPool<ModelController>>	_pools;

		/// <summary>
		/// Maps each player slot to a pool name. Like the other tables, it is filled by Initialize
		/// and read by the Rent methods.
		/// </summary>
		private	Dictionary<PLAYER_CTRL, string>		_modelTablePlayer;
		/// <summary>
		/// Several enemy kinds share one model, so a pool's demand in CalcPool is the total across
		/// every kind that maps to it. For example, WALK and WALK_FLOOR both count toward
		/// enemy_001.
		/// </summary>
		private	Dictionary<ENEMY_KIND, string>		_modelTableEnemy;
		private	Dictionary<BOSS_KIND, string>		_modelTableBoss;
		private	Dictionary<BULLET_KIND, string>		_modelTableBullet;
		private	Dictionary<BUBBLE_KIND, string>		_modelTableBubble;
		/// <summary>
		/// The small and big food tables use the same FOOD_KIND keys. RentFood picks one of them
		/// with its big flag.
		/// </summary>
		private	Dictionary<FOOD_KIND, string>		_modelTableFoodSmall;
		private	Dictionary<FOOD_KIND, string>		_modelTableFoodBig;

		/// <summary>
		/// Set by the first ModelManager to wake. Any later copy destroys its own GameObject, so
		/// this keeps pointing at the first one.
		/// </summary>
		private	static	ModelManager	_instance;
		public	static	ModelManager	Instance		{ get { return _instance; } }

		/// <summary>
		/// Runs before Initialize can be used through Instance, so Instance is null until some
		/// ModelManager has woken.
		/// </summary>
		void Awake() {
			// The implicit Unity bool test treats a destroyed instance as absent, so a new manager
			// can take over after the old one is destroyed.
			if(!_instance) {
				_instance = this;
			}
			else {
				Destroy(gameObject);
			}
		}

		/// <summary>
		/// Has no yield before the final yield break, so all the work happens on the first step of
		/// the coroutine. ResourceManager.Instance must already be able to serve the "share_model"
		/// bundle, because every AddPool call looks up its prefab there.
		/// </summary>
		public IEnumerator Initialize() {
			// Replaces any earlier dictionary, so calling this twice drops the old pools without
			// emptying them.
			_pools = new Dictionary<string, ObjectPool<ModelController>>();

			// Only registration happens here. No instances are made until CalcPool, CalcPoolWorld
			// or CalcPoolDebug call Add on a pool.
			AddPool("share_model", "player_001", ModelController.ActivateMode.Normal);
			AddPool("share_model", "player_002", ModelController.ActivateMode.Normal);
			AddPool("share_model", "player_003", ModelController.ActivateMode.Normal);
			AddPool("share_model", "player_004", ModelController.ActivateMode.Normal);

			AddPool("share_model", "enemy_001", ModelController.ActivateMode.Normal);
			AddPool("share_model", "enemy_002", ModelController.ActivateMode.Normal);
			AddPool("share_model", "enemy_003", ModelController.ActivateMode.Normal);
			AddPool("share_model", "enemy_004", ModelController.ActivateMode.Normal);
			AddPool("share_model", "enemy_005", ModelController.ActivateMode.Normal);
			AddPool("share_model", "enemy_006", ModelController.ActivateMode.Normal);
			AddPool("share_model", "enemy_007", ModelController.ActivateMode.Normal);
			AddPool("share_model", "enemy_008", ModelController.ActivateMode.Normal);
			AddPool("share_model", "enemy_009", ModelController.ActivateMode.Normal);
			AddPool("share_model", "boss_001", ModelController.ActivateMode.Normal);
			AddPool("share_model", "boss_002", ModelController.ActivateMode.Normal);
			AddPool("share_model", "boss_003", ModelController.ActivateMode.Normal);
			AddPool("share_model", "boss_004", ModelController.ActivateMode.Normal);
			AddPool("share_model", "boss_005", ModelController.ActivateMode.Normal);
			AddPool("share_model", "boss_006", ModelController.ActivateMode.Normal);

			AddPool("share_model", "bullet_bubble_nml", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bullet_bubble_long", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bullet_bubble_thunder", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bullet_bubble_bomb", ModelController.ActivateMode.Normal);
			AddPool("share_model", "enemyshot_001", ModelController.ActivateMode.Normal);
			// Three enemy shots use ActivateMode.Weak while the other shots use Normal. The mode
			// is handed to the pool unchanged.
			AddPool("share_model", "enemyshot_002", ModelController.ActivateMode.Weak);
			AddPool("share_model", "enemyshot_003", ModelController.ActivateMode.Weak);
			AddPool("share_model", "enemyshot_004", ModelController.ActivateMode.Weak);
			AddPool("share_model", "enemyshot_005", ModelController.ActivateMode.Normal);
			AddPool("share_model", "enemyshot_006", ModelController.ActivateMode.Normal);

			// The three plain bubble kinds are registered with Weak mode and extendbubble with
			// Normal.
			AddPool("share_model", "bubble_nml", ModelController.ActivateMode.Weak);
			AddPool("share_model", "bubble_thunder", ModelController.ActivateMode.Weak);
			AddPool("share_model", "bubble_bomb", ModelController.ActivateMode.Weak);
			AddPool("share_model", "extendbubble", ModelController.ActivateMode.Normal);

			AddPool("share_model", "food_001", ModelController.ActivateMode.Normal);
			AddPool("share_model", "food_002", ModelController.ActivateMode.Normal);
			AddPool("share_model", "food_003", ModelController.ActivateMode.Normal);
			AddPool("share_model", "food_004", ModelController.ActivateMode.Normal);
			AddPool("share_model", "food_005", ModelController.ActivateMode.Normal);
			AddPool("share_model", "food_006", ModelController.ActivateMode.Normal);
			AddPool("share_model", "food_007", ModelController.ActivateMode.Normal);
			AddPool("share_model", "foodbig_001", ModelController.ActivateMode.Normal);
			AddPool("share_model", "foodbig_002", ModelController.ActivateMode.Normal);
			AddPool("share_model", "foodbig_003", ModelController.ActivateMode.Normal);
			AddPool("share_model", "foodbig_004", ModelController.ActivateMode.Normal);
			AddPool("share_model", "foodbig_005", ModelController.ActivateMode.Normal);
			AddPool("share_model", "foodbig_006", ModelController.ActivateMode.Normal);
			AddPool("share_model", "foodbig_007", ModelController.ActivateMode.Normal);

			// These bare size names, such as bl_2x2, are the fallbacks that RentBlock picks
			// through StubBlockString when a specific block name has no pool.
			AddPool("share_model", "bl_1x1", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x3", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x1", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x1", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x28", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_4x2", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_4x4", ModelController.ActivateMode.Normal);

			AddPool("share_model", "bl_1x1_000901", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_000902", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_000903", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_000904", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_000905", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_000911", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_000912", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_000913", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_000914", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_000915", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_000921", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_000922", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_000923", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_000924", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_000925", ModelController.ActivateMode.Normal);

			AddPool("share_model", "bl_2x1_000901", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x1_000902", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x1_000903", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x1_000904", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x1_000905", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x1_000911", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x1_000912", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x1_000913", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x1_000914", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x1_000915", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x1_000921", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x1_000922", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x1_000923", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x1_000924", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x1_000925", ModelController.ActivateMode.Normal);

			AddPool("share_model", "bl_2x2_000901", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_000902", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_000903", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_000904", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_000905", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_000911", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_000912", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_000913", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_000914", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_000915", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_000921", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_000922", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_000923", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_000924", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_000925", ModelController.ActivateMode.Normal);

			AddPool("share_model", "bl_4x2_000901", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_4x2_000902", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_4x2_000903", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_4x2_000904", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_4x2_000905", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_4x2_000911", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_4x2_000912", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_4x2_000913", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_4x2_000914", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_4x2_000915", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_4x2_000921", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_4x2_000922", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_4x2_000923", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_4x2_000924", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_4x2_000925", ModelController.ActivateMode.Normal);

			AddPool("share_model", "bl_4x4_000901", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_4x4_000902", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_4x4_000903", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_4x4_000904", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_4x4_000905", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_4x4_000911", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_4x4_000912", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_4x4_000913", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_4x4_000914", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_4x4_000915", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_4x4_000921", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_4x4_000922", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_4x4_000923", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_4x4_000924", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_4x4_000925", ModelController.ActivateMode.Normal);

			AddPool("share_model", "bl_1x1_100901", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_100902", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_100903", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_100904", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_100905", ModelController.ActivateMode.Normal);

			AddPool("share_model", "bl_2x1_100901", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x1_100902", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x1_100903", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x1_100904", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x1_100905", ModelController.ActivateMode.Normal);

			AddPool("share_model", "bl_1x1_200901", ModelController.ActivateMode.Normal);

			AddPool("share_model", "bl_2x2_200901", ModelController.ActivateMode.Normal);

			// bl_1x1_000000 gets a pool here, but CalcPool does not count it and CombineBlocks
			// does not place it.
			AddPool("share_model", "bl_1x1_000000", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_000011", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_000012", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_000021", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_000022", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_000031", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_000032", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_000033", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_000034", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_000041", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_000042", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_000043", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_000044", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_000101", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_000102", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_000103", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_000110", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_100101", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_100102", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_200000", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_200001", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_200002", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_200003", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_200004", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_200005", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_200070", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_200071", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_300001", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_320001", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_320002", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_320003", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_320004", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_320005", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_320006", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_300101", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_300102", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_300103", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_300104", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_1x1_300105", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_000011", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_000012", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_000021", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_000022", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_000031", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_000032", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_000033", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_000034", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_000041", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_000042", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_000043", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_000044", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_000101", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_000102", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_000103", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_000104", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_000110", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_200000", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_200001", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_200002", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_200003", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_200004", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_200005", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_200070", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_200071", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_300101", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_300102", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_300103", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_300104", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_300105", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_320001", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_320002", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_320003", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_320004", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_320005", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_320006", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_320007", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x2_320008", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x3_000011", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x3_000012", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x3_000021", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x3_000022", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x3_000031", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x3_000032", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x3_000033", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x3_000034", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x3_000041", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x3_000042", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x3_000043", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x3_000044", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x3_000101", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x3_000102", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x3_000103", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x3_000110", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x3_300101", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x1_100101", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x1_100102", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x1_300031", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x1_000011", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x1_000012", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x1_000021", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x1_000022", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x1_000041", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x1_000042", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x1_000043", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x1_000044", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x1_000101", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x1_000102", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x1_000103", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x1_300031", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x1_300101", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x1_300102", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x1_300103", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x1_300104", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x1_300105", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x1_300106", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x1_000011", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x1_000012", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x1_000021", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x1_000022", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x1_000041", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x1_000042", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x1_000043", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x1_000044", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x1_000101", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x1_000102", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_3x1_000103", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x28_300101", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x28_300102", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x28_300103", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x28_300104", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x28_320011", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x28_320012", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x28_320013", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x28_320021", ModelController.ActivateMode.Normal);
			// The only name with an extra suffix after the six digits. BlockList still matches it
			// by the first digit of that number, like the others.
			AddPool("share_model", "bl_2x28_320021_02", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x28_320022", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x28_320023", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x28_320024", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x28_320031", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x28_320032", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x28_320033", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x28_320041", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x28_320042", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x28_320043", ModelController.ActivateMode.Normal);
			AddPool("share_model", "bl_2x28_320044", ModelController.ActivateMode.Normal);

			// The tables are built after all the pools. A name in a table that never got a pool,
			// because its prefab was missing, makes Rent return null rather than throw.
			_modelTablePlayer	= new Dictionary<PLAYER_CTRL, string>();
			_modelTablePlayer.Add(PLAYER_CTRL.PL_1, "player_001");
			_modelTablePlayer.Add(PLAYER_CTRL.PL_2, "player_002");
			_modelTablePlayer.Add(PLAYER_CTRL.PL_3, "player_003");
			_modelTablePlayer.Add(PLAYER_CTRL.PL_4, "player_004");

			// The enemy table holds 23 kinds but only nine distinct model names.
			_modelTableEnemy	= new Dictionary<ENEMY_KIND, string>();
			_modelTableEnemy.Add(ENEMY_KIND.STAND,		"enemy_006");
			_modelTableEnemy.Add(ENEMY_KIND.WALK,		"enemy_001");
			_modelTableEnemy.Add(ENEMY_KIND.WALK_FLOOR,	"enemy_001");
			_modelTableEnemy.Add(ENEMY_KIND.JUMP_V,		"enemy_002");
			_modelTableEnemy.Add(ENEMY_KIND.JUMP_H,		"enemy_002");
			_modelTableEnemy.Add(ENEMY_KIND.JUMP_W,		"enemy_002");
			_modelTableEnemy.Add(ENEMY_KIND.FLOAT,		"enemy_003");
			_modelTableEnemy.Add(ENEMY_KIND.FLOAT_V,	"enemy_003");
			_modelTableEnemy.Add(ENEMY_KIND.FLOAT_F,	"enemy_003");
			_modelTableEnemy.Add(ENEMY_KIND.SHOOTER,	"enemy_004");
			_modelTableEnemy.Add(ENEMY_KIND.SHOOTER_W,	"enemy_004");
			_modelTableEnemy.Add(ENEMY_KIND.SHOOTER_3,	"enemy_004");
			_modelTableEnemy.Add(ENEMY_KIND.BOUND,		"enemy_005");
			_modelTableEnemy.Add(ENEMY_KIND.BOUND_V,	"enemy_005");
			_modelTableEnemy.Add(ENEMY_KIND.BOUND_H,	"enemy_005");
			_modelTableEnemy.Add(ENEMY_KIND.DRUNK_S,	"enemy_007");
			_modelTableEnemy.Add(ENEMY_KIND.DRUNK_W,	"enemy_007");
			_modelTableEnemy.Add(ENEMY_KIND.DRUNK_B,	"enemy_007");
			_modelTableEnemy.Add(ENEMY_KIND.SKULL_V,	"enemy_008");
			_modelTableEnemy.Add(ENEMY_KIND.SKULL_H,	"enemy_008");
			_modelTableEnemy.Add(ENEMY_KIND.SKULL_O_V,	"enemy_008");
			_modelTableEnemy.Add(ENEMY_KIND.SKULL_O_H,	"enemy_008");
			_modelTableEnemy.Add(ENEMY_KIND.MONSUTA,	"enemy_009");

			_modelTableBoss = new Dictionary<BOSS_KIND, string>();
			_modelTableBoss.Add(BOSS_KIND.BOSS_001, "boss_001");
			_modelTableBoss.Add(BOSS_KIND.BOSS_002, "boss_002");
			_modelTableBoss.Add(BOSS_KIND.BOSS_003, "boss_003");
			_modelTableBoss.Add(BOSS_KIND.BOSS_004, "boss_004");
			_modelTableBoss.Add(BOSS_KIND.BOSS_005, "boss_005");
			_modelTableBoss.Add(BOSS_KIND.BOSS_006, "boss_006");

			// BULLET_KIND.BUBBLE has to stay in this table, because RentBullet falls back to it
			// for any unknown kind and then indexes the table without checking.
			_modelTableBullet	= new Dictionary<BULLET_KIND, string>();
			_modelTableBullet.Add(BULLET_KIND.BUBBLE,		"bullet_bubble_nml");
			_modelTableBullet.Add(BULLET_KIND.LONG,			"bullet_bubble_long");
			_modelTableBullet.Add(BULLET_KIND.THUNDER,		"bullet_bubble_thunder");
			_modelTableBullet.Add(BULLET_KIND.BOMB,			"bullet_bubble_bomb");
			// Entries are not in enemyshot order: ENEMY_CLAY uses enemyshot_005 and ENEMY_BBOM
			// uses enemyshot_004.
			_modelTableBullet.Add(BULLET_KIND.ENEMY_TOOTH,	"enemyshot_001");
			_modelTableBullet.Add(BULLET_KIND.ENEMY_BOTOL,	"enemyshot_002");
			_modelTableBullet.Add(BULLET_KIND.ENEMY_BOM,	"enemyshot_003");
			_modelTableBullet.Add(BULLET_KIND.ENEMY_CLAY,	"enemyshot_005");
			_modelTableBullet.Add(BULLET_KIND.ENEMY_BBOM,	"enemyshot_004");
			_modelTableBullet.Add(BULLET_KIND.ENEMY_BOSS1,	"enemyshot_006");

			// NORMAL has to stay in this table, because RentBubble falls back to it and indexes
			// the table without checking.
			_modelTableBubble	= new Dictionary<BUBBLE_KIND, string>();
			_modelTableBubble.Add(BUBBLE_KIND.NORMAL,	"bubble_nml");
			_modelTableBubble.Add(BUBBLE_KIND.THUNDER,	"bubble_thunder");
			_modelTableBubble.Add(BUBBLE_KIND.BOMB,		"bubble_bomb");
			_modelTableBubble.Add(BUBBLE_KIND.EXTEND,	"extendbubble");

			// Small and big tables pair each fruit with the same number. For example, GRAPE maps
			// to food_005 and foodbig_005.
			_modelTableFoodSmall= new Dictionary<FOOD_KIND, string>();
			_modelTableFoodSmall.Add(FOOD_KIND.BANANA,		"food_001");
			_modelTableFoodSmall.Add(FOOD_KIND.DIAMOND,		"food_007");
			_modelTableFoodSmall.Add(FOOD_KIND.GRAPE,		"food_005");
			_modelTableFoodSmall.Add(FOOD_KIND.ORANGE,		"food_002");
			_modelTableFoodSmall.Add(FOOD_KIND.PEACH,		"food_003");
			_modelTableFoodSmall.Add(FOOD_KIND.PINEAPPLE,	"food_006");
			_modelTableFoodSmall.Add(FOOD_KIND.WATERMELON,	"food_004");

			_modelTableFoodBig	= new Dictionary<FOOD_KIND, string>();
			_modelTableFoodBig.Add(FOOD_KIND.BANANA,		"foodbig_001");
			_modelTableFoodBig.Add(FOOD_KIND.DIAMOND,		"foodbig_007");
			_modelTableFoodBig.Add(FOOD_KIND.GRAPE,			"foodbig_005");
			_modelTableFoodBig.Add(FOOD_KIND.ORANGE,		"foodbig_002");
			_modelTableFoodBig.Add(FOOD_KIND.PEACH,			"foodbig_003");
			_modelTableFoodBig.Add(FOOD_KIND.PINEAPPLE,		"foodbig_006");
			_modelTableFoodBig.Add(FOOD_KIND.WATERMELON,	"foodbig_004");

			// Returning at once lets callers start this with StartCoroutine or yield on it, even
			// though it never waits.
			yield break;
		}

		/// <summary>
		/// Adds nothing when the name is already registered, when the prefab is not found, or when
		/// the prefab has no ModelController on its root. All three cases are silent, so a missing
		/// asset only shows up later as a null Rent.
		/// </summary>
		private void AddPool(string assetBundleName, string name, ModelController.ActivateMode activateMode) {
			if(!_pools.ContainsKey(name)) {
				// The name is used both as the pool key and, with ".prefab" added, as the asset
				// name within the bundle.
				GameObject prefab = ResourceManager.Instance.FindAsset<GameObject>(assetBundleName, name + ".prefab");
				if(prefab != null) {
					ModelController ctrl = prefab.GetComponent<ModelController>();
					if(ctrl != null) {
						// Every pool is parented to this manager's transform, so pooled instances
						// live under the manager's GameObject.
						_pools.Add(name, new ObjectPool<ModelController>(ctrl, activateMode, transform));
					}
				}
			}
		}

		/// <summary>
		/// Calls ReturnAll on every registered pool. It needs Initialize to have run, since _pools
		/// is null before that.
		/// </summary>
		public void ReturnAll() {
			foreach(KeyValuePair<string, ObjectPool<ModelController>> pair in _pools) {
				// Reads through the indexer rather than pair.Value. The dictionary itself is not
				// changed, so the foreach stays valid.
				_pools[pair.Key].ReturnAll();
			}
		}

		/// <summary>
		/// Calls Empty on every pool. The CalcPool variants call this before refilling, so each
		/// pool's count starts over for each area.
		/// </summary>
		public void CleanUp() {
			foreach(KeyValuePair<string, ObjectPool<ModelController>> pair in _pools) {
				_pools[pair.Key].Empty();
			}
		}

		/// <summary>
		/// Sizes every pool for one area, then bakes each stage's blocks. Each pool's target is the
		/// largest count any single stage of the area needs, not the sum over stages. callback is
		/// invoked at the end without a null check, so it must be supplied. combinedBlocksList may
		/// be null, in which case the baked objects are only parented to the manager.
		/// </summary>
		public IEnumerator CalcPool(AreaData areaData, List<GameObject> combinedBlocksList, UnityAction callback) {
			// Waits one frame before any work, so the caller's frame finishes before the loading
			// display and the pool rebuild start.
			yield return null;

			SystemUIManager.Instance.SetLoadingDisp(true);

			// Empties the pools before counting, so instances from the previous area do not add to
			// the new targets.
			CleanUp();

			// Whole-area demand per pool name. It starts with fixed baselines that do not depend
			// on the stages, and stage counts can only raise them through the max below.
			Dictionary<string, int>	ptable = new Dictionary<string, int>();
			// Normal bubbles get BubbleManager's count plus 16 extra. For example, a count of 20
			// gives a target of 36.
			ptable.Add("bubble_nml",			BubbleManager.GetPoolNum(BUBBLE_KIND.NORMAL) + 16);
			ptable.Add("player_001",			4);
			ptable.Add("player_002",			4);
			ptable.Add("player_003",			4);
			ptable.Add("player_004",			4);
			// All four player shot models use the same PlayerShotManager count, since any of them
			// may be in use.
			ptable.Add("bullet_bubble_nml",		PlayerShotManager.GetPoolNum());
			ptable.Add("bullet_bubble_long",	PlayerShotManager.GetPoolNum());
			ptable.Add("bullet_bubble_thunder",	PlayerShotManager.GetPoolNum());
			ptable.Add("bullet_bubble_bomb",	PlayerShotManager.GetPoolNum());
			ptable.Add("enemyshot_001",			EnemyShotManager.GetPoolNumTooth());
			ptable.Add("enemyshot_002",			EnemyShotManager.GetPoolNumBotol());
			ptable.Add("enemyshot_003",			EnemyShotManager.GetPoolNumBom());
			ptable.Add("enemyshot_004",			1);
			ptable.Add("enemyshot_005",			EnemyShotManager.GetPoolNumClay());
			ptable.Add("enemyshot_006",			8);
			ptable.Add("bubble_thunder",		BubbleManager.GetPoolNum(BUBBLE_KIND.THUNDER));
			ptable.Add("bubble_bomb",			BubbleManager.GetPoolNum(BUBBLE_KIND.BOMB));
			ptable.Add("extendbubble",			BubbleManager.GetPoolNum(BUBBLE_KIND.EXTEND));
			// boss_005 is always given one instance through the boss table, whether or not the
			// area has that boss.
			ptable.Add(_modelTableBoss[BOSS_KIND.BOSS_005],	1);

			if(areaData != null) {
				// Each stage is counted on its own in stable and then merged into ptable by taking
				// the larger value per name.
				for(int i = 0; i < areaData.GetStageDataNum(); i++) {
					StageData stageData = areaData.GetStageData(i);

					Dictionary<string, int> stable = new Dictionary<string, int>();

					// Starts at 1, so a stage with no enemies still reserves one of each small
					// food.
					int enemyNumMax = 1;
					for(int j = 0; j < stageData.enemyList.Count; j++) {
						// Enemy kinds missing from the table are skipped, so they add no pool
						// demand.
						if(_modelTableEnemy.ContainsKey(stageData.enemyList[j].enemyKind)) {
							string key = _modelTableEnemy[stageData.enemyList[j].enemyKind];
							if(!stable.ContainsKey(key)) {
								stable.Add(key, 0);
							}
							stable[key]++;
						}
						// Repeated for every enemy with the same value, list count plus one. For
						// example, six enemies give 7.
						enemyNumMax = Mathf.Max(enemyNumMax, stageData.enemyList.Count + 1);
					}

					// A stage adds one instance of its boss model. Kinds not in the table, such as
					// NONE, add nothing.
					if(_modelTableBoss.ContainsKey(stageData.bossKind)) {
						string key = _modelTableBoss[stageData.bossKind];
						if(!stable.ContainsKey(key)) {
							stable.Add(key, 0);
						}
						stable[key]++;
					}

					// Each of the seven small foods gets enemyNumMax plus FoodManager's clear-food
					// maximum. With seven enemies and a maximum of 10, each small food gets 18.
					// These use Add, so they must come before the block scan, which adds keys only
					// after a ContainsKey check.
					stable.Add("food_001",		enemyNumMax + FoodManager.Instance.ClearFoodMaxNumSmall());
					stable.Add("food_002",		enemyNumMax + FoodManager.Instance.ClearFoodMaxNumSmall());
					stable.Add("food_003",		enemyNumMax + FoodManager.Instance.ClearFoodMaxNumSmall());
					stable.Add("food_004",		enemyNumMax + FoodManager.Instance.ClearFoodMaxNumSmall());
					stable.Add("food_005",		enemyNumMax + FoodManager.Instance.ClearFoodMaxNumSmall());
					stable.Add("food_006",		enemyNumMax + FoodManager.Instance.ClearFoodMaxNumSmall());
					stable.Add("food_007",		enemyNumMax + FoodManager.Instance.ClearFoodMaxNumSmall());
					// Big foods ignore the enemy count and reserve one more than FoodManager's
					// large clear-food maximum.
					stable.Add("foodbig_001",	1 + FoodManager.Instance.ClearFoodMaxNumLarge());
					stable.Add("foodbig_002",	1 + FoodManager.Instance.ClearFoodMaxNumLarge());
					stable.Add("foodbig_003",	1 + FoodManager.Instance.ClearFoodMaxNumLarge());
					stable.Add("foodbig_004",	1 + FoodManager.Instance.ClearFoodMaxNumLarge());
					stable.Add("foodbig_005",	1 + FoodManager.Instance.ClearFoodMaxNumLarge());
					stable.Add("foodbig_006",	1 + FoodManager.Instance.ClearFoodMaxNumLarge());
					stable.Add("foodbig_007",	1 + FoodManager.Instance.ClearFoodMaxNumLarge());

					// One BlockData is reused for every cell. GetBlockData fills it by ref and
					// returns false for cells it has no data for.
					BlockData blockData = new BlockData(false);
					for(int y = 0; y < stageData.GetYNum(); y++) {
						for(int x = 0; x < stageData.GetXNum(); x++) {
							if(stageData.GetBlockData(ref blockData, x, y)) {
								// A cell can count toward both its deco model and its display
								// model, so one cell may add to two different names.
								if(blockData.IsDecoModel()) {
									string key = blockData.GetDecoModelFileName();
									if(!stable.ContainsKey(key)) {
										stable.Add(key, 0);
									}
									stable[key]++;
								}
								if(blockData.IsDisp()) {
									string key = blockData.GetModelFileName();
									// bl_1x1_000000 is never counted. CombineBlocks does not place
									// it either, so it needs no instances for the stage.
									if(key != "bl_1x1_000000") {
										if(!stable.ContainsKey(key)) {
											stable.Add(key, 0);
										}
										stable[key]++;
									}
								}
							}
						}
					}

					// Merges by maximum. If stage 0 needs 5 of enemy_001 and stage 1 needs 3, the
					// target stays 5. Names that only blocks use are added here with their first
					// stage's count.
					foreach(KeyValuePair<string, int> pair in stable) {
						if(!ptable.ContainsKey(pair.Key)) {
							ptable.Add(pair.Key, 0);
						}
						ptable[pair.Key] = Mathf.Max(ptable[pair.Key], stable[pair.Key]);
					}
				}
				if(areaData != null) {
					// Area 13 gets fixed extras on top of the computed targets: eight enemy_008,
					// one enemy_009 and five foodbig_007. Missing keys are created at zero first,
					// so the += never misses.
					if(areaData.areaID == 13) {
						if(!ptable.ContainsKey("enemy_008")) {
							ptable.Add("enemy_008", 0);
						}
						if(!ptable.ContainsKey("enemy_009")) {
							ptable.Add("enemy_009", 0);
						}
						if(!ptable.ContainsKey("foodbig_007")) {
							ptable.Add("foodbig_007", 0);
						}

						ptable["enemy_008"]		+= 8; 
						ptable["enemy_009"]		+= 1;
						ptable["foodbig_007"]	+= 5;
					}
				}
			}

			// Fills only names that have a registered pool. Counts for unknown names, such as
			// block files with no prefab, are dropped here.
			foreach(KeyValuePair<string, int> pair in ptable) {
				if(_pools.ContainsKey(pair.Key)) {
					_pools[pair.Key].Add(pair.Value);
					// Yields a frame after each pool, so that creating the instances is spread
					// over frames while the loading display is up.
					yield return null;
				}
			}

			// Baking comes after the pools are filled, because CombineBlocks rents its block
			// models from these same pools.
			if(areaData != null) {
				for(int i = 0; i < areaData.GetStageDataNum(); i++) {
					StageData stageData = areaData.GetStageData(i);

					// A non-null stageData always gets a GameObject back, so in practice every
					// stage adds an entry and a frame wait.
					GameObject combinedBlocks = CombineBlocks(stageData);
					if(combinedBlocks != null) {
						if(combinedBlocksList != null) {
							combinedBlocksList.Add(combinedBlocks);
						}
						yield return null;
					}
				}
			}

			// The loading display is hidden only after every stage is baked, just before the trace
			// and the callback.
			SystemUIManager.Instance.SetLoadingDisp(false);

			TracePools();

			callback();
		}

		/// <summary>
		/// World-screen variant: no stage counting, no block baking, no loading display and no
		/// callback. It sets fixed counts for bubbles and the four players, and player_001 gets one
		/// more than the others.
		/// </summary>
		public IEnumerator CalcPoolWorld() {
			CleanUp();

			Dictionary<string, int>	ptable = new Dictionary<string, int>();
			ptable.Add("bubble_nml",	17);
			ptable.Add("player_001",	5);
			ptable.Add("player_002",	4);
			ptable.Add("player_003",	4);
			ptable.Add("player_004",	4);

			// Yields a frame after each registered pool, the same way CalcPool does.
			foreach(KeyValuePair<string, int> pair in ptable) {
				if(_pools.ContainsKey(pair.Key)) {
					_pools[pair.Key].Add(pair.Value);
					yield return null;
				}
			}

			TracePools();
		}

		/// <summary>
		/// Synchronous variant with no yields. It asks five of each enemy, boss, shot, bubble and
		/// player_001, plus one food of each size and two block models, for quick testing setups.
		/// </summary>
		public void CalcPoolDebug() {
			CleanUp();

			Dictionary<string, int>	ptable = new Dictionary<string, int>();
			ptable.Add("player_001",	5);
			ptable.Add("enemy_001",		5);
			ptable.Add("enemy_002",		5);
			ptable.Add("enemy_003",		5);
			ptable.Add("enemy_004",		5);
			ptable.Add("enemy_005",		5);
			ptable.Add("enemy_006",		5);
			ptable.Add("enemy_007",		5);
			ptable.Add("enemy_008",		5);
			ptable.Add("enemy_009",		5);
			ptable.Add("boss_001",		5);
			ptable.Add("boss_002",		5);
			ptable.Add("boss_003",		5);
			ptable.Add("boss_004",		5);
			ptable.Add("boss_005",		5);
			ptable.Add("boss_006",		5);
			ptable.Add("bullet_bubble_nml",		5);
			ptable.Add("bullet_bubble_long",	5);
			ptable.Add("bullet_bubble_thunder",	5);
			ptable.Add("bullet_bubble_bomb",	5);
			ptable.Add("enemyshot_001",	5);
			ptable.Add("enemyshot_002",	5);
			ptable.Add("enemyshot_003",	5);
			ptable.Add("enemyshot_004",	5);
			ptable.Add("enemyshot_005",	5);
			ptable.Add("enemyshot_006",	5);
			ptable.Add("bubble_nml",	5);
			ptable.Add("bubble_thunder",5);
			ptable.Add("bubble_bomb",	5);
			ptable.Add("extendbubble",	5);
			ptable.Add("food_006",		5);
			ptable.Add("foodbig_006",	5);

			// Names without a pool are skipped by the loop below, so listing extra names here is
			// harmless.
			ptable.Add("bl_1x1_000000",	5);
			ptable.Add("bl_2x28_300101", 5);

			foreach(KeyValuePair<string, int> pair in ptable) {
				if(_pools.ContainsKey(pair.Key)) {
					_pools[pair.Key].Add(pair.Value);
				}
			}

			TracePools();
		}

		/// <summary>
		/// Returns null when the slot has no table entry or when Rent yields nothing. Otherwise the
		/// skill kind is applied before returning, and it defaults to NONE.
		/// </summary>
		public ModelController RentPlayer(PLAYER_CTRL e, SKILL_KIND skillKind = SKILL_KIND.NONE) {
			if(!_modelTablePlayer.ContainsKey(e)) {
				return null;
			}

			ModelController ctrl = Rent(_modelTablePlayer[e]);
			if(ctrl != null) {
				ctrl.SetKind_Skill(skillKind);
			}
			return ctrl;
		}

		/// <summary>
		/// Applies the requested kind to the model, because several kinds share one model name and
		/// the model needs to know which one it is showing.
		/// </summary>
		public ModelController RentEnemy(ENEMY_KIND e) {
			if(!_modelTableEnemy.ContainsKey(e)) {
				return null;
			}

			ModelController ctrl = Rent(_modelTableEnemy[e]);
			if(ctrl != null) {
				ctrl.SetKind_Enemy(e);
			}
			return ctrl;
		}

		/// <summary>
		/// The hard flag is passed to the rented boss model. It does not choose a different pool.
		/// </summary>
		public ModelController RentBoss(BOSS_KIND e, bool hard) {
			if(!_modelTableBoss.ContainsKey(e)) {
				return null;
			}

			ModelController ctrl = Rent(_modelTableBoss[e]);
			if(ctrl != null) {
				ctrl.SetKind_Hard(hard);
			}
			return ctrl;
		}

		/// <summary>
		/// Never returns null for a missing table entry: an unknown kind is rented as the player's
		/// normal bubble shot. It can still return null if that pool was not registered.
		/// </summary>
		public ModelController RentBullet(BULLET_KIND e) {
			if(!_modelTableBullet.ContainsKey(e)) {
				e = BULLET_KIND.BUBBLE;
			}

			return Rent(_modelTableBullet[e]);
		}

		/// <summary>
		/// Unknown kinds fall back to NORMAL. extendKind is applied only when the final kind is
		/// EXTEND and is otherwise ignored.
		/// </summary>
		public ModelController RentBubble(BUBBLE_KIND e, EXTEND_KIND extendKind = EXTEND_KIND.E_0) {
			if(!_modelTableBubble.ContainsKey(e)) {
				e = BUBBLE_KIND.NORMAL;
			}

			ModelController ctrl = Rent(_modelTableBubble[e]);
			if(ctrl != null) {
				if(e == BUBBLE_KIND.EXTEND) {
					ctrl.SetKind_Extend(extendKind);
				}
			}
			return ctrl;
		}

		/// <summary>
		/// Chooses the big or small table by the flag. A kind missing from the chosen table returns
		/// null, with no fallback to the other size.
		/// </summary>
		public ModelController RentFood(FOOD_KIND e, bool big) {
			if(!big) {
				if(!_modelTableFoodSmall.ContainsKey(e)) {
					return null;
				}
				return Rent(_modelTableFoodSmall[e]);
			}
			else {
				if(!_modelTableFoodBig.ContainsKey(e)) {
					return null;
				}
				return Rent(_modelTableFoodBig[e]);
			}
		}

		/// <summary>
		/// Tries the exact block name first. If that gives null, for example because the name has
		/// no pool, it rents the size's generic model instead: "bl_2x1_999999" falls back to
		/// "bl_2x1", and a name with no known size falls back to "bl_1x1".
		/// </summary>
		public ModelController RentBlock(string s) {
			ModelController ctrl = Rent(s, true);
			if(ctrl == null) {
				ctrl = Rent(StubBlockString(s));
			}
			return ctrl;
		}

		/// <summary>
		/// Shared rent path for every Rent method. It returns null when the name has no pool. It
		/// asks the pool for an instance with the Shortage.Add option and resets the instance's
		/// motion before handing it over.
		/// </summary>
		private ModelController Rent(string s, bool loose = false) {
			if(_pools.ContainsKey(s)) {
				ModelController ctrl = _pools[s].Rent(true, ObjectPool<ModelController>.Shortage.Add);
				// The Unity bool conversion also treats a destroyed ModelController as absent, and
				// that case returns null.
				if(ctrl) {
					ctrl.ResetMotion();
					return ctrl;
				}
				else {
					return null;
				}
			}
			return null;
		}

		/// <summary>
		/// Collects every registered pool name that contains the size-and-kind prefix. For example,
		/// SIZE2x1 with ONEWAY builds "bl_2x1_1" and matches bl_2x1_100901 or bl_2x1_100101. The
		/// bare "bl_2x1" has no trailing underscore, so it never matches. The order follows the
		/// dictionary's enumeration.
		/// </summary>
		public List<string> BlockList(BLOCK_SIZE size, BLOCK_KIND kind) {
			string s = BlockString(size, kind);
			List<string> list = new List<string>();
			// Matching uses Contains, and "bl_2x2_" never appears inside a "bl_2x28_" name, so the
			// 2x2 and 2x28 sizes stay apart.
			foreach(KeyValuePair<string, ObjectPool<ModelController>> pair in _pools) {
				if(pair.Key.Contains(s)) {
					list.Add(pair.Key);
				}
			}
			return list;
		}

		/// <summary>
		/// Builds "bl_", then the size with a trailing underscore, then one digit for the kind. The
		/// kind digit is compared with the first digit of the six-digit block number. A size or
		/// kind not listed here adds nothing, which leaves a shorter prefix.
		/// </summary>
		private string BlockString(BLOCK_SIZE size, BLOCK_KIND kind) {
			string res = "bl_";
			if(size == BLOCK_SIZE.SIZE1x1)			{ res += "1x1_";	}
			else if(size == BLOCK_SIZE.SIZE2x2)		{ res += "2x2_";	}
			else if(size == BLOCK_SIZE.SIZE3x3)		{ res += "3x3_";	}
			else if(size == BLOCK_SIZE.SIZE2x1)		{ res += "2x1_";	}
			else if(size == BLOCK_SIZE.SIZE3x1)		{ res += "3x1_";	}
			else if(size == BLOCK_SIZE.SIZE2x28)	{ res += "2x28_";	}
			else if(size == BLOCK_SIZE.SIZE4x2)		{ res += "4x2_";	}
			else if(size == BLOCK_SIZE.SIZE4x4)		{ res += "4x4_";	}

			if(kind == BLOCK_KIND.NORMAL)			{ res += "0";		}
			else if(kind == BLOCK_KIND.ONEWAY)		{ res += "1";		}
			else if(kind == BLOCK_KIND.DAMAGE)		{ res += "2";		}
			else if(kind == BLOCK_KIND.DECO)		{ res += "3";		}

			return res;
		}

		/// <summary>
		/// Returns the bare size name that RentBlock falls back to. The size is found by substring
		/// search in a fixed order, and anything that matches none of them becomes "bl_1x1".
		/// </summary>
		private string StubBlockString(string s) {
			string res = "bl_";
			// Every "2x28" name also contains "2x2", so it is excluded here. Otherwise 2x28 blocks
			// would fall back to the 2x2 model.
			if(s.Contains("2x2") && !s.Contains("2x28"))	{	res += "2x2";	}
			else if(s.Contains("3x3"))	{	res += "3x3";	}
			else if(s.Contains("2x1"))	{	res += "2x1";	}
			else if(s.Contains("3x1"))	{	res += "3x1";	}
			else if(s.Contains("2x28"))	{	res += "2x28";	}
			else if(s.Contains("4x2"))	{	res += "4x2";	}
			else if(s.Contains("4x4"))	{	res += "4x4";	}
			else						{	res += "1x1";	}

			return res;
		}

		/// <summary>
		/// Grouping key for mesh merging. Meshes whose renderers share a material, a cast-shadow
		/// flag and a receive-shadow flag can be drawn as one combined mesh, so each distinct
		/// triple gets its own list.
		/// </summary>
		private	struct BlockRendererAttr {
			public	Material	material;
			public	bool		castShadow;
			public	bool		receiveShadow;
		}

		/// <summary>
		/// Creates one child object under t that holds the merged mesh of list l, drawn with attr's
		/// material and shadow settings. An empty list creates nothing. c is the chunk index within
		/// one attribute group and only affects the object's name.
		/// </summary>
		private void CombineBlock(Transform t, BlockRendererAttr attr, List<CombineInstance> l, int c, int stageID) {
			if(l.Count <= 0) {
				return;
			}

			GameObject obj;
			MeshFilter filter;
			MeshRenderer renderer;

			// The name records the stage, material name, shadow flags and chunk. With stage 3,
			// cast on, receive off and chunk 0 it reads "stage3___<material>___tf___0".
			obj = new GameObject("stage"+stageID+"___" + attr.material.name + (attr.castShadow ? "___t" : "___f") + (attr.receiveShadow ? "t" : "f") + "___" + c);
			obj.transform.parent = t;

			renderer = obj.AddComponent<MeshRenderer>();
			renderer.material			= attr.material;
			renderer.shadowCastingMode	= attr.castShadow ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
			renderer.receiveShadows		= attr.receiveShadow;

			Mesh mesh = new Mesh();
			// Each CombineInstance already carries its source's world matrix, so the vertices are
			// baked in world space when the meshes are merged.
			mesh.CombineMeshes(l.ToArray());

			filter = obj.AddComponent<MeshFilter>();
			filter.mesh = mesh;

			obj.AddComponent<BlockModelController>();
		}

		/// <summary>
		/// Bakes one stage's static blocks into merged meshes under a new inactive
		/// "combined_blocks" object parented to the manager, and returns that object for the caller
		/// to activate. It rents each block model, reads its meshes and renderers, merges them by
		/// BlockRendererAttr in chunks of at most 65000 vertices, and returns every rented model to
		/// its pool before finishing. A null stageData returns null.
		/// </summary>
		public GameObject CombineBlocks(StageData stageData) {
			if(stageData != null) {
				List<ModelController> rentedList = new List<ModelController>();

				BlockData blockData = new BlockData(false);
				for(int y = 0; y < stageData.GetYNum(); y++) {
					for(int x = 0; x < stageData.GetXNum(); x++) {
						if(stageData.GetBlockData(ref blockData, x, y)) {
							// RentBlock's result is used without a null check, so every deco name
							// must resolve to its own pool or to its size fallback.
							if(blockData.IsDecoModel()) {
								string fileName = blockData.GetDecoModelFileName();
								ModelController ctrl = RentBlock(fileName);
								// Models that report they cannot be combined go straight back to
								// the pool and are not baked.
								if(ctrl.IsCombinable()) {
									// Deco models sit at the cell's own row, while display models
									// further down are placed one row higher at y + 1.
									ctrl.transform.localPosition = new Vector3(x, y, 0.0f);
									rentedList.Add(ctrl);
								}
								else {
									ctrl.Return();
								}
							}
							if(blockData.IsDisp()) {
								string fileName = blockData.GetModelFileName();
								// The empty cell model and an empty file name are skipped. This
								// matches the counting in CalcPool, which also leaves out
								// bl_1x1_000000.
								if(fileName != "bl_1x1_000000" && fileName != "") {
									ModelController ctrl = RentBlock(fileName);
									if(ctrl.IsCombinable()) {
										ctrl.transform.localPosition = new Vector3(x, y + 1, 0.0f);
										// On boss stages other than BOSS_006, row 0 blocks are
										// stretched to twice their depth. Every other block's
										// scale is reset to one, since a pooled instance may still
										// carry the stretch from an earlier use.
										if(stageData.GetBossKind() != BOSS_KIND.NONE && stageData.GetBossKind() != BOSS_KIND.BOSS_006 && y == 0) {
											ctrl.transform.localScale = new Vector3(1.0f, 1.0f, 2.0f);
										}
										else {
											ctrl.transform.localScale = Vector3.one;
										}

										rentedList.Add(ctrl);
									}
									else {
										ctrl.Return();
									}
								}
							}
						}
					}
				}

				Dictionary<BlockRendererAttr, List<CombineInstance>>	blockMap = new Dictionary<BlockRendererAttr, List<CombineInstance>>();
				foreach(ModelController block in rentedList) {
					// Takes every MeshFilter under the block, so a block model with several parts
					// adds one entry per part. Filters without a Renderer on the same object are
					// skipped.
					foreach(MeshFilter filter in block.GetComponentsInChildren<MeshFilter>()) {
						Renderer renderer = filter.GetComponent<Renderer>();
						if(renderer != null) {
							BlockRendererAttr attr;
							attr.material		= renderer.sharedMaterial;
							// Any casting mode other than Off, including ShadowsOnly or TwoSided,
							// counts as casting, so those renderers share a group.
							attr.castShadow		= renderer.shadowCastingMode != UnityEngine.Rendering.ShadowCastingMode.Off;
							attr.receiveShadow	= renderer.receiveShadows;

							if(!blockMap.ContainsKey(attr)) {
								blockMap.Add(attr, new List<CombineInstance>());
							}

							CombineInstance combineInstance = new CombineInstance();
							combineInstance.mesh = filter.sharedMesh;
							// Uses the world matrix at this moment, which is why the placement
							// above has to be set before this loop.
							combineInstance.transform = filter.transform.localToWorldMatrix;

							blockMap[attr].Add(combineInstance);
						}
					}
				}

				GameObject obj = new GameObject("combined_blocks");
				// Starts inactive, so the baked stage stays hidden until the caller turns it on.
				obj.SetActive(false);
				obj.transform.parent = transform;

				// Splits each group into chunks so that no merged mesh goes past 65000 vertices,
				// keeping each one within what 16-bit mesh indices can address. For example,
				// meshes of 40000 and 30000 vertices give chunk 0 with 40000 and chunk 1 with
				// 30000.
				foreach(KeyValuePair<BlockRendererAttr, List<CombineInstance>> pair in blockMap) {
					int meshCount	= 0;
					int vertexCount	= 0;

					List<CombineInstance> list = new List<CombineInstance>();
					foreach(CombineInstance combineInstance in pair.Value) {
						// Entries whose filter had no mesh are left out of both the vertex count
						// and the merge.
						if(combineInstance.mesh == null) {
							continue;
						}
						// If the first mesh of a group alone goes past 65000, this flush gets an
						// empty list, CombineBlock creates nothing, and meshCount still moves up
						// by one.
						if(vertexCount + combineInstance.mesh.vertexCount > 65000) {
							CombineBlock(obj.transform, pair.Key, list, meshCount, stageData.GetStageID());
							meshCount++;
							vertexCount = 0;
							list.Clear();
						}
						vertexCount += combineInstance.mesh.vertexCount;
						list.Add(combineInstance);
					}
					// Flushes the group's last, partly filled chunk. A group whose meshes were all
					// null gives an empty list here, and nothing is created.
					CombineBlock(obj.transform, pair.Key, list, meshCount, stageData.GetStageID());
				}

				// Returned only after every mesh is baked, so the pooled instances are free again
				// for the next stage's CombineBlocks call.
				foreach(ModelController block in rentedList) {
					block.Return();
				}

				return obj;
			}
			return null;
		}

		/// <summary>
		/// Block materials set in the inspector. GetBlockMaterials returns the array object itself,
		/// so changes made by a caller show up here.
		/// </summary>
		[SerializeField]
		private	Material[]		_blockMaterials;
		public Material[] GetBlockMaterials() {
			return _blockMaterials;
		}

		/// <summary>
		/// Does nothing unless _tracePools is set. It calls Count on each pool and ignores the
		/// result, and it skips the loop when Initialize has not created _pools yet.
		/// </summary>
		private void TracePools() {
			if(!_tracePools) {
				return;
			}

			if(_pools != null) {
				foreach(KeyValuePair<string, ObjectPool<ModelController>> pair in _pools) {
					pair.Value.Count();
				}
			}
		}
	}
}
