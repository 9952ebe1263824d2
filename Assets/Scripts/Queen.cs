/*
 * Animates the queen. MakeAMove shows the hand at the given position and plays its move in the
 * given direction. Half a second later, one of two attack animations starts at even odds. Win and
 * lose triggers are set directly on the main animator.
 */
using System.Collections;
using UnityEngine;

public class Queen : MonoBehaviour
{
    public Animator m_Animator;
    public Animator m_HandAnimator;

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void MakeAMove(Vector3 position, int direction)
    {
        m_HandAnimator.gameObject.SetActive(true);
        m_HandAnimator.transform.position = position;
        m_HandAnimator.SetInteger("Direction", direction);
        m_HandAnimator.SetTrigger("Move");
        StartCoroutine(DoAfterSeconds(0.5f, () =>
            {
                if (Random.Range(0, 2) == 0)
                {
                    m_Animator.SetTrigger("Attack1");
                }
                else
                {
                    m_Animator.SetTrigger("Attack2");
                }
            })
        );
    }

    /// <summary>
    /// Waits secs through Yielders.Get, then runs the action once.
    /// </summary>
    private IEnumerator DoAfterSeconds(float secs, System.Action action)
    {
        yield return Yielders.Get(secs);
        action.Invoke();
    }

    public void SetWinTrigger()
    {
        m_Animator.SetTrigger("Win");
    }

    public void SetLoseTrigger()
    {
        m_Animator.SetTrigger("Lose");
    }
}
