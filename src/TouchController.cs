/*
 * Drives the player character. Each physics step moves it right at runSpeed units per second, and
 * the jump, attack and sword-roll calls become Animator triggers with sounds. Meditation Pull
 * collects every coin in the scene at once and keeps GameManager's isMeditating flag set for the
 * powerup's duration.
 */
using System.Collections;
using UnityEngine;

public class TouchController : MonoBehaviour
{
    public Animator m_Anim;
    public float runSpeed = 6f;

    private void Awake()
    {
        m_Anim = GetComponent<Animator>();
    }

    private void FixedUpdate()
    {
        // At 6 units per second and a step of 0.02 s, the player moves 0.12 units per step.
        transform.position += new Vector3(runSpeed * Time.fixedDeltaTime, 0f, 0f);
    }

    public void PlayerJump()
    {
        m_Anim.SetTrigger("Jump");
    }

    public void Attack()
    {
        m_Anim.SetTrigger("Attack");
        GameManager.Instance.PlayNormalSlash();
    }

    public void SwordRoll()
    {
        m_Anim.SetTrigger("Sword Roll");
        GameManager.Instance.PlayGlowSlash();
    }

    public void MedPull()
    {
        StartCoroutine(MeditationPull());
    }

    IEnumerator MeditationPull()
    {
        // The duration comes from the shop entry, looked up by name each time the pull runs.
        ShopManager.BuyablePowerup powerup = ShopManager.GetBoughtItem("Meditation Pull") as ShopManager.BuyablePowerup;
        GameManager.Instance.isMeditating = true;
        GameManager.Instance.PlaySpecialAttack();

        // Every coin in the scene is pulled in and collected.
        Player player = GetComponent<Player>();
        foreach (Coin coin in FindObjectsOfType<Coin>())
        {
            player.AddCoin(coin.coinValue);
            Destroy(coin.gameObject);
        }

        // Waits in scaled time, so the flag stays set for powerupDuration seconds of game time;
        // for Meditation Pull that is 2.
        yield return new WaitForSeconds(powerup.powerupDuration);
        GameManager.Instance.isMeditating = false;
    }
}
