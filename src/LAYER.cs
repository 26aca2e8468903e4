namespace LORNEREX
{
	/// <summary>
	/// Layers compared with gameObject.layer. The values are the layer numbers of LayerName. A
	/// bubble bursts when one of these touches it: the player's spikes and the player's attack,
	/// the same two layers BombBubble checks by number.
	/// </summary>
	public enum LAYER
	{
		BLOCK_PLAYER = LayerName.Spike,
		CORNER_BLOCK_PLAYER = LayerName.PlayerAttack,
	}
}
