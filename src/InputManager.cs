/*
 * Polls the keyboard and up to four joysticks once per frame through Unity's legacy Input API.
 * Each controller slot's state becomes a 64-bit PadKeyBit mask, from which the class derives
 * press, newly-pressed (trigger), release and auto-repeat flags. A query such as IsPadTriggerKey
 * takes a logical KeyID and a pad, finds the slot registered for that pad in controllerType, maps
 * the KeyID to a BUTTON_CONFIG through assignDic, reads the saved key configuration from
 * GlobalData to get physical bits, and tests them against that slot's mask. Awake must run first,
 * because it allocates the per-slot arrays and gives each slot a PadType from the joystick names.
 * Update then polls every slot, advances repeat timers from those fresh masks, and handles pause
 * or a lost player-1 controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LORNEREX
{
	/// <summary>
	/// Per-slot arrays use index 0 to 4, the same layout as padIds. Slot k reads joystick
	/// padIds[k], and one slot holds the keyboard. controllerType maps a logical PadID to the slot
	/// that drives it, and NUM in any entry means no controller is registered there.
	/// </summary>
	public class InputManager : MonoBehaviour
	{
		/// <summary>
		/// Cached by the Instance getter so FindObjectOfType runs only until an instance has been
		/// found or created.
		/// </summary>
		private static InputManager singletonInstance;
		/// <summary>
		/// While true, IsSoftReset, IsApplicationQuit and IsScreenModeSwitch return false, and
		/// ShowControllerSupport returns before opening any menu.
		/// </summary>
		public bool isRandomInput = false;
		public bool isRandomPause = false;

		/// <summary>
		/// True by default. While it is set, IsSoftReset, IsApplicationQuit and IsScreenModeSwitch
		/// all return false, so Q, Alt+F4 and F11 are not reported.
		/// </summary>
		public bool disableSoftReset = true;
		[SerializeField]
		private float RepeatWaitFirst = 0.15f;
		[SerializeField]
		private float RepeatWait = 0.15f;
		/// <summary>
		/// Hold time per PadID (first index, 0 to 4) and per KeyID (second index). Update adds to
		/// it while the key is pressed and zeroes it on release.
		/// </summary>
		private float[,] repTimer = new float[5, (int)KeyID.NUM];
		/// <summary>
		/// Repeat flags for the current frame, rewritten by Update on every frame and read by
		/// IsPadRepeatKey with the same PadID and KeyID indices.
		/// </summary>
		private bool[,] repInput = new bool[5, (int)KeyID.NUM];

		/// <summary>
		/// Maps a KeyCode to an index into keyIconImages.keyboardIcon. The largest index is 90, so
		/// that sprite array needs at least 91 entries. Indices 48 to 51, 65, 70 and 71 are not
		/// produced by any key in this table.
		/// </summary>
		public readonly Dictionary<KeyCode, int> KeyboardIconIndexDic = new Dictionary<KeyCode, int>()
		{
			{ KeyCode.Alpha0                 ,  0},
			{ KeyCode.Alpha1                 ,  1},
			{ KeyCode.Alpha2                 ,  2},
			{ KeyCode.Alpha3                 ,  3},
			{ KeyCode.Alpha4                 ,  4},
			{ KeyCode.Alpha5                 ,  5},
			{ KeyCode.Alpha6                 ,  6},
			{ KeyCode.Alpha7                 ,  7},
			{ KeyCode.Alpha8                 ,  8},
			{ KeyCode.Alpha9                 ,  9},
			{ KeyCode.A                      , 10},
			{ KeyCode.B                      , 11},
			{ KeyCode.C                      , 12},
			{ KeyCode.D                      , 13},
			{ KeyCode.E                      , 14},
			{ KeyCode.F                      , 15},
			{ KeyCode.G                      , 16},
			{ KeyCode.H                      , 17},
			{ KeyCode.I                      , 18},
			{ KeyCode.J                      , 19},
			{ KeyCode.K                      , 20},
			{ KeyCode.L                      , 21},
			{ KeyCode.M                      , 22},
			{ KeyCode.N                      , 23},
			{ KeyCode.O                      , 24},
			{ KeyCode.P                      , 25},
			{ KeyCode.Q                      , 26},
			{ KeyCode.R                      , 27},
			{ KeyCode.S                      , 28},
			{ KeyCode.T                      , 29},
			{ KeyCode.U                      , 30},
			{ KeyCode.V                      , 31},
			{ KeyCode.W                      , 32},
			{ KeyCode.X                      , 33},
			{ KeyCode.Y                      , 34},
			{ KeyCode.Z                      , 35},
			{ KeyCode.UpArrow                , 36},
			{ KeyCode.DownArrow              , 37},
			{ KeyCode.RightArrow             , 38},
			{ KeyCode.LeftArrow              , 39},
			{ KeyCode.F1                     , 40},
			{ KeyCode.F2                     , 41},
			{ KeyCode.F3                     , 42},
			{ KeyCode.F4                     , 43},
			{ KeyCode.F5                     , 44},
			{ KeyCode.F6                     , 45},
			{ KeyCode.F7                     , 46},
			{ KeyCode.F8                     , 47},
			{ KeyCode.Comma                  , 52},
			{ KeyCode.Period                 , 53},
			{ KeyCode.Slash                  , 54},
			{ KeyCode.Backslash              , 55},
			{ KeyCode.Equals                 , 56},
			{ KeyCode.Semicolon              , 57},
			{ KeyCode.RightBracket           , 58},
			{ KeyCode.BackQuote              , 59},
			{ KeyCode.LeftBracket            , 60},
			{ KeyCode.Minus                  , 61},
			{ KeyCode.Quote                  , 62},
			{ KeyCode.LeftShift              , 63},
			{ KeyCode.RightShift             , 64},
			{ KeyCode.LeftAlt                , 66},
			{ KeyCode.RightAlt               , 67},
			{ KeyCode.Backspace              , 68},
			{ KeyCode.Insert                 , 69},
			{ KeyCode.End                    , 72},
			{ KeyCode.Home                   , 73},
			{ KeyCode.PageUp                 , 74},
			{ KeyCode.PageDown               , 75},
			{ KeyCode.LeftControl            , 76},
			{ KeyCode.RightControl           , 77},
			{ KeyCode.Space                  , 78},
			{ KeyCode.Tab                    , 79},
			{ KeyCode.Keypad0                , 80},
			{ KeyCode.Keypad1                , 81},
			{ KeyCode.Keypad2                , 82},
			{ KeyCode.Keypad3                , 83},
			{ KeyCode.Keypad4                , 84},
			{ KeyCode.Keypad5                , 85},
			{ KeyCode.Keypad6                , 86},
			{ KeyCode.Keypad7                , 87},
			{ KeyCode.Keypad8                , 88},
			{ KeyCode.Keypad9                , 89},
			{ KeyCode.KeypadEnter            , 90},
		};

		/// <summary>
		/// Serializable so its three sprite arrays can be set in the Inspector. GetSpriteIcon picks
		/// the array by controller type.
		/// </summary>
		[System.Serializable]
		public struct KeyIconImage
		{
			[SerializeField]
			public Sprite[] keyboardIcon;
			[SerializeField]
			public Sprite[] xboxIcon;
			[SerializeField]
			public Sprite[] ps4Icon;

			/// <summary>
			/// For TYPE_XONE and TYPE_PS4, icon_id is a direct index into that array. For the
			/// keyboard it is a KeyCode value translated through KeyboardIconIndexDic. An
			/// out-of-range icon_id throws IndexOutOfRangeException from the array access.
			/// </summary>
			public Sprite GetSpriteIcon(PadType padType, int icon_id)
			{
				switch (padType)
				{
					case PadType.TYPE_KEYBOARD:
						// Keyboard icons are keyed by KeyCode; a KeyCode with no entry in
						// KeyboardIconIndexDic has no icon and gives null.
						int idx;
						if(!InputManager.Instance.KeyboardIconIndexDic.TryGetValue((KeyCode)icon_id, out idx)) return null;
						return keyboardIcon[idx];

					case PadType.TYPE_XONE: return xboxIcon[icon_id];

					case PadType.TYPE_PS4: return ps4Icon[icon_id];
				}

				// Any other padType, including NUM, falls back to the Xbox sprites.
				return xboxIcon[icon_id];
			}
		}

		[SerializeField]
		public KeyIconImage keyIconImages;

		private bool isButtonSettingMenu = true;	// キーコンフィグメニューの表示を許可するフラグ
		/// <summary>
		/// Only one level of history is kept. Calling SetIsButtonSettingMenu twice and then
		/// UndoIsButtonSettingMenu restores the value from before the second call, not the first.
		/// </summary>
		private bool isPrevButtonSettingMenu = true;	// 上記フラグの履歴記憶用
		private bool isButtonSettingMenuDisp = true;	// カーソルcancel時に一時的にBGを消すためのフラグ

		/// <summary>
		/// Logical KeyID to physical bits for pad 1. Composite entries OR several bits together,
		/// and callers test with &amp; and &gt; 0, so the key counts when any of its buttons is
		/// down. For example, PAUSE is true when PLUS or MINUS is pressed, and SKILL when any
		/// shoulder button is.
		/// </summary>
		private readonly Dictionary<KeyID, PadKeyBit> pad1AssignDic = new Dictionary<KeyID, PadKeyBit>(new KeyIDComparer())
		{
			{ KeyID.ENTER,			PadKeyBit.PAD_1_A         },
			{ KeyID.CANCEL,			PadKeyBit.PAD_1_B         },
			{ KeyID.PAUSE,			PadKeyBit.PAD_1_PLUS | PadKeyBit.PAD_1_MINUS },
			{ KeyID.UP,				PadKeyBit.PAD_1_UP        },
			{ KeyID.DOWN,			PadKeyBit.PAD_1_DOWN      },
			{ KeyID.LEFT,			PadKeyBit.PAD_1_LEFT      },
			{ KeyID.RIGHT,			PadKeyBit.PAD_1_RIGHT     },
			{ KeyID.A,				PadKeyBit.PAD_1_A         },
			{ KeyID.B,				PadKeyBit.PAD_1_B         },
			{ KeyID.X,				PadKeyBit.PAD_1_X         },
			{ KeyID.Y,				PadKeyBit.PAD_1_Y         },
			{ KeyID.L,				PadKeyBit.PAD_1_L1        | PadKeyBit.PAD_1_L2        },
			{ KeyID.R,				PadKeyBit.PAD_1_R1        | PadKeyBit.PAD_1_R2        },
			{ KeyID.L1,				PadKeyBit.PAD_1_L1        },
			{ KeyID.R1,				PadKeyBit.PAD_1_R1        },
			{ KeyID.L2,				PadKeyBit.PAD_1_L2        },
			{ KeyID.R2,				PadKeyBit.PAD_1_R2        },
			{ KeyID.PLUS,			PadKeyBit.PAD_1_PLUS      },
			{ KeyID.MINUS,			PadKeyBit.PAD_1_MINUS     },
			{ KeyID.SKILL,			PadKeyBit.PAD_1_L1        | PadKeyBit.PAD_1_L2 | PadKeyBit.PAD_1_R1 | PadKeyBit.PAD_1_R2},
			{ KeyID.ANY,			PadKeyBit.PAD_1_A | PadKeyBit.PAD_1_B | PadKeyBit.PAD_1_X | PadKeyBit.PAD_1_Y | PadKeyBit.PAD_1_L1 | PadKeyBit.PAD_1_R1 | PadKeyBit.PAD_1_L2 | PadKeyBit.PAD_1_R2 },
			{ KeyID.UP_R,           PadKeyBit.PAD_1_R_UP      },
			{ KeyID.DOWN_R,         PadKeyBit.PAD_1_R_DOWN    },
			{ KeyID.LEFT_R,         PadKeyBit.PAD_1_R_LEFT    },
			{ KeyID.RIGHT_R,        PadKeyBit.PAD_1_R_RIGHT   },
			{ KeyID.JUMP,			PadKeyBit.PAD_1_A         | PadKeyBit.PAD_1_X },
			{ KeyID.SHOT,			PadKeyBit.PAD_1_B         | PadKeyBit.PAD_1_Y },
		};

		/// <summary>
		/// Same layout as pad1AssignDic, using the pad-2 bits.
		/// </summary>
		private readonly Dictionary<KeyID, PadKeyBit> pad2AssignDic = new Dictionary<KeyID, PadKeyBit>(new KeyIDComparer())
		{
			{ KeyID.ENTER,			PadKeyBit.PAD_2_A         },
			{ KeyID.CANCEL,			PadKeyBit.PAD_2_B         },
			{ KeyID.PAUSE,			PadKeyBit.PAD_2_PLUS | PadKeyBit.PAD_2_MINUS },
			{ KeyID.UP,				PadKeyBit.PAD_2_UP        },
			{ KeyID.DOWN,			PadKeyBit.PAD_2_DOWN      },
			{ KeyID.LEFT,			PadKeyBit.PAD_2_LEFT      },
			{ KeyID.RIGHT,			PadKeyBit.PAD_2_RIGHT     },
			{ KeyID.A,				PadKeyBit.PAD_2_A         },
			{ KeyID.B,				PadKeyBit.PAD_2_B         },
			{ KeyID.X,				PadKeyBit.PAD_2_X         },
			{ KeyID.Y,				PadKeyBit.PAD_2_Y         },
			{ KeyID.L,				PadKeyBit.PAD_2_L1        | PadKeyBit.PAD_2_L2        },
			{ KeyID.R,				PadKeyBit.PAD_2_R1        | PadKeyBit.PAD_2_R2        },
			{ KeyID.L1,				PadKeyBit.PAD_2_L1        },
			{ KeyID.R1,				PadKeyBit.PAD_2_R1        },
			{ KeyID.L2,				PadKeyBit.PAD_2_L2        },
			{ KeyID.R2,				PadKeyBit.PAD_2_R2        },
			{ KeyID.PLUS,			PadKeyBit.PAD_2_PLUS      },
			{ KeyID.MINUS,			PadKeyBit.PAD_2_MINUS     },
			{ KeyID.SKILL,			PadKeyBit.PAD_2_L1        | PadKeyBit.PAD_2_L2 | PadKeyBit.PAD_2_R1 | PadKeyBit.PAD_2_R2},
			{ KeyID.ANY,			PadKeyBit.PAD_2_A | PadKeyBit.PAD_2_B | PadKeyBit.PAD_2_X | PadKeyBit.PAD_2_Y | PadKeyBit.PAD_2_L1 | PadKeyBit.PAD_2_R1 | PadKeyBit.PAD_2_L2 | PadKeyBit.PAD_2_R2 },
			{ KeyID.UP_R,           PadKeyBit.PAD_2_R_UP      },
			{ KeyID.DOWN_R,         PadKeyBit.PAD_2_R_DOWN    },
			{ KeyID.LEFT_R,         PadKeyBit.PAD_2_R_LEFT    },
			{ KeyID.RIGHT_R,        PadKeyBit.PAD_2_R_RIGHT   },
			{ KeyID.JUMP,			PadKeyBit.PAD_2_A         | PadKeyBit.PAD_2_X },
			{ KeyID.SHOT,			PadKeyBit.PAD_2_B         | PadKeyBit.PAD_2_Y },
		};

		/// <summary>
		/// The right-stick entries use PAD_1_A to PAD_1_Y. In PadKeyBit these have the same values
		/// as PAD_3_R_UP to PAD_3_R_RIGHT (bits 0 to 3), so they test pad 3's right-stick bits.
		/// </summary>
		private readonly Dictionary<KeyID, PadKeyBit> pad3AssignDic = new Dictionary<KeyID, PadKeyBit>(new KeyIDComparer())
		{
			{ KeyID.ENTER,			PadKeyBit.PAD_3_A         },
			{ KeyID.CANCEL,			PadKeyBit.PAD_3_B         },
			{ KeyID.PAUSE,			PadKeyBit.PAD_3_PLUS | PadKeyBit.PAD_3_MINUS },
			{ KeyID.UP,				PadKeyBit.PAD_3_UP        },
			{ KeyID.DOWN,			PadKeyBit.PAD_3_DOWN      },
			{ KeyID.LEFT,			PadKeyBit.PAD_3_LEFT      },
			{ KeyID.RIGHT,			PadKeyBit.PAD_3_RIGHT     },
			{ KeyID.A,				PadKeyBit.PAD_3_A         },
			{ KeyID.B,				PadKeyBit.PAD_3_B         },
			{ KeyID.X,				PadKeyBit.PAD_3_X         },
			{ KeyID.Y,				PadKeyBit.PAD_3_Y         },
			{ KeyID.L,				PadKeyBit.PAD_3_L1        | PadKeyBit.PAD_3_L2        },
			{ KeyID.R,				PadKeyBit.PAD_3_R1        | PadKeyBit.PAD_3_R2        },
			{ KeyID.L1,				PadKeyBit.PAD_3_L1        },
			{ KeyID.R1,				PadKeyBit.PAD_3_R1        },
			{ KeyID.L2,				PadKeyBit.PAD_3_L2        },
			{ KeyID.R2,				PadKeyBit.PAD_3_R2        },
			{ KeyID.PLUS,			PadKeyBit.PAD_3_PLUS      },
			{ KeyID.MINUS,			PadKeyBit.PAD_3_MINUS     },
			{ KeyID.SKILL,			PadKeyBit.PAD_3_L1        | PadKeyBit.PAD_3_L2 | PadKeyBit.PAD_3_R1 | PadKeyBit.PAD_3_R2},
			{ KeyID.ANY,			PadKeyBit.PAD_3_A | PadKeyBit.PAD_3_B | PadKeyBit.PAD_3_X | PadKeyBit.PAD_3_Y | PadKeyBit.PAD_3_L1 | PadKeyBit.PAD_3_R1 | PadKeyBit.PAD_3_L2 | PadKeyBit.PAD_3_R2 },
			{ KeyID.UP_R,           PadKeyBit.PAD_1_A         },
			{ KeyID.DOWN_R,         PadKeyBit.PAD_1_B         },
			{ KeyID.LEFT_R,         PadKeyBit.PAD_1_X         },
			{ KeyID.RIGHT_R,        PadKeyBit.PAD_1_Y         },
			{ KeyID.JUMP,			PadKeyBit.PAD_1_A         | PadKeyBit.PAD_1_X },
			{ KeyID.SHOT,			PadKeyBit.PAD_1_B         | PadKeyBit.PAD_1_Y },
		};

		/// <summary>
		/// As with pad 3, PAD_1_L1, R1, L2 and R2 share values with PAD_4_R_UP to PAD_4_R_RIGHT
		/// (bits 4 to 7), so the right-stick entries test pad 4's right-stick bits.
		/// </summary>
		private readonly Dictionary<KeyID, PadKeyBit> pad4AssignDic = new Dictionary<KeyID, PadKeyBit>(new KeyIDComparer())
		{
			{ KeyID.ENTER,			PadKeyBit.PAD_4_A         },
			{ KeyID.CANCEL,			PadKeyBit.PAD_4_B         },
			{ KeyID.PAUSE,			PadKeyBit.PAD_4_PLUS | PadKeyBit.PAD_4_MINUS },
			{ KeyID.UP,				PadKeyBit.PAD_4_UP        },
			{ KeyID.DOWN,			PadKeyBit.PAD_4_DOWN      },
			{ KeyID.LEFT,			PadKeyBit.PAD_4_LEFT      },
			{ KeyID.RIGHT,			PadKeyBit.PAD_4_RIGHT     },
			{ KeyID.A,				PadKeyBit.PAD_4_A         },
			{ KeyID.B,				PadKeyBit.PAD_4_B         },
			{ KeyID.X,				PadKeyBit.PAD_4_X         },
			{ KeyID.Y,				PadKeyBit.PAD_4_Y         },
			{ KeyID.L,				PadKeyBit.PAD_4_L1        | PadKeyBit.PAD_4_L2        },
			{ KeyID.R,				PadKeyBit.PAD_4_R1        | PadKeyBit.PAD_4_R2        },
			{ KeyID.L1,				PadKeyBit.PAD_4_L1        },
			{ KeyID.R1,				PadKeyBit.PAD_4_R1        },
			{ KeyID.L2,				PadKeyBit.PAD_4_L2        },
			{ KeyID.R2,				PadKeyBit.PAD_4_R2        },
			{ KeyID.PLUS,			PadKeyBit.PAD_4_PLUS      },
			{ KeyID.MINUS,			PadKeyBit.PAD_4_MINUS     },
			{ KeyID.SKILL,			PadKeyBit.PAD_4_L1        | PadKeyBit.PAD_4_L2 | PadKeyBit.PAD_4_R1 | PadKeyBit.PAD_4_R2},
			{ KeyID.ANY,			PadKeyBit.PAD_4_A | PadKeyBit.PAD_4_B | PadKeyBit.PAD_4_X | PadKeyBit.PAD_4_Y | PadKeyBit.PAD_4_L1 | PadKeyBit.PAD_4_R1 | PadKeyBit.PAD_4_L2 | PadKeyBit.PAD_4_R2 },
			{ KeyID.UP_R,           PadKeyBit.PAD_1_L1        },
			{ KeyID.DOWN_R,         PadKeyBit.PAD_1_R1        },
			{ KeyID.LEFT_R,         PadKeyBit.PAD_1_L2        },
			{ KeyID.RIGHT_R,        PadKeyBit.PAD_1_R2        },
			{ KeyID.JUMP,			PadKeyBit.PAD_1_A         | PadKeyBit.PAD_1_X },
			{ KeyID.SHOT,			PadKeyBit.PAD_1_B         | PadKeyBit.PAD_1_Y },
		};

		/// <summary>
		/// TYPE_A and TYPE_B tables hold only JUMP and SHOT, and TYPE_B swaps the two button pairs.
		/// GetPadAssignType picks between them, and GetPadTriggerKey(KeyID, PadID) checks the
		/// TYPE_A table before the full per-pad table.
		/// </summary>
		private readonly Dictionary<KeyID, PadKeyBit> pad1AssignDicTypeA = new Dictionary<KeyID, PadKeyBit>(new KeyIDComparer())
		{
			{ KeyID.JUMP,			PadKeyBit.PAD_1_A         | PadKeyBit.PAD_1_X },
			{ KeyID.SHOT,			PadKeyBit.PAD_1_B         | PadKeyBit.PAD_1_Y },
		};
		private readonly Dictionary<KeyID, PadKeyBit> pad1AssignDicTypeB = new Dictionary<KeyID, PadKeyBit>(new KeyIDComparer())
		{
			{ KeyID.JUMP,			PadKeyBit.PAD_1_B         | PadKeyBit.PAD_1_Y },
			{ KeyID.SHOT,			PadKeyBit.PAD_1_A         | PadKeyBit.PAD_1_X },
		};

		private readonly Dictionary<KeyID, PadKeyBit> pad2AssignDicTypeA = new Dictionary<KeyID, PadKeyBit>(new KeyIDComparer())
		{
			{ KeyID.JUMP,			PadKeyBit.PAD_2_A         | PadKeyBit.PAD_2_X },
			{ KeyID.SHOT,			PadKeyBit.PAD_2_B         | PadKeyBit.PAD_2_Y },
		};
		private readonly Dictionary<KeyID, PadKeyBit> pad2AssignDicTypeB = new Dictionary<KeyID, PadKeyBit>(new KeyIDComparer())
		{
			{ KeyID.JUMP,			PadKeyBit.PAD_2_B         | PadKeyBit.PAD_2_Y },
			{ KeyID.SHOT,			PadKeyBit.PAD_2_A         | PadKeyBit.PAD_2_X },
		};

		private readonly Dictionary<KeyID, PadKeyBit> pad3AssignDicTypeA = new Dictionary<KeyID, PadKeyBit>(new KeyIDComparer())
		{
			{ KeyID.JUMP,			PadKeyBit.PAD_1_A         | PadKeyBit.PAD_1_X },
			{ KeyID.SHOT,			PadKeyBit.PAD_1_B         | PadKeyBit.PAD_1_Y },
		};
		private readonly Dictionary<KeyID, PadKeyBit> pad3AssignDicTypeB = new Dictionary<KeyID, PadKeyBit>(new KeyIDComparer())
		{
			{ KeyID.JUMP,			PadKeyBit.PAD_1_B         | PadKeyBit.PAD_1_Y },
			{ KeyID.SHOT,			PadKeyBit.PAD_1_A         | PadKeyBit.PAD_1_X },
		};

		private readonly Dictionary<KeyID, PadKeyBit> pad4AssignDicTypeA = new Dictionary<KeyID, PadKeyBit>(new KeyIDComparer())
		{
			{ KeyID.JUMP,			PadKeyBit.PAD_1_A         | PadKeyBit.PAD_1_X },
			{ KeyID.SHOT,			PadKeyBit.PAD_1_B         | PadKeyBit.PAD_1_Y },
		};
		private readonly Dictionary<KeyID, PadKeyBit> pad4AssignDicTypeB = new Dictionary<KeyID, PadKeyBit>(new KeyIDComparer())
		{
			{ KeyID.JUMP,			PadKeyBit.PAD_1_B         | PadKeyBit.PAD_1_Y },
			{ KeyID.SHOT,			PadKeyBit.PAD_1_A         | PadKeyBit.PAD_1_X },
		};

		/// <summary>
		/// Physical bit to Unity joystick button KeyCode for Xbox-style pads, where JoystickN
		/// serves PAD_N. Direction and right-stick bits are not listed because UpdateGamePad reads
		/// them from axes through GetAxisFromKeyBit.
		/// </summary>
		private readonly Dictionary<PadKeyBit, KeyCode> XBoxOnePadAssignDic = new Dictionary<PadKeyBit, KeyCode>(new PadKeyBitComparer())
		{
			{ PadKeyBit.PAD_1_A ,      KeyCode.Joystick1Button0  },
			{ PadKeyBit.PAD_1_B ,      KeyCode.Joystick1Button1  },
			{ PadKeyBit.PAD_1_X ,      KeyCode.Joystick1Button2  },
			{ PadKeyBit.PAD_1_Y ,      KeyCode.Joystick1Button3  },
			{ PadKeyBit.PAD_1_L1,      KeyCode.Joystick1Button4  },
			{ PadKeyBit.PAD_1_R1,      KeyCode.Joystick1Button5  },
			{ PadKeyBit.PAD_1_L2,      KeyCode.Joystick1Button11 },
			{ PadKeyBit.PAD_1_R2,      KeyCode.Joystick1Button12 },
			{ PadKeyBit.PAD_1_PLUS,    KeyCode.Joystick1Button7  },
			{ PadKeyBit.PAD_1_MINUS,   KeyCode.Joystick1Button6  },

			{ PadKeyBit.PAD_2_A ,      KeyCode.Joystick2Button0  },
			{ PadKeyBit.PAD_2_B ,      KeyCode.Joystick2Button1  },
			{ PadKeyBit.PAD_2_X ,      KeyCode.Joystick2Button2  },
			{ PadKeyBit.PAD_2_Y ,      KeyCode.Joystick2Button3  },
			{ PadKeyBit.PAD_2_L1,      KeyCode.Joystick2Button4  },
			{ PadKeyBit.PAD_2_R1,      KeyCode.Joystick2Button5  },
			{ PadKeyBit.PAD_2_L2,      KeyCode.Joystick2Button11 },
			{ PadKeyBit.PAD_2_R2,      KeyCode.Joystick2Button12 },
			{ PadKeyBit.PAD_2_PLUS,    KeyCode.Joystick2Button7  },
			{ PadKeyBit.PAD_2_MINUS,   KeyCode.Joystick2Button6  },

			{ PadKeyBit.PAD_3_A ,      KeyCode.Joystick3Button0  },
			{ PadKeyBit.PAD_3_B ,      KeyCode.Joystick3Button1  },
			{ PadKeyBit.PAD_3_X ,      KeyCode.Joystick3Button2  },
			{ PadKeyBit.PAD_3_Y ,      KeyCode.Joystick3Button3  },
			{ PadKeyBit.PAD_3_L1,      KeyCode.Joystick3Button4  },
			{ PadKeyBit.PAD_3_R1,      KeyCode.Joystick3Button5  },
			{ PadKeyBit.PAD_3_L2,      KeyCode.Joystick3Button11 },
			{ PadKeyBit.PAD_3_R2,      KeyCode.Joystick3Button12 },
			{ PadKeyBit.PAD_3_PLUS,    KeyCode.Joystick3Button7  },
			{ PadKeyBit.PAD_3_MINUS,   KeyCode.Joystick3Button6  },

			{ PadKeyBit.PAD_4_A ,      KeyCode.Joystick4Button0  },
			{ PadKeyBit.PAD_4_B ,      KeyCode.Joystick4Button1  },
			{ PadKeyBit.PAD_4_X ,      KeyCode.Joystick4Button2  },
			{ PadKeyBit.PAD_4_Y ,      KeyCode.Joystick4Button3  },
			{ PadKeyBit.PAD_4_L1,      KeyCode.Joystick4Button4  },
			{ PadKeyBit.PAD_4_R1,      KeyCode.Joystick4Button5  },
			{ PadKeyBit.PAD_4_L2,      KeyCode.Joystick4Button11 },
			{ PadKeyBit.PAD_4_R2,      KeyCode.Joystick4Button12 },
			{ PadKeyBit.PAD_4_PLUS,    KeyCode.Joystick4Button7  },
			{ PadKeyBit.PAD_4_MINUS,   KeyCode.Joystick4Button6  },
		};

		/// <summary>
		/// Used by UpdateGamePad when the slot's type is TYPE_PS4. Compared with the Xbox table, A
		/// and B swap buttons 0 and 1, L2 and R2 are buttons 6 and 7, and PLUS and MINUS are 9 and
		/// 8.
		/// </summary>
		private readonly Dictionary<PadKeyBit, KeyCode> DS4PadAssignDic = new Dictionary<PadKeyBit, KeyCode>(new PadKeyBitComparer())
		{
			{ PadKeyBit.PAD_1_A ,      KeyCode.Joystick1Button1  },
			{ PadKeyBit.PAD_1_B ,      KeyCode.Joystick1Button0  },
			{ PadKeyBit.PAD_1_X ,      KeyCode.Joystick1Button2  },
			{ PadKeyBit.PAD_1_Y ,      KeyCode.Joystick1Button3  },
			{ PadKeyBit.PAD_1_L1,      KeyCode.Joystick1Button4  },
			{ PadKeyBit.PAD_1_R1,      KeyCode.Joystick1Button5  },
			{ PadKeyBit.PAD_1_L2,      KeyCode.Joystick1Button6  },
			{ PadKeyBit.PAD_1_R2,      KeyCode.Joystick1Button7  },
			{ PadKeyBit.PAD_1_PLUS,    KeyCode.Joystick1Button9  },
			{ PadKeyBit.PAD_1_MINUS,   KeyCode.Joystick1Button8  },

			{ PadKeyBit.PAD_2_A ,      KeyCode.Joystick2Button1  },
			{ PadKeyBit.PAD_2_B ,      KeyCode.Joystick2Button0  },
			{ PadKeyBit.PAD_2_X ,      KeyCode.Joystick2Button2  },
			{ PadKeyBit.PAD_2_Y ,      KeyCode.Joystick2Button3  },
			{ PadKeyBit.PAD_2_L1,      KeyCode.Joystick2Button4  },
			{ PadKeyBit.PAD_2_R1,      KeyCode.Joystick2Button5  },
			{ PadKeyBit.PAD_2_L2,      KeyCode.Joystick2Button6  },
			{ PadKeyBit.PAD_2_R2,      KeyCode.Joystick2Button7  },
			{ PadKeyBit.PAD_2_PLUS,    KeyCode.Joystick2Button9  },
			{ PadKeyBit.PAD_2_MINUS,   KeyCode.Joystick2Button8  },

			{ PadKeyBit.PAD_3_A ,      KeyCode.Joystick3Button1  },
			{ PadKeyBit.PAD_3_B ,      KeyCode.Joystick3Button0  },
			{ PadKeyBit.PAD_3_X ,      KeyCode.Joystick3Button2  },
			{ PadKeyBit.PAD_3_Y ,      KeyCode.Joystick3Button3  },
			{ PadKeyBit.PAD_3_L1,      KeyCode.Joystick3Button4  },
			{ PadKeyBit.PAD_3_R1,      KeyCode.Joystick3Button5  },
			{ PadKeyBit.PAD_3_L2,      KeyCode.Joystick3Button6  },
			{ PadKeyBit.PAD_3_R2,      KeyCode.Joystick3Button7  },
			{ PadKeyBit.PAD_3_PLUS,    KeyCode.Joystick3Button9  },
			{ PadKeyBit.PAD_3_MINUS,   KeyCode.Joystick3Button8  },

			{ PadKeyBit.PAD_4_A ,      KeyCode.Joystick4Button1  },
			{ PadKeyBit.PAD_4_B ,      KeyCode.Joystick4Button0  },
			{ PadKeyBit.PAD_4_X ,      KeyCode.Joystick4Button2  },
			{ PadKeyBit.PAD_4_Y ,      KeyCode.Joystick4Button3  },
			{ PadKeyBit.PAD_4_L1,      KeyCode.Joystick4Button4  },
			{ PadKeyBit.PAD_4_R1,      KeyCode.Joystick4Button5  },
			{ PadKeyBit.PAD_4_L2,      KeyCode.Joystick4Button6  },
			{ PadKeyBit.PAD_4_R2,      KeyCode.Joystick4Button7  },
			{ PadKeyBit.PAD_4_PLUS,    KeyCode.Joystick4Button9  },
			{ PadKeyBit.PAD_4_MINUS,   KeyCode.Joystick4Button8  },
		};

		/// <summary>
		/// Default keyboard key for each bit, repeated for all four pads. UpdateKeyboard does not
		/// test these keys directly. It turns each one into a BUTTON_CONFIG through
		/// keyboardAssignDic1p and then tests the key saved for that config. Every KeyCode here
		/// must be a key of keyboardAssignDic1p, or that lookup throws.
		/// </summary>
		private readonly Dictionary<PadKeyBit, KeyCode> keyboardAssignDic = new Dictionary<PadKeyBit, KeyCode>(new PadKeyBitComparer())
		{
			{ PadKeyBit.PAD_1_UP,      KeyCode.W          },
			{ PadKeyBit.PAD_1_DOWN,    KeyCode.S          },
			{ PadKeyBit.PAD_1_LEFT,    KeyCode.A          },
			{ PadKeyBit.PAD_1_RIGHT,   KeyCode.D          },
			{ PadKeyBit.PAD_1_A,       KeyCode.J          },
			{ PadKeyBit.PAD_1_B,       KeyCode.K          },
			{ PadKeyBit.PAD_1_X,       KeyCode.U          },
			{ PadKeyBit.PAD_1_Y,       KeyCode.I          },
			{ PadKeyBit.PAD_1_L1,      KeyCode.H          },
			{ PadKeyBit.PAD_1_R1,      KeyCode.N          },
			{ PadKeyBit.PAD_1_L2,      KeyCode.F7         },
			{ PadKeyBit.PAD_1_R2,      KeyCode.F6         },
			{ PadKeyBit.PAD_1_PLUS,    KeyCode.Escape     },
			{ PadKeyBit.PAD_1_MINUS,   KeyCode.Escape     },

			{ PadKeyBit.PAD_2_UP,      KeyCode.W          },
			{ PadKeyBit.PAD_2_DOWN,    KeyCode.S          },
			{ PadKeyBit.PAD_2_LEFT,    KeyCode.A          },
			{ PadKeyBit.PAD_2_RIGHT,   KeyCode.D          },
			{ PadKeyBit.PAD_2_A,       KeyCode.J          },
			{ PadKeyBit.PAD_2_B,       KeyCode.K          },
			{ PadKeyBit.PAD_2_X,       KeyCode.U          },
			{ PadKeyBit.PAD_2_Y,       KeyCode.I          },
			{ PadKeyBit.PAD_2_L1,      KeyCode.H          },
			{ PadKeyBit.PAD_2_R1,      KeyCode.N          },
			{ PadKeyBit.PAD_2_L2,      KeyCode.F7         },
			{ PadKeyBit.PAD_2_R2,      KeyCode.F6         },
			{ PadKeyBit.PAD_2_PLUS,    KeyCode.Escape     },
			{ PadKeyBit.PAD_2_MINUS,   KeyCode.Escape     },

			{ PadKeyBit.PAD_3_UP,      KeyCode.W          },
			{ PadKeyBit.PAD_3_DOWN,    KeyCode.S          },
			{ PadKeyBit.PAD_3_LEFT,    KeyCode.A          },
			{ PadKeyBit.PAD_3_RIGHT,   KeyCode.D          },
			{ PadKeyBit.PAD_3_A,       KeyCode.J          },
			{ PadKeyBit.PAD_3_B,       KeyCode.K          },
			{ PadKeyBit.PAD_3_X,       KeyCode.U          },
			{ PadKeyBit.PAD_3_Y,       KeyCode.I          },
			{ PadKeyBit.PAD_3_L1,      KeyCode.H          },
			{ PadKeyBit.PAD_3_R1,      KeyCode.N          },
			{ PadKeyBit.PAD_3_L2,      KeyCode.F7         },
			{ PadKeyBit.PAD_3_R2,      KeyCode.F6         },
			{ PadKeyBit.PAD_3_PLUS,    KeyCode.Escape     },
			{ PadKeyBit.PAD_3_MINUS,   KeyCode.Escape     },

			{ PadKeyBit.PAD_4_UP,      KeyCode.W          },
			{ PadKeyBit.PAD_4_DOWN,    KeyCode.S          },
			{ PadKeyBit.PAD_4_LEFT,    KeyCode.A          },
			{ PadKeyBit.PAD_4_RIGHT,   KeyCode.D          },
			{ PadKeyBit.PAD_4_A,       KeyCode.J          },
			{ PadKeyBit.PAD_4_B,       KeyCode.K          },
			{ PadKeyBit.PAD_4_X,       KeyCode.U          },
			{ PadKeyBit.PAD_4_Y,       KeyCode.I          },
			{ PadKeyBit.PAD_4_L1,      KeyCode.H          },
			{ PadKeyBit.PAD_4_R1,      KeyCode.N          },
			{ PadKeyBit.PAD_4_L2,      KeyCode.F7         },
			{ PadKeyBit.PAD_4_R2,      KeyCode.F6         },
			{ PadKeyBit.PAD_4_PLUS,    KeyCode.Escape     },
			{ PadKeyBit.PAD_4_MINUS,   KeyCode.Escape     },
		};

		// キーボード操作用のコンフィグ(1P以外の操作はキーボードでは出来ないため、実質1パッド分あれば良い)
		private readonly Dictionary<KeyCode, BUTTON_CONFIG> keyboardAssignDic1p = new Dictionary<KeyCode, BUTTON_CONFIG>()
		{
			{ KeyCode.W       	,  BUTTON_CONFIG.UP    },
			{ KeyCode.S       	,  BUTTON_CONFIG.DOWN   },
			{ KeyCode.A       	,  BUTTON_CONFIG.LEFT   },
			{ KeyCode.D       	,  BUTTON_CONFIG.RIGHT  },
			{ KeyCode.K       	,  BUTTON_CONFIG.BUBBLE1},
			{ KeyCode.J       	,  BUTTON_CONFIG.JUMP1  },
			{ KeyCode.I       	,  BUTTON_CONFIG.JUMP2  },
			{ KeyCode.U       	,  BUTTON_CONFIG.BUBBLE2},
			{ KeyCode.H       	,  BUTTON_CONFIG.SKILL1 },
			{ KeyCode.N       	,  BUTTON_CONFIG.SKILL2 },
			{ KeyCode.F7      	,  BUTTON_CONFIG.SCREEN_RATIO		},
			{ KeyCode.F6      	,  BUTTON_CONFIG.SCANLINE		},
			{ KeyCode.Escape  	,  BUTTON_CONFIG.PAUSE  },
		};

		/// <summary>
		/// Fixed keys that UpdateKeyboard checks after the configurable ones. They do not pass
		/// through the saved key configuration, so arrows, Return, Backspace and Escape always
		/// drive these bits whatever the player's remapping.
		/// </summary>
		private readonly Dictionary<PadKeyBit, KeyCode> keyboardAssignDicProxy = new Dictionary<PadKeyBit, KeyCode>(new PadKeyBitComparer())
		{
			{ PadKeyBit.PAD_1_UP,      KeyCode.UpArrow    },
			{ PadKeyBit.PAD_1_DOWN,    KeyCode.DownArrow  },
			{ PadKeyBit.PAD_1_LEFT,    KeyCode.LeftArrow  },
			{ PadKeyBit.PAD_1_RIGHT,   KeyCode.RightArrow },
			{ PadKeyBit.PAD_1_A,       KeyCode.Return     },
			{ PadKeyBit.PAD_1_B,       KeyCode.Backspace  },
			{ PadKeyBit.PAD_1_PLUS,    KeyCode.Escape     },

			{ PadKeyBit.PAD_2_UP,      KeyCode.UpArrow    },
			{ PadKeyBit.PAD_2_DOWN,    KeyCode.DownArrow  },
			{ PadKeyBit.PAD_2_LEFT,    KeyCode.LeftArrow  },
			{ PadKeyBit.PAD_2_RIGHT,   KeyCode.RightArrow },
			{ PadKeyBit.PAD_2_A,       KeyCode.Return     },
			{ PadKeyBit.PAD_2_B,       KeyCode.Backspace  },
			{ PadKeyBit.PAD_2_PLUS,    KeyCode.Escape     },

			{ PadKeyBit.PAD_3_UP,      KeyCode.UpArrow    },
			{ PadKeyBit.PAD_3_DOWN,    KeyCode.DownArrow  },
			{ PadKeyBit.PAD_3_LEFT,    KeyCode.LeftArrow  },
			{ PadKeyBit.PAD_3_RIGHT,   KeyCode.RightArrow },
			{ PadKeyBit.PAD_3_A,       KeyCode.Return     },
			{ PadKeyBit.PAD_3_B,       KeyCode.Backspace  },
			{ PadKeyBit.PAD_3_PLUS,    KeyCode.Escape     },

			{ PadKeyBit.PAD_4_UP,      KeyCode.UpArrow    },
			{ PadKeyBit.PAD_4_DOWN,    KeyCode.DownArrow  },
			{ PadKeyBit.PAD_4_LEFT,    KeyCode.LeftArrow  },
			{ PadKeyBit.PAD_4_RIGHT,   KeyCode.RightArrow },
			{ PadKeyBit.PAD_4_A,       KeyCode.Return     },
			{ PadKeyBit.PAD_4_B,       KeyCode.Backspace  },
			{ PadKeyBit.PAD_4_PLUS,    KeyCode.Escape     },
		};

		/// <summary>
		/// Number of analog axes per controller type. Each row of axisFormat and all of
		/// selectAxisFormat have this length.
		/// </summary>
		private const int axisFormatMax = 8;
		/// <summary>
		/// Unity input-axis names, one row per PadType value: row 0 for the keyboard, 1 for Xbox
		/// and 2 for PS4. {0} is replaced by the player number. Columns are left stick H/V, D-pad
		/// H/V, L2, R2 and right stick H/V, the order GetAxisFromKeyBit assumes. Every name must
		/// exist in the project's input axes for Input.GetAxis to accept it.
		/// </summary>
		private readonly string[, ] axisFormat = new string[3, axisFormatMax]
		{
			{
				"STEAM_DS4_{0}P_LSTICK_H",      "STEAM_DS4_{0}P_LSTICK_V",
				"STEAM_DS4_{0}P_D-PAD_H",       "STEAM_DS4_{0}P_D-PAD_V",
				"STEAM_DS4_{0}P_L2",            "STEAM_DS4_{0}P_R2",
				"STEAM_DS4_{0}P_RSTICK_H",      "STEAM_DS4_{0}P_RSTICK_V",
			},
			{
				"STEAM_XONE_{0}P_LSTICK_H",     "STEAM_XONE_{0}P_LSTICK_V",
				"STEAM_XONE_{0}P_D-PAD_H",      "STEAM_XONE_{0}P_D-PAD_V",
				"STEAM_XONE_{0}P_L2",           "STEAM_XONE_{0}P_R2",
				"STEAM_XONE_{0}P_RSTICK_H",     "STEAM_XONE_{0}P_RSTICK_V",
			},
			{
				"STEAM_DS4_{0}P_LSTICK_H",      "STEAM_DS4_{0}P_LSTICK_V",
				"STEAM_DS4_{0}P_D-PAD_H",       "STEAM_DS4_{0}P_D-PAD_V",
				"STEAM_DS4_{0}P_L2",            "STEAM_DS4_{0}P_R2",
				"STEAM_DS4_{0}P_RSTICK_H",      "STEAM_DS4_{0}P_RSTICK_V",
			},
		};

		/// <summary>
		/// Scratch row of axis names that UpdateGamePad fills for the slot being polled and
		/// GetAxisFromKeyBit reads. It is valid only during that slot's poll.
		/// </summary>
		string[] selectAxisFormat = new string[axisFormatMax];
		/// <summary>
		/// For each player row, the ten bits whose state comes from axes rather than buttons. The
		/// column order is Up, Down, Left, Right, L2, R2, R_Up, R_Down, R_Left, R_Right, matching
		/// the branches of GetAxisFromKeyBit. Rows 2 and 3 name PAD_1 bits in the right-stick
		/// columns, whose values equal the pad-3 and pad-4 right-stick bits.
		/// </summary>
		readonly PadKeyBit[,] playerKeyBit = new PadKeyBit[4, 10]
		{
			{ PadKeyBit.PAD_1_UP, PadKeyBit.PAD_1_DOWN, PadKeyBit.PAD_1_LEFT, PadKeyBit.PAD_1_RIGHT, PadKeyBit.PAD_1_L2, PadKeyBit.PAD_1_R2, PadKeyBit.PAD_1_R_UP, PadKeyBit.PAD_1_R_DOWN, PadKeyBit.PAD_1_R_LEFT, PadKeyBit.PAD_1_R_RIGHT},
			{ PadKeyBit.PAD_2_UP, PadKeyBit.PAD_2_DOWN, PadKeyBit.PAD_2_LEFT, PadKeyBit.PAD_2_RIGHT, PadKeyBit.PAD_2_L2, PadKeyBit.PAD_2_R2, PadKeyBit.PAD_2_R_UP, PadKeyBit.PAD_2_R_DOWN, PadKeyBit.PAD_2_R_LEFT, PadKeyBit.PAD_2_R_RIGHT},
			{ PadKeyBit.PAD_3_UP, PadKeyBit.PAD_3_DOWN, PadKeyBit.PAD_3_LEFT, PadKeyBit.PAD_3_RIGHT, PadKeyBit.PAD_3_L2, PadKeyBit.PAD_3_R2, PadKeyBit.PAD_1_A, PadKeyBit.PAD_1_B, PadKeyBit.PAD_1_X, PadKeyBit.PAD_1_Y},
			{ PadKeyBit.PAD_4_UP, PadKeyBit.PAD_4_DOWN, PadKeyBit.PAD_4_LEFT, PadKeyBit.PAD_4_RIGHT, PadKeyBit.PAD_4_L2, PadKeyBit.PAD_4_R2, PadKeyBit.PAD_1_L1, PadKeyBit.PAD_1_R1, PadKeyBit.PAD_1_L2, PadKeyBit.PAD_1_R2},
		};

		/// <summary>
		/// Copy of one playerKeyBit row as raw longs, loaded by UpdateGamePad before it calls
		/// GetAxisFromKeyBit.
		/// </summary>
		long[] selectPlayerKeyBit = new long[10];



		/// <summary>
		/// Logical KeyID to the BUTTON_CONFIG whose saved assignment GeKeyAssign looks up. KeyIDs
		/// missing here, such as A, B, L, R, PLUS, MINUS, the right-stick directions, L3 and R3,
		/// make GeKeyAssign return NONE. IsPadTriggerKey, IsPadPressKey and IsPadReleaseKey then
		/// return false for them.
		/// </summary>
		private readonly Dictionary<KeyID, BUTTON_CONFIG> assignDic = new Dictionary<KeyID, BUTTON_CONFIG>()
		{
			{ KeyID.UP,				BUTTON_CONFIG.UP          },
			{ KeyID.DOWN,			BUTTON_CONFIG.DOWN        },
			{ KeyID.LEFT,			BUTTON_CONFIG.LEFT        },
			{ KeyID.RIGHT,			BUTTON_CONFIG.RIGHT       },
			{ KeyID.ENTER,			BUTTON_CONFIG.JUMP1       },
			{ KeyID.X,				BUTTON_CONFIG.BUBBLE2     },
			{ KeyID.CANCEL,			BUTTON_CONFIG.BUBBLE1     },
			{ KeyID.Y,				BUTTON_CONFIG.JUMP2       },
			{ KeyID.L1,				BUTTON_CONFIG.SKILL1      },
			{ KeyID.R1,				BUTTON_CONFIG.SKILL2      },
			{ KeyID.PAUSE,			BUTTON_CONFIG.PAUSE       },
			{ KeyID.L2,				BUTTON_CONFIG.SCREEN_RATIO      },
			{ KeyID.R2,				BUTTON_CONFIG.SCANLINE      },
			{ KeyID.JUMP,			BUTTON_CONFIG.JUMP        },
			{ KeyID.SHOT,			BUTTON_CONFIG.BUBBLE      },
			{ KeyID.SKILL,			BUTTON_CONFIG.SKILL       },
			{ KeyID.ANY,			BUTTON_CONFIG.ANY         },
		};


		/// <summary>
		/// Keyboard bits for each single BUTTON_CONFIG, always in pad-1 bits. UpdateKeyboard has
		/// already applied the player's remapping when it set these bits, so the query side needs
		/// only this fixed table.
		/// </summary>
		private readonly Dictionary<BUTTON_CONFIG, PadKeyBit> KeyboardDefaultAssignDic2 = new Dictionary<BUTTON_CONFIG, PadKeyBit>()
		{
			{ BUTTON_CONFIG.UP    ,    PadKeyBit.PAD_1_UP      },
			{ BUTTON_CONFIG.DOWN  ,    PadKeyBit.PAD_1_DOWN    },
			{ BUTTON_CONFIG.LEFT  ,    PadKeyBit.PAD_1_LEFT    },
			{ BUTTON_CONFIG.RIGHT ,    PadKeyBit.PAD_1_RIGHT   },
			{ BUTTON_CONFIG.BUBBLE1,   PadKeyBit.PAD_1_B       },
			{ BUTTON_CONFIG.BUBBLE2,   PadKeyBit.PAD_1_X       },
			{ BUTTON_CONFIG.JUMP1 ,    PadKeyBit.PAD_1_A       },
			{ BUTTON_CONFIG.JUMP2 ,    PadKeyBit.PAD_1_Y       },
			{ BUTTON_CONFIG.SKILL1,    PadKeyBit.PAD_1_L1      },
			{ BUTTON_CONFIG.SKILL2,    PadKeyBit.PAD_1_R1      },
			{ BUTTON_CONFIG.PAUSE ,    PadKeyBit.PAD_1_PLUS | PadKeyBit.PAD_1_MINUS },
			{ BUTTON_CONFIG.SCREEN_RATIO ,    PadKeyBit.PAD_1_L2      },
			{ BUTTON_CONFIG.SCANLINE ,    PadKeyBit.PAD_1_R2      },
		};

		/// <summary>
		/// The four fields hold the raw values of the first four axes (left stick H/V, D-pad H/V)
		/// as last read by GetAxisFromKeyBit. They are overwritten on each call, so after Update
		/// they reflect the last gamepad slot polled.
		/// </summary>
		public float axis0 = 0;
		public float axis1 = 0;
		public float axis2 = 0;
		public float axis3 = 0;

		/// <summary>
		/// Stick and trigger threshold. The negative-side checks use the literal -0.3f, which has
		/// the same magnitude.
		/// </summary>
		private const float stickDead = 0.3f;

		/// <summary>
		/// Number of joystick slots, used to size hasSetupPad and padNames and to cap joystick
		/// detection in Awake.
		/// </summary>
		private readonly int userSlotNumber = 4;
		/// <summary>
		/// Slot index to joystick or player index: slot 0 holds 20, and slots 1 to 4 hold 0 to 3.
		/// It indexes Input.GetJoystickNames, hasSetupPad and the rows of playerKeyBit. Its length
		/// (5) sizes all per-slot arrays.
		/// </summary>
		private int[] padIds = { 20, 0, 1, 2, 3};
		/// <summary>
		/// trgButtons holds bits newly down this frame, rlsButtons bits newly up, prsButtons bits
		/// currently down, and preButtons the previous frame's prsButtons, all per slot.
		/// </summary>
		private long[] trgButtons;
		private long[] rlsButtons;
		private long[] prsButtons;
		private long[] preButtons;
		private bool[] padStates;
		/// <summary>
		/// ゲームスタート時の登録したPad状態を保存しておく配列
		/// </summary>
		[SerializeField]
		private bool[] hasSetupPad;
		/// <summary>
		/// 登録したpadのタイプを保存しておく配列
		/// </summary>
		[SerializeField]
		private PadType[] padTypes;
		/// <summary>
		/// Joystick names captured in Awake. IsPadConnected(int) counts a joystick as connected
		/// only while the same name is still reported at the same index.
		/// </summary>
		[SerializeField]
		private string[] padNames;
		/// <summary>
		/// Slot that holds the keyboard, chosen in Awake. Update polls that slot with
		/// UpdateKeyboard and keeps its preButtons when joysticks drop.
		/// </summary>
		[SerializeField]
		private PadID keyboardAssignedPad;
		/// <summary>
		/// controllerの操作取得に使用
		/// </summary>
		[SerializeField]
		private PadID[] controllerType;
		/// <summary>
		/// controllerの1,2,3,4,Pの値設定用
		/// </summary>
		[SerializeField]
		private PadID[] controllerPadID;

		/// <summary>
		/// Seconds player 1's controller may stay disconnected before Update releases its
		/// registration and forces the controller settings menu open.
		/// </summary>
		private const float DISCONNECT_TIME = 3.0f;

		/// <summary>
		/// コントローラー切断から操作を受け付けなくなるまでのタイマー
		/// </summary>
		private float disconnectTimer;

		/// <summary>
		/// Returns the cached instance, else one found in the scene, else a new GameObject with the
		/// component that is kept across scene loads. DontDestroyOnLoad is applied only in that
		/// last case.
		/// </summary>
		public static InputManager Instance
		{
			get
			{                
				if (singletonInstance == null)
				{
					singletonInstance = FindObjectOfType(typeof(InputManager)) as InputManager;
					if (singletonInstance == null)
					{
						GameObject singleton = new GameObject (typeof (InputManager).ToString());
						singletonInstance = singleton.AddComponent<InputManager> ();
						DontDestroyOnLoad(singleton);
					}
				}

				return singletonInstance;
			}
		}

		/// <summary>
		/// HANDHELD and PAD_1 both give 0, and PAD_n gives n - 1.
		/// </summary>
		int GetPlID(PadID padId)
		{
			if(padId != PadID.HANDHELD) return ((int)padId) - 1;
			else return 0;
		}

		/// <summary>
		/// Thin forwarding wrappers. The PLAYER_CTRL overloads reach a PadID through the IsPad*Key
		/// overloads, which use player + 1.
		/// </summary>
		public bool IsNpadTriggerKey(KeyID key, PadID padId = PadID.PAD_1, bool fixed_padID = false)
		{
			return IsPadTriggerKey(key, padId, fixed_padID);
		}
		public bool IsNpadTriggerKey(KeyID key, PLAYER_CTRL playerCtrl)
		{
			return IsPadTriggerKey(key, playerCtrl);
		}

		public bool IsNpadReleaseKey(KeyID key, PadID padId = PadID.PAD_1, bool fixed_padID = false)
		{
			return IsPadReleaseKey(key, padId, fixed_padID);
		}
		public bool IsNpadReleaseKey(KeyID key, PLAYER_CTRL playerCtrl)
		{
			return IsPadReleaseKey(key, playerCtrl);
		}

		public bool IsNpadPressKey(KeyID key, PadID padId = PadID.PAD_1, bool fixed_padID = false)
		{
			return IsPadPressKey(key, padId, fixed_padID);
		}
		public bool IsNpadPressKey(KeyID key, PLAYER_CTRL playerCtrl)
		{
			return IsPadPressKey(key, playerCtrl);
		}

		public bool IsNpadRepeatKey(KeyID key, PadID padId = PadID.PAD_1)
		{
			return IsPadRepeatKey(key, padId);
		}
		public bool IsNpadRepeatKey(KeyID key, PLAYER_CTRL playerCtrl)
		{
			return IsPadRepeatKey(key, playerCtrl);
		}

		/// <summary>
		/// Q is tested as a key-down edge, but the pad combinations use held state. Holding
		/// A+B+L1+R1, or L2+R2, on PAD_1 therefore returns true on every frame while they stay
		/// down.
		/// </summary>
		public bool IsSoftReset()
		{
			if(disableSoftReset) return false;
			if(isRandomInput) return false;

			if(Input.GetKeyDown(KeyCode.Q) ||
			   (Instance.IsNpadPressKey(InputManager.KeyID.A, PadID.PAD_1) &&
			   Instance.IsNpadPressKey(InputManager.KeyID.B, PadID.PAD_1) &&
			   Instance.IsNpadPressKey(InputManager.KeyID.L1, PadID.PAD_1) &&
			   Instance.IsNpadPressKey(InputManager.KeyID.R1, PadID.PAD_1)) ||
			   (Instance.IsNpadPressKey(InputManager.KeyID.L2, PadID.PAD_1) &&
			   Instance.IsNpadPressKey(InputManager.KeyID.R2, PadID.PAD_1)))
				return true;
			else return false;
		}

		public bool IsApplicationQuit()
		{
			if(disableSoftReset) return false;
			if(isRandomInput) return false;

			// Alt must be held, and F4 counts only on the frame it goes down.
			if(Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
			{
				if(Input.GetKeyDown(KeyCode.F4))
					return true;
			}
			return false;
		}


        // フルスクリーン切替え(F11)をゲーム中でも使えるように
		public bool IsScreenModeSwitch()
		{
			// Shares the same guards as soft reset, so F11 is ignored while disableSoftReset or
			// isRandomInput is set.
			if(disableSoftReset) return false;
			if(isRandomInput) return false;

			if(Input.GetKeyDown(KeyCode.F11))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// HANDHELD and any unlisted value use pad 1's table.
		/// </summary>
		private Dictionary<KeyID, PadKeyBit> GetPadAssign(PadID padId)
		{
			switch(padId)
			{
				case PadID.HANDHELD	: return pad1AssignDic;
				case PadID.PAD_1	: return pad1AssignDic;
				case PadID.PAD_2	: return pad2AssignDic;
				case PadID.PAD_3	: return pad3AssignDic;
				case PadID.PAD_4	: return pad4AssignDic;
			}
			return pad1AssignDic;
		}

		/// <summary>
		/// padId is ignored, and the result is always in pad-1 bits. First throws
		/// InvalidOperationException for a config not in the table. GeKeyAssign sends only single
		/// configs, since it splits JUMP, BUBBLE, SKILL and ANY, and all of those are keys here.
		/// </summary>
		public PadKeyBit GetPadAssignKeyboard(PadID padId, BUTTON_CONFIG config)
		{
			return KeyboardDefaultAssignDic2.First(x => x.Key == config).Value;
		}

		/// <summary>
		/// keyId comes from the saved key configuration. The indexer on the last line throws
		/// KeyNotFoundException for a KeyID absent from the pad table, such as L3, R3 or NUM.
		/// </summary>
		private PadKeyBit GetPadAssignGamePad(PadID padId, KeyID keyId)
		{
			if(keyId == KeyID.NONE)		return PadKeyBit.NONE;

			Dictionary<KeyID, PadKeyBit> config_dic;
			switch(padId)
			{
				case PadID.HANDHELD	: config_dic = pad1AssignDic; break;
				case PadID.PAD_1	: config_dic = pad1AssignDic; break;
				case PadID.PAD_2	: config_dic = pad2AssignDic; break;
				case PadID.PAD_3	: config_dic = pad3AssignDic; break;
				case PadID.PAD_4	: config_dic = pad4AssignDic; break;
				default				: config_dic = pad1AssignDic; break;
			}

			return config_dic[keyId];
		}

		/// <summary>
		/// 指定「入力パッド」でのパッドボタン押下状態を、スタティックで保持しているパッド別コンフィグを参照しながら調べる
		/// </summary>
		private PadKeyBit GetAssignPadKeyBit(PadID padId, PadID padId2, PadType padType, BUTTON_CONFIG config, PadKeyBit padKeyBit)
		{
			// The saved setting is chosen by padId2, the logical pad the caller asked about. The
			// bits come from padId, the controller slot that drives it.
			KeyconfigSetting setting = GlobalData.Instance.saveData.param.keyconfigSettings[(int)padId2];

			PadKeyBit ret_val = padKeyBit;
			// For the keyboard the bits come from the fixed default table, because UpdateKeyboard
			// has already tested the remapped key when it set the bit for that config.
			if(padType == PadType.TYPE_KEYBOARD)
			{
				setting.GetKeyConfigIndex(padType, (int)config);
				ret_val |= GetPadAssignKeyboard(padId2, config);
			}
			else
			{
				// For a gamepad the saved value is a KeyID index. It is looked up in the
				// controller slot's pad table and ORed into the running mask.
				var key_id = (KeyID) setting.GetKeyConfigIndex(padType, (int)config);
				ret_val |= GetPadAssignGamePad(padId, key_id);
			}

			return ret_val;
		}

		// 「入力パッド」で指定されたキーに対し、入力判定をするための、各U3D物理キーの生値ビット列を取ってくる
		// （ゲーム上の「物理キー」はXBOX1のコンフィグに基づく）
		private PadKeyBit GeKeyAssign(PadID padId, PadID padId2, KeyID keyID)
		{
			PadKeyBit ret_val = PadKeyBit.NONE;

			// NONE is returned, so the query is false, when no key configuration is saved for the
			// logical pad or the key is NONE.
			if(GlobalData.Instance.saveData.param.keyconfigSettings[(int)padId2] == null || keyID == KeyID.NONE) return ret_val;

			// キーコンフィグの割当状況を参照する
			if(assignDic.ContainsKey(keyID))
			{
				BUTTON_CONFIG config = assignDic[keyID];
				// The controller slot's type decides between the keyboard and gamepad branches of
				// GetAssignPadKeyBit.
				PadType padType = Instance.GetPadType(padId);

				// Composite configs OR the bits of both halves, so either button satisfies the
				// query. ANY covers the six action buttons (both BUBBLE, JUMP and SKILL variants)
				// but not directions or pause.
				switch(config)
				{
					case BUTTON_CONFIG.BUBBLE:
						ret_val = GetAssignPadKeyBit(padId, padId2, padType, BUTTON_CONFIG.BUBBLE1, ret_val);
						ret_val = GetAssignPadKeyBit(padId, padId2, padType, BUTTON_CONFIG.BUBBLE2, ret_val);
						break;

					case BUTTON_CONFIG.JUMP:
						ret_val = GetAssignPadKeyBit(padId, padId2, padType, BUTTON_CONFIG.JUMP1, ret_val);
						ret_val = GetAssignPadKeyBit(padId, padId2, padType, BUTTON_CONFIG.JUMP2, ret_val);
						break;

					case BUTTON_CONFIG.SKILL:
						ret_val = GetAssignPadKeyBit(padId, padId2, padType, BUTTON_CONFIG.SKILL1, ret_val);
						ret_val = GetAssignPadKeyBit(padId, padId2, padType, BUTTON_CONFIG.SKILL2, ret_val);
						break;

					case BUTTON_CONFIG.ANY:
						ret_val = GetAssignPadKeyBit(padId, padId2, padType, BUTTON_CONFIG.BUBBLE1, ret_val);
						ret_val = GetAssignPadKeyBit(padId, padId2, padType, BUTTON_CONFIG.BUBBLE2, ret_val);
						ret_val = GetAssignPadKeyBit(padId, padId2, padType, BUTTON_CONFIG.JUMP1, ret_val);
						ret_val = GetAssignPadKeyBit(padId, padId2, padType, BUTTON_CONFIG.JUMP2, ret_val);
						ret_val = GetAssignPadKeyBit(padId, padId2, padType, BUTTON_CONFIG.SKILL1, ret_val);
						ret_val = GetAssignPadKeyBit(padId, padId2, padType, BUTTON_CONFIG.SKILL2, ret_val);
						break;

					default:
						ret_val = GetAssignPadKeyBit(padId, padId2, padType, config, ret_val);
						break;
				}
			}

			return ret_val;
		}

		/// <summary>
		/// Selects the TYPE_A or TYPE_B JUMP/SHOT table for the pad. HANDHELD and unlisted values
		/// use pad 1.
		/// </summary>
		private Dictionary<KeyID, PadKeyBit> GetPadAssignType(PadID padId, CTRL_TYPE type)
		{
			switch(padId)
			{
				case PadID.HANDHELD	:{ return (type == CTRL_TYPE.TYPE_A)? pad1AssignDicTypeA : pad1AssignDicTypeB; }
				case PadID.PAD_1	:{ return (type == CTRL_TYPE.TYPE_A)? pad1AssignDicTypeA : pad1AssignDicTypeB; }
				case PadID.PAD_2	:{ return (type == CTRL_TYPE.TYPE_A)? pad2AssignDicTypeA : pad2AssignDicTypeB; }
				case PadID.PAD_3	:{ return (type == CTRL_TYPE.TYPE_A)? pad3AssignDicTypeA : pad3AssignDicTypeB; }
				case PadID.PAD_4	:{ return (type == CTRL_TYPE.TYPE_A)? pad4AssignDicTypeA : pad4AssignDicTypeB; }
			}
			return (type == CTRL_TYPE.TYPE_A)? pad1AssignDicTypeA : pad1AssignDicTypeB;
		}

		/// <summary>
		/// Reports whether an axis-driven bit is active for the slot UpdateGamePad is polling. It
		/// needs selectAxisFormat and selectPlayerKeyBit loaded first. The match is by exact value,
		/// so only single-bit values hit a branch. playerId fills {0} as playerId + 1, so the
		/// default -1 gives 0.
		/// </summary>
		private bool GetAxisFromKeyBit(PadKeyBit padKeyBit, int playerId = -1)
		{
			axis0 = Input.GetAxis(string.Format(selectAxisFormat[0], playerId + 1));
			axis1 = Input.GetAxis(string.Format(selectAxisFormat[1], playerId + 1));
			axis2 = Input.GetAxis(string.Format(selectAxisFormat[2], playerId + 1));
			axis3 = Input.GetAxis(string.Format(selectAxisFormat[3], playerId + 1));

			// Up
			if((long)padKeyBit == selectPlayerKeyBit[0])
			{
				var ret = 0;
				ret |= (Input.GetAxis(string.Format(selectAxisFormat[1], playerId + 1)) < -0.3f ? 1 : 0);     // Stick
				ret |= (Input.GetAxis(string.Format(selectAxisFormat[3], playerId + 1)) > +stickDead ? 1 : 0);   // D-Pad

				return ret > 0;
			}
			// Down
			else if((long)padKeyBit == selectPlayerKeyBit[1])
			{
				var ret = 0;
				ret |= (Input.GetAxis(string.Format(selectAxisFormat[1], playerId + 1)) > +stickDead ? 1 : 0);
				ret |= (Input.GetAxis(string.Format(selectAxisFormat[3], playerId + 1)) < -0.3f ? 1 : 0);

				return ret > 0;
			}
			// Left
			else if((long)padKeyBit == selectPlayerKeyBit[2])
			{
				var ret = 0;
				ret |= (Input.GetAxis(string.Format(selectAxisFormat[0], playerId + 1)) < -0.3f ? 1 : 0);
				ret |= (Input.GetAxis(string.Format(selectAxisFormat[2], playerId + 1)) < -0.3f ? 1 : 0);

				return ret > 0;
			}
			// Right
			else if((long)padKeyBit == selectPlayerKeyBit[3])
			{
				var ret = 0;
				ret |= (Input.GetAxis(string.Format(selectAxisFormat[0], playerId + 1)) > +stickDead ? 1 : 0);
				ret |= (Input.GetAxis(string.Format(selectAxisFormat[2], playerId + 1)) > +stickDead ? 1 : 0);

				return ret > 0;
			}
			// L2
			else if((long)padKeyBit == selectPlayerKeyBit[4])
			{
				// The triggers read as pressed once their axis passes +0.3, and they have no
				// negative side.
				return (Input.GetAxis(string.Format(selectAxisFormat[4], playerId + 1)) > +stickDead);
			}
			// R2
			else if((long)padKeyBit == selectPlayerKeyBit[5])
			{
				return (Input.GetAxis(string.Format(selectAxisFormat[5], playerId + 1)) > +stickDead);
			}
			// R_Up
			else if((long)padKeyBit == selectPlayerKeyBit[6])
			{
				var ret = 0;
				ret |= (Input.GetAxis(string.Format(selectAxisFormat[7], playerId + 1)) < -0.3f ? 1 : 0);       // Stick

				return ret > 0;
			}
			// R_Down
			else if((long)padKeyBit == selectPlayerKeyBit[7])
			{
				var ret = 0;
				ret |= (Input.GetAxis(string.Format(selectAxisFormat[7], playerId + 1)) > +stickDead ? 1 : 0);

				return ret > 0;
			}
			// R_Left
			else if((long)padKeyBit == selectPlayerKeyBit[8])
			{
				var ret = 0;
				ret |= (Input.GetAxis(string.Format(selectAxisFormat[6], playerId + 1)) < -0.3f ? 1 : 0);

				return ret > 0;
			}
			// R_Right
			else if((long)padKeyBit == selectPlayerKeyBit[9])
			{
				var ret = 0;
				ret |= (Input.GetAxis(string.Format(selectAxisFormat[6], playerId + 1)) > +stickDead ? 1 : 0);

				return ret > 0;
			}

			return false;
		}

		private void SwapEnterButton(ref KeyID key, PadID padId)
		{
		}

		/// <summary>
		/// Unlike IsPadTriggerKey, this checks the built-in tables rather than the saved key
		/// configuration. The TYPE_A table is chosen from the logical pad, but the mask and the
		/// fallback table use the registered controller slot. An unregistered pad gives false.
		/// </summary>
		public bool GetPadTriggerKey(KeyID key, PadID padId)
		{
			var padAssign = GetPadAssignType(padId, CTRL_TYPE.TYPE_A);

			padId = GetControllerType(padId);

			if(padId == PadID.NUM) return false;

			if(padAssign.ContainsKey(key))	return ((trgButtons[(int)padId] & (long)(padAssign[key])) > 0);
			else
			{
				SwapEnterButton(ref key, padId);

				padAssign = GetPadAssign(padId);
				if(padAssign.ContainsKey(key))	return ((trgButtons[(int)padId] & (long)(padAssign[key])) > 0);
			}

			return false;
		}

		/// <summary>
		/// Resolves the logical pad to its registered slot, and returns false if none is
		/// registered. With fixed_padID the given PadID is used as the slot directly, which
		/// SetPlayerController uses to probe slots that are not yet registered. It is true when any
		/// bit assigned to the key went down this frame.
		/// </summary>
		public bool IsPadTriggerKey(KeyID key, PadID padId = PadID.PAD_1, bool fixed_padID = false)
		{
			PadID conPadId = GetControllerType(padId);
			if(fixed_padID) conPadId = padId; 

			if(conPadId == PadID.NUM) return false;

			var padAssign = GeKeyAssign(conPadId, padId, key);

			if(padAssign != PadKeyBit.NONE)	return ((trgButtons[(int)conPadId] & (long)(padAssign)) > 0);

			return false;
		}

		public bool IsPadTriggerKey(KeyID key, PLAYER_CTRL playerCtrl, bool fixed_padID = false)
		{
			// PLAYER_CTRL values map to PadIDs offset by one, so the first player becomes PAD_1.
			int padId = (int)playerCtrl + 1;

			return IsPadTriggerKey(key, (PadID)padId, fixed_padID);
		}

		public bool IsPadReleaseKey(KeyID key, PadID padId = PadID.PAD_1, bool fixed_padID = false)
		{
			PadID conPadId = GetControllerType(padId);
			if(fixed_padID) conPadId = padId; 

			if(conPadId == PadID.NUM) return false;

			var padAssign = GeKeyAssign(conPadId, padId, key);
			// Same resolution as the trigger test, checked against the bits that went up this
			// frame.
			if(padAssign != PadKeyBit.NONE)	return ((rlsButtons[(int)conPadId] & (long)(padAssign)) > 0);

			return false;
		}

		public bool IsPadReleaseKey(KeyID key, PLAYER_CTRL playerCtrl)
		{
			int padId = (int)playerCtrl + 1;

			return IsPadReleaseKey(key, (PadID)padId);
		}

		public bool IsPadPressKey(KeyID key, PadID padId = PadID.PAD_1, bool fixed_padID = false)
		{
			PadID conPadId = GetControllerType(padId);
			if(fixed_padID) conPadId = padId; 

			if(conPadId == PadID.NUM) return false;

			var padAssign = GeKeyAssign(conPadId, padId, key);
			// Same resolution, checked against the bits held this frame. Update's repeat timers
			// depend on this method.
			if(padAssign != PadKeyBit.NONE)	return ((prsButtons[(int)conPadId] & (long)(padAssign)) > 0);

			return false;
		}

		public bool IsPadPressKey(KeyID key, PLAYER_CTRL playerCtrl)
		{
			int padId = (int)playerCtrl + 1;

			return IsPadPressKey(key, (PadID)padId);
		}

		/// <summary>
		/// Returns true on the frame the key goes down, then on each repeat tick. repInput is
		/// indexed by the logical padId, the same index Update uses when filling it.
		/// </summary>
		public bool IsPadRepeatKey(KeyID key, PadID padId = PadID.PAD_1)
		{
			if(IsPadTriggerKey(key, padId))
				return true;

			SwapEnterButton(ref key, padId);

			PadID conPadId = GetControllerType(padId);
			if(conPadId == PadID.NUM) return false;

			return repInput[(int)padId, (int)((long)key)];
		}

		public bool IsPadRepeatKey(KeyID key, PLAYER_CTRL playerCtrl)
		{
			int padId = (int)playerCtrl + 1;

			return IsPadRepeatKey(key, (PadID)padId);
		}

		// 1Pがいずれかのボタンを押せばtrueを返す
		public bool DecideJoyConMode()
		{
			// ANY covers only the six action buttons, so a direction or pause press does not
			// count.
			if(	IsPadTriggerKey(KeyID.ANY, PadID.PAD_1))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Stores the previous value of the permission flag for UndoIsButtonSettingMenu and sets
		/// both the permission flag and the display flag.
		/// </summary>
		public void SetIsButtonSettingMenu(bool _setFlg, bool _disp = true)
		{
			isPrevButtonSettingMenu = isButtonSettingMenu;
			isButtonSettingMenu = _setFlg;
			isButtonSettingMenuDisp = _disp;
		}

		public void UndoIsButtonSettingMenu()
		{
			// Only the permission flag is restored. isButtonSettingMenuDisp keeps the value it was
			// given by the last SetIsButtonSettingMenu call.
			isButtonSettingMenu = isPrevButtonSettingMenu;
		}

		public bool IsButtonSettingMenu()
		{
			return isButtonSettingMenu;
		}

		public bool IsButtonSettingMenuDisp()
		{
			return isButtonSettingMenuDisp;
		}

		public void  ShowControllerSupport(bool isForce)
		{
			// Each guard below returns early. CallShowControllerSupportEnd is reached only when
			// none of them fire, including this first start call.
			if(!Singleton<Mother>.Instance.CallShowControllerSupportStart(isForce)) return;

			if(isRandomInput) return;

			//エラー対策
			if(!isForce && !isButtonSettingMenu) return;

			// System用のダイアログは出さないようにする
			if(Singleton<SystemUIManager>.Instance.IsConnectingDisp()) return;

			if(Singleton<SettingUIManager>.Instance == null) return;

			//エディットモードのキーコンフィグ呼び出しはStageEditModeUIManager側で行う
			if(Singleton<Mother>.Instance.CurrentSceneName() == SceneName.GetSceneName(SceneName.SceneID.SceneStageEditMode) && GlobalData.Instance.GetGameMode() == GAME_MODE.EDITOR)
			{
				if(Singleton<StageEditModeUIManager>.Instance.IsHide(StageEditModeUIManager.UI_KIND.BUTTON_SETTING))
				{
					Singleton<StageEditModeUIManager>.Instance.SetMode(StageEditModeUIManager.UI_MODE.BUTTON_SETTING);

					// The current frame's masks are cleared so later queries in this frame see
					// nothing down. preButtons is kept, so a button still held from before does
					// not count as a new trigger on the next frame.
					for(int i = 0; i < padIds.Length; i++)
					{
						trgButtons[i] = 0L;
						rlsButtons[i] = 0L;
						prsButtons[i] = 0L;
					}
				}
			}
			// 通常のキーコンフィグ処理呼び出し
			else
			{
				if(Singleton<SettingUIManager>.Instance.OpenButtonSettingMenu(false) == true)
				{

					for (int i = 0; i < padIds.Length; i++)
					{
						// コントローラータイプやコードを変えた時に押されたことになる組み合わせがあるので、ここで初期化

						trgButtons[i] = 0L;
						rlsButtons[i] = 0L;
						prsButtons[i] = 0L;
					}
				}
			}
			Singleton<Mother>.Instance.CallShowControllerSupportEnd();
		}

		/// <summary>
		/// Allocates every per-slot array and marks all types and registrations as NUM. Each
		/// controllerPadID entry starts equal to its own index. Joysticks present at start are then
		/// typed by name.
		/// </summary>
		void Awake()
		{
			trgButtons = new long[padIds.Length];
			rlsButtons = new long[padIds.Length];
			prsButtons = new long[padIds.Length];
			preButtons = new long[padIds.Length];
			padStates = new bool[padIds.Length];
			hasSetupPad = new bool[userSlotNumber];
			padNames = new string[userSlotNumber];
			padTypes = new PadType[padIds.Length];
			controllerType			= new PadID[padIds.Length];
			controllerPadID			= new PadID[padIds.Length];

			for(int i = 0; i < padIds.Length; i++)
			{
				padTypes[i] = PadType.NUM;
				controllerType[i]	= PadID.NUM;
				controllerPadID[i]	= (PadID)i;
			}



			string[] names = Input.GetJoystickNames();
			// Joystick i goes to slot i + 1, and at most four are examined. Empty names leave
			// their slot as NUM. The two listed names count as PS4, and any other non-empty name
			// counts as Xbox.
			for (int i = 0; i < System.Math.Min(names.Length, userSlotNumber); i++)
			{
				padNames[i] = names[i];

				if (!names[i].Equals(""))
				{
					if (names[i].Equals("Wireless Controller") || names[i].Equals("PlayStation 4 Controller"))
					{
						padTypes[System.Math.Min(i + 1, userSlotNumber)] = PadType.TYPE_PS4;
					}
					else
					{
						padTypes[System.Math.Min(i + 1, userSlotNumber)] = PadType.TYPE_XONE;
					}
					ToggleGamePad(false, i);
				}
			}

			// The keyboard takes the first slot after the detected joysticks. With four or more
			// joysticks it takes slot 0. Example: two names put the keyboard in slot 3.
			keyboardAssignedPad = (PadID)((names.Length >= userSlotNumber) ? 0 : (names.Length + 1));
			// The loop above filled only slots 1 to names.Length, so this slot holds no joystick
			// type. The keyboard type overwrites nothing.
			padTypes[(int)keyboardAssignedPad] = PadType.TYPE_KEYBOARD;
		}

		/// <summary>
		/// Rebuilds one joystick slot's masks. It loads that type's axis names and the player's
		/// axis-driven bits, then ORs in every PadKeyBit that is active through an axis or a mapped
		/// button. Finally it derives the edges from the previous frame.
		/// </summary>
		private void UpdateGamePad(int controller_idx)
		{
			int idx = controller_idx;

			trgButtons[idx] = 0;
			rlsButtons[idx] = 0;
			prsButtons[idx] = 0;

			long key = (long)PadKeyBit.NONE;

			// Any type other than TYPE_PS4 uses the Xbox button numbers.
			var dic = padTypes[idx] == PadType.TYPE_PS4 ? DS4PadAssignDic : XBoxOnePadAssignDic;

			for(int j = 0; j < axisFormatMax; j++)
			{
				// (int)padTypes[idx] selects the axisFormat row, so the slot's type must be a real
				// controller type (0 to 2) here.
				selectAxisFormat[j] = axisFormat[(int)padTypes[idx], j];
			}

			for(int i = 0; i < 10; ++i)
			{
				selectPlayerKeyBit[i] = (long)playerKeyBit[padIds[idx], i];
			}

			foreach(PadKeyBit padKeyBit in Enum.GetValues(typeof(PadKeyBit)))
			{
				if(GetAxisFromKeyBit(padKeyBit, padIds[idx]) || (dic.ContainsKey(padKeyBit) && Input.GetKey(dic[padKeyBit])))
					key |= (long)padKeyBit;
			}

			// Edge detection example: if pre is 0b01 and key is 0b11, then trg is 0b10, rls is 0
			// and prs is 0b11. If the next frame reads 0b10, trg is 0 and rls is 0b01.
			trgButtons[idx] = ~preButtons[idx] & key;
			rlsButtons[idx] = preButtons[idx] & ~key;
			prsButtons[idx] = key;
			preButtons[idx] = key;
		}

		/// <summary>
		/// Clears the pair only when both bits are set, so a single direction passes through. UP
		/// together with DOWN leaves neither.
		/// </summary>
		private void KeyBitClear(ref long buttons, long bit)
		{
			if((buttons & (bit)) == bit)
			{
				buttons &= ~bit;
			}
		}

		/// <summary>
		/// Rebuilds the keyboard slot's masks. conType is the controllerType entry registered to
		/// this slot, or the slot itself when none is. It selects which saved key configuration
		/// supplies the remapped keys.
		/// </summary>
		private void UpdateKeyboard(int controller_idx) // キーボードの場合
		{
			int idx = controller_idx;
			int conType = Instance.IsControllerType2((PadID)idx);
			if(conType == -1)
			{
				conType = idx;
			}
			trgButtons[idx] = 0;
			rlsButtons[idx] = 0;
			prsButtons[idx] = 0;

			long key = (long)PadKeyBit.NONE;

			foreach(PadKeyBit padKeyBit in Enum.GetValues(typeof(PadKeyBit)))
			{
				// キーボードの「押しているキー」
				if(keyboardAssignDic.ContainsKey(padKeyBit))
				{
					// The default key only selects a BUTTON_CONFIG through keyboardAssignDic1p.
					// The key actually tested is the one saved for that config. For example,
					// PAD_1_A's default J gives JUMP1, and the bit is set while JUMP1's configured
					// key is held.
					var keycode = keyboardAssignDic[padKeyBit];

					// 現在の押下状態を取得
					if(Input.GetKey((KeyCode)GlobalData.Instance.saveData.param.keyconfigSettings[conType].GetKeyConfigIndex(PadType.TYPE_KEYBOARD, (int)keyboardAssignDic1p[keycode])))
					{
						key |= (long)padKeyBit;
						// The continue skips the fixed-key check once a configurable key has set
						// the bit, since the bit is already on.
						continue;
					}
				}

				// 上記のシステムから外れる「押しているキー」対応、矢印キー
				if(keyboardAssignDicProxy.ContainsKey(padKeyBit))
				{
					// Checked only when the configurable key is not held, so either the remapped
					// key or the fixed key sets the bit.
					if(Input.GetKey(keyboardAssignDicProxy[padKeyBit]))
					{
						key |= (long)padKeyBit;
						continue;
					}
				}
			}

			// 上下・左右の同時押しは両方とも無効にする
			KeyBitClear(ref key, (long)(PadKeyBit.PAD_1_UP   | PadKeyBit.PAD_1_DOWN));
			KeyBitClear(ref key, (long)(PadKeyBit.PAD_1_LEFT | PadKeyBit.PAD_1_RIGHT));
			KeyBitClear(ref key, (long)(PadKeyBit.PAD_2_UP   | PadKeyBit.PAD_2_DOWN));
			KeyBitClear(ref key, (long)(PadKeyBit.PAD_2_LEFT | PadKeyBit.PAD_2_RIGHT));
			KeyBitClear(ref key, (long)(PadKeyBit.PAD_3_UP   | PadKeyBit.PAD_3_DOWN));
			KeyBitClear(ref key, (long)(PadKeyBit.PAD_3_LEFT | PadKeyBit.PAD_3_RIGHT));
			KeyBitClear(ref key, (long)(PadKeyBit.PAD_4_UP   | PadKeyBit.PAD_4_DOWN));
			KeyBitClear(ref key, (long)(PadKeyBit.PAD_4_LEFT | PadKeyBit.PAD_4_RIGHT));

			// Same edge derivation as UpdateGamePad, applied after the opposing-direction pairs
			// are cleared, so a cancelled pair produces no trigger.
			trgButtons[idx] = ~preButtons[idx] &  key;
			rlsButtons[idx] =  preButtons[idx] & ~key;
			prsButtons[idx] =                     key;
			preButtons[idx] =                     key;
		}




		//各プレイヤー毎操作デバイスタイプをセットする（操作をしたデバイスをセットする)
		//既に登録されている時は何もせずfalseを返す
		public bool SetPlayerController(PLAYER_CTRL _pl, bool _set_player1p = false)
		{
			// i is the controllerType entry for this player, an offset of one as in the
			// PLAYER_CTRL overloads. Nothing happens if that entry is already registered.
			int i = (int)_pl + 1;

			if (controllerType[i] != PadID.NUM) return false;

			bool isSetControllerType = false;

			// Probes raw slots 0 to 4 with fixed_padID and stops at the first slot that pressed an
			// action button this frame while not already registered.
			for (int j = 0; j < 5; j++)
			{
				i = j;
				if(IsNpadTriggerKey(KeyID.ANY, (PadID)i, true) && IsControllerType2((PadID)i) == -1)
				{
					isSetControllerType = true;
					break;
				}
			}

			if (isSetControllerType)
			{
				// The slot goes into the first free controllerType entry, which need not be the
				// entry for _pl. controllerPadID entries for the slot and that entry are then
				// swapped.
				int n = SetControllerType((PadID)i, -1);
				ChangePadType((PadID)i, (PadID)n);
				return true;
			}

			return false;
		}

		private void ClearInput()
		{
			for (int i = 0; i < trgButtons.Length; i++) trgButtons[i] = 0;
			for (int i = 0; i < rlsButtons.Length; i++) rlsButtons[i] = 0;
			for (int i = 0; i < prsButtons.Length; i++) prsButtons[i] = 0;
			for (int i = 0; i < preButtons.Length; i++) preButtons[i] = 0;
		}

		/// <summary>
		/// Order matters. Masks are rebuilt for every slot before the repeat loop, because that
		/// loop calls IsPadPressKey. Pause and disconnect handling comes last, so it sees this
		/// frame's triggers.
		/// </summary>
		void Update()
		{
			// padID毎に入力を更新する
			for (int k = 0; k < padIds.Length; k++)
			{
				//接続されているか、再接続したか確認する
				if (padTypes[k] != PadType.TYPE_KEYBOARD)
				{
					// The int overload checks joystick padIds[k] by name against the one recorded
					// in Awake.
					if (IsPadConnected(padIds[k]))
					{
						// A joystick found again is marked set up.
						if (!hasSetupPad[padIds[k]])
							ToggleGamePad(true, padIds[k]);
					}
					else
					{
						// Slot 0's padIds value is beyond hasSetupPad, so that slot is not toggled
						// here.
						if (padIds[k] < userSlotNumber) ToggleGamePad(false, padIds[k]);
						if (k != (int)keyboardAssignedPad)
						{
							// Keeping preButtons at zero while disconnected means a button held at
							// reconnection reports as a new trigger.
							preButtons[k] = 0;
						}
						if (padTypes[k] == PadType.NUM) continue;
						// Unregisters whichever entry points at this slot. When none does, t is
						// -1, and SetControllerType only writes NUM into the first entry that
						// already holds NUM, so nothing changes.
						int t = IsControllerType2((PadID)k);
						SetControllerType(PadID.NUM, t);
						continue;
					}
				}

				if (padTypes[k] == PadType.TYPE_KEYBOARD)
				{
					UpdateKeyboard(k);
				}
				else
					UpdateGamePad(k);

			}

			// Each PadID and each KeyID gets its own timer. Keys not held reset to zero, so a
			// release always restarts the first-repeat delay.
			for (int i = 0; i < 5; i++ )
			{
				for (int j = 0; j < (int)KeyID.NUM; j++)
				{
					repInput[i, j] = false;
					if (IsPadPressKey((KeyID)((long)j), (PadID)i))
					{
						repTimer[i, j] += Time.deltaTime;
						if (repTimer[i, j] >= (RepeatWait + RepeatWaitFirst))
						{
							repInput[i, j] = true;
							repTimer[i, j] = RepeatWaitFirst;
						}
					}
					else
					{
						repTimer[i, j] = 0.0f;
					}
				}
			}

			// ある一定時間、コントローラーの取り外しを検知したらソフトドロップ
			if (padIds[(int)keyboardAssignedPad] != 0 && !IsPadConnected(PadID.PAD_1))
			{
				disconnectTimer += Time.deltaTime;
			}
			else
			{
				disconnectTimer = 0.0f;
			}
			bool doSoftDrop = false;
			if (disconnectTimer >= DISCONNECT_TIME)
			{
				doSoftDrop = true;
			}

			// A soft drop or a player-1 pause trigger opens the controller settings. On the logo
			// and title scenes only the timer is reset.
			if(doSoftDrop || IsPadTriggerKey(KeyID.PAUSE))
			{
				string nowScene = Singleton<Mother>.Instance.CurrentSceneName();
				if(nowScene == "SceneLogo" || nowScene == "SceneTitle")
				{
					disconnectTimer = 0f;
					return;
				}

				if(doSoftDrop)
				{
					// 1Pのコントローラー登録を解除する
					SetControllerType(PadID.NUM, 1);
				}

				// disconnectTimer has not been reset yet, so the menu is forced exactly when this
				// frame's soft drop fired. A plain pause opens it unforced.
				ShowControllerSupport(disconnectTimer >= DISCONNECT_TIME);
				disconnectTimer = 0.0f;
			}
		}

		/// <summary>
		/// 登録したコントローラーの状態を切り替える
		/// </summary>
		private void ToggleGamePad(bool active, int playerId) {
			// playerId indexes hasSetupPad, which has userSlotNumber entries, so valid values are
			// 0 to 3.
			if (active)
			{
				hasSetupPad[playerId] = true;
			}

			else
			{
				hasSetupPad[playerId] = false;
			}
		}

		private bool IsPadConnected(int padId)
		{
			// The names are read fresh on each call. A different device reported at the same index
			// counts as not connected because its name differs from padNames.
			string[] names = Input.GetJoystickNames();

			return names.Length > padId && !string.IsNullOrEmpty(names[padId]) && names[padId].Equals(padNames[padId]);
		}


		/// <summary>
		/// ゲーム開始時の設定したコントローラー名と、今入力しているコントローラー名が等しいかを返す
		/// </summary>
		/// <returns><c>true</c> if this instance is pad connected the specified pad Id; otherwise, <c>false</c>.</returns>
		/// <param name="_padId">Pad identifier.</param>
		private bool IsPadConnected(PadID _padId)
		{
			// Entry 0 is never written by SetControllerType and stays NUM, so HANDHELD and any
			// unregistered pad read as not connected here.
			if(IsControllerType2(GetControllerType(_padId)) == -1) return false;

			var padId2 = GetControllerType(_padId);
			var padType = GetPadType(padId2);

			// The keyboard always counts as connected. A joystick slot is checked through its
			// joystick index padIds[slot].
			if(padType == PadType.TYPE_KEYBOARD)	return true;
			else if(	padType == PadType.TYPE_XONE ||
						padType == PadType.TYPE_PS4)		return IsPadConnected(padIds[(int)padId2]);

			return false;
		}

		/// <summary>
		/// コントローラータイプをセットするための物(タイプ取得)
		/// </summary>
		/// <returns>The pad type.</returns>
		/// <param name="padId">Pad identifier.</param>
		public PadType GetPadType(PadID padId)
		{
			// NUM, meaning no registered controller, gives NUM instead of indexing past the array.
			if(padId == PadID.NUM) return PadType.NUM;
			return padTypes[(int)padId];
		}

		/// <summary>
		/// 入力操作用コントローラー登録（入れ替え）
		/// この設定の入れ替えでゲーム中の操作ができるようになる。
		/// </summary>
		/// <param name="padId1">Pad identifier 1.</param>
		/// <param name="padId2">Pad identifier 2.</param>
		public void ChangePadType(PadID padId1, PadID padId2)
		{
			// Swaps the two entries, so applying the same swap twice restores the original order.
			PadID buf;
			buf = controllerPadID[(int)padId1];
			controllerPadID[(int)padId1] = controllerPadID[(int)padId2];
			controllerPadID[(int)padId2] = buf;
		}

		/// <summary>
		/// コントローラーをセットしているかどうかを返す
		/// </summary>
		/// <returns><c>true</c>, if controller type was ised, <c>false</c> otherwise.</returns>
		/// <param name="padId">Pad identifier.</param>
		public bool IsControllerType(PadID padId)
		{
			// True when an entry other than NUM is stored for this pad. Entry 0 (HANDHELD) always
			// reads false.
			return GetControllerType(padId) != PadID.NUM;
		}

		/// <summary>
		/// Controller登録情報に入っているか確認
		/// </summary>
		/// <returns>登録されている場合には[ controllerNameのID ]を返す
		/// 登録されていない場合には-1を返す
		/// </returns>
		/// <param name="padId">Pad identifier.</param>
		public int IsControllerType2(PadID padId)
		{
			// Reverse lookup over entries 1 to 4 that returns the first entry whose registered
			// slot equals padId. -1 means no entry uses it, and NUM always gives -1.
			if(padId == PadID.NUM) return -1;
			for(int i = (int)PadID.PAD_1; i < this.padIds.Length; i++)
			{
				if(controllerType[i] == padId)
				{
					return i;
				}
			}
			return -1;
		}


		/// <summary>
		/// 指定パッドに登録されているコントローラーを返す
		/// </summary>
		/// <returns>The controller type.</returns>
		/// <param name="padId">Pad identifier.</param>
		public PadID GetControllerType(PadID padId)
		{
			// No bounds check is made, so NUM as input throws IndexOutOfRangeException. Entry 0
			// stays NUM because SetControllerType writes only entries 1 to 4.
			return controllerType[(int)padId];
		}

		/// <summary>
		/// コントローラーを登録する
		/// idxが範囲外なら空いている枠に登録し、その枠番号を返す
		/// </summary>
		/// <returns>The controller type.</returns>
		/// <param name="padId">Pad identifier.</param>
		/// <param name="idx">Index.</param>
		public int SetControllerType(PadID padId, int idx)
		{
			// An idx from 1 to 4 writes that entry directly, and the method still returns -1. Any
			// other idx, such as -1 or 0, claims the first entry holding NUM and returns its
			// index. For example, with entries 1 and 2 taken it writes entry 3 and returns 3. It
			// returns -1 when all are taken.
			if(idx > 0 && idx < padIds.Length)
			{
				controllerType[idx] = padId;
			} else {
				for(int i = 1; i < padIds.Length; ++i) {
					if(controllerType[i] == PadID.NUM) {
						controllerType[i] = padId;
						return i;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// コントローラーが空いているかどうか
		/// </summary>
		/// <returns><c>true</c>, if controller type free was ised, <c>false</c> otherwise.</returns>
		public bool IsFreeControllerType()
		{
			// Checks entries 1 to 4 only, the same range SetControllerType claims from.
			for(int i = 1; i < padIds.Length; i++)
			{
				if(controllerType[i] == PadID.NUM)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// いずれかのボタンを押したら、押されたキー(idx)を返し、何も押されてなかったらNONEを返す
		/// </summary>
		/// <returns>The pad trigger key.</returns>
		/// <param name="padId">Pad identifier.</param>
		public KeyID GetPadTriggerKey(PadID padId)
		{
			// Scans KeyIDs upward from NONE, skipping the composite and menu keys in keyIDs. When
			// several keys trigger at once, the lowest KeyID wins. NONE means nothing triggered.
			KeyID ret = KeyID.NONE;

			for(KeyID i = KeyID.NONE; i < KeyID.NUM; ++i)
			{
				if(	!keyIDs.Contains(i) &&
					GetPadTriggerKey(i, padId))
				{
					ret = i;
					break;
				}
			}

			return ret;
		}

		/// <summary>
		/// キーボードKeyのトリガー情報を返す
		/// </summary>
		/// <returns></returns>
		public KeyCode GetKeyBoardTriggerKey(PadID padId)
		{
			// padId is ignored. The result is the first key in keyCodeArray order that went down
			// this frame, so keys not in that array, such as arrows or Escape, are never reported.
			foreach(var key in keyCodeArray)
			{
				if(Input.GetKeyDown(key))
				{
					return key;
				}
			}

			return KeyCode.None;
		}

		/// <summary>
		/// Because the field is serialized, values saved in a scene or prefab replace this
		/// initializer.
		/// </summary>
		[SerializeField]
		private KeyCode[] keyCodeArray = new KeyCode[]
		{
			KeyCode.A,KeyCode.B,KeyCode.C,KeyCode.D,KeyCode.E,KeyCode.F,KeyCode.G,KeyCode.H,KeyCode.I,KeyCode.J,
			KeyCode.K,KeyCode.L,KeyCode.M,KeyCode.N,KeyCode.O,KeyCode.P,KeyCode.Q,KeyCode.R,KeyCode.S,KeyCode.T,
			KeyCode.U,KeyCode.V,KeyCode.W,KeyCode.X,KeyCode.Y,KeyCode.Z,KeyCode.Alpha0,KeyCode.Alpha1,KeyCode.Alpha2,KeyCode.Alpha3,
			KeyCode.Alpha4,KeyCode.Alpha5,KeyCode.Alpha6,KeyCode.Alpha7,KeyCode.Alpha8,KeyCode.Alpha9,
			KeyCode.F1,KeyCode.F2,KeyCode.F3,KeyCode.F4,KeyCode.F5,KeyCode.F6,KeyCode.F7,KeyCode.F8,KeyCode.F9,KeyCode.F10,KeyCode.F11,KeyCode.F12,KeyCode.F13,KeyCode.F14,KeyCode.F15
		};

		/// <summary>
		/// KeyIDs that GetPadTriggerKey(PadID) skips while scanning.
		/// </summary>
		private readonly List<KeyID> keyIDs = new List<KeyID>()
		{
			KeyID.CANCEL,
			KeyID.ENTER,
			KeyID.PAUSE,
			KeyID.R,
			KeyID.L,
			KeyID.ANY,
			KeyID.SHOT,
			KeyID.JUMP,
			KeyID.SKILL,
		};

		/// <summary>
		/// Casting the small KeyID values to int gives each member its own hash.
		/// </summary>
		public class KeyIDComparer : IEqualityComparer<KeyID>
		{
			public bool Equals(KeyID x, KeyID y)
			{
				return x == y;
			}

			public int GetHashCode(KeyID obj)
			{
				return (int)obj;
			}
		}

		/// <summary>
		/// Only the low 32 bits survive the int cast, so bits 32 and up collide. For example,
		/// PAD_4_X (1L &lt;&lt; 32) hashes to 0, the same as NONE. Equals compares the full value,
		/// so lookups still find the right entry.
		/// </summary>
		public class PadKeyBitComparer : IEqualityComparer<PadKeyBit>
		{
			public bool Equals(PadKeyBit x, PadKeyBit y)
			{
				return x == y;
			}

			public int GetHashCode(PadKeyBit obj)
			{
				return (int)obj;
			}
		}

		public enum KeyBit : long
		{
			NONE	= 0,
			ENTER	= 1L << 1,
			CANCEL	= 1L << 2,
			PAUSE	= 1L << 3,
			UP		= 1L << 4,
			DOWN	= 1L << 5,
			LEFT	= 1L << 6,
			RIGHT	= 1L << 7,
			JUMP	= 1L << 20,
			SHOT	= 1L << 21,
			SKILL	= 1L << 22,
		}

		/// <summary>
		/// Values run from 0 up to NUM, and NUM sizes repTimer and repInput. A member added before
		/// NUM widens those arrays and adds a slot to the repeat loop.
		/// </summary>
		public enum KeyID : long
		{
			NONE,
			ENTER,
			CANCEL,
			PAUSE,
			UP,
			DOWN,
			LEFT,
			RIGHT,
			A,
			B,
			X,
			Y,
			L,
			R,
			L1,
			R1,
			L2,
			R2,
			PLUS,
			MINUS,
			JUMP,
			SHOT,
			SKILL,
			ANY,
			UP_R,
			DOWN_R,
			LEFT_R,
			RIGHT_R,
			L3,
			R3,
			NUM,
		}

		/// <summary>
		/// Values index the per-slot arrays directly, and NUM means no controller.
		/// </summary>
		public enum PadID
		{
			HANDHELD,
			PAD_1,
			PAD_2,
			PAD_3,
			PAD_4,
			NUM,
		}

		/// <summary>
		/// Each pad's buttons and directions occupy their own bits up to bit 63. The pad-3 and
		/// pad-4 right-stick members reuse bits 0 to 7 and share values with PAD_1_A through
		/// PAD_1_R2.
		/// </summary>
		public enum PadKeyBit : long
		{
			NONE			= 0,
			PAD_1_A			= 1L << 0,
			PAD_1_B			= 1L << 1,
			PAD_1_X			= 1L << 2,
			PAD_1_Y			= 1L << 3,
			PAD_1_L1		= 1L << 4,
			PAD_1_R1		= 1L << 5,
			PAD_1_L2		= 1L << 6,
			PAD_1_R2		= 1L << 7,
			PAD_1_PLUS		= 1L << 8,
			PAD_1_MINUS		= 1L << 9,
			PAD_2_A			= 1L << 10,
			PAD_2_B			= 1L << 11,
			PAD_2_X			= 1L << 12,
			PAD_2_Y			= 1L << 13,
			PAD_2_L1		= 1L << 14,
			PAD_2_R1		= 1L << 15,
			PAD_2_L2		= 1L << 16,
			PAD_2_R2		= 1L << 17,
			PAD_2_PLUS		= 1L << 18,
			PAD_2_MINUS		= 1L << 19,
			PAD_3_A			= 1L << 20,
			PAD_3_B			= 1L << 21,
			PAD_3_X			= 1L << 22,
			PAD_3_Y			= 1L << 23,
			PAD_3_L1		= 1L << 24,
			PAD_3_R1		= 1L << 25,
			PAD_3_L2		= 1L << 26,
			PAD_3_R2		= 1L << 27,
			PAD_3_PLUS		= 1L << 28,
			PAD_3_MINUS		= 1L << 29,
			PAD_4_A			= 1L << 30,
			PAD_4_B			= 1L << 31,
			PAD_4_X			= 1L << 32,
			PAD_4_Y			= 1L << 33,
			PAD_4_L1		= 1L << 34,
			PAD_4_R1		= 1L << 35,
			PAD_4_L2		= 1L << 36,
			PAD_4_R2		= 1L << 37,
			PAD_4_PLUS		= 1L << 38,
			PAD_4_MINUS		= 1L << 39,
			PAD_1_UP		= 1L << 40,
			PAD_1_DOWN		= 1L << 41,
			PAD_1_LEFT		= 1L << 42,
			PAD_1_RIGHT		= 1L << 43,
			PAD_2_UP		= 1L << 44,
			PAD_2_DOWN		= 1L << 45,
			PAD_2_LEFT		= 1L << 46,
			PAD_2_RIGHT		= 1L << 47,
			PAD_3_UP		= 1L << 48,
			PAD_3_DOWN		= 1L << 49,
			PAD_3_LEFT		= 1L << 50,
			PAD_3_RIGHT		= 1L << 51,
			PAD_4_UP		= 1L << 52,
			PAD_4_DOWN		= 1L << 53,
			PAD_4_LEFT		= 1L << 54,
			PAD_4_RIGHT		= 1L << 55,
			PAD_1_R_UP		= 1L << 56,
			PAD_1_R_DOWN	= 1L << 57,
			PAD_1_R_LEFT	= 1L << 58,
			PAD_1_R_RIGHT	= 1L << 59,
			PAD_2_R_UP		= 1L << 60,
			PAD_2_R_DOWN	= 1L << 61,
			PAD_2_R_LEFT	= 1L << 62,
			PAD_2_R_RIGHT	= 1L << 63,
			PAD_3_R_UP		= 1L << 0,
			PAD_3_R_DOWN	= 1L << 1,
			PAD_3_R_LEFT	= 1L << 2,
			PAD_3_R_RIGHT	= 1L << 3,
			PAD_4_R_UP		= 1L << 4,
			PAD_4_R_DOWN	= 1L << 5,
			PAD_4_R_LEFT	= 1L << 6,
			PAD_4_R_RIGHT	= 1L << 7,
		}

		/// <summary>
		/// The order matches the rows of axisFormat, which UpdateGamePad indexes with (int)PadType.
		/// NUM marks a slot with no detected device.
		/// </summary>
		public enum PadType
		{
			TYPE_KEYBOARD,
			TYPE_XONE,
			TYPE_PS4,
			NUM,
		}
	}
}
