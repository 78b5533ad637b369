// Stand-in for Unity Test Tools' AssertionComponent: holds an action that compares and counts the checks run on it; a failed check is logged as an error.
using UnityEngine;

namespace UnityTest
{
    public abstract class ActionBase
    {
        public abstract bool Compare();

        public virtual string GetFailureMessage()
        {
            return GetType().Name + " assertion failed";
        }

        public virtual void Fail(AssertionComponent assertion)
        {
            Debug.LogError(GetFailureMessage());
        }
    }

    public class AssertionComponent : MonoBehaviour
    {
        public int checksPerformed;
        public bool hasFailed;

        public ActionBase Action { get; set; }
    }
}
