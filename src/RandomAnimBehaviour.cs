/*
 * On entering the state machine, sets the named integer parameter to a random entry of the id
 * array, or to 0 when the array is empty.
 */
using UnityEngine;

public class RandomAnimBehaviour : StateMachineBehaviour
{
    public string m_parameterName;
    public int[] m_stateIdArray;

    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        if (m_stateIdArray.Length <= 0)
        {
            animator.SetInteger(m_parameterName, 0);
            return;
        }

        int index = Random.Range(0, m_stateIdArray.Length);
        animator.SetInteger(m_parameterName, m_stateIdArray[index]);
    }
}
