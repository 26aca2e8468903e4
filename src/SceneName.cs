namespace LORNEREX
{
	/// <summary>
	/// Names of the scenes. Each member is spelled exactly as its scene (and the SceneInterface
	/// class at its root), so the member name is the name the scene is loaded by.
	/// </summary>
	public static class SceneName
	{
		public enum SceneID
		{
			SceneLogo,
			SceneTitle,
			SceneWorld,
			SceneStage,
			SceneChallengeResult,
			SceneElmemex,
			SceneStageEditMode,

			// 開発用
			SceneStageEditor,
			SceneDebug,
			SceneUIDebug,
			SceneEffect,
			SceneProfile,
			SceneTestZaldenor,
		}

		/// <summary>
		/// The names are made once, so callers comparing every frame allocate nothing.
		/// </summary>
		private static readonly string[] sceneNames = System.Enum.GetNames( typeof( SceneID ) );

		public static string GetSceneName( SceneID id )
		{
			return sceneNames[ ( int )id ];
		}
	}
}
