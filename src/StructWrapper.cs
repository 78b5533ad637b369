/// <summary>
/// 構造体を参照型で包む
/// </summary>
public class StructWrapper<T> where T : struct {

  /// <summary>
  /// Holds a copy of the struct; it is readonly, so wrap a new value to change it.
  /// </summary>
  public readonly T value;

  public StructWrapper(T value) {
    this.value = value;
  }
}
