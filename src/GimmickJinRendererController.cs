/*
 * Colors a jin gimmick's line material and flag sprites by whom it affects. Awake caches the first
 * child MeshRenderer and every child SpriteRenderer whose object name contains jin_sinbol_flag.
 * Initialize, called from the controller's view update, picks Both when the filter hits both sides
 * and otherwise Player or Enemy, then applies the matching material and sprite.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System;
using System.Collections.Generic;

public class GimmickJinRendererController : MonoBehaviour {
	public enum JinTarget : int {
		Player = 0,
		Enemy = 1,
		Both = 2
	}

	[SerializeField]
	private JinTarget target = JinTarget.Player;
	[SerializeField]
	private Material playerLineMaterial;
	[SerializeField]
	private Material enemyLineMaterial;
	[SerializeField]
	private Material bothLineMaterial;

	[SerializeField]
	private Sprite playerFlagSprite;
	[SerializeField]
	private Sprite enemyFlagSprite;
	[SerializeField]
	private Sprite bothFlagSprite;

	private MeshRenderer jinRenderer;
	private List<SpriteRenderer> flagRenderer = new List<SpriteRenderer>();

	void Awake() {
		jinRenderer = GetComponentInChildren< MeshRenderer >();
		foreach ( var sprite in GetComponentsInChildren<SpriteRenderer>() ) {
			if ( sprite.gameObject.name.Contains( "jin_sinbol_flag" ) ) {
				flagRenderer.Add( sprite );
			}
		}
	}
		
	public void Initialize(Battle.Side gimmickSide, GimmickHitFilter hitFilter) {
		if (hitFilter.canHitOwnSide && hitFilter.canHitAntiSide) {
			target   = JinTarget.Both;
		} else {
			// The battle's own side is passed as the gimmick's side and the gimmick's side as the
			// target; e.g. with only canHitOwnSide and ownSide Former, a Former gimmick gives
			// Player and a Latter one gives Enemy.
			var ownSide = SingletonMonoBehaviour<BattleController>.Instance.battle.setting.ownSide;

			// 必ず見方、もしくは必ず敵
			bool isOwnSide = GimmickHitFilter.FilterBySide(gimmickSide, hitFilter, ownSide);

			if (isOwnSide) {
				this.target = JinTarget.Player;
			} else {
				this.target = JinTarget.Enemy;
			}
		}

		UpdateLayer();
	}

	private void UpdateLayer () {
		UpdateJinMaterial();
		UpdateFlagSprite();
	}

	private void UpdateJinMaterial() {
		if (jinRenderer == null) {
			return;
		}

		var materials = jinRenderer.sharedMaterials;

		// Only slot 1 is replaced, so renderers with fewer than two materials are left alone.
		if (materials.Length < 2) {
			return;
		}

		switch (this.target) {
		case JinTarget.Player:
			materials[1] = playerLineMaterial;
			break;
		case JinTarget.Enemy:
			materials[1] = enemyLineMaterial;
			break;
		case JinTarget.Both:
			materials[1] = bothLineMaterial;
			break;
		}

		// Assigned back because the array from sharedMaterials is a copy.
		jinRenderer.sharedMaterials = materials;
	}

	private void UpdateFlagSprite() {
		if(flagRenderer == null || flagRenderer.Count <= 0) {
			return;
		}

		for(int i = 0; i < flagRenderer.Count; i++) {
			switch(this.target) {
			case JinTarget.Player:
				flagRenderer[i].sprite = playerFlagSprite;
				break;
			case JinTarget.Enemy:
				flagRenderer[i].sprite = enemyFlagSprite;
				break;
			case JinTarget.Both:
				flagRenderer[i].sprite = bothFlagSprite;
				break;
			}
		}
	}
}
