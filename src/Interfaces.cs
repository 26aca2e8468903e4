/*
 * Interfaces for state objects, pausing and resuming, bubble capture, release and breaking, and
 * hit and item callbacks between game objects. The IState methods receive their owner as the
 * `that` argument, so one state object need not keep a reference to it.
 */
using UniRx.Toolkit;
using UnityEngine;

namespace LORNEREX
{
	/// <summary>
	/// ステートパターンインターフェース
	/// </summary>
	public interface IState<T> where T : class
	{
		void begin( T that );
		void update( T that );
		void end( T that );
	}

	/// <summary> バランス調整クラスのインターフェース </summary>
	public interface IAdjustParam
	{
		void Save();
	}


	// バブルの上に乗れるようにするインターフェース
	//	MoveObject をもらうか否かを判定してるので、
	//	もらうのを禁止にすることでインターフェースを省略できる
	public interface ICapturedBubble
	{
		/// <summary>
		/// C# takes default arguments from the static type at the call site, so a call through this
		/// interface gets isPlayer true and isBoss false whatever defaults an implementation
		/// declares.
		/// </summary>
		void Captured( GameObject obj, DIR dir, bool isPlayer = true, bool isBoss = false );
	}

	// ボタンを押すとバブルを解除するようにするインターフェース
	public interface IReleasedBubble
	{
		void Released();

		/// <summary>
		/// isWall defaults to false when a caller leaves it out.
		/// </summary>
		void Breaked( Vector2 dir, int cnt, bool isWall = false );
	}

	// バブルを割るとき
	public interface IBreakBubble
	{
		bool IsBreakBubbleLeft();
	}

	/// <summary> ポーズ機能追加インターフェース </summary>
	public interface IPausableObject
	{
		void Pause();

		void Resume();
	}

	// 攻撃が当たったときのインターフェース
	public interface IHitAttack
	{
		// ダメージフィールド
		void HitDamageFloor();
	}
	public interface IHitAttackEnemy
	{
		// 敵の攻撃
		void HitEnemyAttack( Vector2 dir, DEATH_KIND deathKind = DEATH_KIND.NORMAL );
	}

	public interface IHitAttackPlayer
	{
		void HitPlayerAttack( Vector2 dir, Vector3 point, DEATH_KIND deathKind );

		// 玉発射
		void HitBubbleShot( BubbleBase bubble, Vector3 point );

		// 玉攻撃
		void HitBubbleAttack( BubbleAttackObj attackObj, Vector2 dir, Vector3 point );
	}


	// プレイヤー専用インターフェース
	public interface IHitBubblePlayer
	{
		// 押し出され
		void Push( DIR dir );

		// 可愛い攻撃を受けた
		void Hop();

		// スパイクでダメージを受けた
		// 戻り値で死んだかどうかの判定を返す
		bool Spike( Vector2 dir );
	}

	public interface IHitItem
	{
		void GetFood( FOOD_KIND kind, int score, float energy );

		PLAYER_CTRL GetPlayer();
	}
}
