/*
 * Connects the in-game HUD buttons to the spawned player and tracks a cooldown for each powerup.
 * When GameManager broadcasts OnGameStart after spawning the player, it binds the sword button,
 * seeds a zero cooldown for each of the current character's powerups, and shows and binds only the
 * usable powerup buttons. Using a powerup removes its cooldown entry; the next FixedUpdate re-adds
 * it with cooldown plus duration and counts it down while filling the icon. Jump and powerup input
 * is ignored while dead, meditating or paused.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Analytics;

public class HUDCanvasManager : MonoBehaviour
{
    public Button SwordButton;
    public Button JumpButton;
    public GameObject[] hurtSFXImages;

    [Serializable]
    public class PowerupButton
    {
        public string powerupName;
        public Button powerupButton;
        public Image powerupFillIcon;
    }

    public List<PowerupButton> powerupButtons = new List<PowerupButton>();
    /// <summary>
    /// Seconds left per powerup name; 0 or less means ready, and a missing key means the powerup
    /// was just used.
    /// </summary>
    public Dictionary<string, float> powerupCooldowns = new Dictionary<string, float>();

    private void OnGameStart()
    {
        SwordButton.onClick.AddListener(() => { GameManager.Instance.playerReference.GetComponent<TouchController>().Attack(); });

        foreach (string s in ShopManager.GetCurrentCharacter().availablePowerups)
        {
            // Dictionary.Add throws if a name appears twice in availablePowerups.
            powerupCooldowns.Add(s, 0f);
        }

        CheckAndActivateButtons();
    }

    private void FixedUpdate()
    {
        if (GameManager.Instance.gameStarted && !GameManager.Instance.isPaused)
        {
            foreach (string s in ShopManager.GetCurrentCharacter().availablePowerups)
            {
                ShopManager.BuyablePowerup powerup= ShopManager.GetBoughtItem(s) as ShopManager.BuyablePowerup;
                if (powerupCooldowns.ContainsKey(s))
                {
                    if (powerupCooldowns[s] > 0f)
                    {
                        powerupCooldowns[s] -= Time.fixedDeltaTime;
                        foreach (PowerupButton button in powerupButtons)
                        {
                            if (button.powerupName == powerup.name)
                            {
                                // Fill is the elapsed share of the current level's cooldown.
                                // Example: cooldown 10 and duration 5 give a start value of 15, so
                                // the fill is (10 − 15) / 10 = −0.5, which shows as empty until
                                // the effect ends, and reaches 0.6 when 4 seconds remain.
                                button.powerupFillIcon.fillAmount = ((powerup.levels[powerup.unlockedLevel].cooldownTime - powerupCooldowns[s]) / powerup.levels[powerup.unlockedLevel].cooldownTime);
                            }
                        }
                    }
                }
                else
                {
                    // Re-adds a just-used powerup with cooldown plus effect duration, so the icon
                    // refills only after the effect ends.
                    powerupCooldowns.Add(s, (powerup.levels[powerup.unlockedLevel].cooldownTime + powerup.powerupDuration));
                }
            }
        }
    }

    public void Jump()
    {
        if (GameManager.Instance.isDead ||
            GameManager.Instance.isMeditating ||
            GameManager.Instance.isPaused)
        {
            return;
        }

        Flurry.Instance.LogEvent("Ingame_screen_tap");
        GameManager.Instance.playerReference.GetComponent<TouchController>().PlayerJump();
    }

    public void CheckAndActivateButtons()
    {
        foreach (PowerupButton button in powerupButtons)
        {
            if (ShopManager.GetCurrentCharacter().availablePowerups.Contains(button.powerupName))
            {
                ShopManager.BuyablePowerup powerup = ShopManager.GetBoughtItem(button.powerupName) as ShopManager.BuyablePowerup;

                // Character-specific powerups are always shown; bought ones need a level above 0.
                if (powerup is ShopManager.CharacterPowerup || powerup.unlockedLevel > 0)
                {
                    button.powerupButton.gameObject.SetActive(true);
                    button.powerupFillIcon.enabled = true;

                    Debug.Log("Registered powerup button for " + powerup.name);
                    button.powerupButton.onClick.AddListener(() => { OnPowerupUsed(powerup); });
                }
                else
                {
                    button.powerupButton.gameObject.SetActive(false);
                    button.powerupFillIcon.enabled = false;
                }
            }
            else
            {
                button.powerupButton.gameObject.SetActive(false);
                button.powerupFillIcon.enabled = false;
            }
        }
    }

    private void OnPowerupUsed(ShopManager.BuyablePowerup powerup)
    {
        if (GameManager.Instance.isDead ||
            GameManager.Instance.isMeditating ||
            GameManager.Instance.isPaused)
        {
            return;
        }

        // Pressing a powerup that is still cooling down does nothing.
        if (powerupCooldowns[powerup.name] > 0f)
            return;

        switch (powerup.name)
        {
            case "Shuriken":
                GameManager.Instance.playerReference.GetComponentInChildren<ShurikenManager>().ThrowShuriken();
                break;
            case "Meditation Pull":
                GameManager.Instance.playerReference.GetComponent<TouchController>().MedPull();
                break;
            case "Sword Roll":
                GameManager.Instance.playerReference.GetComponent<TouchController>().SwordRoll();
                break;
            case "Kunai Throw":
                GameManager.Instance.playerReference.GetComponent<TouchController>().m_Anim.SetTrigger("Kunai Throw");
                GameManager.Instance.playerReference.GetComponentInChildren<KunaiManager>().StartCoroutine("ThrowKunai");
                break;
        }
        // Removing the entry makes FixedUpdate restart the cooldown on its next step.
        powerupCooldowns.Remove(powerup.name);
    }

	public void PlayHurtFX() {
		// Resets the color of every hurt overlay through its ResetSFXColor component.
		foreach (GameObject gameObject in hurtSFXImages) {
			gameObject.GetComponent<ResetSFXColor>().ResetColor();
		}
	}
}
