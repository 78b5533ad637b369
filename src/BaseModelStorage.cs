/*
 * Keeps one in-memory record set of type T and moves it to and from a per-type file under the
 * temporary cache folder. Save packs the set with MsgPack, encodes it as Base64 and writes it
 * through ES2. Load and TryLoad read that text back, decode it, and unpack it on a worker thread
 * started with StartCoroutineAsync before returning to the main thread. Every load first resets
 * the set to an empty Entity, so the storage reports no data until unpacking ends. GetModels,
 * UpdateRecord and UpdateRecords all work on that same entity field.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using CielaSpike;

/// <summary>
/// モデルをローカルストレージに保存・読み込みする
/// </summary>
public class BaseModelStorage<T> where T : BaseModel
{
    /// <summary>
    /// The field is static per closed generic type, but every T builds it from the same expression,
    /// so all storages share one folder, and AllClear deletes that folder.
    /// </summary>
    private static string STORAGE_FOLDER = Application.temporaryCachePath + "/LocalStorage/";

    public string StorageFile()
    {
        return StorageFile(typeof(T).FullName);
    }

    public string StorageFile(string typeName)
    {
        // For a type named MstGimmick this gives <cache>/LocalStorage/MstGimmicks.dat. The
        // typeName overloads let one storage read or write a different file name.
        return string.Format("{0}{1}s.dat", STORAGE_FOLDER, typeName);
    }

    public bool FileExist()
    {
        return FileExist(typeof(T).FullName);
    }

    public bool FileExist(string typeName)
    {
        return ES2.Exists(StorageFile(typeName));
    }

    public bool Exist()
    {
        // entity stays null until the first Clear, Load, TryLoad or update, so this guard covers a
        // storage that was never touched.
        if (entity == null)
        {
            return false;
        }
        return entity.Exist;
    }

    public void Save()
    {
        Save(typeof(T).FullName);
    }

    public void Save(string typeName)
    {
        try
        {
            // The whole Entity is packed, version included, and the bytes are stored as Base64
            // text.
            byte[] bytes = new MsgPack.ObjectPacker().Pack(entity);
            ES2.Save(Convert.ToBase64String(bytes), StorageFile(typeName));
        }
        catch (Exception e)
        {
            throw new Exception(StorageFile(typeName) + " : storage save failed" + e, e);
        }
    }

    /// <summary>
    /// ファイルがない場合の処理まで書かないとだめ。
    /// </summary>
    public void TryLoad(MonoBehaviour coroutineRunner, Action onError)
    {
        if (onError == null)
        {
            throw new UnityException("onErrorは必須です。");
        }

        TryLoad(coroutineRunner, typeof(T).FullName, onError);
    }

    private void TryLoad(MonoBehaviour coroutineRunner, string typeName, Action onError)
    {
        if (!ES2.Exists(StorageFile(typeName)))
        {
            // A missing file is not treated as an exception: the set is reset to empty and onError
            // is the only signal.
            Clear(typeName);

            onError();
            return;
        }

        byte[] bytes;
        try
        {
            // Resetting before reading means a failed or still-running load leaves an empty set
            // rather than the previous records.
            Clear(typeName);
            bytes = Convert.FromBase64String(ES2.Load<string>(StorageFile(typeName)));
        }
        catch (Exception e)
        {
            // Passing true also deletes the file, so the same unreadable file is not read again.
            Clear(typeName, true);
            Debug.LogWarning(StorageFile() + " : load failed exception:" + e);

            onError();
            return;
        }

        // The method returns before unpacking ends. Success has no callback; the only result is
        // the filled entity.
        coroutineRunner.StartCoroutineAsync(TryDeserializeRoutine(bytes, () =>
            {
                Clear(typeName, true);
                onError();
            }
        ));
    }

    private IEnumerator TryDeserializeRoutine(byte[] data, Action onError)
    {
        bool isError = false;
        try
        {
            // This runs on the worker thread. A bad payload is only flagged here, so that onError
            // can run after the switch back to Unity's main thread.
            entity = new MsgPack.ObjectPacker().Unpack<Entity>(data);
        }
        catch (Exception exception)
        {
            Debug.LogWarning("Exception:" + exception + StorageFile() + " fail in data parse");
            isError = true;
        }

        // Code after this yield runs on the main thread, which is where onError is invoked.
        yield return Ninja.JumpToUnity;

        if (isError)
        {
            onError();
        }
    }

    public void Load(MonoBehaviour coroutineRunner)
    {
        Load(coroutineRunner, typeof(T).FullName);
    }

    /// <summary>
    /// Unlike TryLoad, this returns quietly when the file is missing and takes no error callback.
    /// Read or decode failures delete the file and throw.
    /// </summary>
    public void Load(MonoBehaviour coroutineRunner, string typeName)
    {
        if (!ES2.Exists(StorageFile(typeName)))
        {
            Clear(typeName);
            return;
        }

        try
        {
            Clear(typeName);
            byte[] bytes = Convert.FromBase64String(ES2.Load<string>(StorageFile(typeName)));
            coroutineRunner.StartCoroutineAsync(DeserializeRoutine(bytes));
        }
        catch
        {
            Clear(typeName, true);
            throw new Exception(StorageFile() + " : load failed");
        }
    }

    private IEnumerator DeserializeRoutine(byte[] data)
    {
        try
        {
            entity = new MsgPack.ObjectPacker().Unpack<Entity>(data);
        }
        catch (Exception exception)
        {
            throw new Exception(StorageFile() + " fail in data parse:" + exception, exception);
        }
        yield return Ninja.JumpToUnity;
    }

    public static void AllClear()
    {
        ES2.Delete(STORAGE_FOLDER);
    }

    public void Clear(bool cacheDelete=false)
    {
        Clear(typeof(T).FullName, cacheDelete);
    }

    public void Clear(string typeName, bool cacheDelete = false)
    {
        // Version -1 with an empty list marks a set that holds no data; Exist stays false until
        // records are added.
        entity = new Entity(-1);

        if (cacheDelete)
        {
            ES2.Delete(StorageFile(typeName));
        }
    }

    public T[] GetModels()
    {
        if (!Exist())
        {
            return null;
        }

        // Returns null rather than an empty array when nothing is stored.
        return entity.records.ToArray();
    }

    public void UpdateRecord(T record)
    {
        if (!Exist())
        {
            // Creates an entity when none exists, so the list calls below have a non-null target.
            // The file is not touched.
            Clear();
        }

        // Every stored record is replaced by this single one, and nothing reaches the file until
        // Save is called.
        entity.records.Clear();
        entity.records.Add(record);
    }

    public void UpdateRecords(T[] records)
    {
        if (!Exist())
        {
            Clear();
        }

        entity.records.Clear();
        entity.records.AddRange(records);
    }

    private Entity entity;

    class Entity
    {
        public int version;
        public List<T> records;

        public Entity(int version)
        {
            this.version = version;
            records = new List<T>();
        }

        public bool Exist
        {
            // True only when the list exists and holds at least one record.
            get { return records != null && 0 != records.Count; }
        }
    }
}
