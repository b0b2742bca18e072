/*
 * A pickup: when a collider with a Player component enters its trigger, it adds coinValue to that
 * player and destroys itself. Any other collider is ignored.
 */
using UnityEngine;

public class Coin : MonoBehaviour
{
    public int coinValue = 1;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        Player player = collision.GetComponent<Player>();
        if (player != null)
        {
            player.AddCoin(coinValue);
            Destroy(gameObject);
        }
    }
}
