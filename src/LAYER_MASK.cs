namespace LORNEREX
{
	/// <summary>
	/// Despite the name, layer numbers (not bit masks): ThunderBubble compares them with
	/// gameObject.layer. They are the player's spike and attack layers of LayerName, which break a
	/// bubble, as in BombBubble.
	/// </summary>
	public enum LAYER_MASK
	{
		AttackPlayerSword = LayerName.Spike,
		AttackPlayer = LayerName.PlayerAttack,
	}
}
