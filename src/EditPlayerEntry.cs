/*
 * Runs the player-join screen's row of character models: one rented player model per slot, each
 * with a placard instantiated as its child, placed under modelParent by per-slot position and yaw
 * tables. InitializeEntry has to run before the rest; it fills every slot and leaves it hidden.
 * TerminateEntry hands the models back and nulls all three arrays, after which AnimateEntry and
 * Update do nothing. AnimateEntry records a state per slot, and Update reads it each frame to grow
 * or shrink that model and, in ENTRY3, to let that slot's pad spin it. ChangeEntryPlayerModel and
 * its cycling wrappers swap one slot's model and store the choice in GlobalData.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace LORNEREX
{
	/// <summary>
	/// プレイヤー参加選択クラス
	/// </summary>
	public class EditPlayerEntry : MonoBehaviour
	{
		// 登場演出タイプ
		public enum ENTRY_ANIMATION
		{
			HIDE,       //非表示
			ENTRY1,     //こんにちは演出
			ENTRY2,     //ばいばい演出
			ENTRY3,     //入室演出
		}

		//参加画面のモデルの配置
		[SerializeField] Transform modelParent;
		/// <summary>
		/// Local X position and Y rotation for each player slot, indexed by PLAYER_CTRL; each table
		/// has four initializers, so PLAYER_CTRL.NUM is four.
		/// </summary>
		private float[] EntryModelPosXTable = new float[(int)PLAYER_CTRL.NUM] { -24.61f, -8.00f, 8.15f, 24.70f };
		private float[] EntryModelRotYTable = new float[(int)PLAYER_CTRL.NUM] { -15.00f, -5.00f, 7.60f, 18.55f };

		//登場用ボールは
		private ModelController[] _entryBubblens = new ModelController[(int)PLAYER_CTRL.NUM];
		//登場用プラカード
		private ModelController[] _entryPlacards = new ModelController[(int)PLAYER_CTRL.NUM];
		//それぞれの現在実行している演出状態
		private ENTRY_ANIMATION[] _eEntryAnimation = new ENTRY_ANIMATION[(int)PLAYER_CTRL.NUM];
		//登場演出時のモデルの大きさ
		private const float EntryModelScale = 3.5f;
		//通常レイヤー
		private const int DefaultLayer = 0;
		//参加画面モデル用レイヤー
		private const int ModelCharacterLayer = 13;

		/// <summary>
		/// Clears anything left from an earlier call, then rents a fresh model for every slot,
		/// using the model GlobalData holds for that player and no skill. Each model starts at
		/// scale zero, and the HIDE state keeps it there until an entry state is set.
		/// </summary>
		public void InitializeEntry()
		{
			if (_entryBubblens != null)
			{
				for (int i = 0; i < _entryBubblens.Length; ++i)
				{
					if (_entryBubblens[i])
					{
						// Rotation and scale go back to identity before Return, because this class
						// had set them to per-slot values.
						_entryBubblens[i].transform.localEulerAngles = Vector3.zero;
						_entryBubblens[i].transform.localScale = new Vector3(1f, 1f, 1f);

						_entryBubblens[i].Return();
						_entryBubblens[i] = null;
					}
				}
				_entryBubblens = null;
			}

			if (_entryPlacards != null)
			{
				for (int i = 0; i < _entryPlacards.Length; ++i)
				{
					if (_entryPlacards[i])
					{
						GameObject.Destroy(_entryPlacards[i].gameObject);
						_entryPlacards[i] = null;
					}
				}
				_entryPlacards = null;
			}

			// The arrays were nulled just above, so empty ones are built again here;
			// _eEntryAnimation is rebuilt only when TerminateEntry has nulled it.
			if (_entryBubblens == null)
			{
				_entryBubblens = new ModelController[(int)PLAYER_CTRL.NUM];
			}

			if (_entryPlacards == null)
			{
				_entryPlacards = new ModelController[(int)PLAYER_CTRL.NUM];
			}

			if (_eEntryAnimation == null)
			{
				_eEntryAnimation = new ENTRY_ANIMATION[(int)PLAYER_CTRL.NUM];
			}

			for (int i = 0; i < (int)PLAYER_CTRL.NUM; ++i)
			{
				if (_entryBubblens[i] == null)
				{
					_entryBubblens[i] = ModelManager.Instance.RentPlayer(GlobalData.Instance.GetPlayerModel((PLAYER_CTRL)i), SKILL_KIND.NONE);
				}
				_entryBubblens[i].DisableAutoRotation();
				_entryBubblens[i].transform.parent = modelParent;
				_entryBubblens[i].transform.localPosition = new Vector3(EntryModelPosXTable[i], 6.03f, 0f);
				_entryBubblens[i].transform.localEulerAngles = new Vector3(0f, EntryModelRotYTable[i], 0f);
				// Scale zero here; Update grows it toward EntryModelScale once the slot leaves
				// HIDE.
				_entryBubblens[i].transform.localScale = new Vector3(0f, 0f, 0f);

				_entryBubblens[i].SetMotionState_Ground(true);

				if (_entryPlacards[i] == null)
				{
					// The placard is parented to the model, so it follows the model's position,
					// rotation and scale.
					_entryPlacards[i] = InstantiateWModel("placard.prefab", _entryBubblens[i].transform, false);
				}

				this.AnimateEntry((PLAYER_CTRL)i, ENTRY_ANIMATION.HIDE);
			}

			// Set after the loop so the layer reaches every model and the placards created under
			// them.
			modelParent.gameObject.SetLayerRecursively(ModelCharacterLayer);
		}

		/// <summary>
		/// The layer is reset first, while the models are still children of modelParent, so they
		/// are handed back on the default layer. The method then returns the models, destroys the
		/// placards and nulls all three arrays; AnimateEntry and Update return early after that,
		/// and InitializeEntry rebuilds the arrays.
		/// </summary>
		public void TerminateEntry()
		{
			modelParent.gameObject.SetLayerRecursively(DefaultLayer);
			if (_entryBubblens != null)
			{
				for (int i = 0; i < _entryBubblens.Length; ++i)
				{
					if (_entryBubblens[i])
					{
						_entryBubblens[i].transform.localEulerAngles = Vector3.zero;
						_entryBubblens[i].transform.localScale = new Vector3(1f, 1f, 1f);

						_entryBubblens[i].Return();
					}
					_entryBubblens[i] = null;
				}
			}
			if (_entryPlacards != null)
			{
				for (int i = 0; i < _entryPlacards.Length; ++i)
				{
					if (_entryPlacards[i])
					{
						GameObject.Destroy(_entryPlacards[i].gameObject);
					}
					_entryPlacards[i] = null;
				}
			}
			_entryBubblens = null;
			_entryPlacards = null;
			_eEntryAnimation = null;
		}

		//指定プレイヤーのモデルを変更する
		public void ChangeEntryPlayerModel(PLAYER_CTRL pl, PLAYER_CTRL mdl, ENTRY_ANIMATION anm = ENTRY_ANIMATION.ENTRY3)
		{
			// Slots past the end of the array and slots without a model are ignored.
			if (pl >= (PLAYER_CTRL)_entryBubblens.Length) return;
			if (_entryBubblens[(int)pl] == null) return;

			// The old model goes back on the default layer rather than keeping this screen's
			// layer.
			_entryBubblens[(int)pl].gameObject.SetLayerRecursively(DefaultLayer);

			// ボールモデルを返す
			_entryBubblens[(int)pl].Return();
			// The placard is a child of the old model, so it is destroyed here and recreated under
			// the new model below.
			GameObject.Destroy(_entryPlacards[(int)pl].gameObject);
			// 新しいモデルをレンタル
			_entryBubblens[(int)pl] = ModelManager.Instance.RentPlayer(mdl, GlobalData.Instance.GetSkillKind(pl));
			_entryBubblens[(int)pl].DisableAutoRotation();
			_entryBubblens[(int)pl].transform.parent = modelParent;
			_entryBubblens[(int)pl].transform.localPosition = new Vector3(EntryModelPosXTable[(int)pl], 6.03f, 0f);
			_entryBubblens[(int)pl].transform.localEulerAngles = new Vector3(0f, EntryModelRotYTable[(int)pl], 0f);
			_entryBubblens[(int)pl].transform.localScale = new Vector3(0f, 0f, 0f);
			_entryBubblens[(int)pl].SetMotionState_Ground(true);

			_entryBubblens[(int)pl].gameObject.SetLayerRecursively(ModelCharacterLayer);

			//選択したらGlobalDataに保存
			GlobalData.Instance.SetPlayerModel(pl, mdl);

			_entryPlacards[(int)pl] = InstantiateWModel("placard.prefab", _entryBubblens[(int)pl].transform, false);

			this.AnimateEntry(pl, anm);

			// Repeated on the whole parent because the placard was created after the layer was set
			// on the model itself.
			modelParent.gameObject.SetLayerRecursively(ModelCharacterLayer);
		}

		// プレイヤーキャラクターモデルを変更する 増減
		public void AddChangeEntryPlayerModel(PLAYER_CTRL pl, ENTRY_ANIMATION anm = ENTRY_ANIMATION.ENTRY3)
		{
			PLAYER_CTRL mdl = GlobalData.Instance.GetPlayerModel(pl);
			// Cycles forward: any model below NUM-1 is incremented, and NUM-1 wraps to PL_1.
			if (mdl < PLAYER_CTRL.NUM-1)
			{
				++mdl;
			}
			else
			{
				mdl = PLAYER_CTRL.PL_1;
			}
			this.ChangeEntryPlayerModel(pl, mdl, anm);
		}

		public void SubChangeEntryPlayerModel(PLAYER_CTRL pl, ENTRY_ANIMATION anm = ENTRY_ANIMATION.ENTRY3)
		{
			PLAYER_CTRL mdl = GlobalData.Instance.GetPlayerModel(pl);
			// Cycles backward: PL_1 wraps to PL_4, anything above it is decremented.
			if (mdl > PLAYER_CTRL.PL_1)
			{
				--mdl;
			}
			else
			{
				mdl = PLAYER_CTRL.PL_4;
			}
			this.ChangeEntryPlayerModel(pl, mdl, anm);
		}

		//マスコット登場演出
		public void AnimateEntry(PLAYER_CTRL ePlayer, ENTRY_ANIMATION eAnimation)
		{
			// After TerminateEntry, or for a slot lacking a model or placard, nothing happens and
			// the recorded state stays as it was.
			if (this._entryBubblens == null || this._entryPlacards == null)
			{
				return;
			}
			int playerIndex = (int)ePlayer;
			if (_entryPlacards[playerIndex] == null || _entryBubblens[playerIndex] == null)
			{
				return;
			}
			if (eAnimation == ENTRY_ANIMATION.HIDE)
			{
				// HIDE stops the motion and hides the placard at once; Update then shrinks the
				// model itself to zero.
				_entryBubblens[playerIndex].ResetMotion();

				_entryPlacards[playerIndex].transform.localScale = new Vector3(0, 0, 0);
			}
			else if (eAnimation == ENTRY_ANIMATION.ENTRY1)
			{
				// ENTRY1 and ENTRY2 put the yaw back to the slot's table value, undoing any spin
				// given during ENTRY3. They differ only in the model trigger and in whether the
				// placard appears or disappears.
				_entryBubblens[playerIndex].transform.localEulerAngles = new Vector3(0f, EntryModelRotYTable[playerIndex], 0f);
				//	モーションを再生
				_entryPlacards[playerIndex].transform.localScale = new Vector3(1, 1, 1);
				_entryBubblens[playerIndex].SetMotionTrigger(ModelController.MOTION_TRIGGER.ENTRY1);
				_entryPlacards[playerIndex].SetMotionTrigger(ModelController.MOTION_TRIGGER.APPEAR);
				_entryBubblens[playerIndex].SetKind_Skill(SKILL_KIND.NONE);
			}
			else if (eAnimation == ENTRY_ANIMATION.ENTRY2)
			{
				_entryBubblens[playerIndex].transform.localEulerAngles = new Vector3(0f, EntryModelRotYTable[playerIndex], 0f);
				//	モーションを再生
				_entryPlacards[playerIndex].transform.localScale = new Vector3(1, 1, 1);
				_entryBubblens[playerIndex].SetMotionTrigger(ModelController.MOTION_TRIGGER.ENTRY2);
				_entryPlacards[playerIndex].SetMotionTrigger(ModelController.MOTION_TRIGGER.DISAPPEAR);
				_entryBubblens[playerIndex].SetKind_Skill(SKILL_KIND.NONE);
			}
			else if (eAnimation == ENTRY_ANIMATION.ENTRY3)
			{
				// ENTRY3 hides the placard and shows the player's own skill kind; while a slot is
				// in this state, Update lets that slot's pad spin its model.
				_entryBubblens[playerIndex].transform.localEulerAngles = new Vector3(0f, EntryModelRotYTable[playerIndex], 0f);
				//	モーションを再生
				_entryBubblens[playerIndex].SetMotionTrigger(ModelController.MOTION_TRIGGER.ENTRY3);

				_entryPlacards[playerIndex].transform.localScale = new Vector3(0, 0, 0);
				_entryBubblens[playerIndex].SetKind_Skill(GlobalData.Instance.GetSkillKind((PLAYER_CTRL)playerIndex));
			}

			// パラメータ更新
			_eEntryAnimation[playerIndex] = eAnimation;
		}

		// Update	:
		private void Update()
		{
			// Nothing runs between TerminateEntry and the next InitializeEntry.
			if (_entryBubblens == null)
			{
				return;
			}

			//登場演出の大きさ変更
			for (int i = 0; i < (int)PLAYER_CTRL.NUM; ++i)
			{
				if (_entryBubblens[i] == null)
				{
					continue;
				}

				// 拡大していく処理
				float scale = _entryBubblens[i].transform.localScale.x;
				if (this._eEntryAnimation[i] == ENTRY_ANIMATION.HIDE)
				{
					// Scale changes by 8 × 3.5 = 28 units per second, so growing from 0 to 3.5 or
					// shrinking back takes 0.125 s, about 7.5 frames at 60 fps. Max and Min keep
					// it within that range.
					scale = Mathf.Max(scale - (Time.deltaTime * 8f * EntryModelScale), 0f);
				}
				else
				{
					scale = Mathf.Min(scale + (Time.deltaTime * 8f * EntryModelScale), EntryModelScale);
				}
				_entryBubblens[i].transform.localScale = new Vector3(scale, scale, scale);
			}

			//登場演出を見ているプレイヤー
			for (int i = 0; i < (int)PLAYER_CTRL.NUM; ++i)
			{
				ENTRY_ANIMATION eAnim = this._eEntryAnimation[i];
				if (eAnim == ENTRY_ANIMATION.ENTRY3)
				{
					float	fValue = 0.0f;
					InputManager	rIManager = InputManager.Instance;
					// Slot i reads pad PAD_1 + i. Left turns the model +120° per second, right
					// turns it -120°, and holding both cancels out.
					if (rIManager.IsNpadPressKey(InputManager.KeyID.LEFT, InputManager.PadID.PAD_1 + i, false))
					{
						fValue += 120.0f * Time.deltaTime;
					}
					if (rIManager.IsNpadPressKey(InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1 + i, false))
					{
						fValue -= 120.0f * Time.deltaTime;
					}

					//ばぶるを回転
					_entryBubblens[i].transform.localEulerAngles = _entryBubblens[i].transform.localEulerAngles + new Vector3(0f, fValue, 0f);
				}
			}
		}

		/// <summary>
		/// マスクプレハブをインスタンス化する
		/// </summary>
		/// <param name="prefabName"></param>
		/// <param name="parent"></param>
		/// <returns></returns>
		private ModelController InstantiateWModel(string prefabName, Transform parent, bool appear)
		{
			// Returns null when the prefab is not found in the share_wmodel set or has no
			// ModelController. Otherwise the copy is placed at its parent's local origin.
			ModelController character = null;

			// リソースマネージャで読み込む
			GameObject bodyObj = ResourceManager.Instance.FindAsset<GameObject>("share_wmodel", prefabName, false);

			// プレファブ取得出来てれば生成していく
			if (bodyObj != null)
			{
				ModelController mdlController = bodyObj.GetComponent<ModelController>();
				if (mdlController != null)
				{
					character = ModelController.Instantiate(mdlController, parent);
					character.transform.localPosition = Vector3.zero;
					if (appear)
					{
						character.SetMotionTrigger(ModelController.MOTION_TRIGGER.APPEAR);
					}
				}
			}

			// 返す
			return character;
		}

	}
}
