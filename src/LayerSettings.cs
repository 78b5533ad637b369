/*
 * Names the layer indices the game uses, each paired with a bit mask built by shifting 1 left by
 * the index, for places where Unity expects a layer mask. Masks combine with |; for example,
 * WALL_MASK | FORMER_UNIT_MASK selects layers 9 and 12, which is 512 + 4096 = 4608.
 */
using UnityEngine;

/// <summary>
/// Layerの各情報を管理します。
/// </summary>
public class LayerSettings : MonoBehaviour
{
    // デフォルトのレイヤー
    public const int DEFAULT = 0;
    /// <summary>
    /// DEFAULT is 0, so its mask is 1 &lt;&lt; 0 = 1.
    /// </summary>
    public const int DEFAULT_MASK = 1 << DEFAULT;

    // 透過しているエフェクト用のレイヤー
    public const int TRANSPARENT_FX = 1;
    public const int TRANSPARENT_FX_MASK = 1 << TRANSPARENT_FX;

    // レイキャストを透過するレイヤー
    public const int IGNORE_RAYCAST = 2;
    public const int IGNORE_RAYCAST_MASK = 1 << IGNORE_RAYCAST;

    // 水面のレイヤー
    public const int WATER = 4;
    public const int WATER_MASK = 1 << WATER;

    // GUIのレイヤー
    public const int GUI = 8;
    public const int GUI_MASK = 1 << GUI;

    // 壁のレイヤー
    public const int WALL = 9;
    /// <summary>
    /// Layer 9 gives 1 &lt;&lt; 9 = 512.
    /// </summary>
    public const int WALL_MASK = 1 << WALL;

    // 前衛の城のレイヤー
    public const int FORMER_CASTLE = 10;
    /// <summary>
    /// Each former and latter pair sits on adjacent indices, so FORMER_CASTLE_MASK is 1024 and
    /// LATTER_CASTLE_MASK is 2048.
    /// </summary>
    public const int FORMER_CASTLE_MASK = 1 << FORMER_CASTLE;

    // 後衛の城のレイヤー
    public const int LATTER_CASTLE = 11;
    public const int LATTER_CASTLE_MASK = 1 << LATTER_CASTLE;

    // 前衛のユニットのレイヤー
    public const int FORMER_UNIT = 12;
    public const int FORMER_UNIT_MASK = 1 << FORMER_UNIT;

    // 後衛のユニットのレイヤー
    public const int LATTER_UNIT = 13;
    public const int LATTER_UNIT_MASK = 1 << LATTER_UNIT;

    // 前衛のトリガーのレイヤー
    public const int FORMER_TRIGGER = 14;
    public const int FORMER_TRIGGER_MASK = 1 << FORMER_TRIGGER;

    // 後衛のトリガーのレイヤー
    public const int LATTER_TRIGGER = 15;
    public const int LATTER_TRIGGER_MASK = 1 << LATTER_TRIGGER;

    // 前衛のミサイルのレイヤー
    public const int FORMER_MISSILE = 16;
    public const int FORMER_MISSILE_MASK = 1 << FORMER_MISSILE;

    // 後衛のミサイルのレイヤー
    public const int LATTER_MISSILE = 17;
    public const int LATTER_MISSILE_MASK = 1 << LATTER_MISSILE;

    // 中立のトリガーのレイヤー
    public const int NEUTRAL_TRIGGER = 18;
    public const int NEUTRAL_TRIGGER_MASK = 1 << NEUTRAL_TRIGGER;

    // 前衛のギミックのレイヤー
    public const int FORMER_GIMMICK = 19;
    public const int FORMER_GIMMICK_MASK = 1 << FORMER_GIMMICK;

    // 後衛のギミックのレイヤー
    public const int LATTER_GIMMICK = 20;
    public const int LATTER_GIMMICK_MASK = 1 << LATTER_GIMMICK;

    // 中立ギミックのレイヤー
    public const int NEUTRAL_GIMMICK = 21;
    public const int NEUTRAL_GIMMICK_MASK = 1 << NEUTRAL_GIMMICK;

    // 前衛のギミックについてくるトリガーのレイヤー
    public const int FORMER_GIMMICK_TRIGGER = 22;
    public const int FORMER_GIMMICK_TRIGGER_MASK = 1 << FORMER_GIMMICK_TRIGGER;

    // 後衛のギミックについてくるトリガーのレイヤー
    public const int LATTER_GIMMICK_TRIGGER = 23;
    public const int LATTER_GIMMICK_TRIGGER_MASK = 1 << LATTER_GIMMICK_TRIGGER;

    // 中立ギミックについてくるトリガーのレイヤー
    public const int NEUTRAL_GIMMICK_TRIGGER = 24;
    public const int NEUTRAL_GIMMICK_TRIGGER_MASK = 1 << NEUTRAL_GIMMICK_TRIGGER;

    // ユニットをすり抜けるレイヤー
    public const int PENETRATE_UNIT = 25;
    public const int PENETRATE_UNIT_MASK = 1 << PENETRATE_UNIT;

	// ユニットタップレイヤー
    public const int UNIT_TAP = 26;
    /// <summary>
    /// The highest index here is 26, and 1 &lt;&lt; 26 = 67108864 still fits in an int. Unity layer
    /// indices run from 0 to 31.
    /// </summary>
    public const int UNIT_TAP_MASK = 1 << UNIT_TAP;
}
