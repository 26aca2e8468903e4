namespace LORNEREX
{
	/// <summary>
	/// Fixed sizes.
	/// </summary>
	public enum CONFIG
	{
		/// <summary>
		/// Contacts read from one body in a frame: room for four players touching with their body
		/// and their spikes at once.
		/// </summary>
		MAX_CONTACT_NUM = 16,
	}
}
