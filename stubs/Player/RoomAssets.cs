// Stand-in for the multiplayer prefabs' own make-up where the player's blank placeholders would differ.
using System.Reflection;
using UnityEngine;

namespace GamePlayer
{
	public static class RoomAssets
	{
		// The room list's button shows a friend or versus room in a view with no stage label (those rooms have no stage).
		public static void Register()
		{
			var build = EngineHost.SceneLoader;
			EngineHost.SceneLoader = scene => { build(scene); if (scene == "Menu") NoStageLabel(); };
		}

		static void NoStageLabel()
		{
			var button = Placeholders.GameType("FriendButton");
			var prefab = Placeholders.PrefabOf(button, button.Name);
			var view = button.GetField("battleRoomItemView", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(prefab.GetComponent(button));
			view.GetType().GetField("stageNameLabel", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(view, null);
		}
	}
}
