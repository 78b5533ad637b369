/*
 * Window view adding an escape-close option and a read-only serialized modal flag.
 */
using UnityEngine;

public class DialogView : WindowView
{
  public bool canCloseEscape = false;

  [SerializeField]
  private bool _isModal = false;
  public bool isModal
  {
    get { return _isModal; }
  }
}
