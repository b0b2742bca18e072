/*
 * Kills an enemy: it counts the kill, drops coins at the enemy's position, plays the vanish sound,
 * then destroys the enemy.
 */
using UnityEngine;

public class EnemyBehaviour : MonoBehaviour
{
    public void Kill(int coins)
    {
        GameManager.Instance.IncreaseKillCount();
        GameManager.Instance.SpawnCoin(transform, coins);
        GameManager.Instance.PlayDisappear();
        Destroy(gameObject);
    }
}
