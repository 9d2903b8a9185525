/*
 * Drives the player: movement axes and modifier keys pick a movement mode that sets speed,
 * footstep audio and the animator state, while the model turns toward the input and the body is
 * translated. At start it takes over the scene's audio listener and turns the lamp off. While F is
 * held, arrows point toward the remaining artifacts. A stun blocks movement and is followed by a
 * window of invincibility. Update skips all input during cutscenes and while stunned.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Assets.Scripts.Core;
using UnityEngine;

public class SC_PlayerController : MonoBehaviour
{
    [SerializeField] private float m_speedWalk = 1.4f;
    [SerializeField] private float m_speedRun = 3.5f;
    [SerializeField] private float m_speedCrouch = 0.8f;
    /// <summary>
    /// Written through SetMovementState, which compares against it so only real changes restart
    /// audio and animation.
    /// </summary>
    [HideInInspector] public EMovementMode m_movementMode;

    [SerializeField] private Animator m_heroAnimator;
    [SerializeField] private float m_stunTime = 3f;
    [SerializeField] private float m_invincibilityTime = 2f;
    public List<Canvas> arrowCanvases = new List<Canvas>();
    private float m_currentSpeed;
    [SerializeField] private Transform m_playerTransform;
    [SerializeField] private Canvas arrowCanvasPrefab;
    private SC_GameManager gameManager;
    public bool m_lampIsCharged;
    [SerializeField] private Light m_lamp;
    private AudioSource currentSound;
    [SerializeField] private AudioClip walkingSound;
    [SerializeField] private AudioClip runningSound;
    [SerializeField] private AudioClip crouchingSound;
    [SerializeField] private AudioSource m_ropeAudioSource;

    public bool m_isInvincible;
    public bool m_isStuned;

    private GameObject m_audioListenerOwner;

	private void OnDestroy()
	{
        // Removes the listener this object added in Start.
        Destroy(GetComponent<AudioListener>());
	}

	private void Start()
    {
        // An existing listener is removed and its owner kept in m_audioListenerOwner; a new
        // listener is then added here so hearing follows the player.
        AudioListener currentListener = FindAnyObjectByType<AudioListener>();
        if (currentListener != null)
        {
            currentListener.enabled = false;
            m_audioListenerOwner = currentListener.gameObject;
            Destroy(currentListener);
        }

        gameObject.AddComponent<AudioListener>();
        SC_CameraController.Get()?.SetTarget(gameObject);
        m_currentSpeed = m_speedWalk;
        currentSound = GetComponent<AudioSource>();

        m_movementMode = EMovementMode.IDLE;
        m_ropeAudioSource.time = 0.2f;
        gameManager = FindObjectOfType<SC_GameManager>();
        // SetLampCharge calls SC_GameManager.Get() itself, so it does not depend on the lookup
        // checked below, which only logs.
        SetLampCharge(false);
        if (gameManager == null)
        {
            Debug.LogError("GameManager non trouvé dans la scène.");
            return;
        }
    }

    void Update()
    {
		// Positions outside a vertical band of plus or minus 50 count as lost and are moved to a
		// random level location; this runs even during cutscenes.
		if (transform.position.y < -50 || transform.position.y > 50)
		{
            transform.position = SC_GameManager.Get().GetRandomLevelLocation();
		}
		/* Cutscene */
		if (SC_GameManager.Get().m_isInCutscene == true)
        {
            return;
        }

        // The stunned mode is set every frame, but SetMovementState ignores repeats after the
        // first.
        if (m_isStuned)
        {
            SetMovementState(EMovementMode.STUNNED);
            return;
        }
        Vector3 direction = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));

		// Rotation
		if (direction.x != 0 || direction.z != 0)
        {
            // Slerp with 0.15 covers 15% of the remaining angle each frame, so turning eases out
            // and depends on frame rate.
            m_playerTransform.rotation = Quaternion.Slerp(
                m_playerTransform.rotation,
                Quaternion.LookRotation(direction),
                .15f
            );
        }

		// Precedence: no input gives IDLE, then LeftShift gives CROUCHING before LeftControl gives
		// RUNNING, so holding both crouches.
		if (direction == Vector3.zero)
        {
            SetMovementState(EMovementMode.IDLE);
        }
        else if (Input.GetKey(KeyCode.LeftShift))
        {
            SetMovementState(EMovementMode.CROUCHING);
        }
        else if (Input.GetKey(KeyCode.LeftControl))
        {
            SetMovementState(EMovementMode.RUNNING);
        }
        else
        {
            SetMovementState(EMovementMode.WALKING);
        }

        // Moves in this object's local space, while rotation goes to m_playerTransform. Axes are
        // not normalized: full forward while walking moves 1.4 units per second, and full diagonal
        // input moves about 1.41 times faster.
        transform.Translate(new Vector3(
            direction.x * m_currentSpeed * Time.deltaTime,
            0,
            direction.z * m_currentSpeed * Time.deltaTime)
        );

        // Arrows exist only while F is held: pressing creates them, releasing destroys them.
        if (Input.GetKeyDown(KeyCode.F))
        {
            DisplayArrow();
			Debug.Log("Arrows visible");
		}
        if (Input.GetKeyUp(KeyCode.F))
        {
            HideArrows();
			Debug.Log("Arrows hidden");
		}
	}

    public void DisplayArrow()
    {
        // Each press creates one arrow per artifact; HideArrows destroys them and empties the list.
        foreach (var item in gameManager.m_artifactsInstances)
        {
            // Picked artifacts are destroyed but stay in the list.
            if (item == null) continue;
            Canvas instantiatedArrow = Instantiate(arrowCanvasPrefab, transform);
            arrowCanvases.Add(instantiatedArrow);
            // Each arrow is aimed once when spawned and is not re-aimed afterwards.
            UpdateArrowDirection(instantiatedArrow, item.transform);
        }
    }

    private void UpdateArrowDirection(Canvas arrowCanvas, Transform artifactTransform)
    {
        Vector3 l_direction = artifactTransform.position - arrowCanvas.transform.position;
        // The height difference is dropped so arrows stay level.
        l_direction.y = 0;
        arrowCanvas.transform.rotation = Quaternion.LookRotation(l_direction);
    }

    private void HideArrows()
    {
        foreach (Canvas arrowCanvas in arrowCanvases)
        {
            Destroy(arrowCanvas.gameObject);
        }
        arrowCanvases.Clear();
    }

    public void SetLampCharge(bool p_charged)
    {
        // Keeps the flag, the lamp light and the canvas display in step; needs the game manager's
        // canvas manager to exist.
        m_lampIsCharged = p_charged;
        m_lamp.enabled = p_charged;
        SC_GameManager.Get().m_canvasManager.OnNewLampStatus(p_charged);
    }

    /* PRIVATE FUNCTIONS */
    private void SetMovementState(EMovementMode p_newMovement)
    {
        // A real change stops the sound and resets pitch and volume to 1 before the per-mode
        // settings, so RUNNING plays at those defaults.
        if (m_movementMode != p_newMovement)
        {
            currentSound.Stop();
            m_movementMode = p_newMovement;
            currentSound.pitch = 1;
            currentSound.volume = 1;

            switch (m_movementMode)
            {
                case EMovementMode.IDLE:
                    m_currentSpeed = 0;
                    currentSound.clip = null;
                    break;
                case EMovementMode.WALKING:
                    m_currentSpeed = m_speedWalk;
                    currentSound.clip = walkingSound;
                    currentSound.pitch = 0.56f;
                    currentSound.volume = 0.8f;
                    break;
                case EMovementMode.RUNNING:
                    m_currentSpeed = m_speedRun;
                    currentSound.clip = runningSound;
                    break;
                case EMovementMode.CROUCHING:
                    m_currentSpeed = m_speedCrouch;
                    currentSound.clip = crouchingSound;
                    currentSound.pitch = 0.61f;
                    currentSound.volume = 0.5f;
                    break;
                case EMovementMode.BRAINWASHED:
                    // IDLE, BRAINWASHED and STUNNED all zero the speed and clear the clip, so the
                    // Play below has nothing to play.
                    m_currentSpeed = 0;
                    currentSound.clip = null;
                    break;
                case EMovementMode.STUNNED:
                    m_currentSpeed = 0;
                    currentSound.clip = null;
                    break;
            }
            // The animator receives the enum's integer value, so the enum order must match the
            // AnimState transitions.
            m_heroAnimator.SetInteger("AnimState", (int)m_movementMode);
            currentSound.Play();
        }
    }

    public void Stun()
    {
        // Ignored while stunned and during the invincibility that follows.
        if (m_isInvincible || m_isStuned)
        {
            return;
        }
        // Needs an object tagged STUNNED_TEXT that carries SC_FadeWhenChangedText.
        GameObject.FindGameObjectWithTag("STUNNED_TEXT").GetComponent<SC_FadeWhenChangedText>().SetText("Stunned !");
        m_ropeAudioSource.Play();
        m_isStuned = true;
		StartCoroutine(ReleaseStun());
    }

    private IEnumerator ReleaseStun()
    {
        // Stunned for m_stunTime seconds (default 3), then invincible for m_invincibilityTime
        // (default 2), so no new stun can land until 5 seconds after this one began.
        yield return new WaitForSeconds(m_stunTime);
        m_isStuned = false;
        m_isInvincible = true;
        m_ropeAudioSource.Stop();
		StartCoroutine(ReleaseInvincibility());
    }

	private IEnumerator ReleaseInvincibility()
	{
		yield return new WaitForSeconds(m_invincibilityTime);
        m_isInvincible = false;
	}
}
