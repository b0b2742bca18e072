/*
 * Holds stats across scenes: it counts kills for the session and reports whether any network is
 * reachable.
 */
using UnityEngine;

public class StatsManager : MonoBehaviour
{
    public static StatsManager Instance;

    public static bool isInternetAvailable
    {
        get
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
    }

    public int kills = 0;

    private void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void OnKill()
    {
        kills += 1;
    }
}
