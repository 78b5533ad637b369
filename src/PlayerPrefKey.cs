/// <summary>
/// Groups string key constants in one class; it defines one, LAST_VIEWED_ACTIVE_PARTY.
/// </summary>
public class PlayerPrefKey
{
    public const string LAST_VIEWED_ACTIVE_PARTY = "LastViewedActiveParty";
}
