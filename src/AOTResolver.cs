/// <summary>
/// AOT環境向けの型解決補助
/// </summary>
public class AOTResolver {

  /// <summary>
  /// Hands back its argument unchanged.
  /// </summary>
  public T Return<T>(T t) {
    return t;
  }

  /// <summary>
  /// Wraps a value type in a StructWrapper reference.
  /// </summary>
  public static StructWrapper<T> Wrap<T>(T t) where T : struct {
    return new StructWrapper<T>(t);
  }
}
