/*
 * Asset holding UI prefabs that callers look up either by name or by component type.
 */
using UnityEngine;


/// <summary>
/// DBで使用するUIを管理する
/// DBはMonoBehaviourではないので、シーン上での挙動は全てUIControllerにて
/// ロードを使用しないUIなどDBとは関係ないものはUIController経由をせずに
/// 自由に使用して構わないしそのように設定すべし
/// </summary>
public class UIDB : ScriptableObject
{
    public GameObject[] uis;

    public GameObject Find(string name)
    {
        // Linear scan returning the first match; on a miss it logs an error and returns null, so
        // callers must check the result.
        GameObject targetUI = System.Array.Find(uis, c => c.name == name);

        if (targetUI == null)
        {
            Debug.LogError("Not found UI - " + name);
        }
        return targetUI;
    }

    public GameObject FindOfType<T>() where T : MonoBehaviour
    {
        // The first prefab that carries a T component wins.
        GameObject targetUI = System.Array.Find(uis, c => c.GetComponent<T>() != null);

        if (targetUI == null)
        {
            Debug.LogError("Not found UI - " + name);
        }
        return targetUI;
    }
}
