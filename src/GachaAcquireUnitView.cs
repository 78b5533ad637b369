/*
 * Declares a navigation view subclass that adds no fields or behavior.
 */
using UnityEngine;
using ObjectOperation;

public class GachaAcquireUnitView : NavigationView
{
}
