/*
 * The marker shown where a drag started. Intro places it and plays its intro animation, and End
 * plays the end animation once per Intro.
 */
using UnityEngine;

public class ShooterStartPoint : MonoBehaviour {

    private Animator animator;
    private ShooterController shooterController;

	bool isStart = false;


    void Awake () {
	    animator = GetComponent<Animator>();
        if (animator == null)
        {
	        throw new UnityException("ShooterStartPoint Animator is Null");
        }

        shooterController = GetComponentInParent<ShooterController>();
        if (shooterController == null)
        {
            throw new UnityException("ShooterController is Null");
        }
    }

    public void Intro(Vector3 startPos)
    {
        // z is forced to 0 so the marker sits on the battle plane.
        Vector3 setPos = new Vector3(startPos.x, startPos.y, 0);
        transform.position = setPos;
        animator.SetTrigger("Intro");
        isStart = true;
    }

    public void End()
    {
		// Without an Intro since the last End there is nothing to end, so repeated End calls do
		// not fire a duplicate trigger.
		if ( ! isStart )
		{
			return;
		}
        animator.SetTrigger("End");
        isStart = false;
    }
}
