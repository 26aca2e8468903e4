/*
 * Drives a boss beam attack. AttackStart shows the beam effect, plays its sound, turns the hit
 * collider on and starts a timer; Update turns the collider off and stops the sound once the timer
 * runs out. While the collider is on, each rigidbody carrying IHitAttackEnemy that it touches is
 * hit with the thunder death kind. SpownThunderBubble acts only while isAttack is set, places five
 * thunder bubbles between the boss and the stage edge, then clears the flag.
 */
using UnityEngine;

namespace LORNEREX{
	public class BossMagicAttack : MonoBehaviour{
		//攻撃コライダー
		[SerializeField]Collider2D coll;
		//方向
		bool isLeft=true;
		//発動までの持ち時間
		const float spownTime=0.3f;

		//攻撃時間
		const float attackTime=0.2f;
		//タイマー
		float timer;

		//ボールの数はバブルの数と同じ
		const int bubbleNum=5;
		//攻撃したかどうか
		bool isAttack;
		
		//ビーム音
		CriAtomExPlayback beamShootSE;
		
		//初期化
		public void Awake(){
			isAttack=false;
			// The collider stays off until AttackStart, so nothing is hit before the beam fires.
			if(coll)coll.enabled=false;
			
		}

		//攻撃開始演出
		public void AttackStart(Vector3 pos,Vector3 efpos,bool _isLeft){
			EffectManager.Instance.Play(EffectManager.EFFECT_ID._013_DRUNK_BEAM,EffectManager.PLAY_ID.PLAY_ID_1,efpos,_isLeft?new Vector3(0,90):new Vector3(0,-90),Vector3.one,false);
			//SEをシュートに変更
			beamShootSE=AudioManager.Instance.PlaySE("SE237");
			if(coll)coll.enabled=true;
			timer=attackTime;
			isLeft=_isLeft;
			isAttack=true;
		}
		
		void Update(){
			if(!isAttack)return;
			timer-=Time.deltaTime;
			//判定の終了
			if(timer<=0){
				if(coll)coll.enabled=false;
				AudioManager.Instance.StopSE(beamShootSE);
			}
		}

		//バブル作成
		void SpownThunderBubble(){
			if(!isAttack)return;
			//ボスの攻撃バブルの生成
			BubbleBase b;
			float x=isLeft?StageManager.Instance.stageMinX+1:StageManager.Instance.stageMaxX-1;//出す場所
			//最終地点、スタージの端で定位置
			Vector3 endPos=new Vector3(x,this.transform.position.y+2);
			//出始めはボスに近い場所から
			Vector3 startPos=new Vector3(this.transform.position.x+(isLeft?-3:3),this.transform.position.y+2);
			//指定の数
			for(int i=0;i<bubbleNum;i++){
				b=BubbleManager.Instance.BubbleCreate(BUBBLE_KIND.THUNDER,true);
				if(b)b.Init(GetThunderBubblePos(startPos,endPos,i),true,false,10,EXTEND_KIND.E_0);
			}
			isAttack=false;
		}

		Vector3 GetThunderBubblePos(Vector3 start,Vector3 end,int index){
			//指定の数で地点を指定
			//Y軸は上下2列
			var positionX = (start.x - end.x) / bubbleNum * index + end.x;
			// bubbleNum % (index+1) gives 0,1,2,1,0 for indexes 0 to 4, so the Y offsets are
			// -3,0,+3,0,-3 around start.y.
			var positionY = start.y + (bubbleNum % (index + 1)) * 3.0f-3;
			return new Vector3(positionX,positionY);
		
		}

		private void OnTriggerEnter2D(Collider2D col){
			if(col.attachedRigidbody==null)return ;
			IHitAttackEnemy attack=col.attachedRigidbody.gameObject.GetComponent<IHitAttackEnemy>();
			if(attack!=null){
				attack.HitEnemyAttack((col.attachedRigidbody.transform.position-transform.position),DEATH_KIND.THUNDER);
			}
		}
		
		/// <summary>
		/// Repeats the hit on every physics step while the bodies overlap, not only when they first
		/// touch.
		/// </summary>
		private void OnTriggerStay2D(Collider2D col){
			if(col.attachedRigidbody==null)return ;
			IHitAttackEnemy attack=col.attachedRigidbody.gameObject.GetComponent<IHitAttackEnemy>();
			if(attack!=null){
				attack.HitEnemyAttack((col.attachedRigidbody.transform.position-transform.position),DEATH_KIND.THUNDER);
			}
		}
		
		private void OnDestroy(){
			AudioManager.Instance.StopSE(beamShootSE);
		}
	}
}
