/*
 * Holds the player's health and run coins. An Enemy-tagged trigger takes hitDamage off health
 * unless the player is invincible or already dead, and health at or below zero ends the game
 * through GameManager. Collected coins go to a per-run counter and notify GameManager.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    public int coinsCollected = 0;
    public int hitDamage = 25;

    private int health = 100;
    /// <summary>
    /// Starts below any real time, so the player is not invincible at first.
    /// </summary>
    private float invincibleUntil = -1.0f;

    public int GetPlayerHealth()
    {
        return health;
    }

    public void AddCoin(int amount)
    {
        coinsCollected += amount;
        GameManager.Instance.PlayCoinCollected();
        GameManager.Instance.OnCoinCollected();
    }

    public void KillPlayer()
    {
        // Returns early when GameManager already counts the player as dead, so a second kill does
        // not replay the death sound or GameOver.
        if (GameManager.Instance.isDead)
        {
            return;
        }

        health = 0;
        GameManager.Instance.PlayDeath();
        GameManager.Instance.GameOver();
    }

    public void RevivePlayer()
    {
        // Restores full health only; invincibility is set apart through ToggleInvincibility.
        health = 100;
    }

    public void ToggleInvincibility(float seconds)
    {
        // Real time, so a countdown run while the game is frozen still counts.
        invincibleUntil = Time.realtimeSinceStartup + seconds;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!collision.tag.Equals("Enemy") || Time.realtimeSinceStartup < invincibleUntil || GameManager.Instance.isDead)
        {
            return;
        }

        // With 100 health and 25 damage, the fourth hit brings health to 0 and kills the player.
        health -= hitDamage;
        GameManager.Instance.OnHurt();
        GameManager.Instance.hudManager.PlayHurtFX();

        if (health <= 0)
        {
            KillPlayer();
        }
    }
}
