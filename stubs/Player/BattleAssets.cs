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
		const float FieldHalfWidth = 3f, FieldHalfHeight = 5f, Thickness = 1f, UnitRadius = 0.5f;

		// The battle scene's inspector entries, added to the tables beside the scenes.
		public static void Register()
		{
			Scenes.Views["smashPrefab"] = "SkillBehaviour";
			Scenes.Views["defenseAreaPrefab"] = "SpriteRenderer";
			Scenes.Views["skillAreaSquarePrefab"] = "SpriteRenderer";
			Scenes.Views["skillAreaCirclePrefab"] = "SpriteRenderer";
			Scenes.Views["skillAreaSectorPrefab"] = "SpriteRenderer";
			Scenes.Extras["BattleCamera"] = new[] { "Camera" };
		}

		// The main asset of a served battle bundle, by its name: a map, a unit, a special skill, a skill part or a combo skill.
		public static UnityEngine.Object Build(AssetBundle bundle)
		{
			var name = bundle.name;
			if (name.StartsWith("Map")) return Map(name);
			if (name.StartsWith("Unit")) return Unit(name);
			if (name.StartsWith("SpecialSkillSet")) return SpecialSkillSet(name);
			if (name.StartsWith("SpecialSkill") || name.StartsWith("ComboSkill")) return Skill(name);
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
			for (var t = c.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null) { f.SetValue(c, value); return; }
			}
			throw new MissingFieldException(c.GetType().Name, field);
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
			var formerArea = Child(map, "FormerDefenseArea", 0, -FieldHalfHeight + 1f);
			Box(formerArea, 2 * FieldHalfWidth, 2f, true);
			Set(info, "formerDefenseArea", formerArea.AddComponent(area));
			var latterArea = Child(map, "LatterDefenseArea", 0, FieldHalfHeight - 1f);
			Box(latterArea, 2 * FieldHalfWidth, 2f, true);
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
			unit.AddComponent<CircleCollider2D>().radius = UnitRadius;
			unit.AddComponent<Rigidbody2D>().gravityScale = 0f;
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

		static GameObject Fill(GameObject prefab)
		{
			foreach (var c in prefab.GetComponents<Component>()) if (c.GetType().Assembly != typeof(GameObject).Assembly) Placeholders.Fill(c, 0);
			return prefab;
		}
	}
}
