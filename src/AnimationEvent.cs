using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace LORNEREX
{
	/// <summary>
	/// Receiver for the events in a model's or effect's animation clips. A clip event calls
	/// OnAction with an ACTION_TYPE, and every listener added through AddActionListener gets it
	/// together with the point set for that action. The name hides UnityEngine.AnimationEvent
	/// inside LORNEREX.
	/// </summary>
	public class AnimationEvent : MonoBehaviour
	{
		public enum ACTION_TYPE
		{
			ANGRY,
			ATTACK1,
			ATTACK2,
			ATTACK3,
			ATTACK4,
			ATTACK5,
			ATTACK6,
			PRE_ATTACK1,
			PRE_ATTACK2,
			PRE_ATTACK3,
			RADIALBLUR_DRUNK,
			UI1,
			UI2,
		}

		[Serializable]
		public class ActionInfo
		{
			public ACTION_TYPE _actionType;

			/// <summary>
			/// Where the action happens (a hand holding a bullet, a muzzle); null when the action
			/// has no point set.
			/// </summary>
			public Transform _transform;
		}

		/// <summary>
		/// The points of the actions that have one, set per prefab. An action fired without an
		/// entry here is sent with a null transform.
		/// </summary>
		[SerializeField]
		private ActionInfo[] _actionInfos = new ActionInfo[0];

		/// <summary>
		/// Effects played by PlayEffect are attached here; this object when not set.
		/// </summary>
		[SerializeField]
		private Transform _effectAttach = null;

		private readonly List<UnityAction<ActionInfo>> _listeners = new List<UnityAction<ActionInfo>>();

		/// <summary>
		/// Effect ids by their name without the number, in lower case: "_022_ENEMY_ANGRY" is
		/// "enemy_angry". Made once, on first use.
		/// </summary>
		private static Dictionary<string, EffectManager.EFFECT_ID> _effectIDs = null;

		/// <summary>
		/// Adding a listener that is already there does nothing, so it is never called twice.
		/// </summary>
		public void AddActionListener(UnityAction<ActionInfo> listener)
		{
			if (listener != null && !_listeners.Contains(listener))
			{
				_listeners.Add(listener);
			}
		}

		public void RemoveActionListener(UnityAction<ActionInfo> listener)
		{
			_listeners.Remove(listener);
		}

		/// <summary>
		/// Called by the animation clips. Listeners are called in the order they were added; a
		/// listener may add or remove listeners while it runs.
		/// </summary>
		public void OnAction(ACTION_TYPE actionType)
		{
			ActionInfo info = null;
			for (int i = 0; i < _actionInfos.Length; i++)
			{
				if (_actionInfos[i] != null && _actionInfos[i]._actionType == actionType)
				{
					info = _actionInfos[i];
					break;
				}
			}
			if (info == null)
			{
				info = new ActionInfo();
				info._actionType = actionType;
			}

			UnityAction<ActionInfo>[] listeners = _listeners.ToArray();
			for (int i = 0; i < listeners.Length; i++)
			{
				listeners[i](info);
			}
		}

		/// <summary>
		/// Plays the effect of that name (an EffectManager id without its number, e.g.
		/// "enemy_angry" for _022_ENEMY_ANGRY) attached to this model, so it follows it. An unknown
		/// name, or no EffectManager, plays nothing.
		/// </summary>
		public void PlayEffect(string name, EffectManager.PLAY_ID playID)
		{
			if (EffectManager.Instance == null || string.IsNullOrEmpty(name))
			{
				return;
			}
			EffectManager.EFFECT_ID effectID;
			if (!GetEffectIDs().TryGetValue(name.ToLowerInvariant(), out effectID))
			{
				return;
			}
			EffectObject eo = EffectManager.Instance.Play(effectID, playID, Vector3.zero, Vector3.zero, Vector3.one, false);
			if (eo != null)
			{
				// worldPositionStays false keeps the zero position, rotation and unit scale
				// relative to the attach point.
				eo.transform.SetParent(_effectAttach != null ? _effectAttach : transform, false);
			}
		}

		private static Dictionary<string, EffectManager.EFFECT_ID> GetEffectIDs()
		{
			if (_effectIDs == null)
			{
				_effectIDs = new Dictionary<string, EffectManager.EFFECT_ID>();
				foreach (EffectManager.EFFECT_ID id in Enum.GetValues(typeof(EffectManager.EFFECT_ID)))
				{
					// "_022_ENEMY_ANGRY" → "enemy_angry"; NULL and NUM have no number and are left out.
					string idName = id.ToString();
					int start = idName.IndexOf('_', 1);
					if (idName.StartsWith("_") && start > 0)
					{
						_effectIDs[idName.Substring(start + 1).ToLowerInvariant()] = id;
					}
				}
			}
			return _effectIDs;
		}
	}
}
