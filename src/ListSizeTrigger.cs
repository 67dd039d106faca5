/*
 * Reports a list's element count through onInvoke.
 */
using UnityEngine;

public class ListSizeTrigger : MonoBehaviour
{
  // -- Events --
    public IntEvent onInvoke = new IntEvent();

  //======================================================

  public void Invoke(System.Collections.IList list)
    {
    // A null list is reported as 0, the same as an empty one.
    onInvoke.Invoke(list != null ? list.Count : 0);
    }
}
