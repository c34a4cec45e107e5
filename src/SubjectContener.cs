using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SubjectContener : MonoBehaviour
{
    public Transform _tTop;
    private static float TOP_ROT_SPEED=30f;
    private float _fWantedAngle;
    public Material _tGlassMat;
    public Material _tBetweenChallengeMat;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.O))
        {
            StartOpening();
        }
        else if(Input.GetKeyDown(KeyCode.C))
        {
            StartClosing();
        }
    }

    /// <summary>
    /// Each move stops the one running, so the lid never turns both ways at once.
    /// </summary>
    public void StartOpening()
    {
        StopAllCoroutines();
        _fWantedAngle = -90;
        Debug.Log("Opening");
        StartCoroutine(MoveContenerTop(-1));
    }

    public void StartClosing()
    {
        StopAllCoroutines();
        _fWantedAngle = 0;
        Debug.Log("Closing");
        StartCoroutine(MoveContenerTop(1));
    }

    IEnumerator MoveContenerTop(float fDir)
    {
        // Runs until within 1 degree of the wanted angle, allowing for wrap; -90 reads back as
        // 270, so the gap is 360, which gives 0.
        while(Mathf.Abs(_tTop.localRotation.eulerAngles.x - _fWantedAngle)%360 >1f)
        {
            // Turns the lid at 30 degrees per second in the given direction, never past the wanted
            // angle, so a long frame cannot step over it.
            float fX = _tTop.localRotation.eulerAngles.x+ fDir*Mathf.Min(TOP_ROT_SPEED*Time.deltaTime, Mathf.Abs(Mathf.DeltaAngle(_tTop.localRotation.eulerAngles.x, _fWantedAngle)));
            _tTop.localRotation = Quaternion.Euler(new Vector3(fX,0,0));
            yield return null;
        }
    }
}
