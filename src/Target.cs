/*
 * Defines one objective object. At Start it records its start pose and links itself to its
 * receptor. When eaten or plugged in, it reports to the Challenge that assigned _Challenge, plays
 * its effects, hides itself and deactivates after 4 s. Reset restores all of that.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The explicit values 1 and 2 leave the default 0 matching neither type.
/// </summary>
public enum TargetType
{
    Edible = 1,
    Throwable = 2
}

/// <summary>
/// FreeChampInsideTheMouth completes through GetEaten, Plug completes through OnPlug.
/// </summary>
public enum ObjectiveType
{
    FreeChampInsideTheMouth,
    Plug
}

public class Target : MonoBehaviour
{
    #region Destroy Attributes
    public TargetType _eType;
    public ObjectiveType _eObjectiveType;
    public AudioSource _PickUpSound;
    public ParticleSystem _PickUpParticle;
    Collider _Collider;
    Renderer _Renderer;
    Rigidbody _RB;
    #endregion

    public ObjectiveReceptor _Receptor;
    public Challenge _Challenge;

    Vector3 _StartPos;
    Quaternion _StartRot;

    void Start()
    {
        // Falls back to components on the same object when none were assigned.
        if(!_PickUpSound)
        {
            _PickUpSound = GetComponent<AudioSource>();
        }
        if(!_PickUpParticle)
        {
           _PickUpParticle = GetComponent<ParticleSystem>();
        }
        _Collider = GetComponent<Collider>();
        _Renderer = GetComponent<Renderer>();
        _RB = GetComponent<Rigidbody>();

        // Captured in Start, which for a target inside an inactive challenge runs only once that
        // challenge is activated; Reset returns the target to this pose.
        _StartPos = transform.position;
        _StartRot = transform.rotation;

        Debug.Log( "Challenge "+transform.parent.name +" task - type:"+_eObjectiveType + " - receptor:" + _Receptor+" - target:"+this);
        // Links the receptor back only for non-mouth objectives that have one; otherwise it only
        // logs.
        if(_Receptor!=null && _eObjectiveType!=ObjectiveType.FreeChampInsideTheMouth)
        {
            _Receptor._Target = this;
        }
        else
        {
            Debug.Log("MISSING FIELD in target/receptor stuff");
        }
    }

    IEnumerator DelayedDestroy()
    {
        if(_Collider)
        _Collider.enabled=false;
        if(_Renderer)
        _Renderer.enabled=false;
        if(_RB)
        _RB.isKinematic =true;

        // Four seconds counted in fixed steps lets the particle and sound play out while the
        // object is already hidden.
        float timer = 4f;

        while (timer > 0)
        {
            timer -= Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }

        gameObject.SetActive(false);
    }

    public void GetEaten()
    {
        // Only mouth-type objectives count when eaten, but any eaten target still plays its
        // effects and disappears.
        if(_eObjectiveType==ObjectiveType.FreeChampInsideTheMouth)
        {
            _Challenge.CompleteObjective(this);
        }
        if(_PickUpParticle)
            _PickUpParticle.Play();
        if(_PickUpSound)
            _PickUpSound.Play();

        StartCoroutine(DelayedDestroy());
    }

    public void OnPlug()
    {
        if(_eObjectiveType==ObjectiveType.Plug)
        {
            _Challenge.CompleteObjective(this);
            if(_PickUpParticle)
                _PickUpParticle.Play();
            if(_PickUpSound)
                _PickUpSound.Play();

            StartCoroutine(DelayedDestroy());
        }
    }

    public void Reset()
    {
        // Cancels a pending DelayedDestroy so that a restarted target is not deactivated
        // afterwards; Challenge.Restart calls this after re-parenting the target to the challenge.
        StopAllCoroutines();
        gameObject.SetActive(true);
        if(_Collider)
            _Collider.enabled=true;
        if(_Renderer)
            _Renderer.enabled=true;
        if(_RB)
            _RB.isKinematic=false;
        transform.position = _StartPos;
        transform.rotation= _StartRot;
    }
}
