/// <summary>
/// Data holder pairing a rank with a character master id.
/// </summary>
public class CharacterActiveTopicModel
{
    public int rank;
    public int mst_character_id;

    public CharacterActiveTopicModel() {}
}
