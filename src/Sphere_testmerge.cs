using UnityEngine;

/// <summary>
/// Spins and bobs one unit up and down around a point shifted by (1, 2, 3) from where it was
/// placed.
/// </summary>
public class Sphere_testmerge : MonoBehaviour
{
    public static float SOME_VALUE = 2f;
    public Vector3 _tRotation;
    public float _fSpeed=1;
    public Vector3 StartPos;

    // Start is called before the first frame update
    void Start()
    {
        transform.position+= new Vector3(1,2,3);
        StartPos = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        transform.Rotate(_tRotation*_fSpeed*Time.deltaTime);
        // Time times 2 makes one full bob about every 3.14 seconds.
        transform.position = StartPos + Vector3.up*Mathf.Sin(Time.time*2f);
    }
}
