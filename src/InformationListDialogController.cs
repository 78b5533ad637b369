/*
 * Empty NavigationView subclass that adds no members of its own.
 */
using UnityEngine;

public class InformationListDialogController : NavigationView
{
}
