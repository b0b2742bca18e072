/*
 * Breaks a barrel when Destroy is called: it plays the break animation, turns off the collider and
 * plays the break sound. Three seconds later FixedUpdate turns the collider back on and resets the
 * animation, so the same object can break again.
 */
using UnityEngine;

public class BarrelManager : MonoBehaviour, UnityPooler.IGameObjectPoolable
{
    private Animator b_anim;

    private float noDamageUntil = -1.0f; // if < 0, can damage, otherwise system time stating when can destroy and start damaging again

    public void Destroy()
    {
        // Calls made during the three-second window after a break do nothing, so a barrel breaks
        // at most once per window.
        if (Time.time < noDamageUntil)
        {
            return;
        }

        b_anim.SetBool("Destroy", true);
        GetComponent<Collider2D>().enabled = false;
        GameManager.Instance.PlayBarrelBreak();
        noDamageUntil = Time.time + 3.0f;
    }

    private void Awake()
    {
        b_anim = GetComponent<Animator>();

        ResetAnimationState();
    }

    private void FixedUpdate()
    {
        if (noDamageUntil > 0.0f)
        {
            if (Time.time >= noDamageUntil)
            {
                noDamageUntil = -1.0f;
                b_anim = GetComponent<Animator>();
                GetComponent<Collider2D>().enabled = true;

                ResetAnimationState();
            }
        }
    }

    public void OnObjectCreated()
    {
    }

    public void OnObjectReused()
    {
    }

    public void ResetAnimationState()
    {
        // Reset to start state
        b_anim.SetBool("Destroy", false);
    }
}
