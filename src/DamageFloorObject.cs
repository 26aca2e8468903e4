/*
 * For each physics step a collider stays in this trigger, the IHitAttack on the owning rigidbody's
 * object is told it touched a damage floor.
 */
namespace LORNEREX
{
	using UnityEngine;
	using Object = UnityEngine.Object;

	/// <summary>
	/// ダメージフロア
	/// </summary>
	public class DamageFloorObject : MonoBehaviour
	{
		private void OnTriggerStay2D(Collider2D col)
		{
			// Colliders without a rigidbody are ignored.
			if (col.attachedRigidbody == null) return;
					// ヒット先の攻撃処理
					var hit = col.attachedRigidbody.gameObject.GetComponent<IHitAttack>();
					if (hit != null)
					{
						hit.HitDamageFloor();
					}
				}
			}
}
