/*
 * Drives two animators in lockstep, so every trigger set on this object's Animator is also set on
 * the sibling. Outside playtest mode, public calls for feeding, finishing or failing fire matching
 * triggers, and a timer puts both to sleep every fifteen seconds.
 */
using UnityEngine;

public class Twin : MonoBehaviour {
    Animator m_Animator;
    public Animator m_Sibling;

    bool m_IsSleeping = false;

    float m_IdleTime = 0f;
    	
	void Start () {
        m_Animator = GetComponent<Animator>();
    }

	void Update ()
    {
        // Counts seconds since the last sleep trigger. Only this method resets it, so sleep
        // repeats on a fixed 15-second cycle.
        m_IdleTime += Time.deltaTime;
        if(m_IdleTime > 15f)
        {
            m_IdleTime = 0f;
            SetSleepTrigger();
        }
	}

    public void SetIdleTrigger()
    {
        if(!GameManager.Instance.BoardInstance.IsPlaytest)
        {
            m_Animator.SetTrigger("Idle1");
            m_Sibling.SetTrigger("Idle1");
        }
    }

    public void SetRandomIdleTrigger()
    {
        if (!GameManager.Instance.BoardInstance.IsPlaytest)
        {
            // The integer Range excludes its upper bound, so r is 2 or 3, which fires Idle2 or
            // Idle3.
            int r = 2 + UnityEngine.Random.Range(0, 2);
            m_Animator.SetTrigger("Idle" + r);
            m_Sibling.SetTrigger("Idle" + r);
        }
    }

    public void SetSleepTrigger()
    {
        if (!GameManager.Instance.BoardInstance.IsPlaytest)
        {
            m_Animator.SetTrigger("Sleep");
            m_Sibling.SetTrigger("Sleep");
        }
    }

    public void SetFinishTrigger()
    {
        if (!GameManager.Instance.BoardInstance.IsPlaytest)
        {
            m_Animator.SetTrigger("Finish");
            m_Sibling.SetTrigger("Finish");
        }
    }

    public void Feed()
    {
        if (!GameManager.Instance.BoardInstance.IsPlaytest)
        {
            // This gives one chance in four to clap before the random idle.
            if(UnityEngine.Random.Range(0, 4) == 0)
            {
                ClapHand();
            }
            SetRandomIdleTrigger();
        }
    }

    public void SetFailTrigger()
    {
        if (!GameManager.Instance.BoardInstance.IsPlaytest)
        {
            m_Animator.SetTrigger("Fail");
            m_Sibling.SetTrigger("Fail");
        }
    }

    public void ClapHand()
    {
        m_Animator.SetTrigger("ClapHand");
        m_Sibling.SetTrigger("ClapHand");
    }
}
