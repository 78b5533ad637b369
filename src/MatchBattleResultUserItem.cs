/*
 * Shows one player's entry on a match result screen. Initialize creates a character icon that
 * shows its level and sets the name label. It then starts a coroutine that drains the HP bar from
 * full down to the remaining share of HP. When the bar stops, the player is marked defeated and
 * the icon shaded if HP is zero or below.
 */
using System.Collections;
using UnityEngine;

public class MatchBattleResultUserItem : ViewController {

	[SerializeField] GameObject userIconSlotContainer;
	[SerializeField] Prefab characterIconSlotPrefab;

	[SerializeField] UILabel userNameLabel;
	[SerializeField] UISprite userHpSprite;
	[SerializeField] UISprite userDefeatSprite;

	CharacterIconSlot iconSlot;

	readonly float HP_BAR_ANIMATION_TIME = 2.0f;

	public void Initialize(string characterName, Character character, int currentHp, int maxHp) {

		iconSlot = (CharacterIconSlot)InstantiateView(userIconSlotContainer, characterIconSlotPrefab.gameObject);
		iconSlot.character = character;
		iconSlot.isShowLevel = true;
		userNameLabel.text = characterName;

		StartCoroutine(UpdateCharacterHpBar(maxHp, currentHp, userHpSprite));
	}

	private IEnumerator UpdateCharacterHpBar(int maxHp, int currentHp, UISprite hpSprite) {

		hpSprite.fillAmount = 1.0f;
		float finalAmount = (float)currentHp / (float)maxHp;
		float lostAmount = (float)(maxHp - currentHp) / (float)maxHp;
		// The step is fixed from the deltaTime seen when the coroutine starts. For example, maxHp
		// 100 and currentHp 25 give finalAmount 0.25, lostAmount 0.75 and a drop of deltaTime ×
		// 0.75 / 2 per pass.
		float decreasingStep = (Time.deltaTime * lostAmount) / HP_BAR_ANIMATION_TIME;

		while(hpSprite.fillAmount > finalAmount) {

			hpSprite.fillAmount -= decreasingStep;

			if(hpSprite.fillAmount < finalAmount) {
				hpSprite.fillAmount = finalAmount;
			}

			yield return new WaitForSeconds(Time.deltaTime / 2.0f);
		}

		userDefeatSprite.gameObject.SetActive(currentHp <= 0);

		if(iconSlot != null) {
			iconSlot.isShaded = (currentHp <= 0);
		}
	}
}
