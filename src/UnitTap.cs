/*
 * Holds the UnitController that a tap object was made for. Initialize sets it, and other code
 * reads it back.
 */
using UnityEngine;

public class UnitTap : MonoBehaviour
{
    private UnitController _unitController;
    public UnitController unitController
    {
        get { return _unitController; }
    }

    public void Initialize(UnitController unitController)
    {
        _unitController = unitController;
    }
}
