/*
 * Drives start-up. Start registers each step's load count on the loading gauge, then a coroutine
 * runs the build info load, the GameController setup when one exists, and every IInitializeable on
 * the listed objects, one after another in array order. Entries that are null or lack the
 * interface are skipped in both passes, and OnValidate clears such entries in the editor.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 初期化マネージャ
/// </summary>
public class InitializeManager : MonoBehaviour
{
    [SerializeField]
    private GameObject[] initializers;

    private Buildinfo buildInfo;

    private void Awake()
    {
        // Read in Awake so it is already set when Start launches the routine that uses it.
        buildInfo = GetComponent<Buildinfo>();
    }

    void Start()
    {
        RegistNowLoading();

        StartCoroutine(InitializeRoutine());
    }

    /// <summary>
    /// ロード画面にゲージ用の加算値を登録
    /// </summary>
    void RegistNowLoading()
    {
        if (GameController.Instance != null)
        {
            // The gauge is reset only when a GameController exists; otherwise the counts below add
            // to its current state.
            NowLoadingGUIController.Instance.Reset();
            NowLoadingGUIController.Instance.Register(GameController.Instance.loadItemNum);
        }

        foreach (GameObject go in initializers)
        {
            if (go == null)
            {
                continue;
            }

            IInitializeable initializable = go.GetComponent(typeof(IInitializeable)) as IInitializeable;
            if (initializable == null)
            {
                continue;
            }

            NowLoadingGUIController.Instance.Register(initializable.loadItemNum);
        }
    }

    IEnumerator InitializeRoutine()
    {
        // Each yield waits for the whole nested coroutine, so no step starts before the previous
        // one has finished.
        yield return StartCoroutine(buildInfo.LoadRoutine());

        // GameControllerが存在しない＝デバッグ起動で、一通りの操作はできるが、マスタデータが取れてない時
        // GameController初期化ルーチンのみ、スキップしちゃいます。
        if (GameController.Instance != null)
        {
            yield return StartCoroutine(GameController.Instance.InitializeRoutine());
        }

        // initializersの初期化
        // 初期化の順番には依存関係があるので並び順は信用しています
        int count = 0;
        foreach (GameObject go in initializers)
        {
            if (go == null)
            {
                continue;
            }

            IInitializeable initializable = go.GetComponent(typeof(IInitializeable)) as IInitializeable;
            if (initializable == null)
            {
                continue;
            }

            yield return StartCoroutine(initializable.InitializeRoutine());
            count++;
        }

        Debug.Log("InitializeManager : All initialized");
    }

    /// <summary>
    /// エディタで値が変わった時に呼ばれる
    /// </summary>
    void OnValidate()
    {
        for (int i = 0; i < initializers.Length; i++)
        {
            if (initializers[i] == null)
            {
                continue;
            }

            // An entry whose object has no IInitializeable component is replaced with null, which
            // both loops then skip.
            IInitializeable initializable = initializers[i].GetComponent(typeof(IInitializeable)) as IInitializeable;
            if (initializable == null)
            {
                // IInitializeableがアサインされてなかったら却下
                initializers[i] = null;
            }
        }
    }
}
