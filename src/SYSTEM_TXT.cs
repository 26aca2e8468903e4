namespace LORNEREX
{
	/// <summary>
	/// Text IDs of the system messages, passed straight to the windows that take text IDs.
	/// </summary>
	public static class SYSTEM_TXT
	{
		// タイトルに戻る確認ウィンドウ: the title and buttons every confirmation window uses
		// (58 is the "yes" the windows read as the RIGHT choice), and the edit mode's return-to-
		// title question.
		public const int RETURN_TITLE_WINDOW_TITLE = 56;
		public const int RETURN_TITLE_WINDOW_INFO = 505;
		public const int RETURN_TITLE_WINDOW_YES = 58;
		public const int RETURN_TITLE_WINDOW_NO = 59;
	}
}
