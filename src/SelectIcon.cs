/*
 * Shows at most one of four selection-marker groups, picked by the selectIconState of a
 * CharacterIconSlot. If no slot is assigned, Awake takes one from this GameObject, and Start
 * applies the state once. After changing the slot's state, callers call UpdateVisual, or call
 * ResetSelectIconActive to hide all markers.
 */
using UnityEngine;

public class SelectIcon: MonoBehaviour
{
	#region Inspector
    /// <summary>
    /// Source of the selection state; while it is null neither public method changes anything.
    /// </summary>
    [SerializeField] private CharacterIconSlot charaIconSlot;
    [SerializeField] private Transform selectSaleIcons;
    [SerializeField] private Transform selectEvolutionBaseIcons;
    [SerializeField] private Transform selectMaterialIcons;
    [SerializeField] private Transform selectCompositionBaseIcons;
    #endregion

    /// <summary>
    /// Runs before Start, so the fallback lookup is done by the time Start calls UpdateVisual.
    /// </summary>
    private void Awake() {
    	if (charaIconSlot == null) {
    		charaIconSlot = GetComponent< CharacterIconSlot >();
    	}
    }
    private void Start() {
        UpdateVisual();
    }

    /// <summary>
    /// 選択中アイコンを全てActiveをfalseにします
    /// </summary>
    public void ResetSelectIconActive() {
        if (charaIconSlot != null) {
            if (selectSaleIcons != null) {
                selectSaleIcons.gameObject.SetActive(false);
            }
            if (selectEvolutionBaseIcons != null) {
                selectEvolutionBaseIcons.gameObject.SetActive(false);
            }
            if (selectMaterialIcons != null) {
                selectMaterialIcons.gameObject.SetActive(false);
            }
            if (selectCompositionBaseIcons != null) {
                selectCompositionBaseIcons.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Each group is active exactly when the state equals its value, so a state matching none of
    /// the four hides them all. Unassigned groups are skipped.
    /// </summary>
    public void UpdateVisual() {
        if (charaIconSlot != null) {
            if (selectSaleIcons != null) {
                selectSaleIcons.gameObject.SetActive(
                    (charaIconSlot.selectIconState == CharacterIconSlot.SelectIconsState.Sale) ? true : false
                );
            }
            if (selectEvolutionBaseIcons != null) {
                selectEvolutionBaseIcons.gameObject.SetActive(
                    (charaIconSlot.selectIconState == CharacterIconSlot.SelectIconsState.EvolutionBase) ? true : false
                );
            }
            if (selectMaterialIcons != null) {
                selectMaterialIcons.gameObject.SetActive(
                    (charaIconSlot.selectIconState == CharacterIconSlot.SelectIconsState.Material) ? true : false
                );
            }
            if (selectCompositionBaseIcons != null) {
                selectCompositionBaseIcons.gameObject.SetActive(
                    (charaIconSlot.selectIconState == CharacterIconSlot.SelectIconsState.CompositionBase) ? true : false
                );
            }
        }
    }

}
