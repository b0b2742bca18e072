/*
 * Steps through a tutorial. StartTutorial shows the first step, and each Next press hides the
 * current step and shows the next. After the last step it records completion in PlayerPrefs and
 * hides itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour
{
    public bool tutorialRunning = false;
    public GameObject[] steps;
    public Button nextButton;

    int currentStep = 0;

    private void Awake()
    {
        nextButton.onClick.AddListener(NextStep);
    }

    public void StartTutorial()
    {
        tutorialRunning = true;
        currentStep = 0;
        gameObject.SetActive(true);
        // Needs at least one step.
        steps[0].SetActive(true);
    }

    void NextStep()
    {
        // With three steps, the third press of Next ends the tutorial.
        steps[currentStep].SetActive(false);
        currentStep += 1;

        if (currentStep < steps.Length)
        {
            steps[currentStep].SetActive(true);
        }
        else
        {
            tutorialRunning = false;
            PlayerPrefs.SetInt("CompletedTutorial", 1);
            gameObject.SetActive(false);
        }
    }
}
