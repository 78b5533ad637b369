// Stand-in for the battle's asset bundles and scene prefabs: blank placeholders carrying only the components, children and plain sizes the battle code needs.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace GamePlayer
{
	public static class BattleAssets
	{
		// The field: castles at the bottom and top, side walls left and right (world units).
		const float FieldHalfWidth = 3f, FieldHalfHeight = 5f, Thickness = 1f, UnitRadius = 0.5f, DefenseDepth = 3f;

		// What the objects that scene fields hold carry besides ("Type.field" -> components).
		static readonly Dictionary<string, string[]> FieldExtras = new Dictionary<string, string[]>
		{
			["TurnWaitView.rootView"] = new[] { "Animator" },
			["SharedPrefabBattle.defenseAreaPrefab"] = new[] { "SpriteRenderer" },
			["SharedPrefabBattle.skillAreaSquarePrefab"] = new[] { "SpriteRenderer" },
			["SharedPrefabBattle.skillAreaCirclePrefab"] = new[] { "SpriteRenderer" },
			["SharedPrefabBattle.skillAreaSectorPrefab"] = new[] { "SpriteRenderer" },
		};

		// Objects the battle makes as it runs: a scene field of their type starts empty, as in the inspector.
		static readonly string[] RuntimeTypes = { "UnitController", "CastleController", "MapInfo", "GimmickController" };

		// The battle and result scenes' runtime fields and extras, filled once their scene is built.
		public static void Register()
		{
			var build = EngineHost.SceneLoader;
			EngineHost.SceneLoader = scene => { build(scene); if (scene == "Battle") { EmptyRuntimeFields(); AddFieldExtras(); AddCameras(); CompleteViewEntries("BattleSceneGUIController"); AddSlots("TurnWaitView", "slots", 8); AddColumnEventCallers(); }
				if (scene == "Result") CompleteViewEntries("ResultSceneGUIController"); };
		}

		// The main asset of a served battle bundle, by its name: a map, a unit, a special skill, a skill part or a combo skill.
		public static UnityEngine.Object Build(AssetBundle bundle)
		{
			var name = bundle.name;
			if (name.StartsWith("Map")) return Map(name);
			if (name.StartsWith("Unit")) return Unit(name);
			if (name.StartsWith("SpecialSkillSet")) return SpecialSkillSet(name);
			if (name.StartsWith("SpecialSkill") || name.StartsWith("ComboSkill")) return Skill(name);
			if (name.StartsWith("Gimmick")) return Gimmick(name);
			if (name.StartsWith("LeaderSkillSet")) return Fill(Prefab(name, "LeaderSkillSetting"));
			if (name == "LeaderSkillBehaviour") return Fill(Prefab(name, "LeaderSkillBehaviour"));
			if (name == "SharedAssetBundle") return Prefab(name, "SharedAssetBundle");
			return null;
		}

		static GameObject Prefab(string name, params string[] components)
		{
			var go = EngineHost.CreatePrefab(name);
			foreach (var c in components) go.AddComponent(Placeholders.GameType(c));
			return go;
		}

		static GameObject Child(GameObject parent, string name, float x, float y, int layer = 0)
		{
			var go = new GameObject(name);
			go.transform.parent = parent.transform;
			go.transform.localPosition = new Vector3(x, y, 0);
			go.layer = layer;
			return go;
		}

		static BoxCollider2D Box(GameObject go, float w, float h, bool trigger = false)
		{
			var box = go.AddComponent<BoxCollider2D>();
			box.size = new Vector2(w, h);
			box.isTrigger = trigger;
			box.sharedMaterial = new PhysicsMaterial2D("Wall") { bounciness = 1f, friction = 0f };
			return box;
		}

		static void Set(Component c, string field, object value)
		{
			var f = Placeholders.Field(c.GetType(), field);
			if (f == null) throw new MissingFieldException(c.GetType().Name, field);
			f.SetValue(c, value);
		}

		// A rectangular field: each castle a wall across its end, each side wall a wall along its side, a defense area before each castle.
		static GameObject Map(string name)
		{
			var map = Prefab(name);
			var info = map.AddComponent(Placeholders.GameType("MapInfo"));
			var castle = Placeholders.GameType("CastleController");
			var former = Child(map, "FormerCastle", 0, -FieldHalfHeight - Thickness / 2);
			Box(Child(former, "Wall", 0, 0, (int)Def.Layer.Unit1), 2 * FieldHalfWidth + 2 * Thickness, Thickness);
			var latter = Child(map, "LatterCastle", 0, FieldHalfHeight + Thickness / 2);
			Box(Child(latter, "Wall", 0, 0, (int)Def.Layer.Unit2), 2 * FieldHalfWidth + 2 * Thickness, Thickness);
			var left = Child(map, "LeftSideWall", -FieldHalfWidth - Thickness / 2, 0);
			Box(Child(left, "Wall", 0, 0, (int)Def.Layer.Unit0), Thickness, 2 * FieldHalfHeight);
			var right = Child(map, "RightSideWall", FieldHalfWidth + Thickness / 2, 0);
			Box(Child(right, "Wall", 0, 0, (int)Def.Layer.Unit0), Thickness, 2 * FieldHalfHeight);
			Set(info, "formerCastle", former.AddComponent(castle));
			Set(info, "latterCastle", latter.AddComponent(castle));
			Set(info, "leftSideWall", left.transform);
			Set(info, "rightSideWall", right.transform);
			Set(info, "formerRespawnPoint", Child(map, "FormerRespawnPoint", 0, -FieldHalfHeight / 2).transform);
			Set(info, "latterRespawnPoint", Child(map, "LatterRespawnPoint", 0, FieldHalfHeight / 2).transform);
			var area = Placeholders.GameType("DefenseArea");
			// A defense area's scale is its size: the units of its side start within it.
			var formerArea = Child(map, "FormerDefenseArea", 0, -FieldHalfHeight + DefenseDepth / 2);
			formerArea.transform.localScale = new Vector3(2 * FieldHalfWidth, DefenseDepth, 1);
			Box(formerArea, 1, 1, true);
			Set(info, "formerDefenseArea", formerArea.AddComponent(area));
			var latterArea = Child(map, "LatterDefenseArea", 0, FieldHalfHeight - DefenseDepth / 2);
			latterArea.transform.localScale = new Vector3(2 * FieldHalfWidth, DefenseDepth, 1);
			Box(latterArea, 1, 1, true);
			Set(info, "latterDefenseArea", latterArea.AddComponent(area));
			return map;
		}

		// A unit: its trigger circle and body on the root, the circle that meets walls and units on a child, its view and sprite.
		static GameObject Unit(string name)
		{
			var unit = Prefab(name);
			var controller = unit.AddComponent(Placeholders.GameType("UnitController"));
			unit.AddComponent(Placeholders.GameType("UnitHealthController"));
			unit.AddComponent(Placeholders.GameType("UnitIntelligence"));
			var trigger = unit.AddComponent<CircleCollider2D>();
			trigger.radius = UnitRadius;
			trigger.isTrigger = true;
			var body = unit.AddComponent<Rigidbody2D>();
			body.gravityScale = 0f;
			body.isKinematic = true;
			var wall = Child(unit, "ForWallCollision", 0, 0);
			var circle = wall.AddComponent<CircleCollider2D>();
			circle.radius = UnitRadius;
			circle.sharedMaterial = new PhysicsMaterial2D("Unit") { bounciness = 1f, friction = 0f };
			Set(controller, "forWallCollision", wall);
			var view = Child(unit, "UnitView", 0, 0);
			Set(controller, "unitView", view);
			var sprite = Child(view, "UnitSprite", 0, 0);
			sprite.AddComponent<SpriteRenderer>();
			Set(controller, "unitSprite", sprite);
			Fill(unit);
			return unit;
		}

		// A field gimmick: a small block units bounce off.
		static GameObject Gimmick(string name)
		{
			var gimmick = Prefab(name, "GimmickController");
			// The serializer makes the controller's gimmick data without calling its constructor.
			Set(gimmick.GetComponent(Placeholders.GameType("GimmickController")), "gimmick", System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(Placeholders.GameType("Gimmick")));
			Box(Child(gimmick, "Wall", 0, 0, (int)Def.Layer.Unit0), 1f, 0.5f);
			return Fill(gimmick);
		}

		// A special skill of one part (the skill's own id), charged in three turns at every level.
		static GameObject SpecialSkillSet(string name)
		{
			var set = Prefab(name);
			var setting = set.AddComponent(Placeholders.GameType("SpecialSkillSetting"));
			Set(setting, "skillPartsNum", new[] { int.Parse(name.Substring("SpecialSkillSet".Length)) });
			Set(setting, "skillChargeTurn", new[] { 3, 3, 3, 3, 3 });
			Fill(set);
			return set;
		}

		static GameObject Skill(string name)
		{
			var skill = Prefab(name, "SkillBehaviour");
			Fill(skill);
			return skill;
		}

		static void EmptyRuntimeFields()
		{
			var types = Array.ConvertAll(RuntimeTypes, Placeholders.GameType);
			foreach (var go in UnityEngine.Object.FindObjectsOfType<GameObject>())
				foreach (var c in go.GetComponents<Component>())
					for (var t = c.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
						foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						{
							if (Array.IndexOf(types, f.FieldType) < 0) continue;
							var placeholder = f.GetValue(c) as Component;
							if (placeholder == null || placeholder.transform.parent != c.transform) continue;
							f.SetValue(c, null);
							UnityEngine.Object.Destroy(placeholder.gameObject);
						}
		}

		static void AddFieldExtras()
		{
			foreach (var pair in FieldExtras)
			{
				var dot = pair.Key.IndexOf('.');
				var type = Placeholders.GameType(pair.Key.Substring(0, dot));
				// (No field the table names is declared twice up its type's bases.)
				var field = Placeholders.Field(type, pair.Key.Substring(dot + 1));
				foreach (var c in UnityEngine.Object.FindObjectsOfType(type))
				{
					var value = field?.GetValue(c);
					var go = value as GameObject ?? (value as Component)?.gameObject ?? value?.GetType().GetProperty("gameObject")?.GetValue(value) as GameObject;
					if (go == null) continue;
					foreach (var name in pair.Value)
					{
						var extra = Placeholders.GameType(name);
						var added = go.GetComponent(extra) ?? go.AddComponent(extra);
						// What the owner's Awake took from that object before the extra was there.
						foreach (var own in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
							if (own.FieldType == extra && (Component)own.GetValue(c) == null) own.SetValue(c, added);
					}
				}
			}
		}

		// The GUI's camera draws the interface layer (5); the battle camera is the main one.
		static void AddCameras()
		{
			var gui = UnityEngine.Object.FindObjectOfType(Placeholders.GameType("BattleSceneGUIController")) as Component;
			var ui = new GameObject("UICamera");
			ui.layer = 5;
			ui.transform.parent = gui.transform;
			ui.AddComponent<Camera>();
			ui.AddComponent<UICamera>();
			// The turn order sits in the bottom menu.
			var turns = UnityEngine.Object.FindObjectOfType(Placeholders.GameType("TurnWaitView")) as Component;
			var menu = UnityEngine.Object.FindObjectOfType(Placeholders.GameType("BattleBottomMenuView")) as Component;
			if (turns != null && menu != null) turns.transform.parent = menu.transform;
			var battleCamera = UnityEngine.Object.FindObjectOfType(Placeholders.GameType("BattleCamera")) as Component;
			if (battleCamera != null) battleCamera.gameObject.tag = "MainCamera";
		}

		// (An animation's event caller stays empty: no animation plays here to call it.)
		// Inspector arrays of the views a scene's GUI instantiates ("View.field" -> entries): each entry's objects are children of the view.
		static readonly Dictionary<string, int> ViewEntries = new Dictionary<string, int>
		{
			["NewCutinView.contents"] = 3,				// player, enemy, friend
			["CharacterEventRewardView.items"] = 3,		// one to three event characters
			["QuestResultView.threeMemberIconContainers"] = 3,
			["QuestResultView.fourMemberIconContainers"] = 4,
			["NumberView.numberLabel"] = 6,				// a digit each
		};

		static void CompleteViewEntries(string gui)
		{
			var controller = UnityEngine.Object.FindObjectOfType(Placeholders.GameType(gui));
			if (controller == null) return;
			var entries = new List<(Type viewType, string fieldName, int count)>();
			foreach (var pair in ViewEntries)
			{
				var dot = pair.Key.IndexOf('.');
				entries.Add((Placeholders.GameType(pair.Key.Substring(0, dot)), pair.Key.Substring(dot + 1), pair.Value));
			}
			foreach (var f in controller.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
			{
				var prefab = f.GetValue(controller);
				var go = prefab as GameObject ?? prefab?.GetType().GetProperty("gameObject")?.GetValue(prefab) as GameObject;
				if (go == null) continue;
				foreach (var (viewType, fieldName, count) in entries)
				{
					var view = go.GetComponent(viewType);
					if (view == null) continue;
					var field = view.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
					var array = (Array)field.GetValue(view);
					var element = field.FieldType.GetElementType();
					if (array == null || array.Length < count) array = Array.CreateInstance(element, count);
					for (int i = 0; i < array.Length; i++)
					{
						if (element == typeof(GameObject))
						{
							var entry = array.GetValue(i) as GameObject;
							if (entry == null || entry.transform.parent == null) array.SetValue(Child(go, field.Name + i, 0, 0), i);
							continue;
						}
						if (typeof(Component).IsAssignableFrom(element))
						{
							if ((Component)array.GetValue(i) == null) array.SetValue(Child(go, field.Name + i, 0, 0).AddComponent(element), i);
							continue;
						}
						var item = array.GetValue(i) ?? Activator.CreateInstance(element, true);
						for (var t = element; t != null && t != typeof(object); t = t.BaseType)
							foreach (var ef in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							{
								if (ef.FieldType == typeof(GameObject))
								{
									var entry = ef.GetValue(item) as GameObject;
									if (entry == null || entry.transform.parent == null) ef.SetValue(item, Child(go, ef.Name + i, 0, 0));
								}
								else if (typeof(Component).IsAssignableFrom(ef.FieldType) && !ef.FieldType.IsAbstract && ef.FieldType.Name != "AnimationEventCaller" && (Component)ef.GetValue(item) == null)
								{
									var c = Child(go, ef.Name + i, 0, 0).AddComponent(ef.FieldType);
									Placeholders.Fill(c, 1);
									ef.SetValue(item, c);
								}
							}
						array.SetValue(item, i);
					}
					field.SetValue(view, array);
				}
			}
		}

		// An action column's animation events come through a caller on its animator's object.
		static void AddColumnEventCallers()
		{
			var view = Placeholders.GameType("BattleActionDispView");
			var column = Placeholders.GameType("BattleActionColumn");
			var caller = Placeholders.GameType("BattleActionColumnAnimEventCaller");
			foreach (var v in UnityEngine.Object.FindObjectsOfType(view))
				foreach (var name in new[] { "ownColumnPrefab", "enemyColumnPrefab" })
				{
					var prefab = view.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(v) as GameObject;
					var c = prefab != null ? prefab.GetComponent(column) : null;
					var animator = c != null ? column.GetField("animator", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(c) as Animator : null;
					if (animator != null && animator.GetComponent(caller) == null) animator.gameObject.AddComponent(caller);
				}
		}

		// Inspector-filled arrays of transforms: one blank child each.
		static void AddSlots(string typeName, string field, int count)
		{
			var type = Placeholders.GameType(typeName);
			var f = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			foreach (var c in UnityEngine.Object.FindObjectsOfType(type))
			{
				var slots = new Transform[count];
				for (int i = 0; i < count; i++) slots[i] = Child(((Component)c).gameObject, field + i, 0, 0).transform;
				f.SetValue(c, slots);
			}
		}

		static GameObject Fill(GameObject prefab)
		{
			foreach (var c in prefab.GetComponents<Component>()) if (c.GetType().Assembly != typeof(GameObject).Assembly) Placeholders.Fill(c, 0);
			return prefab;
		}
	}
}
