/// <summary>
/// Evolution material character ids: the first is required and the other four are optional.
/// </summary>
public class MstCharacterEvolutionBase : BaseModel
{
    public int material_mst_character1_id;
    public int? material_mst_character2_id;
    public int? material_mst_character3_id;
    public int? material_mst_character4_id;
    public int? material_mst_character5_id;
}
