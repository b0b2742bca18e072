using Pokkt;
using Pokkt.Extensions;
using UnityEngine;

public class AdManager : MonoBehaviour
{
    public static AdManager Instance;

    public bool connected;

    private void Awake()
    {
        // The first instance is kept across scene loads as the singleton; later copies stay alive
        // but are never assigned.
        if (Instance == null)
        {
            DontDestroyOnLoad(gameObject);

            Instance = this;
        }
    }

    public void Init()
    {
        // Makes repeat calls no-ops.
        if (connected)
            return;

        //Set API keys and other settings
        //(insert your app_id/publisher_id obtained from Pokkt's Dashboard in app_id, publisher_id fields)
        PokktAds.SetPokktConfig("YOUR_APP_ID", "YOUR_PUBLISHER_ID", PokktExtensionProvider.GetExtension(), true);
        PokktAds.Debugging.ShouldDebug(true);
        connected = true;
        Debug.Log("Initialized the Pokkt framework!");
    }
}
