/*
 * Throws a burst of kunai: a coroutine spawns kunaiCount copies at the thrower's position, each
 * with a throw sound and a throwInterval wait after it. With the defaults, copies appear at 0,
 * 0.15 and 0.30 s.
 */
using System.Collections;
using UnityEngine;

public class KunaiManager : MonoBehaviour
{
    public GameObject kunaiPrefab;
    public int kunaiCount = 3;
    public float throwInterval = 0.15f;

    IEnumerator ThrowKunai()
    {
        for (int i = 0; i < kunaiCount; i++)
        {
            Instantiate(kunaiPrefab, transform.position, Quaternion.identity);
            GameManager.Instance.PlayShurikenThrow();
            yield return new WaitForSeconds(throwInterval);
        }
    }
}
