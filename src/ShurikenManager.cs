/*
 * Throws a single shuriken: it spawns the shuriken template at the thrower's position and plays
 * the throw sound.
 */
using UnityEngine;

public class ShurikenManager : MonoBehaviour
{
    public GameObject shurikenPrefab;

    public void ThrowShuriken()
    {
        Instantiate(shurikenPrefab, transform.position, Quaternion.identity);
        GameManager.Instance.PlayShurikenThrow();
    }
}
