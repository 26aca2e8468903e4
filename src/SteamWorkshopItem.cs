/// <summary>
/// Describes one stage to publish online. In a default instance every string field and Tags are
/// null.
/// </summary>
struct SteamWorkshopItem
{
    //
    // インスタンスフィールド
    //

    /// <summary>
    /// 公開するコンテンツのフォルダパス
    /// </summary>
    public string ContentFolderPath;

    /// <summary>
    /// 詳細
    /// </summary>
    public string Description;

    /// <summary>
    /// プレビュー画像へのパス
    /// </summary>
    public string PreviewImagePath;

    /// <summary>
    /// タグ名リスト
    /// </summary>
    public string[] Tags;

    /// <summary>
    /// タイトル
    /// </summary>
    public string Title;
}
