/*
 * Plays pooled visual effects by id and flies some of them along screen-anchored trails. The
 * single instance kept by Awake must run Initialize as a coroutine before anything else.
 * Initialize builds one object pool per effect id from a prefab named after that id, spreading the
 * loading over several frames. All Play overloads end in one method that rents from the id's pool
 * and places the effect in local space. The two trail methods play an effect and record its start
 * and target points in a shared list; Update eases each entry toward its target over one second,
 * credits skill energy for a trail owned by a player, and drops the entry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORNEREX {
    /// <summary>
    /// State is split between _pools, filled by Initialize, and the trail list, which the trail
    /// methods fill and Update or CleanUp drain.
    /// </summary>
    public class EffectManager : MonoBehaviour {
        
        /// <summary>
        /// Optional; SetPause does nothing while this is unassigned.
        /// </summary>
        [SerializeField]
        private PausableObjects pausableObjs;

        /// <summary>
        /// Each numeric value is the number in the effect's prefab name, so the values skip numbers
        /// that have no entry (7, 11, 17 and others); NUM follows the last entry and equals 127.
        /// Ids never passed to AddPool in Initialize, such as NULL and _002_PROFILE, never get a
        /// pool, so Play returns null for them.
        /// </summary>
        public enum EFFECT_ID {
	        NULL = 0,
	        _001_BUBBLE_BREAK = 1,
	        _002_PROFILE = 2,
	        _003_THUNDER_TRIGGER = 3,
	        _004_THUNDER_DAMAGE = 4,
	        _005_FLUIT_POP = 5,
	        _006_FLUIT_GET = 6,
	        _008_EXTEND_GET = 8,
	        _009_ITEM_VANISH = 9,
	        _010_HIT = 10,
	        _012_DRUNK_CHARGE = 12,
	        _013_DRUNK_BEAM = 13,
	        _014_DRUNK_BOTTLE = 14,
	        _015_BUBBLE_VANISH = 15,
	        _016_BUBBLEN_LANDING = 16,
	        _018_BUBBLEN_JUMP_BB = 18,
	        _019_ENEMY_COLLISION = 19,
	        _020_DRUNK_AURA = 20,
	        _021_DRUNK_AURA_CANE = 21,
	        _022_ENEMY_ANGRY = 22,
	        _023_ENEMY_SPAWN = 23,
	        _025_ARSTART_POWDER = 25,
	        _026_BLOCK_APPEAR = 26,
	        _027_BUBBLE_CHAIN = 27,
	        _028_ENEMY_SHOT = 28,
	        _029_DRUNK_ANGRY = 29,
	        _030_SKILL_DASH = 30,
	        _031_ENEMY_CHARGE = 31,
	        _032_ENEMY_ANGRY_2 = 32,
	        _033_CHBDRU_CHARGE = 33,
	        _034_CHBDRU_BEAM = 34,
	        _036_SKILL_WIND = 36,
	        _038_ENEMY_BLOW = 38,
	        _039_SKILL_BOMB = 39,
	        _040_SKILL_LONGSHOT = 40,
	        _041_DRUNK_POWDER = 41,
	        _042_FLUIT_POP_BIG = 42,
	        _043_FLUIT_GET_BIG = 43,
	        _044_ITEM_VANISH_BIG = 44,
	        _045_DIA_POP = 45,
	        _046_DIA_GET = 46,
	        _047_DIA_POP_BIG = 47,
	        _048_DIA_GET_BIG = 48,
	        _049_PILLAR_PETAL = 49,
	        _050_PILLAR_COW = 50,
	        _051_DRUNK_SUMMON = 51,
	        _052_BOSS_STUN = 52,
	        _053_DRUNK_EXPLOSION_S = 53,
	        _054_BOSS_CHARGE = 54,
	        _055_DRUNK_RESURRECT = 55,
	        _056_DRUNK_FAINT = 56,
	        _057_DRUNK_SP_CHARGE = 57,
	        _058_DRUNK_SP_BEAM = 58,
	        _059_DRUNK_BALL = 59,
	        _060_DRUNK_BALL_ATK = 60,
	        _061_ENEMY_FALL = 61,
	        _062_DRUNK_CANE_C = 62,
	        _063_BUBBLE_BREAK_B = 63,
	        _064_BUBBLE_VANISH_B = 64,
	        _065_DRUNK_SP_BEAM_M = 65,
	        _066_UI_HELP = 66,
	        _067_UI_SKILL = 67,
	        _068_UI_EXTEND = 68,
	        _069_ARSTART_CANE = 69,
	        _070_ENEMY_VANISH = 70,
	        _071_BOSS4_WIND = 71,
	        _072_BOSS3_BOMB_BIG = 72,
	        _073_BOSS3_SMOKE = 73,
	        _074_BOSS2_BOUND = 74,
	        _075_BOSS2_CHARGE = 75,
	        _076_BOSS3_SPARK = 76,
	        _077_BOSS4_SUMMON = 77,
	        _078_DRUNK_BEAM_HIT = 78,
	        _079_BOSS2_BEAM_HIT = 79,
	        _080_BOSS4_CLAY = 80,
	        _081_BOSS2_JUMP = 81,
	        _082_BOSS4_CHARGE = 82,
	        _083_BOSS3_SMOKE_B = 83,
	        _084_LANDING = 84,
	        _085_BOSS2_SPARK = 85,
	        _086_BOSS1_ATK = 86,
	        _087_BOSS1_COLISION = 87,
	        _088_BOSS1_SUMMON = 88,
	        _089_BOSS3_BURN = 89,
	        _090_EVENT_EXTEND = 90,
	        _091_BOSS1_WAVE = 91,
	        _092_BOSS_AURA = 92,
	        _093_BOSS_ANGRY = 93,
	        _094_BOSS_ANGRY_2 = 94,
	        _095_DRUNK_ANGRY_2 = 95,
	        _096_BOSS3_BURN_EXP = 96,
	        _097_BOSS2_BEAM = 97,
	        _098_UI_WORLD_CLEAR = 98,
	        _099_UI_WORLD_HARD = 99,
	        _100_BOSS1_SUMMON_A = 100,
	        _101_EVENT_EX_B_JUMP = 101,
	        _102_EVENT_EX_B_BREAK = 102,
	        _103_UI_WORLD_DRUNK = 103,
	        _104_BOSS_FRUIT_GET = 104,
	        _105_BOSS_APPEAR_LD = 105,
	        _106_BOSS_APPEAR_SP = 106,
	        _107_BOSS_DIA_GET = 107,
	        _108_BUBBLEN_APPEAR = 108,
	        _109_UI_CONGRAT = 109,
	        _110_UI_AREA_APPEAR = 110,
	        _111_BOSS1_CHARGE_RU = 111,
	        _112_UI_CONGRAT_PLATE = 112,
	        _113_UI_WORLD_DSPELL = 113,
	        _114_UI_CONGRAT_CHAR = 114,
	        _115_BOSS2_BOUND_N = 115,
	        _116_WORLD_CHALLENGE = 116,
	        _117_SKULL_TRAIL = 117,
	        _118_BSKULL_TRAIL = 118,
	        _119_BSKULL_DAMAGEPIX = 119,
	        _120_BSKULL_APPEAR = 120,
	        _121_BSKULL_BREAK = 121,
	        _122_BSKULL_APPEAR_BR = 122,
	        _123_BSKULL_DEATH = 123,
	        _124_BSKULL_SUMMON = 124,
	        _125_MONSTA_SWEAT = 125,
	        _126_BSKULL_COLLAPSE = 126,
	        NUM,
        }

        /// <summary>
        /// Handed unchanged to EffectObject.Play; values run from 0 to 9 and NUM equals 10.
        /// </summary>
        public enum PLAY_ID {
            PLAY_ID_1 = 0,
            PLAY_ID_2,
            PLAY_ID_3,
            PLAY_ID_4,
            PLAY_ID_5,
            PLAY_ID_6,
            PLAY_ID_7,
            PLAY_ID_8,
            PLAY_ID_9,
            PLAY_ID_10,
            NUM,
        }

        public void SetPause(bool tf) {
            if (pausableObjs)
                pausableObjs.SetPause(tf);
        }
        
        /// <summary>
        /// Null until Initialize runs, so Play and ReturnAll throw if called before it. It holds
        /// only ids whose prefab was found with all the required components.
        /// </summary>
        private Dictionary<EFFECT_ID, ObjectPool<EffectObject>> _pools;

        /******************************************************************************
            access tor / mutator
        *******************************************************************************/
        private static EffectManager _instance;
        public static EffectManager Instance {
            get {
                return _instance;
            }
        }

        /// <summary>
        /// The first instance to wake becomes the singleton; any later one destroys its whole
        /// GameObject and returns before registering.
        /// </summary>
        private void Awake() {
            if (_instance) {
                Destroy( gameObject );
                return;
            }
            _instance = this;
        }

        /// <summary>
        /// Must be run as a coroutine to finish. Each yield return null waits a frame, so pools
        /// appear in batches, and Play returns null for an id whose batch has not loaded yet.
        /// Running it again replaces the dictionary, so earlier pools are dropped rather than kept.
        /// </summary>
        public System.Collections.IEnumerator Initialize() {
            _pools = new Dictionary<EFFECT_ID, ObjectPool<EffectObject>>();

            // The second argument is passed to the pool as its reserve size.
            AddPool(EFFECT_ID._001_BUBBLE_BREAK, 15);
            AddPool(EFFECT_ID._003_THUNDER_TRIGGER, 10);
            AddPool(EFFECT_ID._004_THUNDER_DAMAGE, 10);
            AddPool(EFFECT_ID._005_FLUIT_POP, 35);
            AddPool(EFFECT_ID._006_FLUIT_GET, 10);
            AddPool(EFFECT_ID._008_EXTEND_GET, 1);
            AddPool(EFFECT_ID._009_ITEM_VANISH, 35);
            AddPool(EFFECT_ID._010_HIT, 6);
            AddPool(EFFECT_ID._012_DRUNK_CHARGE, 1);
            // This first batch holds nine AddPool calls; each later batch holds ten before the
            // next yield.
            yield return null;
            AddPool(EFFECT_ID._013_DRUNK_BEAM, 1);
            AddPool(EFFECT_ID._014_DRUNK_BOTTLE, 15);
            AddPool(EFFECT_ID._015_BUBBLE_VANISH, 10);
            AddPool(EFFECT_ID._016_BUBBLEN_LANDING, 6);
            AddPool(EFFECT_ID._018_BUBBLEN_JUMP_BB, 6);
            AddPool(EFFECT_ID._019_ENEMY_COLLISION, 5);
            AddPool(EFFECT_ID._020_DRUNK_AURA, 1);
            AddPool(EFFECT_ID._021_DRUNK_AURA_CANE, 1);
            AddPool(EFFECT_ID._022_ENEMY_ANGRY, 20);
            AddPool(EFFECT_ID._023_ENEMY_SPAWN, 15);
            yield return null;
            AddPool(EFFECT_ID._025_ARSTART_POWDER, 1);
            AddPool(EFFECT_ID._026_BLOCK_APPEAR, 1);
            AddPool(EFFECT_ID._027_BUBBLE_CHAIN, 5);
            AddPool(EFFECT_ID._028_ENEMY_SHOT, 20);
            AddPool(EFFECT_ID._029_DRUNK_ANGRY, 1);
            AddPool(EFFECT_ID._030_SKILL_DASH, 1);
            AddPool(EFFECT_ID._031_ENEMY_CHARGE, 10);
            AddPool(EFFECT_ID._032_ENEMY_ANGRY_2, 20);
            AddPool(EFFECT_ID._033_CHBDRU_CHARGE, 1);
            AddPool(EFFECT_ID._034_CHBDRU_BEAM, 12);
            yield return null;
            AddPool(EFFECT_ID._036_SKILL_WIND, 4);
            AddPool(EFFECT_ID._038_ENEMY_BLOW, 15);
            AddPool(EFFECT_ID._039_SKILL_BOMB, 8);
            AddPool(EFFECT_ID._040_SKILL_LONGSHOT, 10);
            AddPool(EFFECT_ID._041_DRUNK_POWDER, 1);
            AddPool(EFFECT_ID._042_FLUIT_POP_BIG, 5);
            AddPool(EFFECT_ID._043_FLUIT_GET_BIG, 5);
            AddPool(EFFECT_ID._044_ITEM_VANISH_BIG, 5);
            AddPool(EFFECT_ID._045_DIA_POP, 5);
            AddPool(EFFECT_ID._046_DIA_GET, 5);
            yield return null;
            AddPool(EFFECT_ID._047_DIA_POP_BIG, 5);
            AddPool(EFFECT_ID._048_DIA_GET_BIG, 5);
            AddPool(EFFECT_ID._049_PILLAR_PETAL, 2);
            AddPool(EFFECT_ID._050_PILLAR_COW, 2);
            AddPool(EFFECT_ID._051_DRUNK_SUMMON, 12);
            AddPool(EFFECT_ID._052_BOSS_STUN, 1);
            AddPool(EFFECT_ID._053_DRUNK_EXPLOSION_S, 1);
            AddPool(EFFECT_ID._054_BOSS_CHARGE, 1);
            AddPool(EFFECT_ID._055_DRUNK_RESURRECT, 1);
            AddPool(EFFECT_ID._056_DRUNK_FAINT, 1);
            yield return null;
            AddPool(EFFECT_ID._057_DRUNK_SP_CHARGE, 2);
            AddPool(EFFECT_ID._058_DRUNK_SP_BEAM, 1);
            AddPool(EFFECT_ID._059_DRUNK_BALL, 1);
            AddPool(EFFECT_ID._060_DRUNK_BALL_ATK, 2);
            AddPool(EFFECT_ID._061_ENEMY_FALL, 5);
            AddPool(EFFECT_ID._062_DRUNK_CANE_C, 1);
            AddPool(EFFECT_ID._063_BUBBLE_BREAK_B, 1);
            AddPool(EFFECT_ID._064_BUBBLE_VANISH_B, 1);
            AddPool(EFFECT_ID._065_DRUNK_SP_BEAM_M, 1);
            AddPool(EFFECT_ID._066_UI_HELP, 1);
            yield return null;
            AddPool(EFFECT_ID._067_UI_SKILL, 5);
            AddPool(EFFECT_ID._068_UI_EXTEND, 1);
            AddPool(EFFECT_ID._069_ARSTART_CANE, 1);
            AddPool(EFFECT_ID._070_ENEMY_VANISH, 5);
            AddPool(EFFECT_ID._071_BOSS4_WIND, 1);
            AddPool(EFFECT_ID._072_BOSS3_BOMB_BIG, 1);
            AddPool(EFFECT_ID._073_BOSS3_SMOKE, 1);
            AddPool(EFFECT_ID._074_BOSS2_BOUND, 3);
            AddPool(EFFECT_ID._075_BOSS2_CHARGE, 1);
            AddPool(EFFECT_ID._076_BOSS3_SPARK, 1);
            yield return null;
            AddPool(EFFECT_ID._077_BOSS4_SUMMON, 5);
            AddPool(EFFECT_ID._078_DRUNK_BEAM_HIT, 5);
            AddPool(EFFECT_ID._079_BOSS2_BEAM_HIT, 5);
            AddPool(EFFECT_ID._080_BOSS4_CLAY, 5);
            AddPool(EFFECT_ID._081_BOSS2_JUMP, 1);
            AddPool(EFFECT_ID._082_BOSS4_CHARGE, 15);
            AddPool(EFFECT_ID._083_BOSS3_SMOKE_B, 5);
            AddPool(EFFECT_ID._084_LANDING, 5);
            AddPool(EFFECT_ID._085_BOSS2_SPARK, 5);
            AddPool(EFFECT_ID._086_BOSS1_ATK, 1);
            yield return null;
            AddPool(EFFECT_ID._087_BOSS1_COLISION, 1);
            AddPool(EFFECT_ID._088_BOSS1_SUMMON, 1);
            AddPool(EFFECT_ID._089_BOSS3_BURN, 5);
            AddPool(EFFECT_ID._090_EVENT_EXTEND, 5);
            AddPool(EFFECT_ID._091_BOSS1_WAVE, 1);
            AddPool(EFFECT_ID._092_BOSS_AURA, 1);
            AddPool(EFFECT_ID._093_BOSS_ANGRY, 1);
            AddPool(EFFECT_ID._094_BOSS_ANGRY_2, 1);
            AddPool(EFFECT_ID._095_DRUNK_ANGRY_2, 1);
            AddPool(EFFECT_ID._096_BOSS3_BURN_EXP, 5);
            yield return null;
            AddPool(EFFECT_ID._097_BOSS2_BEAM, 1);
            AddPool(EFFECT_ID._098_UI_WORLD_CLEAR, 6);
            AddPool(EFFECT_ID._099_UI_WORLD_HARD, 1);
            AddPool(EFFECT_ID._100_BOSS1_SUMMON_A, 5);
            AddPool(EFFECT_ID._101_EVENT_EX_B_JUMP, 6);
            AddPool(EFFECT_ID._102_EVENT_EX_B_BREAK, 6);
            AddPool(EFFECT_ID._103_UI_WORLD_DRUNK, 2);
            AddPool(EFFECT_ID._104_BOSS_FRUIT_GET, 1);
            AddPool(EFFECT_ID._105_BOSS_APPEAR_LD, 1);
            AddPool(EFFECT_ID._106_BOSS_APPEAR_SP, 1);
            yield return null;
            AddPool(EFFECT_ID._107_BOSS_DIA_GET, 1);
            AddPool(EFFECT_ID._108_BUBBLEN_APPEAR, 5);
            AddPool(EFFECT_ID._109_UI_CONGRAT, 1);
            AddPool(EFFECT_ID._110_UI_AREA_APPEAR, 1);
            AddPool(EFFECT_ID._111_BOSS1_CHARGE_RU, 10);
            AddPool(EFFECT_ID._112_UI_CONGRAT_PLATE, 6);
            AddPool(EFFECT_ID._113_UI_WORLD_DSPELL, 1);
            AddPool(EFFECT_ID._114_UI_CONGRAT_CHAR, 1);
            AddPool(EFFECT_ID._115_BOSS2_BOUND_N, 3);
            AddPool(EFFECT_ID._116_WORLD_CHALLENGE, 1);
            yield return null;
            AddPool(EFFECT_ID._117_SKULL_TRAIL, 15);
            AddPool(EFFECT_ID._118_BSKULL_TRAIL, 1);
            AddPool(EFFECT_ID._119_BSKULL_DAMAGEPIX, 1);
            AddPool(EFFECT_ID._120_BSKULL_APPEAR, 1);
            AddPool(EFFECT_ID._121_BSKULL_BREAK, 4);
            AddPool(EFFECT_ID._122_BSKULL_APPEAR_BR, 1);
            AddPool(EFFECT_ID._123_BSKULL_DEATH, 1);
            AddPool(EFFECT_ID._124_BSKULL_SUMMON, 5); 
            AddPool(EFFECT_ID._125_MONSTA_SWEAT, 1);
            AddPool(EFFECT_ID._126_BSKULL_COLLAPSE, 3);

        }

        private void AddPool(EFFECT_ID id, int reserve) {
            // A repeated id is ignored, so the first reserve size given for an id stands.
            if (_pools.ContainsKey(id)) return;   


            // The name is built from the id padded to three digits, so id 5 looks up ef_005.prefab
            // and id 126 looks up ef_126.prefab, both under share_effect.
            var gameObject = ResourceManager.Instance.FindAsset<GameObject>("share_effect", "ef_" + string.Format("{0:000}", (int)id) + ".prefab", false);
            if (gameObject != null)
            {
                var animator = gameObject.GetComponent<Animator>();
                var effectObject = gameObject.GetComponent<EffectObject>();
                var eventObject = gameObject.GetComponent<AnimationEvent>();
                // A prefab missing any of Animator, EffectObject or AnimationEvent is skipped
                // silently, leaving the id without a pool. The pool is given this manager's
                // transform and the reserve count.
                if (animator != null && effectObject != null && eventObject != null)
                    _pools.Add(id, new ObjectPool<EffectObject>(effectObject, PoolableObject.ActivateMode.Weak, transform, reserve));
            }
        }

        /// <summary>
        /// Hands back every pool's rented objects. Trail entries are not cleared here; CleanUp does
        /// that.
        /// </summary>
        public void ReturnAll() {
            foreach (var kvp in _pools) {
                _pools[kvp.Key].ReturnAll();
            }
        }

        /// <summary>
        /// Unpauses and forgets every pending trail. It does not return their effects to pools or
        /// credit skill energy for skill trails that have not finished.
        /// </summary>
        public void CleanUp(){
            SetPause( false );
            _trailEffectObjectList.Clear();
        }

        /// <summary>
        /// Shortest overload: plays at the local origin with zero rotation and unit scale.
        /// </summary>
        public EffectObject Play(EFFECT_ID effectID, PLAY_ID playID = PLAY_ID.PLAY_ID_1, bool loose = false) {
            return Play(effectID, playID, Vector3.zero, Vector3.zero, Vector3.one, loose);
        }
        public EffectObject Play(EFFECT_ID effectID, Vector3 localPosition, PLAY_ID playID = PLAY_ID.PLAY_ID_1, bool loose = false) {
            return Play(effectID, playID, localPosition, Vector3.zero, Vector3.one, loose);
        }
        /// <summary>
        /// Only reorders arguments and forwards to the overload that takes the position first.
        /// </summary>
        public EffectObject Play(EFFECT_ID effectID, PLAY_ID playID, Vector3 localPosition, bool loose = false) {
            return Play(effectID, localPosition, playID, loose);
        }
        /// <summary>
        /// Returns null when the id has no pool or Rent gives nothing. Otherwise the rented effect
        /// gets its local position, rotation and scale before EffectObject.Play starts it, so it
        /// begins where requested.
        /// </summary>
        public EffectObject Play(EFFECT_ID effectID, PLAY_ID playID, Vector3 localPosition, Vector3 localEulerAngles, Vector3 localScale, bool loose = false) {
            if (_pools.ContainsKey(effectID)) {
                EffectObject value = _pools[effectID].Rent(false, ObjectPool<EffectObject>.Shortage.Take);
                if (value) {
                    value.transform.localPosition = localPosition;
                    value.transform.localEulerAngles = localEulerAngles;
                    value.transform.localScale = localScale;
                    value.Play(playID, true);
                    return value;
                }
                else
                    return null;
            }
            else
                return null;
        }

        /// <summary>
        /// Sends the extend effect from a local position toward a slot near the top of the screen
        /// chosen by the extend kind. Nothing plays and nothing is recorded if no WorldManager,
        /// game camera or Camera component is found.
        /// </summary>
        public void PlayExtendTrail(Vector3 from, EXTEND_KIND extend) {
            Camera camera = null;
            if (WorldManager.Instance){
                GameCamera gameCamera = WorldManager.Instance.GameCamera();
                if (gameCamera)
                    camera = gameCamera.GetComponent<Camera>();
            }
            
            
            if (camera) {
                // If Play returns null because the pool is missing or empty, the trail is still
                // added and Update only advances its time without moving anything.
                TrailEffectObject trailEffectObject = new TrailEffectObject();
                trailEffectObject._eo = Play(EFFECT_ID._068_UI_EXTEND, PLAY_ID.PLAY_ID_1, from, Vector3.zero, Vector3.one);
                trailEffectObject._from = from;
                // Viewport x steps 0.028 per extend kind from 0.430, so kind 2 targets x = 0.486
                // at height 0.835. The depth of minus the camera's z lands the point on world z =
                // 0 for a camera at negative z looking along +z; the next line then forces z to
                // -3.
                trailEffectObject._to = camera.ViewportToWorldPoint(new Vector3(0.430f + (int) extend * 0.028f, 0.835f, -camera.transform.position.z));
                trailEffectObject._to.z = -3;
                trailEffectObject._time = 0;
                trailEffectObject._totalTime = 1;
                // Stored as the owner, so Update's check for a value below 4 decides whether
                // finishing this trail credits skill energy.
                trailEffectObject._player = PLAYER_CTRL.NUM;

                // If the pool handed back an effect an earlier trail is still steering, that older
                // entry is dropped so one object is not driven by two trails. Removing inside
                // foreach works here only because break follows at once.
                foreach (TrailEffectObject o in _trailEffectObjectList) {
                    if (o._eo == trailEffectObject._eo) {
                        _trailEffectObjectList.Remove(o);
                        break;
                    }
                }
                _trailEffectObjectList.Add(trailEffectObject);
            }
        }

        /// <summary>
        /// Same flow as PlayExtendTrail but with the skill effect; the target slot and the
        /// skill-energy credit on arrival depend on the player.
        /// </summary>
        public void PlaySkillTrail(Vector3 from, PLAYER_CTRL player) {
            Camera camera = null;
            if (WorldManager.Instance){
                GameCamera gameCamera = WorldManager.Instance.GameCamera();
                if (gameCamera)
                    camera = gameCamera.GetComponent<Camera>();
            }

            if (camera) {
                // Viewport x of each player's slot, indexed by the player value; player index 2
                // flies to x = 0.620 at height 0.91. A value of 4 or more throws
                // IndexOutOfRangeException here.
                float[] rate = {0.275f, 0.380f, 0.620f, 0.725f};
                TrailEffectObject trailEffectObject = new TrailEffectObject();
                trailEffectObject._eo = Play(EFFECT_ID._067_UI_SKILL, PLAY_ID.PLAY_ID_1, from, Vector3.zero, Vector3.one);
                trailEffectObject._from = from;
                trailEffectObject._to = camera.ViewportToWorldPoint(new Vector3(rate[(int)player], 0.91f, -camera.transform.position.z));
                trailEffectObject._to.z = -3;
                trailEffectObject._time = 0;
                trailEffectObject._totalTime = 1;
                trailEffectObject._player = player;

                foreach (TrailEffectObject o in _trailEffectObjectList) {
                    if (o._eo == trailEffectObject._eo) {
                        _trailEffectObjectList.Remove(o);
                        break;
                    }
                }
                _trailEffectObjectList.Add(trailEffectObject);
            }
        }

        /// <summary>
        /// One moving effect: its start and end local positions, elapsed and total seconds, and the
        /// player to credit when it arrives.
        /// </summary>
        private class TrailEffectObject {
            public EffectObject _eo;
            public Vector3 _from;
            public Vector3 _to;
            public float _time;
            public float _totalTime;
            public PLAYER_CTRL _player;
        }
        /// <summary>
        /// Shared by both trail methods, Update and CleanUp.
        /// </summary>
        private List<TrailEffectObject> _trailEffectObjectList = new List<TrailEffectObject>();

        private void Update() {
            // Walks backwards so that removing a finished entry does not shift entries still
            // waiting to be visited.
            for (int i=_trailEffectObjectList.Count-1;i>=0;i--) {
                TrailEffectObject trailEffectObject = _trailEffectObjectList[i];
                // Progress is clamped to 1 and raised to the power 2.5, so motion starts slow and
                // speeds up. At 0.5 s of a 1 s trail, 0.5^2.5 is about 0.177, so the effect is
                // about 18% of the way along. The position uses the time before this frame's delta
                // is added.
                if (trailEffectObject._eo)
                    trailEffectObject._eo.transform.localPosition = Vector3.Lerp(trailEffectObject._from, trailEffectObject._to, Mathf.Pow( Mathf.Min(trailEffectObject._time / trailEffectObject._totalTime, 1), 2.5f));
                trailEffectObject._time += Time.deltaTime;
                if (trailEffectObject._time >= trailEffectObject._totalTime) {
                    // Only values below 4, matching the four entries of the skill slot table,
                    // credit energy, and only when a StageUIManager exists. The entry is removed
                    // either way.
                    if ((int)trailEffectObject._player < 4 && (Singleton<StageUIManager>.Instance))
                        Singleton<StageUIManager>.Instance.SetSkillEnergy(trailEffectObject._player);
                            
                    _trailEffectObjectList.Remove(trailEffectObject);
                }
            }
        }
    }
}
