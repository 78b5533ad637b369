using System;

/// <summary>
/// マスタデータ用都道府県地域モデル
/// </summary>
[Serializable]
public class MstPrefectureRegionBase : BaseModel
{
    /// <summary>
    /// Display name, matched exactly by MstPrefectureRegion.Find.
    /// </summary>
    public string name;

}
