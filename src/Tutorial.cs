/*
 * Runs the first-race tutorial, driven from Update by the player's position and ActionInput, and
 * does nothing once Var.tutorialCompleted is set. It shows a hold hand and prompt until the first
 * input, and a turning line toward the correct side before two z checkpoints. It shows the hand
 * again past z 400. A jump step started from outside through EnableJumpTutorial eases
 * Time.timeScale to zero and back. Fades use unscaled time so they keep running while the game is
 * paused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Tutorial : MonoBehaviour
{
    public int jumpsFailed = 3;
    public Animator tutorialHandHold;
    public Animator flipTutorialAnimator;
    public Text tutorialText;
    public GameObject tutorialObject;
    public TrackScript tutorialPieceLeft;
    public TrackScript tutorialPieceRight;
    public TrackScript tutorialCoinsL;
    public TrackScript tutorialCoinsR;
    public TrackScript tutorialJump;
    public TrackScript tutorialJump2;
    public TrackScript tutorialRamps;
    public TrackScript tutorialObstacle;
    public Animator TutorialLine;
    public CanvasGroup tutorialComplete;

    CanvasGroup tutorialTextCanvas;

    bool shouldShowGradient = true;
    bool passedFirstObstacle;
    bool passedSecondObstacle;
    bool holdToSpeedActive = true;
    bool holdToFlipShown;
    bool tutorialHandEnabled;
    float lineTutorialHideTimer;
    bool turningTutorialEnabled;
    internal int jumpsCleared;
    internal List<TrackScript> tutorialWaves;
    string switchText = string.Empty;

    void Awake()
    {
        The.tutorial = this;
        // Overrides any inspector value; EnableJumpTutorial sets it back to 0.
        jumpsFailed = 3;
    }

    void Start()
    {
        tutorialText.text = "保持速度";
        tutorialObject.transform.Find("tutorialText Air").GetComponent<Text>().text = "坚持翻转";
        tutorialObject.transform.Find("TutorialHeading/TutorialHeading").GetComponent<Text>().text = "竞 速 练 习";
        //if we have these to true this way, its better than having two objects where you need to manage them twice
        tutorialObject.SetActive(!Var.tutorialCompleted);
        // When the tutorial is done, setup stops here and tutorialTextCanvas stays unset; Update
        // returns early in that case, so the canvas is never read.
        if (Var.tutorialCompleted) return;
        tutorialTextCanvas = tutorialText.GetComponent<CanvasGroup>();

        The.guiControl.HideCurrency();
        flipTutorialAnimator.gameObject.SetActive(false);
        tutorialHandHold.gameObject.SetActive(false);
        TutorialLine.gameObject.SetActive(false);
        ShowHoldHand();
        ShowTutorialText();
    }

    /// <summary>
    /// Maps the player's z to a fixed point: below 440 it returns the current z, then 440 up to
    /// 600, 580 up to 820, and 810 beyond. For example z 700 gives 580.
    /// </summary>
    public float GetResetPoint()
    {
        var z = The.player.transform.position.z;
        if (z < 440)
            return The.player.transform.position.z;
        if (z < 600)
            return 440;
        else if (z < 820)
            return 580;
        else return 810;
    }


    void Update()
    {
        if (Var.tutorialCompleted)
            return;
        if (The.player.ActionInput())
        {
            // The first input ends the speed prompt once; the hand is hidden on every input frame,
            // forced so its Disable trigger fires even if the hand is not flagged shown.
            if (holdToSpeedActive)
            {
                holdToSpeedActive = false;
                StartCoroutine(HideTutorialText());
            }
            HideHoldHand(true);
        }

        if (lineTutorialHideTimer > 0)
            lineTutorialHideTimer -= Time.deltaTime;

        // shouldShowGradient is false only after EnableJumpTutorialSequence has finished slowing
        // time, so releasing input then ends the jump step; DisableJumpTutorial sets the flag back
        // to true, so this fires once.
        if (!shouldShowGradient && !The.player.ActionInput())
        {
            DisableJumpTutorial();
        }
        if (!passedFirstObstacle)
        {
            // Before z 150 the line points right while x is below 2 and hides once x is above 2;
            // at exactly x 2 neither branch runs and the line keeps its state.
            if (The.player.transform.position.z > 40 && The.player.transform.position.x < 2)
            {
                lineTutorialHideTimer = 0.5f;
                ShowLine(1);
            }
            else if (The.player.transform.position.z > 40 && The.player.transform.position.x > 2)
                HideLine();
            if (The.player.transform.position.z > 150)
            {
                passedFirstObstacle = true;
                HideLine();
            }
        }
        else if (!passedSecondObstacle)
        {
            // Mirrors the first section from z 150 on: a left line shows while x is above -2,
            // until z passes 330.
            if (The.player.transform.position.z < 330 && The.player.transform.position.x > -2)
            {
                lineTutorialHideTimer = 0.5f;
                ShowLine(-1);
            }
            else if (The.player.transform.position.z < 330 && The.player.transform.position.x < -2)
                HideLine();
            if (The.player.transform.position.z > 330)
            {
                passedSecondObstacle = true;
                HideLine();
            }
        }
        else if (passedFirstObstacle && passedSecondObstacle)
            HideLine();

        if (The.player.transform.position.z > 400 && holdToFlipShown == false)
        {
            holdToFlipShown = true;
            ShowHoldHand();
        }
        if (!holdToSpeedActive && switchText != string.Empty)
        {
            tutorialText.text = switchText;
            switchText = string.Empty;
        }
    }

    public void ShowTutorialText()
    {
        holdToSpeedActive = true;
        tutorialText.gameObject.SetActive(true);
        tutorialTextCanvas.alpha = 1;
    }

    /// <summary>
    /// Fades the prompt from alpha 1 to 0 over about half a second of unscaled time, then
    /// deactivates it; an already inactive prompt is left alone.
    /// </summary>
    IEnumerator HideTutorialText()
    {
        if (tutorialText.gameObject.activeSelf)
        {
            var hideTimer = 0f;
            while (hideTimer < 1)
            {
                hideTimer += Time.unscaledDeltaTime * 2;
                tutorialTextCanvas.alpha = 1 - hideTimer;
                yield return null;
            }
            tutorialText.gameObject.SetActive(false);
        }
    }

    void ShowLine(int dir)
    {
        // The object is activated once; later calls only set Visible and fire the direction
        // trigger, with -1 meaning Left and any other value Right.
        if (!TutorialLine.gameObject.activeSelf)
        {
            turningTutorialEnabled = true;
            TutorialLine.gameObject.SetActive(true);
        }
        TutorialLine.SetBool("Visible", true);
        if (dir == -1)
            TutorialLine.SetTrigger("Left");
        else
            TutorialLine.SetTrigger("Right");
    }

    void HideLine()
    {
        turningTutorialEnabled = false;
        TutorialLine.SetBool("Visible", false);
    }

    public void EnableJumpTutorial()
    {
        jumpsFailed = 0;
        // shouldShowGradient turns false when the slow-down finishes, so a call during the paused
        // stretch does nothing.
        if (shouldShowGradient)
        {
            HideHoldHand(true);
            HideLine();
            flipTutorialAnimator.gameObject.SetActive(true);
            StartCoroutine(EnableJumpTutorialSequence());
        }
    }

    public void DisableJumpTutorial()
    {
        shouldShowGradient = true;
        flipTutorialAnimator.SetTrigger("Disable");
        StartCoroutine(DisableJumpTutorialSequence());
    }

    /// <summary>
    /// Eases Time.timeScale from 1 to 0 over about half a second; the step uses unscaledDeltaTime
    /// because scaled time shrinks toward zero and the loop would never end.
    /// </summary>
    IEnumerator EnableJumpTutorialSequence()
    {
        var i = 0f;
        var animCurve = Rennotra.Math.Curves.CreateSmoothCurve();
        while (i < 1)
        {
            i += 2 * Time.unscaledDeltaTime;
            Time.timeScale = Mathf.Lerp(1f, 0f, animCurve.Evaluate(i));
            yield return null;
        }
        shouldShowGradient = false;
    }

    /// <summary>
    /// Reverse ease from 0 back to 1, then hides the flip animator's object.
    /// </summary>
    IEnumerator DisableJumpTutorialSequence()
    {
        var i = 0f;
        var animCurve = Rennotra.Math.Curves.CreateSmoothCurve();
        while (i < 1)
        {
            i += 2 * Time.unscaledDeltaTime;
            Time.timeScale = Mathf.Lerp(0f, 1f, animCurve.Evaluate(i));
            yield return null;
        }
        flipTutorialAnimator.gameObject.SetActive(false);
    }

    public void ShowHoldHand()
    {
        if (tutorialHandEnabled) return;
        tutorialHandEnabled = true;
        tutorialHandHold.gameObject.SetActive(true);
    }

    public void HideHoldHand(bool forceHide = false)
    {
        if (!tutorialHandEnabled && !forceHide) return;
        tutorialHandEnabled = false;
        tutorialHandHold.SetTrigger("Disable");
    }
}
