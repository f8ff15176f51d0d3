/*
 * An animator behaviour that picks an idle variant by setting the integer parameterName each time
 * the state machine is entered.
 */
using UnityEngine;

public class IdleStateMachineBehaviour : StateMachineBehaviour
{
    public string parameterName;
    public int[] states;

    override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        Stick stick = animator.GetComponent<Stick>();
        if (stick != null
            && stick.isSad)
        {
            // A sad Stick sets 1 with 25% chance; otherwise a second roll picks 8 or 9 evenly, so
            // each has 37.5%.
            animator.SetInteger(parameterName,
                Random.value < 0.25f ? 1 :
                Random.value < 0.5f ? 8 : 9);
        }
        else
        {
            // Random.Range with int arguments excludes the maximum, giving 0 to states.Length - 1;
            // only the array's length is used.
            animator.SetInteger(parameterName, Random.Range(0, states.Length));
        }
    }
}
