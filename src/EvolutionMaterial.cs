/// <summary>
/// A class marked serializable that pairs one user character with two candidate counts; all three
/// values are set once in the constructor, since every property has a private setter.
/// </summary>
[System.Serializable]
public class EvolutionMaterial
{
	// ============================================================
	// Constructor
	// ============================================================
	public EvolutionMaterial (
		UserCharacterModel _characterMaterial,
		int _totalCandidateCount,
		int _availableCandidateCount)
	{
		characterMaterial = _characterMaterial;
		totalCandidateCount = _totalCandidateCount;
		availableCandidateCount = _availableCandidateCount;
	}
	
	// ============================================================
	// Properties
	// ============================================================
	public UserCharacterModel characterMaterial { get; private set; }
	public int totalCandidateCount { get; private set; }
	public int availableCandidateCount { get; private set; }
}
