/*
 * Makes a player shot that turns into a bubble when it ends. FixedUpdate moves it and ends it on a
 * block. A contact with a body that accepts player attacks creates a wrapped bubble and hands it
 * to that body. ShotEnd and the hit path share CreateBubble, whose isBubble guard lets each use of
 * the shot make at most one bubble.
 */
using UnityEngine;

namespace LORNEREX
{
    // バブル生成
    public class PlayerShot : ShotBase
    {
        //================================================================

        // メンバー変数
        private BUBBLE_KIND bubbleKind = BUBBLE_KIND.THUNDER;

        // 初期化.
        public void Init(BUBBLE_KIND kind, GameObject shooter, Vector3 pos, Vector2 shotDir, BULLET_KIND shotKind)
        {
            this.bubbleKind = kind;

            // No parent model is passed for player shots.
            base.Init(shooter, pos, shotDir, shotKind, null);
        }

        // 弾終了
        protected override void ShotEnd()
        {
            if (isEnd) return;

            // バブル生成
            CreateBubble(bubbleKind);

            isEnd = true;

            if (coll2d)
            {
                coll2d.gameObject.SetActive(false);
            }
        }

        // バブル生成
        BubbleBase CreateBubble(BUBBLE_KIND kind, bool isWrapped = false)
        {
            // isBubble is set on the first successful creation, and later calls return null.
            if (isBubble)	return null;

            BubbleBase obj = BubbleManager.Instance.BubbleCreate(kind, false);

            if (obj)
            {
                // The bubble starts at the shot's position. Wrapped bubbles get 20 for this
                // argument and plain ones get 10.
                obj.Init(this.transform.position, false, isWrapped, isWrapped?20f:10f, EXTEND_KIND.E_0 );
                isBubble = true;
            }

            return obj;
        }


        public void FixedUpdate ()
		{
            if (!isPierceS && IsHitBlock())
            {
                ShotEnd();
            }

            // Unlike enemy shots, no speed-down rate is applied.
            rb.velocity = isEnd ? Vector2.zero : moveSpeed;
        }

		// 当たり判定の入射
		private void OnTriggerEnter2D (Collider2D col)
		{
			if (col.gameObject == Shooter) return;
			if (col.attachedRigidbody == null) return;

			// Only bodies that implement the player-attack interface react. Other contacts leave
			// the shot flying.
			var hitInterface = col.attachedRigidbody.gameObject.GetComponent<IHitAttackPlayer>();
			if( hitInterface != null )
			{
				BubbleBase obj = CreateBubble(bubbleKind, true);

				if (obj != null)
				{
					// The body receives the bubble and a point one unit above the shot.
					hitInterface.HitBubbleShot(obj, transform.position + Vector3.up);
				}

				ShotEnd();
			}
		}

    }
}
