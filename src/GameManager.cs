/*
 * Runs the sequence of challenges and drives one float, sent through SetFloatValue, for every
 * screen transition. At Start it gathers each Challenge in the scene, deactivates all of them,
 * plays an opening transition, shows the instructions and activates the first challenge. When a
 * challenge calls GoToNextChallenge, a coroutine ramps the value from 0 to 1, swaps in the next
 * challenge, holds, then ramps it back to 0. When none are left, the game-over coroutine shows the
 * game-over texture, ramps up, waits and reloads the scene. The R key reloads the scene after a
 * ramp, and Space restarts the current challenge's targets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so that it already exists when any Start runs, including the Start of Challenge
    /// and of this class.
    /// </summary>
    public static GameManager _Instance;
    /// <summary>
    /// Queue of challenges not yet played, with the next one at index 0; entries already assigned
    /// in the inspector stay first, and the Contains check stops a found challenge from being added
    /// twice.
    /// </summary>
    public List<Challenge> _RemainingChallengeList = new List<Challenge>();

    public Challenge CurrentChallenge;

    void Awake()
    {
        _Instance = this;
    }
    void Start()
    {
        foreach (var challenge in FindObjectsOfType<Challenge>())
        {
            if (!_RemainingChallengeList.Contains(challenge))
            {
                _RemainingChallengeList.Add(challenge);
            }
            // Every challenge starts inactive and only the one that GetNextChallenge picks is
            // switched on, so a challenge's own Start, which fills its target list, runs when it
            // is first activated.
            challenge.gameObject.SetActive(false);
        }

        // With durationIn at 0 the first loop of CloseFor is skipped, so there is no division by
        // zero: the value jumps to 1, holds for 5 s, then falls to 0 over 1 s.
        StartCoroutine(CloseFor(0f, 1f, 5f));
        InfoScreen._Instance.ShowInstructions();

        GetNextChallenge();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.R))
            StartCoroutine(ReloadLevel());
        if (Input.GetKeyDown(KeyCode.Space))
            CurrentChallenge.Restart();
    }


    /// <summary>
    /// Takes the first queued challenge; an empty queue or a null entry ends the game as a success.
    /// </summary>
    public void GetNextChallenge()
    {
        if (_RemainingChallengeList.Count > 0)
        {
            CurrentChallenge = _RemainingChallengeList[0];
            _RemainingChallengeList.RemoveAt(0);
            if (CurrentChallenge == null)
                OnGameOver(true);
            else
                CurrentChallenge.gameObject.SetActive(true);
        }
        else
            OnGameOver(true);
    }

    /// <summary>
    /// Fades only when another challenge is queued; after the last one the game-over sequence
    /// starts at once.
    /// </summary>
    public void GoToNextChallenge()
    {
        if (_RemainingChallengeList.Count > 0)
        {
            StartCoroutine(FadeToNextChallenge());
        }
        else
        {
            OnGameOver(true);
        }
    }

    /// <summary>
    /// The flag only picks the log line; both outcomes show the game-over screen and later reload
    /// the scene.
    /// </summary>
    public void OnGameOver(bool success)
    {
        if (success)
        {
            Debug.Log("Victory Yay");
        }
        else
        {
            Debug.Log("I am very, very, very, very, very... disapointed ._.");
        }
        // Stops any running transition so that two coroutines never send values through
        // SetFloatValue at the same time.
        StopAllCoroutines();
        StartCoroutine(ShowGameOver(1f, 20f));
    }

#region CoRoutines
    /// <summary>
    /// Each value is computed before the timer drops, so with durationIn 1 the first step sends 0
    /// and later steps climb toward 1; the &gt;= test also runs the step where the timer reaches
    /// exactly 0.
    /// </summary>
    IEnumerator FadeToNextChallenge(float durationIn = 1f, float durationOut = 1f, float durationStandBy = 1f)
    {
        float fTimer = durationIn;
        float fValue = 0f;
        if (SetFloatValue != null)
            SetFloatValue.Invoke(fValue);
        // LabPipe.PipeSound gets 0 when closing starts and 1 once the screen is closed.
        LabPipe.PipeSound(0);
        while (fTimer >= 0)
        {
            fValue = 1f - (fTimer / durationIn);
            fTimer -= Time.fixedDeltaTime;
            if (SetFloatValue != null)
                SetFloatValue.Invoke(fValue);
            yield return new WaitForFixedUpdate();
        }
        fTimer = durationStandBy;
        // The finished challenge is swapped for the next only once the screen is fully closed, so
        // the player never sees the change.
        CurrentChallenge.gameObject.SetActive(false);
        GetNextChallenge();
        LabPipe.PipeSound(1);
        while (fTimer >= 0)
        {
            fTimer -= Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }
        fTimer = durationOut;
        while (fTimer >= 0)
        {
            // Falls from 1 toward 0 as the timer runs out, mirroring the closing ramp.
            fValue = fTimer / durationOut;
			fTimer-=Time.fixedDeltaTime;
            if (SetFloatValue != null)
                SetFloatValue.Invoke(fValue);
			yield return new WaitForFixedUpdate();
		}
	}

    /// <summary>
    /// Same close, hold and open as FadeToNextChallenge but without changing challenge; its loops
    /// test &gt; 0, and the value is forced to exactly 1 before the hold.
    /// </summary>
    IEnumerator CloseFor(float durationIn = 1f, float durationOut = 1f, float durationStandBy = 1f)
    {
        float fValue = 0f;
        Debug.Log("Start Close for "+durationStandBy);
		float fTimer = durationIn;
        LabPipe.PipeSound(0);
        while (fTimer > 0)
        {
            fValue = 1f - (fTimer / durationIn);
            fTimer -= Time.fixedDeltaTime;
            if (SetFloatValue != null)
                SetFloatValue.Invoke(fValue);
            yield return new WaitForFixedUpdate();
        }
        fValue = 1f;
        LabPipe.PipeSound(1);
        fTimer = durationStandBy;
        if (SetFloatValue != null)
            SetFloatValue.Invoke(fValue);
        while (fTimer > 0)
        {
			fTimer-=Time.fixedDeltaTime;
			yield return new WaitForFixedUpdate();
        }

        
        fTimer = durationOut;
        while (fTimer > 0)
        {
            fValue = fTimer / durationOut;
			fTimer-=Time.fixedDeltaTime;
            if (SetFloatValue != null)
                SetFloatValue.Invoke(fValue);
			yield return new WaitForFixedUpdate();
		}
        Debug.Log("End Close for "+durationStandBy);
    }

    /// <summary>
    /// Only ramps the value up over ShutDownTime and then reloads the active scene by its build
    /// index.
    /// </summary>
    IEnumerator ReloadLevel(float ShutDownTime = 1f)
    {
        float fTimer = ShutDownTime;
        float fValue = 0f;
        while (fTimer > 0)
        {
            fValue = 1f - (fTimer / ShutDownTime);
            fTimer -= Time.fixedDeltaTime;
            if (SetFloatValue != null)
                SetFloatValue.Invoke(fValue);
            yield return new WaitForFixedUpdate();
        }
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);

    }
    /// <summary>
    /// Switches the info screen to the game-over texture before ramping, holds for durationStandBy
    /// (20 s from OnGameOver), then reloads the scene so the whole game starts again.
    /// </summary>
    IEnumerator ShowGameOver(float durationIn = 1f, float durationStandBy = 1f)
    {
        float fValue = 0f;
        InfoScreen._Instance.ShowGameOver();
        float fTimer = durationIn;
        LabPipe.PipeSound(0);
        if (SetFloatValue != null)
            SetFloatValue.Invoke(fValue);
        while (fTimer > 0)
        {
            fValue = 1f - (fTimer / durationIn);
            fTimer -= Time.fixedDeltaTime;
            if (SetFloatValue != null)
                SetFloatValue.Invoke(fValue);
            yield return new WaitForFixedUpdate();
        }
        fValue = 1f;
        LabPipe.PipeSound(1);
        fTimer = durationStandBy;
        if (SetFloatValue != null)
            SetFloatValue.Invoke(fValue);
        while (fTimer > 0)
        {
            fTimer -= Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }

        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);

    }

        /// <summary>
        /// The generic UnityEvent&lt;float&gt; gets a concrete Serializable subclass so that the
        /// field can be shown and wired in the inspector.
        /// </summary>
        [System.Serializable]
    public class SetFloat : UnityEngine.Events.UnityEvent<float>
    {
    }
    /// <summary>
    /// May have no value, which is why every call through it is null-checked.
    /// </summary>
    public SetFloat SetFloatValue;

#endregion


}
