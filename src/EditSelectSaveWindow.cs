/*
 * Shows the edit save slots as a scrolling grid of SaveIconObj items and lets pad 1 pick one to
 * save into or load from, depending on windowType. Start builds one icon per EditSaveData from
 * StageEditModeUIManager and derives the row count from the grid's column count. Update places the
 * cursor on the selected icon and waits while the edit UI is busy or a select window is open. It
 * then acts on a confirmation window's answer, or else reads the decide, cancel and cursor keys.
 * selIdx drives both the cursor and the scroll target.
 */
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace LORNEREX
{
	public class EditSelectSaveWindow : MonoBehaviour
	{
		[SerializeField] EditIconData.TAB_KIND		tabKind		= EditIconData.TAB_KIND.ANY;
		public enum WINDOW_TYPE
		{
			NONE = 0,
			SAVE,
			LOAD,

			NUM,
		}
		[SerializeField] WINDOW_TYPE		windowType	= WINDOW_TYPE.NONE;
		[SerializeField] EditIconData.ICON_KIND objKind = EditIconData.ICON_KIND.SAVE;

		[SerializeField] GameObject contentPrefab = null;
		[SerializeField] GameObject contentBase = null;
		[SerializeField] ScrollRect scrollRect = null;
		[SerializeField] Scrollbar scrollbar = null;
		[SerializeField] Transform contentsTrans = null;
		[SerializeField] GridLayoutGroup layout = null;
		[SerializeField] ContentSizeFitter sizeFitter = null;
		[SerializeField] RectTransform cursorTrans = null;
		private bool isSelect = false;
		private int columnNum;
		private int rowNum;

		private List<EditSaveData>		iconDataList	=new List<EditSaveData>();

		private List<SaveIconObj>	iconList	= new List<SaveIconObj>();

		public int		selIdx		= 0;
		public int		rowIdx		= 0;
		public float	scrollPosV	= 1.0f;
		public float	targetPosV	= 1.0f;
		public float	sclollSpeed = 3.0f;


		/// <summary>
		/// The layout and size fitter stay off except during the two frames in Start, so they do
		/// not rearrange the icons again afterwards.
		/// </summary>
		private void Awake()
		{
			if (layout) layout.enabled = false;
			if (sizeFitter) sizeFitter.enabled = false;
		}
		// Use this for initialization
		IEnumerator Start()
		{
			isSelect = false;
			if (layout) layout.enabled = true;
			if (sizeFitter) sizeFitter.enabled = true;

			GetIconDataList();

			// Waiting two frames lets the layout place the newly created icons before it is turned
			// off again.
			yield return null;
			yield return null;
			if (layout) layout.enabled = false;
			if (sizeFitter) sizeFitter.enabled = false;
			SetActive(true);
		}

		public void GetIconDataList()
		{
			iconList.Clear();
			if( Singleton<StageEditModeUIManager>.Instance)
			{
				iconDataList = Singleton<StageEditModeUIManager>.Instance.GetEditSaveDataList();
			}

			if ( iconDataList != null )
			{
				for (int i = 0; i < iconDataList.Count; ++i)
				{
					var obj = GameObject.Instantiate(contentPrefab,contentsTrans);
					if(obj)
					{
						SaveIconObj saveIconObj = obj.GetComponent<SaveIconObj>();
						if(saveIconObj)
						{
							saveIconObj.SetData(iconDataList[i] );

							iconList.Add(saveIconObj);
						}
					}
				}
			}

			columnNum = layout.constraintCount;
			// The row count rounds up: 10 icons in 4 columns give 2 + 1 = 3 rows.
			rowNum = iconList.Count / columnNum + ((iconList.Count%columnNum > 0) ? 1 : 0) ;

		}

		/// <summary>
		/// Refreshes only icon id from the current save list; an id beyond either list is ignored.
		/// </summary>
		public void GetIconDataList(int id)
		{
			if(id < 0) return;

			if( Singleton<StageEditModeUIManager>.Instance)
			{
				iconDataList = Singleton<StageEditModeUIManager>.Instance.GetEditSaveDataList();
			}

			if ( iconDataList != null && iconDataList.Count > id
				&& iconList != null && iconList.Count > id)
			{
				iconList[id].SetData(iconDataList[id] );
			}
		}

		public void SetActive(bool tf)
		{
			contentBase?.gameObject.SetActive(tf);
			if( selIdx >= iconList.Count )
			{
				selIdx -= iconList.Count;
			}
			ScrollUpdate(false);
		}

		// Update	:
		private void Update()
		{
			// With no icons the cursor is left to the empty-list check further down.
			if (cursorTrans && iconList.Count > 0)
			{
				cursorTrans.localScale = Vector3.one;
				cursorTrans.position = iconList[selIdx].GetComponent<RectTransform>().position;
				cursorTrans.sizeDelta = iconList[selIdx].GetComponent<RectTransform>().sizeDelta;
			}

			// No input is taken while the edit UI for this window's kind is not idle.
			if (windowType == WINDOW_TYPE.SAVE && !Singleton<StageEditModeUIManager>.Instance.IsIdle(StageEditModeUIManager.UI_KIND.SAVE))
			{
				return;
			}
			if (windowType == WINDOW_TYPE.LOAD && !Singleton<StageEditModeUIManager>.Instance.IsIdle(StageEditModeUIManager.UI_KIND.LOAD))
			{
				return;
			}

			if( !Singleton<SystemUIManager>.Instance.IsHideSelectWindow())
			{
				return;
			}
			// After a confirmation window is opened, the first frame in which no select window is
			// shown is skipped before its answer or new keys are read.
			if (isSelect)
			{
				isSelect = false;
				return;
			}

			if ( Singleton<SystemUIManager>.Instance.IsSelectDecideState() )
			{
				switch (windowType)
				{
				case WINDOW_TYPE.SAVE:
					// Only the RIGHT answer saves or loads; any answer is cleared below so it is
					// handled once.
					if (Singleton<SystemUIManager>.Instance.GetSelectDecideState() == SelectWindowUI.DECIDE_STATE.RIGHT)
					{
						Singleton<StageEditModeManager>.Instance.SaveEditStageData(selIdx);
					}
					break;
				case WINDOW_TYPE.LOAD:
					if (Singleton<SystemUIManager>.Instance.GetSelectDecideState() == SelectWindowUI.DECIDE_STATE.RIGHT)
					{
						Singleton<StageEditModeManager>.Instance.LoadEditStageData(selIdx);
						Singleton<StageEditModeUIManager>.Instance.SetMode(StageEditModeUIManager.UI_MODE.MENU);
					}
					break;
				default:
					break;
				}
				Singleton<SystemUIManager>.Instance.ResetSelectDecideState();
			}
			else{
				if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER, InputManager.PadID.PAD_1))
				{
					AudioManager.Instance.PlaySE(UI_SE.DECIDE);
					switch (windowType)
					{
					case WINDOW_TYPE.SAVE:
						// A slot that already has data asks for confirmation before it is
						// overwritten, and an empty slot is saved at once; loading always asks.
						if (Singleton<StageEditModeManager>.Instance.IsEditStageData(selIdx))
						{
							AudioManager.Instance.PlaySE(UI_SE.DECIDE);
							Singleton<SystemUIManager>.Instance.OpenSelectWindow(56, 491, 59, 58,true);
							this.isSelect = true;
						}
						else
						{
							Singleton<StageEditModeManager>.Instance.SaveEditStageData(selIdx);
						}

						break;
					case WINDOW_TYPE.LOAD:
                        {
							AudioManager.Instance.PlaySE(UI_SE.DECIDE);
							Singleton<SystemUIManager>.Instance.OpenSelectWindow(56, 492, 59, 58, true);
							this.isSelect = true;
                        }
						break;
					default:
						break;
					}
					return;
				}
				else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.CANCEL, InputManager.PadID.PAD_1))
				{
					AudioManager.Instance.PlaySE(UI_SE.RETURN);
					Singleton<StageEditModeUIManager>.Instance.SetMode(StageEditModeUIManager.UI_MODE.SETTING_MENU);
					return;
				}
			}

			if (iconList == null || iconList.Count <= 0)
			{
				if (cursorTrans)
				{
					cursorTrans.localScale = Vector3.zero;
				}
				return;
			}

			//カーソル移動
			GetInput();

			ScrollUpdate();
		}
		/// <summary>
		/// Scrolls so the selected row is in view; verticalNormalizedPosition 1 is the top, and the
		/// first row always maps there. With 3 rows and 4 columns, selIdx 9 is row 2 and targets 1
		/// - 2/2 = 0, the bottom, while selIdx 5 is row 1 and targets 0.5. With fast set the
		/// position jumps to the target; otherwise it eases toward it at sclollSpeed.
		/// </summary>
		private void ScrollUpdate(bool fast = false)
		{
			if (scrollRect)
			{
				if (columnNum <= 0 || selIdx <= 0 || selIdx / columnNum <= 0)
				{
					rowIdx = 0;
					scrollPosV = 1f;
					targetPosV = 1f;

				}
				else if (rowIdx != selIdx / columnNum)
				{
					rowIdx = selIdx / columnNum;
					targetPosV = 1f - ((float)rowIdx / (float)(rowNum - 1));
				}

				scrollPosV = (fast) ? targetPosV : Mathf.Lerp(scrollPosV, targetPosV, Time.deltaTime * sclollSpeed);
				scrollRect.verticalNormalizedPosition = scrollPosV;
			}
		}
		private void GetInput()
		{
			if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.UP, InputManager.PadID.PAD_1))
			{
				AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
				MoveCursorUp();
			}
			else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.DOWN, InputManager.PadID.PAD_1))
			{
				AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
				MoveCursorDown();
			}
			// Vertical and horizontal keys are checked separately, so one frame can move the
			// cursor both ways.
			if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1))
			{
				AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
				MoveCursorRight();
			}
			else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.LEFT, InputManager.PadID.PAD_1))
			{
				AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
				MoveCursorLeft();
			}
		}
		void MoveCursorUp()
		{
			if (iconList == null || iconList.Count <= 0)
			{
				return;
			}

			// Wrapping adds the total count, so the column can change: with 10 icons in 4 columns,
			// index 1 becomes -3 + 10 = 7.
			selIdx -= columnNum;
			if (selIdx < 0)
			{
				selIdx += iconList.Count;
			}
		}
		void MoveCursorDown()
		{
			if (iconList == null || iconList.Count <= 0)
			{
				return;
			}

			// With 10 icons in 4 columns, index 8 becomes 12 - 10 = 2.
			selIdx += columnNum;
			if (selIdx >= iconList.Count)
			{
				selIdx -= iconList.Count;
			}
		}
		void MoveCursorRight()
		{
			if (iconList == null || iconList.Count <= 0)
			{
				return;
			}

			// Right and left step through the icons in order and wrap between the last icon and
			// the first.
			selIdx ++;
			if (selIdx >= iconList.Count)
			{
				selIdx = 0;
			}
		}
		void MoveCursorLeft()
		{
			if (iconList == null || iconList.Count <= 0)
			{
				return;
			}

			selIdx--;
			if (selIdx < 0)
			{
				selIdx = iconList.Count-1;
			}
		}
	}
}
