/*
 * Adding this component makes Unity require a MultiPlayController on the same GameObject.
 */
using UnityEngine;

[RequireComponent (typeof (MultiPlayController))]
public class MultiPlayDebug : MonoBehaviour
{

}
