/*
 * Holds one button-to-key table per input device (keyboard, Xbox pad, DualShock 4 pad) as int
 * arrays indexed by BUTTON_CONFIG, and is serializable so the arrays can be saved. Keyboard slots
 * hold KeyCode values and pad slots hold InputManager.KeyID values, all cast to int.
 * SetKeyConfigDefault fills one table from the matching read-only defaults. ChangeKeyConfigButton
 * rebinds a slot, using GetKeyConfigIndex and IsConfigKeyID to hand the slot's old key to another
 * slot that already held the new key.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace LORNEREX
{
    [Serializable]
    public class KeyconfigSetting
    {
        /// <summary>
        /// Only these public arrays are serialized; the default dictionaries below are not, since
        /// Unity serialization does not store Dictionary.
        /// </summary>
        [SerializeField]public int[] keybordConfig;
        [SerializeField]public int[] xboxConfig;
        [SerializeField]public int[] dualshock4Config;

		/// <summary>
		/// Each default table needs an entry for every BUTTON_CONFIG value from UP to just below
		/// NUM, because SetKeyConfigDefault indexes all of them.
		/// </summary>
		private readonly Dictionary<BUTTON_CONFIG, KeyCode> KeyboardDefaultAssignDic = new Dictionary<BUTTON_CONFIG, KeyCode>()
		{
			{BUTTON_CONFIG.UP		,	KeyCode.W		},
			{BUTTON_CONFIG.DOWN		,	KeyCode.S		},
			{BUTTON_CONFIG.LEFT		,	KeyCode.A		},
			{BUTTON_CONFIG.RIGHT	,	KeyCode.D		},
			{BUTTON_CONFIG.BUBBLE1	,	KeyCode.K		},
			{BUTTON_CONFIG.BUBBLE2	,	KeyCode.U		},
			{BUTTON_CONFIG.JUMP1	,	KeyCode.J		},
			{BUTTON_CONFIG.JUMP2	,	KeyCode.I		},
			{BUTTON_CONFIG.SKILL1	,	KeyCode.H		},
			{BUTTON_CONFIG.SKILL2	,	KeyCode.N		},
			{BUTTON_CONFIG.PAUSE	,	KeyCode.P		},
			{BUTTON_CONFIG.SCREEN_RATIO,	KeyCode.T		},
			{BUTTON_CONFIG.SCANLINE,	KeyCode.Y		}
		};

		/// <summary>
		/// The Xbox and DualShock 4 defaults differ only in the face buttons: BUBBLE1, BUBBLE2,
		/// JUMP1 and JUMP2 get A, Y, B, X here and B, X, A, Y below.
		/// </summary>
		private readonly Dictionary<BUTTON_CONFIG, InputManager.KeyID> XboxControllerDefaultAssignDic = new Dictionary<BUTTON_CONFIG, InputManager.KeyID>()
		{
			{BUTTON_CONFIG.UP		,	InputManager.KeyID.UP		},
			{BUTTON_CONFIG.DOWN		,	InputManager.KeyID.DOWN		},
			{BUTTON_CONFIG.LEFT		,	InputManager.KeyID.LEFT		},
			{BUTTON_CONFIG.RIGHT	,	InputManager.KeyID.RIGHT		},
			{BUTTON_CONFIG.BUBBLE1	,	InputManager.KeyID.A		},
			{BUTTON_CONFIG.BUBBLE2	,	InputManager.KeyID.Y		},
			{BUTTON_CONFIG.JUMP1	,	InputManager.KeyID.B		},
			{BUTTON_CONFIG.JUMP2	,	InputManager.KeyID.X		},
			{BUTTON_CONFIG.SKILL1	,	InputManager.KeyID.L1		},
			{BUTTON_CONFIG.SKILL2	,	InputManager.KeyID.R1		},
			{BUTTON_CONFIG.PAUSE	,	InputManager.KeyID.PLUS		},
			{BUTTON_CONFIG.SCREEN_RATIO,	InputManager.KeyID.L2		},
			{BUTTON_CONFIG.SCANLINE,	InputManager.KeyID.R2		}
		};

		private readonly Dictionary<BUTTON_CONFIG, InputManager.KeyID> DualShock4DefaultAssignDic = new Dictionary<BUTTON_CONFIG, InputManager.KeyID>()
		{
			{BUTTON_CONFIG.UP		,	InputManager.KeyID.UP		},
			{BUTTON_CONFIG.DOWN		,	InputManager.KeyID.DOWN		},
			{BUTTON_CONFIG.LEFT		,	InputManager.KeyID.LEFT		},
			{BUTTON_CONFIG.RIGHT	,	InputManager.KeyID.RIGHT		},
			{BUTTON_CONFIG.BUBBLE1	,	InputManager.KeyID.B		},
			{BUTTON_CONFIG.BUBBLE2	,	InputManager.KeyID.X		},
			{BUTTON_CONFIG.JUMP1	,	InputManager.KeyID.A		},
			{BUTTON_CONFIG.JUMP2	,	InputManager.KeyID.Y		},
			{BUTTON_CONFIG.SKILL1	,	InputManager.KeyID.L1		},
			{BUTTON_CONFIG.SKILL2	,	InputManager.KeyID.R1		},
			{BUTTON_CONFIG.PAUSE	,	InputManager.KeyID.PLUS		},
			{BUTTON_CONFIG.SCREEN_RATIO,	InputManager.KeyID.L2		},
			{BUTTON_CONFIG.SCANLINE,	InputManager.KeyID.R2		}
		};

        public KeyconfigSetting()
        {
			// Every slot starts at 0 until SetKeyConfigDefault or SetKeyConfigButton writes it.
			keybordConfig = new int[ (int)BUTTON_CONFIG.NUM ];
			xboxConfig = new int[ (int)BUTTON_CONFIG.NUM ];
			dualshock4Config = new int[ (int)BUTTON_CONFIG.NUM ];

			for(int i = 0; i < (int)BUTTON_CONFIG.NUM ; ++i)
			{
				keybordConfig[i] = 0;
				xboxConfig[i] = 0;
				dualshock4Config[i] = 0;
			}
        }


		/// <summary>
		/// Returns the index of the first other slot in the chosen table that holds keyID, skipping
		/// button_config itself. Returns -1 when nothing matches or padType is none of the three.
		/// </summary>
		public int IsConfigKeyID( InputManager.PadType padType, int keyID, int button_config ) {
			switch( padType ) {
			case InputManager.PadType.TYPE_KEYBOARD:
				for( int i = 0; i < (int)BUTTON_CONFIG.NUM; ++i ) {
					if( button_config == i )continue;
					if( keybordConfig[i] == keyID )return i;
				}
				break;
			case InputManager.PadType.TYPE_XONE:
				for( int i = 0; i < (int)BUTTON_CONFIG.NUM; ++i ) { 
					if( button_config == i )continue;
					if( xboxConfig[i] == keyID )return i;
				}
				break;
			case InputManager.PadType.TYPE_PS4:
				for( int i = 0; i < (int)BUTTON_CONFIG.NUM; ++i ) {
					if( button_config == i )continue;
					if( dualshock4Config[i] == keyID )return i;
				}
				break;
			}
			return -1;

		}

		public void ChangeKeyConfigButton(InputManager.PadType padType, int button_config, int keyID)
		{
			// The old key is read before anything is written so it can be handed to the
			// conflicting slot. Example: keyboard JUMP1 holds J and K is assigned; BUBBLE1 holds
			// K, so BUBBLE1 gets J and JUMP1 gets K.
			int temp = GetKeyConfigIndex( padType, button_config);
			int IsConflict = IsConfigKeyID( padType, keyID, button_config);
			// Only the first conflicting slot is swapped. Assigning a slot the key it already has
			// finds no conflict and rewrites the same value.
			if (IsConflict >= 0)
				SetKeyConfigButton(padType, IsConflict, temp);
			SetKeyConfigButton( padType, button_config, keyID);
		}

		/// <summary>
		/// Pad types other than the three are ignored. button_config must be in 0 to NUM-1 or the
		/// array access throws.
		/// </summary>
		public void SetKeyConfigButton(InputManager.PadType padType, int button_config, int keyID)
		{
			switch(padType)
			{
				case InputManager.PadType.TYPE_KEYBOARD:
					keybordConfig[button_config] = keyID;
					break;
				case InputManager.PadType.TYPE_XONE:
					xboxConfig[button_config] = keyID;
					break;
				case InputManager.PadType.TYPE_PS4:
					dualshock4Config[button_config] = keyID;
					break;
			}
		}

		public void SetKeyConfigDefault(InputManager.PadType padType)
		{
			switch(padType)
			{
				case InputManager.PadType.TYPE_KEYBOARD:
					// Walks the enum by incrementing it, so BUTTON_CONFIG values must be
					// contiguous from UP up to NUM.
					for(BUTTON_CONFIG i = BUTTON_CONFIG.UP; i < BUTTON_CONFIG.NUM; ++i)
						keybordConfig[(int)i] = (int)KeyboardDefaultAssignDic[i];
					break;
				case InputManager.PadType.TYPE_XONE:
					for(BUTTON_CONFIG i = BUTTON_CONFIG.UP; i < BUTTON_CONFIG.NUM; ++i)
						xboxConfig[(int)i] = (int)XboxControllerDefaultAssignDic[i];
					break;
				case InputManager.PadType.TYPE_PS4:
					for(BUTTON_CONFIG i = BUTTON_CONFIG.UP; i < BUTTON_CONFIG.NUM; ++i)
						dualshock4Config[(int)i] = (int)DualShock4DefaultAssignDic[i];
					break;
			}
		}

		public int GetKeyConfigIndex(InputManager.PadType padType, int config_idx) {
			switch( padType ) {
			case InputManager.PadType.TYPE_KEYBOARD:
				return keybordConfig[config_idx];
			case InputManager.PadType.TYPE_XONE:
				return xboxConfig[config_idx];
			case InputManager.PadType.TYPE_PS4:
				return dualshock4Config[config_idx];
			// Any other pad type reads the Xbox table, unlike SetKeyConfigButton, which writes
			// nothing for such types.
			default:
				return xboxConfig[config_idx];
			}
		}
    }

}
