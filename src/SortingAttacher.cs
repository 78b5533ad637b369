/*
 * Applies a sorting layer and order to the attached Renderer, driven by a Type whose name is used
 * as the layer name, except for gimmicks, whose layer comes from their gimmick type. The type is
 * stored as a string and parsed on each read, and every setter reapplies the values to the
 * renderer. Gimmick renderers also get an order offset from their world height. PushSortingValue
 * and PopSortingValue let callers override type and order and later restore them.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class SortingAttacher : MonoBehaviour {
	public enum Type {
		None,
		Field,
		Background,
		Defence,
		Shadow,
		BackEffect,
		DragArrow,
		SkillArea,
		StandPlacement,
		Effect,
		Gimmick,
		DropItem,
		//★ここに追加する場合はSortingLayerへの定義も入れること
	}

	private class Backup {
		public Type type;
		public int sortingOrder;
		public Backup( Type type, int order ) {
			this.type = type;
			this.sortingOrder = order;
		}
	}

	private const string defaultLayerName = "StandPlacement";
	/// <summary>
	/// Stored as the enum name; an empty string is rewritten to and read as None.
	/// </summary>
	[SerializeField, ReadOnlyField]	string _type = string.Empty;
	[SerializeField, ReadOnlyField]	int _sortingOrder;
	[SerializeField, ReadOnlyField]	Vector2 _sortingOffset;

	/// <summary>
	/// Holds one saved state only, so a second Push overwrites the first. Pop must follow a Push,
	/// since it reads the saved values from here.
	/// </summary>
	Backup backup = null;

	public Type type {
		get {
			var type = Type.None;
			if( string.IsNullOrEmpty( _type ) ) {
				_type = type.ToString();
			}

			try {
				// A name that does not parse is logged and treated as None, which leaves the
				// renderer untouched.
				type = (Type)System.Enum.Parse( typeof( Type ), _type );
			} catch( System.Exception e ) {
				Debug.LogError( e );
			}

			return type;
		} 
		set {
			_type = value.ToString();
			UpdateSortingValue();
		}
	}

	public int sortingOrder {
		get { return this._sortingOrder; }
		set {
			this._sortingOrder = value;
			UpdateSortingValue();
		}
	}

	public Vector2 sortingOffset {
		get { return this._sortingOffset; }
		set {
			this._sortingOffset = value;
			UpdateSortingValue();
		}
	}

	string sortingLayerName {
		get {
			if ( this.type == Type.Gimmick ) {
				var g = SearchGimmickController();
				return GetGimmickSortingLayerName( g );
			} else {
				return this.type.ToString();
			}
		}
	}

	void Awake() {
		// Overwrites the serialized order with whatever the renderer currently has, so the
		// renderer's own value becomes the base order.
		this._sortingOrder = this.renderer.sortingOrder;
	}

	void OnEnable() {
		UpdateSortingValue();
	}

	void UpdateSortingValue() {
		if( this.type == Type.None ) { return; }

		if( renderer.sortingLayerName != sortingLayerName ) {
			renderer.sortingLayerName = sortingLayerName;
		}
		if( renderer.sortingOrder != sortingOrder ) {
			renderer.sortingOrder = sortingOrder;
		}
		UpdateSortingOrderByType();
	}

	public void UpdateSortingOrderByType() {
		if ( this.type == Type.Gimmick ) {
			int offsetOrder = 0;
			var g = SearchGimmickController();
			if ( null != g ) {
				Vector3 p = g.transform.localPosition + new Vector3( sortingOffset.x, sortingOffset.y );
				if ( null != g.transform.parent ) {
					p = g.transform.parent.TransformPoint( p );
				}
				// The offset is added in the parent's local space before converting to world.
				// Lower positions get higher orders: a world y of 1.25 gives -1250 and -0.5 gives
				// 500, added to the base sortingOrder.
				offsetOrder = Mathf.RoundToInt( -(p.y*1000.0f) );
			}
			renderer.sortingOrder = this.sortingOrder + offsetOrder;
		}
	}

	public void PushSortingValue( Type type, int order ) {
		backup = new Backup( this.type, this.sortingOrder );
		this.type = type;
		this.sortingOrder = order;
	}

	public void PushSortingValue( Type type ) {
		PushSortingValue( type, this.sortingOrder );
	}

	public void PushSortingValue( int order ) {
		PushSortingValue( this.type, order );
	}

	public void PopSortingValue() {
		this.type = backup.type;
		this.sortingOrder = backup.sortingOrder;
		backup = null;
	}

	// GimmickController をとりあえずが自身と親から探す
	GimmickController SearchGimmickController() {
		var g = GetComponent<GimmickController>();
		if ( null != g ) return g;

		g = GetComponentInParent<GimmickController>();
		if ( null != g ) return g;
		
		return null;
	}

	// レイヤー名を引数や振る舞いによって、ここで制御する
	string GetGimmickSortingLayerName( GimmickController controller ) {
		// A missing controller and any gimmick type not listed below both fall back to the
		// StandPlacement layer.
		if ( null == controller ) {
			return defaultLayerName;
		} else {
			string result = defaultLayerName;


			switch( controller.gimmick.gimmickType ) {
				case Gimmick.GimmickType.Fence:
				case Gimmick.GimmickType.Treasure:
				case Gimmick.GimmickType.Grass:
				case Gimmick.GimmickType.Pillar:
				case Gimmick.GimmickType.FireFence:
					result = defaultLayerName;
					break;

				case Gimmick.GimmickType.Jin:
					result = "Jin";
					break;

				case Gimmick.GimmickType.Nobi:
				case Gimmick.GimmickType.RevivalPlace:
				case Gimmick.GimmickType.AilmentPlace:
					result = "Carpet";
					break;

				case Gimmick.GimmickType.Mine:
					result = "Mine";
					break;

				case Gimmick.GimmickType.Wind:
					result = "Wind";
					break;

			}
			return result;
		}
	}
}
