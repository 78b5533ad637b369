using UnityEngine;

/// <summary>
/// Marks a serialized field the inspector shows but does not let one edit; it changes nothing at run time.
/// </summary>
public class ReadOnlyField : PropertyAttribute
{
}
