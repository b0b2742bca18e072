/*
 * Counts kills into a streak and shows the count as on-screen text objects. OnKill first hides the
 * number, tens digit and message that were shown last. It then shows either a double-kill message,
 * if this kill came within DOUBLEKILL_TIMEOUT seconds of the previous one, or the streak. The
 * active fields remember which objects were turned on so the next kill can turn them off, while
 * OnTakeDamage only zeroes the count.
 */
using UnityEngine;

public class ComboManager : MonoBehaviour
{
    public int killStreak = 0;

    public float lastKillTime = 0f;
    public float DOUBLEKILL_TIMEOUT = 0.45f;

    public Animator streakTextAnimator;
    public Animator killMessageTextAnimator;

    public GameObject activeNumber;
    public GameObject activeKillMsg;
    public GameObject activeSecondDigit;

    public GameObject streak1;
    public GameObject streak2;
    public GameObject streak3;
    public GameObject streak4;
    public GameObject streak5;
    public GameObject streak6;
    public GameObject streak7;
    public GameObject streak8;
    public GameObject streak9;
    public GameObject streak10;
    public GameObject streak20;
    public GameObject streak30;
    public GameObject streak40;
    public GameObject streak50;
    public GameObject streak60;
    public GameObject streak70;
    public GameObject streak80;
    public GameObject streak90;

    public GameObject hits;
    public GameObject hit;

    public GameObject doubleKill;

    public GameObject[] streakMessages;

    public void OnKill()
    {
        killStreak += 1;

        if (activeNumber != null)
        {
            activeNumber.SetActive(false);
        }

        if (activeSecondDigit != null)
        {
            activeSecondDigit.SetActive(false);
        }

        if (activeKillMsg != null)
        {
            activeKillMsg.SetActive(false);
        }

        hits.SetActive(false);

        Debug.Log("Kill! " + killStreak);
        // Kills at 10.0 and 10.3 seconds are 0.3 apart, under the 0.45 default, so the second kill
        // shows the double-kill message instead of the streak; the count still goes up either way.
        if (Time.time - lastKillTime < DOUBLEKILL_TIMEOUT)
        {
            ShowDoubleKill();
        }
        else
        {
            ShowStreak();
        }

        // This is set after both branches, so three kills each 0.3 seconds apart give two double
        // kills in a row.
        lastKillTime = Time.time;
    }

    public void OnTakeDamage()
    {
        killStreak = 0;
    }

    public void ShowStreak()
    {
        int digit = killStreak;

        // Streaks of 2 to 9 show the hits label next to a single digit; a streak of 1 shows no
        // label.
        if (killStreak > 1 && killStreak < 10)
        {
            hits.SetActive(true);
        }
        else if (killStreak <= 1)
        {
            hits.SetActive(false);
        }
        else
        {
            // For a streak of 23, the tens digit is 2 and digit becomes 3, so streak20, streak3
            // and the hits label are shown together.
            int secondDigit = killStreak / 10;
            digit -= secondDigit * 10;

            switch (secondDigit)
            {
                case 1:
                    activeSecondDigit = streak10;
                    break;
                case 2:
                    activeSecondDigit = streak20;
                    break;
                case 3:
                    activeSecondDigit = streak30;
                    break;
                case 4:
                    activeSecondDigit = streak40;
                    break;
                case 5:
                    activeSecondDigit = streak50;
                    break;
                case 6:
                    activeSecondDigit = streak60;
                    break;
                case 7:
                    activeSecondDigit = streak70;
                    break;
                case 8:
                    activeSecondDigit = streak80;
                    break;
                case 9:
                    activeSecondDigit = streak90;
                    break;
                default:
                    break;
            }

            activeSecondDigit.SetActive(true);
            hits.SetActive(true);
        }

        switch (digit)
        {
            case 0:
                // A round ten such as 10 or 20 is its tens object alone.
                activeNumber = activeSecondDigit;
                break;
            case 1:
                // OnKill hid the previous tens object, so it is active here only if this call just
                // turned it on: a streak of 11 shows streak10 and streak1, while a streak of 1
                // shows the hit object alone.
                if (activeSecondDigit != null && activeSecondDigit.activeSelf)
                {
                    activeNumber = streak1;
                }
                else
                {
                    activeNumber = hit;
                }
                break;
            case 2:
                activeNumber = streak2;
                break;
            case 3:
                activeNumber = streak3;
                break;
            case 4:
                activeNumber = streak4;
                break;
            case 5:
                activeNumber = streak5;
                break;
            case 6:
                activeNumber = streak6;
                break;
            case 7:
                activeNumber = streak7;
                break;
            case 8:
                activeNumber = streak8;
                break;
            case 9:
                activeNumber = streak9;
                break;
            default:
                break;
        }

        // Every fifth kill, such as 5, 10 or 15, also shows one message picked at random from
        // streakMessages; the integer form of Random.Range leaves out its upper bound, so every
        // index it returns is in range.
        if (killStreak % 5 == 0)
        {
            activeKillMsg = streakMessages[Random.Range(0, streakMessages.Length)];
            activeKillMsg.SetActive(true);
            killMessageTextAnimator.SetTrigger("Show");
        }

        activeNumber.SetActive(true);
        streakTextAnimator.SetTrigger("Show");
    }

    public void ShowDoubleKill()
    {
        // Each double kill gives the player 5 coins through the player object held by GameManager.
        GameManager.Instance.playerReference.GetComponent<Player>().AddCoin(5);

        activeNumber = doubleKill;
        activeNumber.SetActive(true);
        killMessageTextAnimator.SetTrigger("Show");
    }
}
