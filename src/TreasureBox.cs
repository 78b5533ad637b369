/*
 * Represents one treasure box dropped in battle and plays the drops for boxes and coins. DropBox
 * maps the box image id to a gold, silver or copper effect. It raises the matching counter on the
 * current battle's treasure tally, records the box and refreshes the drop display. DropZeni does
 * the same for a coin amount. Both place the spawned effect at the target's local position under
 * the target's parent and play the coin sound.
 */
using UnityEngine;

public class TreasureBox
{
    private const string GOLD_BOX = "dropBoxGold";
    private const string SILVER_BOX = "dropBoxSilver";
    private const string COPPER_BOX = "dropBoxCopper";
    private const string DROP_ZENI = "dropCoins";
    /// <summary>
    /// Values line up with image ids: 1 is Gold, 2 Silver, 3 Copper.
    /// </summary>
    public enum EffectColor
    {
        Gold = 1,
        Silver,
        Copper
    }
    private BattleTreasureBoxModel _battleTreasureBox;
    public BattleTreasureBoxModel battleTreasureBox { get { return this._battleTreasureBox; } private set { this._battleTreasureBox = value; } }
    /// <summary>
    /// Reads battleTreasureBox directly, so it is only usable when hasDrop is true.
    /// </summary>
    public int mstID { get { return battleTreasureBox.id; } }
    
    public TreasureBox()
    {
    }
    
    /// <summary>
    /// A missing box id throws; the image id is also read with .Value, so it must be present too.
    /// </summary>
    public TreasureBox( int? battleTreasureBoxID, int? boxImageId )
    {
        if ( battleTreasureBoxID.HasValue == false ) throw new UnityException( "TreasureBox.cs battleTreasureBoxID is Null" );
        this.battleTreasureBox = new BattleTreasureBoxModel( battleTreasureBoxID.Value, boxImageId.Value);
    }
    
    public TreasureBox( BattleTreasureBoxModel battleTreasureBox )
    {
        this.battleTreasureBox = battleTreasureBox;
    }
    
    /// <summary>
    /// A box built with the empty constructor, or from a null model, has no drop, and DropBox then
    /// does nothing.
    /// </summary>
    public bool hasDrop { get { return !( this.battleTreasureBox == null ); } }
    
    public int boxImageId { get { return battleTreasureBox.image_id; } }
    
    /// <summary>
    /// Casts the image id straight to the enum; an id of 4, for example, matches none of the cases
    /// in DropBox.
    /// </summary>
    public EffectColor boxColor { get { return ( EffectColor )boxImageId; } }
    
    public void DropBox( Transform target )
    {
        if ( hasDrop == false ) return;
        
        BattleTreasure treasure = SingletonMonoBehaviour<BattleController>.Instance.battle.treasure;
        GameObject obj = null;
        // If no case matches, no effect spawns and no counter moves, but the box is still added to
        // dropList and the sound still plays.
        switch ( boxColor )
        {
        case EffectColor.Gold :
            obj = SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect( GOLD_BOX, Vector3.zero, Quaternion.identity );
            treasure.goldNum++;
            break;
        case EffectColor.Silver :
            obj = SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect( SILVER_BOX, Vector3.zero, Quaternion.identity );
            treasure.silverNum++;
            break;
        case EffectColor.Copper :
            obj = SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect( COPPER_BOX, Vector3.zero, Quaternion.identity );
            // Copper boxes are tallied in woodNum.
            treasure.woodNum++;
            break;
        }
        treasure.dropList.Add( this );
        SingletonMonoBehaviour<BattleController>.Instance.UpdateDropItemInfomation();
        
        if ( obj != null )
        {
            // The effect is reparented first and then given the target's local position, so it
            // appears where the target sits in the same parent space.
            obj.transform.parent 	   = target.parent;
            obj.transform.localPosition = target.localPosition;
        }

        // コインの音
        SeManager.instance.PlaySound(SeManager.SeType.se_item_coin);
    }
    
    /// <summary>
    /// Returns early on null or zero; any other amount, negative included, is added to the battle's
    /// zeni total.
    /// </summary>
    public static void DropZeni( int? zeni, Transform target )
    {
        if ( zeni.HasValue == false || zeni.Value == 0 ) return;

        GameObject obj = SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect( DROP_ZENI, Vector3.zero, Quaternion.identity );
        SingletonMonoBehaviour<BattleController>.Instance.battle.treasure.zeniCount += zeni.Value;
        SingletonMonoBehaviour<BattleController>.Instance.UpdateDropItemInfomation();
        if (obj != null)
        {
            obj.transform.parent = target.parent;
            DropCoins dropCoins = obj.GetComponent<DropCoins>();
            if (dropCoins != null)
            {
                // The coin effect receives the amount before it is positioned at the target.
                dropCoins.Initialize(zeni.Value);
            }
            obj.transform.localPosition = target.localPosition;
        }
        // コインの音
        SeManager.instance.PlaySound(SeManager.SeType.se_item_coin);
    }
}
