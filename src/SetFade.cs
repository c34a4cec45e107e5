using UnityEngine;

/// <summary>
/// Moves this object up by _Distance as the value goes from 1 to 0.
/// </summary>
public class SetFade : MonoBehaviour
{
    public float _Distance =10f;
    Vector3 BasePos;
    // Start is called before the first frame update
    void Start()
    {
        BasePos = transform.position;
        // Starts in place, at 1 with no offset.
        SetFloat(1);
    }
    public void SetFloat(float f)
    {
        transform.position = BasePos + new Vector3(0,(1-f)*_Distance ,0);
    }
}
