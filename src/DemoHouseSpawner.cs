using UnityEngine;

public class DemoHouseSpawner : MonoBehaviour
{
    public GameObject housePrefab;
    public GameObject treehousePrefab;

    float spawnDistance;
    Transform playerTransform;

    float minSpawnDistance = 15f;
    float maxSpawnDistance = 20f;

    // Start is called before the first frame update
    void Start()
    {
        // Needs an object tagged Player to exist at Start.
        playerTransform = GameObject.FindGameObjectWithTag("Player").transform;

        // Houses start after 2 s and repeat every 10 s; tree houses start after 6 s and repeat
        // every 11 s.
        InvokeRepeating("SpawnHouse", 2f, 10f);
        InvokeRepeating("SpawnTreeHouse", 6f, 11f);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void SpawnHouse()
    {
        // After a retry the player found at Start was the old scene's, since unloaded.
        if (!playerTransform)
            playerTransform = GameObject.FindGameObjectWithTag("Player").transform;
        // Placed 15 to 20 units ahead of the player, e.g. player x 100 gives x between 115 and
        // 120.
        spawnDistance = Random.Range(minSpawnDistance, maxSpawnDistance);
        GameObject h = Instantiate(housePrefab);
        h.transform.SetParent(transform);
        h.transform.position = new Vector3(playerTransform.position.x + spawnDistance, 5.2f, 0f);
    }

    private void SpawnTreeHouse()
    {
        if (!playerTransform)
            playerTransform = GameObject.FindGameObjectWithTag("Player").transform;
        spawnDistance = Random.Range(minSpawnDistance, maxSpawnDistance);
        GameObject h = Instantiate(treehousePrefab);
        h.transform.SetParent(transform);
        h.transform.position = new Vector3(playerTransform.position.x + spawnDistance, 2.8f, 0f);
    }
}
