/*
 * Writes every registered object to a temporary file and reads it back through each object's
 * Verify. Only if writing and every check succeed does it replace the target file; otherwise the
 * previous file stays as it was.
 */
using System;
using System.IO;


public class LogSerializer
{
	public ILogSerializeData[] SerializeObjects { get; set; }

	public void SerializeToFile(string path)
    {
		// The temporary file sits beside the target with "tmp" appended, such as battleLog.txttmp.
		string tmpPath = path + "tmp";

		bool success = false;
		using (var stream = new FileStream(tmpPath, FileMode.Create, FileAccess.Write))
		{
			using (var writer = new StreamWriter(stream))
			{
				for (int i = 0; i < this.SerializeObjects.Length; ++i)
				{
					this.SerializeObjects[i].Serialize(writer);
				}
				stream.Flush();
				success = true;
			}
		}

        if (success)
        {
            try
            {
                using (var stream = new FileStream(tmpPath, FileMode.Open, FileAccess.Read))
                {
                    using (var reader = new StreamReader(stream))
                    {
                        for (int i = 0; i < this.SerializeObjects.Length; ++i)
                        {
                            // Objects are checked in the order they were written, all from one
                            // reader. A failed check marks the save failed, but the remaining
                            // objects are still checked.
                            if (this.SerializeObjects[i].Verify(reader) == false)
                            {
                                success = false;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(e);
                success = false;
            }
        }

		if (success)
		{
			// File.Move throws if the destination exists, so the old file is deleted first.
			// Deleting a missing file does not throw.
			File.Delete(path);
			File.Move(tmpPath, path);
		}
    }
}
