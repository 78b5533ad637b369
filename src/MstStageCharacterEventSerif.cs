/*
 * Holds one line of event dialogue and rebuilds an event's lines from the shared
 * Mst.Instance.mstStageCharacterEventSerifs store, whose entries keep each row as JSON text.
 * FindAllByEventID filters that store, deserializes each match with Mst.serializerSettings and
 * normalizes line breaks before returning the array.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// DBで管理しているマスタデータと1対1に対応し、MST更新時に更新されるデータクラス。
/// </summary>
[System.Serializable]
public class MstStageCharacterEventSerif : BaseModel {
	public int mst_stage_character_event_id;
	public string title;
	public int serif_seq;
	public string serif;
	public bool? delimiter;
	public int? se_id;
	public bool? own_grayout;
	public int? own_emotion_id;
	public bool? enemy_grayout;
	public int? enemy_emotion_id;

	//-----------------------------------------------------------------
	// static methods
	//-----------------------------------------------------------------
	public static MstStageCharacterEventSerif[] FindAllByEventID(int id)
	{
		// Matches on the stored entry's id, not on mst_stage_character_event_id; no match gives an
		// empty array.
		StorageModelLight[] targets = Array.FindAll(Mst.Instance.mstStageCharacterEventSerifs, delegate(StorageModelLight serif) {
			return serif.id == id;
		});
		List<MstStageCharacterEventSerif> serifs = new List<MstStageCharacterEventSerif>();
		foreach (StorageModelLight target in targets) {
			MstStageCharacterEventSerif serif = JsonConvert.DeserializeObject<MstStageCharacterEventSerif>(target.data, Mst.serializerSettings);
			serif.ReplaceLineFeedCode();
			serifs.Add(serif);
		}
		return serifs.ToArray();
	}

	public void ReplaceLineFeedCode() {
		if (!string.IsNullOrEmpty(serif)) {
			// Turns each carriage return into a line feed, so a CR LF pair becomes two line feeds.
			serif = serif.Replace("\r", "\n");
		}
	}
}
