using UnityEngine;

public class LevelTrigger : MonoBehaviour
{
    private WaveSpawner waveSpawner;

    private void Awake()
    {
        // Requires an active object tagged GameManager carrying a WaveSpawner when this awakes.
        waveSpawner = GameObject.FindGameObjectWithTag("GameManager").GetComponent<WaveSpawner>();
    }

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
    }
}
