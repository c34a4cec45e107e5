/*
 * Tracks one Target that enters this trigger and, once it is within 0.3 units, parents it to the
 * mouth. After it has stayed that close for 1.5 s, the target is eaten or spat out according to
 * its type. While a target is tracked, an intensity value rises; it sets a mixer volume, and
 * MouthTentacles reads it.
 */
using UnityEngine;
using UnityEngine.UI ;
using UnityEngine.Audio;

public class Mouth : MonoBehaviour
{
    /// <summary>
    /// Set in Start; MouthTentacles reads _fYummyIntensity through it on every frame.
    /// </summary>
    public static Mouth Instance;
    #region attributes
    private Target _tTarget;

    public bool _bManualDebugIntensity;
    [Range(0f, 1f)]
    public float _fYummyIntensity;
    /// <summary>
    /// Counts time since the current target entered the trigger; _fTargetInTimer counts only the
    /// unbroken time spent inside the 0.3 radius.
    /// </summary>
    private float _fTargetCloseTimer;
    private float _fTargetInTimer;
    private bool _bTargetInMouth;

    private static float TARGET_IN_MOUTH_DIST= .3f;
    private static float SPIT_FORCE=15f;
    private static float TIME_BEFORE_MOUTH_ACTION=1.5f;

    public AudioMixer _tAudioMixer;

    private AudioSource _tAudioSrc;
    #endregion


    void Start()
    {
        _tAudioSrc = GetComponent<AudioSource>();
        Instance = this;
    }

    void Update()
    {
        #region TargetDistance
        if(_tTarget!=null)
        {      
            _fTargetCloseTimer+=Time.deltaTime;
            // Compares squared lengths with 0.3² = 0.09, which avoids a square root.
            if((_tTarget.transform.position-transform.position).sqrMagnitude<TARGET_IN_MOUTH_DIST*TARGET_IN_MOUTH_DIST)
            {
                _fTargetInTimer+=Time.deltaTime;
                if(!_bTargetInMouth)
                {
                    GrabTarget();
                }
                else if(_fTargetInTimer>TIME_BEFORE_MOUTH_ACTION)
                {
                    MouthAction();
                }
            }
            else
            {
                _fTargetInTimer=0;
            }
        }
        #endregion

        if(!_bManualDebugIntensity)
        {
            // Moves a fraction Time.deltaTime of the way toward the close timer clamped to 0..1,
            // so intensity builds over about a second of contact and decays once the timer is
            // reset; the manual flag keeps the inspector slider value instead.
            _fYummyIntensity = Mathf.Lerp(_fYummyIntensity,  Mathf.Clamp01(_fTargetCloseTimer),  Time.deltaTime);
        }
        // Maps intensity 0..1 to -15..10: 0 gives -15, 0.6 gives 0 and 1 gives 10.
        _tAudioMixer.SetFloat("MouthVolume", Mathf.Clamp(_fYummyIntensity*25f-15f,-15f,10f));
    }

    void FixedUpdate()
    {

    }

    void GrabTarget()
    {
        _bTargetInMouth=true;
        _tTarget.transform.SetParent(transform);
    }

    void MouthAction()
    {
        // TargetType values other than Edible and Throwable, including an unset 0, do nothing
        // here.
        switch(_tTarget._eType)
        {
            case TargetType.Edible:
                EatTarget();
            break;
            case TargetType.Throwable:
                SpitTarget();
            break;
        }
    }

    void EatTarget()
    {
        // A velocity change of 0.1 toward the mouth's origin, opposite the target's local
        // position; all tracking state is then cleared so the next target can enter.
        Vector3 force = -_tTarget.transform.localPosition.normalized*.1f;
        _tTarget.GetComponent<Rigidbody>().AddForce(force,ForceMode.VelocityChange);
        _tTarget.GetEaten();
        _tTarget=null;
        _fTargetCloseTimer=0;
        _fTargetInTimer=0;
    }

    void SpitTarget()
    {
        Debug.Log("Ptiuh!");
        // Pushes outward from the mouth centre through the target with an impulse of 15, after
        // unparenting so that the body moves freely.
        Vector3 force = _tTarget.transform.localPosition.normalized*SPIT_FORCE;
        _tTarget.transform.SetParent(null);
        _tTarget.GetComponent<Rigidbody>().AddForceAtPosition(force,transform.position,ForceMode.Impulse);
    }

    #region Trigger
    void OnTriggerEnter(Collider other)
    {
        Target t = other.gameObject.GetComponent<Target>();
        // Only one target is tracked at a time; others that enter meanwhile are ignored.
        if(t!=null && _tTarget==null)
        {
            _tTarget=t;
            _bTargetInMouth=false;
        }
    }

    void OnTriggerExit(Collider other)
    {
        Target t = other.gameObject.GetComponent<Target>();
        if(t==_tTarget)
        {
            _tTarget=null;
            _fTargetCloseTimer=0;
            _fTargetInTimer=0;
        }
    }
    #endregion
}
