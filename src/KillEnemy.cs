using UnityEngine;

/// <summary>
/// Objects tagged Enemy are killed and Barrel-tagged ones broken; any other collider is ignored.
/// </summary>
public class KillEnemy : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag.Equals("Enemy"))
        {
            collision.gameObject.GetComponent<EnemyBehaviour>().Kill(0);
        } else if (collision.tag.Equals("Barrel"))
        {
            collision.gameObject.GetComponent<BarrelManager>().Destroy();
        }
    }
}
