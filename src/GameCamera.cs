/*
 * Follow camera that eases toward a target chosen from the game state each physics step.
 * FixedUpdate picks a target rotation, offset, distance and tracking speed, blends the current
 * values toward them, and places the camera distance units behind the blended point. Lock points
 * cap how far forward the target can go, and a ratcheting back point stops it sliding back. Boost
 * levels toggle one of three particle objects and widen the field of view for a while. Culling
 * uses a huge box instead of the view frustum.
 */
using System.Collections;
using System.Collections.Generic;
using Rennotra.Math;
using UnityEngine;
using UnityEngine.UI;

public class GameCamera : MonoBehaviour
{
    internal Camera cam;
    public GameEffect levelUpEffect;
    public GameEffect challengeCompleteEffect;
    public GameEffect finishlineEffect;

    public AnimationCurve speedUpCurve;
    public Transform boostEffect1;
    public Transform boostEffect2;
    public Transform boostEffect3;

    public float horizonDistance = 5f;

    /// <summary>
    /// Only ever raised, in FixedUpdate during gameplay.
    /// </summary>
    private float maxBackPoint = -50f;
    /// <summary>
    /// Kept sorted ascending, so index 0 is always the nearest cap; duplicates are allowed and
    /// Remove drops one copy.
    /// </summary>
    private List<float> lockPoints;

    //camera parameters
    internal float origFov;

    internal Vector3 position, targetPosition;

    internal Vector3 target, offset, offsetTarget;

    internal Quaternion rotation, targetRotation;

    internal float distance = 10, targetDistance = 10;

    internal float targetSpeed = 18;

    private bool fovZoom;
    private Coroutine zoomFovCoroutine;
    private float defaultFov;

    private void Awake()
    {
        The.gameCamera = this;
        lockPoints = new List<float>();

        float aspectRatio = 0.5625f;
        float screenAspectRatio = (float)Screen.width / (float)Screen.height;
        // Example: a 1080x2340 screen has ratio 0.4615, 0.1010 below the 9:16 reference, so the
        // camera moves about 0.18 up and 0.35 back along its own axes.
        Vector3 movePos = transform.TransformDirection(new Vector3(0, (aspectRatio - screenAspectRatio) * 1.75f, (screenAspectRatio - aspectRatio) * 3.5f));
        transform.position += movePos;
        EnableBoostEffect(0);

        cam = GetComponent<Camera>();
        defaultFov = cam.fieldOfView;
    }

    private void Start()
    {
        origFov = cam.fieldOfView;
        position = transform.position;
        rotation = transform.rotation;
    }

    public void AddLockPoint(float point)
    {
        lockPoints.Add(point);
        lockPoints.Sort();
    }

    public void RemoveLockPoint(float point)
    {
        lockPoints.Remove(point);
        lockPoints.Sort();
    }

    /// <summary>
    /// Levels 1 to 3 widen the field of view by 5, 10 and 20; any other level only switches all
    /// three effects off.
    /// </summary>
    public void BoostParticles(int level)
    {
        EnableBoostEffect(level);
        switch (level)
        {
            case 1:
                SpeedUpEffect(5);
                break;

            case 2:
                SpeedUpEffect(10);
                break;

            case 3:
                SpeedUpEffect(20);
                break;
        }
        // Each call starts its own timer that hides the effects one second later.
        StartCoroutine(BoostParticleSequence());
    }

    private IEnumerator BoostParticleSequence()
    {
        yield return new WaitForSeconds(1f);
        EnableBoostEffect(0);
    }

    private void EnableBoostEffect(int level)
    {
        boostEffect1.gameObject.SetActive(false);
        boostEffect2.gameObject.SetActive(false);
        boostEffect3.gameObject.SetActive(false);

        switch (level)
        {
            case 1:
                boostEffect1.gameObject.SetActive(true);
                break;

            case 2:
                boostEffect2.gameObject.SetActive(true);
                break;

            case 3:
                boostEffect3.gameObject.SetActive(true);
                break;
        }
    }

    private void FixedUpdate()
    {
        target = The.player.transform.position;
        target.y = Mathf.Max(target.y, 0);
        // Reset every step because the crash case lowers it to 4.
        targetSpeed = 18;
        switch (The.gameLogic.gameState)
        {
            case GameState.MainMenu:
                targetRotation = Quaternion.Euler(22, -6, -2);
                offsetTarget = new Vector3(0.1f, 0.6f, 0f);
                targetDistance = 10f;
                break;

            case GameState.Gameplay:
                targetRotation = Quaternion.Euler(22, -6, -2);
                offsetTarget = new Vector3(0.8f, 2f, 0f);
                targetDistance = 10f;
                if (Var.tutorialCompleted)
                {
                    // Example: with the camera at z 100 the back point becomes at least 88, so a
                    // player falling back to 80 is still tracked at 88.
                    maxBackPoint = Mathf.Max(maxBackPoint, transform.position.z - 12f);
                    target.z = Mathf.Max(target.z, maxBackPoint);
                }
                if (lockPoints.Count > 0)
                {
                    target.z = Mathf.Min(target.z, lockPoints[0]);
                }
                break;

            case GameState.GameOver:
                GameOverState();
                break;

            case GameState.GameOverCoinsCollected:
                GameOverState();
                break;
        }

        // Each blend moves a fixed fraction per step: at a 0.02 s step, rotation and offset close
        // 10%, position 36% at speed 18 or 8% at speed 4.
        rotation = Quaternion.Lerp(rotation, targetRotation, 5f * Time.fixedDeltaTime);
        offset = Vector3.Lerp(offset, offsetTarget, 5f * Time.fixedDeltaTime);
        targetPosition = Vector3.Lerp(targetPosition, target + offset, targetSpeed * Time.fixedDeltaTime);
        distance = Mathf.Lerp(distance, targetDistance, 3f * Time.fixedDeltaTime);

        position = targetPosition + rotation * new Vector3(0, 0, -distance);

        transform.position = position;
        transform.rotation = rotation;
    }

    /// <summary>
    /// Snaps the tracked point to the player without easing; the current offset is kept.
    /// </summary>
    public void ResetCamPosition()
    {
        target = The.player.transform.position;
        targetPosition = target + offset;
    }

    /// <summary>
    /// GameOverType.None keeps the defaults set at the top of this method and the offset already
    /// set.
    /// </summary>
    private void GameOverState()
    {
        targetDistance = 10f;
        targetRotation = Quaternion.Euler(22f, -6f, -2f);

        switch (The.gameLogic.gameOverType)
        {
            case GameOverType.None:
                break;

            case GameOverType.Crash:
                offsetTarget = new Vector3(0.7f, 2f, 0f);
                targetDistance = 10f;
                targetSpeed = 4;
                break;

            case GameOverType.LoseRace:
                offsetTarget = new Vector3(0.7f, 2f, 0f);
                targetDistance = 10f;
                break;

            case GameOverType.WinRace:
                targetRotation = Quaternion.Euler(22, -6, -2);
                offsetTarget = Vector3.zero;
                targetDistance = 6f;
                break;
        }
    }

    public void LevelUpEffects()
    {
        CreateEffect(levelUpEffect);
    }

    public void ChallengeCompleteEffects()
    {
        CreateEffect(challengeCompleteEffect);
    }

    public void FinishlineEffects()
    {
        CreateEffect(finishlineEffect);
    }

    /// <summary>
    /// Spawned as a child of the camera so it moves with it; the confetti clip plays on every call.
    /// </summary>
    public void CreateEffect(GameEffect effect)
    {
        GameEffect ge = Instantiate(effect, transform);
        ge.gameObject.SetActive(true);
        Audio.PlayClip(The.sound.confettiBurst);
    }

    /// <summary> Boost for amount </summary>
    public void SpeedUpEffect(float amount)
    {
        // Stopping the old sequence keeps two coroutines from fighting over the field of view; the
        // new one starts from whatever width the old one reached.
        if (zoomFovCoroutine != null)
            StopCoroutine(zoomFovCoroutine);
        zoomFovCoroutine = StartCoroutine(SpeedUpSequence(amount));
    }

    private IEnumerator SpeedUpSequence(float amount)
    {
        float time = 0;
        // First second: widen by amount along speedUpCurve. Second second: ease back to the field
        // of view read in Awake, using a smooth curve.
        float startFov = cam.fieldOfView;
        AnimationCurve smoothCurve = Curves.CreateSmoothCurve();

        while (time < 1f)
        {
            time += Time.deltaTime;
            cam.fieldOfView = Mathf.Lerp(startFov, startFov + amount, speedUpCurve.Evaluate(time));
            yield return null;
        }
        startFov = cam.fieldOfView;
        time = 0;
        while (time < 1f)
        {
            time += Time.deltaTime;
            float u = smoothCurve.Evaluate(time);
            cam.fieldOfView = Mathf.Lerp(startFov, defaultFov, u);
            yield return null;
        }
    }

    private void OnPreCull()
    {
        // Culling uses this wide orthographic box instead of the view frustum, so objects outside
        // the view are not culled; the rendered projection is unchanged.
        cam.cullingMatrix = Matrix4x4.Ortho(-99999, 99999, -99999, 99999, 0.001f, 99999)
                          * Matrix4x4.Translate(Vector3.forward * -99999 / 2f)
                          * cam.worldToCameraMatrix;
    }

    private void OnDisable()
    {
        // Puts back the culling matrix derived from the camera.
        cam.ResetCullingMatrix();
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        // Editor marker at horizonDistance ahead of the camera's z.
        Gizmos.DrawCube(new Vector3(0, 0.5f, transform.position.z + horizonDistance), new Vector3(3f, 0.1f, 0.1f));
    }
}
