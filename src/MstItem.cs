/*
 * Item master rows stored as MstItemBase in Mst.Instance.mstItems and replaced in place by MstItem
 * on first FindByID. The cached instance can then hold a loaded icon sprite, which is left out of
 * JSON. LoadIcon is a coroutine that requests the item's texture from the asset bundle manager and
 * waits for the callback.
 */
using UnityEngine;
using System;
using System.Collections;

#region Plugin Classes

[Serializable]
public class MstItemBase : BaseModel
{
	public string name;				// アイテム名	
	public string description;		// 説明
	public int count_max;			// 保持できる数
	public int image_id;			// 画像ID

	public MstItemBase()
	{

	}
}

[Serializable]
public class MstItem : MstItemBase
{
	[Newtonsoft.Json.JsonIgnore]
	public Sprite icon;

	public MstItem()
	{
		
	}
	
	public static MstItem FindByID(int id)
	{
		var index = System.Array.FindIndex(Mst.Instance.mstItems, item => item.id == id);
		
		return CreateFromBaseAndCaching(index);
	}
	
	private static bool IsLoadedIconSprite(MstItem mstItem)
	{
		return mstItem.icon != null;
	}

	// アイコンを読み込む
	public IEnumerator LoadIcon(Action<Sprite> onComplete)
	{
		Sprite spr = null;
		bool isLoad = false;
		
		// The asset name pads image_id to six digits, so image_id 42 requests Items/Item000042.
		SingletonMonoBehaviour<AssetBundleManager>.Instance.Load(string.Format("Items/Item{0:000000}", image_id)
		                                                                  , (Texture2D tex) =>
		                                                                  {
			isLoad = true;
			
			if(tex != null)
			{
				// The pivot is Vector2.zero (bottom-left) at 100 pixels per unit. A null texture
				// leaves the sprite null.
				spr = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero, 100f);
			}
		});
		
		// Yields once per frame, and the coroutine does not continue until the load callback has
		// set isLoad.
		while(!isLoad)
		{
			yield return 0;
		}
		
		// The sprite, which may be null, is stored on this instance before onComplete is called.
		icon = spr;
		
		if(onComplete != null) onComplete(spr);
	}

	public static MstItem CreateFromBase(MstItemBase baseModel)
	{
		return new MstItem()
		{
			id = baseModel.id,
			name = baseModel.name,
			description = baseModel.description,
			count_max = baseModel.count_max,
			image_id = baseModel.image_id,
		};
	}

	static MstItem CreateFromBaseAndCaching(int index)
	{
		if(index < 0 || Mst.Instance.mstItems.Length <= index)
		{
			return null;
		}
		
		if(!(Mst.Instance.mstItems[index] is MstItem))
		{
			// CreateFromBase copies the base fields; icon starts empty because the base type has
			// no such field.
			Mst.Instance.mstItems[index] = CreateFromBase(Mst.Instance.mstItems[index]);
		}
		
		return (MstItem)Mst.Instance.mstItems[index];
	}
}

#endregion
