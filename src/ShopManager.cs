/*
 * The shop catalogue, kept across scenes: characters with a price, an unlock flag, a prefab and a
 * powerup list, and powerups with a price and cooldown for each level. The static lookups go
 * through the single instance set in Awake and search characters first, then powerups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShopManager : MonoBehaviour
{
    public static ShopManager instance;

    [Serializable]
    public class BuyableItem
    {
        public string name;
    }

    [Serializable]
    public class BuyableCharacter : BuyableItem
    {
        public bool unlocked;
        public int price;
        public GameObject prefab;
        public List<string> availablePowerups = new List<string>();
    }

    [Serializable]
    public class PowerupLevel
    {
        public int levelPrice;
        public float cooldownTime;
    }

    [Serializable]
    public class BuyablePowerup : BuyableItem
    {
        public int unlockedLevel;
        public List<PowerupLevel> levels = new List<PowerupLevel>();
        public float powerupDuration;

        public bool CheckMaxedOut()
        {
            // unlockedLevel indexes levels, and a powerup is maxed when no next level exists. With
            // 3 levels, level 1 gives 2 < 3, so it is not maxed, while level 2 is maxed.
            return unlockedLevel + 1 >= levels.Count;
        }
    }

    /// <summary>A powerup that comes with a character instead of being bought.</summary>
    [Serializable]
    public class CharacterPowerup : BuyablePowerup
    {
    }

    public List<BuyableCharacter> buyableCharacters = new List<BuyableCharacter>();
    public List<BuyablePowerup> buyablePowerups = new List<BuyablePowerup>();

    private void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public static BuyableItem GetBoughtItem(string name)
    {
        BuyableItem character = instance.buyableCharacters.Find(c => c.name == name);
        // A character name wins over a powerup with the same name. A name found in neither list
        // gives null.
        return character ?? instance.buyablePowerups.Find(p => p.name == name);
    }

    public static BuyableCharacter GetCurrentCharacter()
    {
        // The cast gives null when the stored name belongs to a powerup.
        BuyableCharacter character = GetBoughtItem(PlayerPrefs.GetString("CharacterChosenName")) as BuyableCharacter;
        // Falls back to Shinobi when the chosen character is missing, is a powerup or is still
        // locked.
        if (character == null || !character.unlocked)
            character = GetBoughtItem("Shinobi") as BuyableCharacter;
        return character;
    }
}
