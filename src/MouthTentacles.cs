/*
 * Rebuilds a tube mesh each frame around this object's child transforms. It first offsets every
 * node along up by a sine wave, whose frequency rises with Mouth.Instance._fYummyIntensity and
 * whose amplitude grows toward the tip. It then places a ring of ten vertices around each node,
 * facing the direction between its neighbours, and joins each pair of neighbouring rings with
 * triangles.
 */
using System.Collections.Generic;
using UnityEngine;

public class MouthTentacles : MonoBehaviour
{
    private static int _iVertexPerNodeNB = 10;
    private Transform[] _tNodes;
    public float _fRdnTimeOffset;
    private float fDistBetweenNodes=.1f;
    public float _fSinAmpl=1;
    public float _fSinFreq=1;

    public float _fRadius;
    public MeshFilter _tMeshFilter;
    public Mesh _tMesh;
    private Transform _tHelper;
    // Start is called before the first frame update
    void Start()
    {
        // Includes this object's own transform as element 0; the helper is created afterwards, so
        // it is not in the node list.
        _tNodes = GetComponentsInChildren<Transform>();
        _tMeshFilter = GetComponent<MeshFilter>();
        _tMesh=_tMeshFilter.mesh;
        // Child helper used only to build each ring's orientation frame through its right and up
        // axes.
        _tHelper = new GameObject(name+"_buildHelper").transform;
        _tHelper.SetParent(transform);
        _fRdnTimeOffset = Random.Range(0f,1f);
    }

    // Update is called once per frame
    void Update()
    {
        UpdateMesh();
    }

    Vector3 GetResetPos(int iNodeID)
    {
        if(iNodeID>_tNodes.Length-1)
        {
            Debug.Log(" Y u do this?!");
            return Vector3.zero;
        }
        return transform.position + iNodeID*fDistBetweenNodes*transform.forward;
    }

    void UpdateMesh()
    {
        // Fewer than three transforms, meaning fewer than two children, leaves the previous mesh
        // untouched because Clear has not run yet.
        if(_tNodes.Length<3)
            return;

        // Resetting the rotation also swings the child nodes into the unrotated pose, so world
        // offsets from transform.position match local mesh coordinates; the saved rotation is put
        // back at the end.
        Quaternion _tSaveRot=transform.rotation;
        transform.rotation = Quaternion.identity;

        List<Vector3> _tVertList = new List<Vector3>();
        List<int> _tTriList = new List<int>();
        _tMesh.Clear();

        // recalculate nodes pos
        Vector3[] _tBaseSinPos = new Vector3[_tNodes.Length];
        for(int i=0;i<_tNodes.Length;i++)
        {
            // add sinus
            float fPhaseMove = (-((_fRdnTimeOffset+.5f)*Time.time+_fRdnTimeOffset)+i);
            // The phase advances by one per node, so the wave runs along the tentacle; frequency
            // is _fSinFreq + intensity·10 − offset·2, e.g. 1 + 0.5·10 − 0.25·2 = 5.5.
            float fSinArgu = fPhaseMove *(_fSinFreq+Mouth.Instance._fYummyIntensity*10- _fRdnTimeOffset*2);
            // (1/(i+1) − 1)·_fSinAmpl gives 0 at node 0, so the root stays fixed, −0.5 at node 1
            // and −0.75 at node 3, approaching −1 toward the tip.
            float fAmpli = _fSinAmpl*(1/(i+1f)-1f);

            _tBaseSinPos[i] =_tNodes[i].transform.position;
            _tBaseSinPos[i]  += transform.up*Mathf.Sin(fSinArgu)*fAmpli;
        }


        for(int i=0;i<_tNodes.Length;i++)
        {
            // The end rings copy a node's rotation; each inner ring looks from the previous offset
            // point to the next, so it lies across the local direction of the tube.
            if(i<1)
                _tHelper.rotation = _tNodes[0].transform.rotation;
            else if(i>_tNodes.Length-2)
                _tHelper.rotation = _tNodes[i-1].transform.rotation;
            else
            {
                _tHelper.position = _tBaseSinPos[i-1];

                _tHelper.LookAt(_tBaseSinPos[i+1],Vector3.up);
            }

            Vector3 _tVertPos;
            // Radius shrinks by 0.006 per node, e.g. _fRadius 0.05 gives 0.02 at node 5.
            float fRad =_fRadius-0.006f*i;
            for(int j=0;j<_iVertexPerNodeNB;j++)
            {
                // Ten vertices spaced 36° apart, starting at 90°, in the helper's right/up plane.
                float fAnglej =  j*2*Mathf.PI/_iVertexPerNodeNB + .5f*Mathf.PI;
                _tVertPos = _tBaseSinPos[i];
                _tVertPos -= (_tHelper).right*Mathf.Cos(fAnglej)*fRad;
                _tVertPos += (_tHelper).up*Mathf.Sin(fAnglej)*fRad;
                _tVertList.Add(_tVertPos-transform.position);
            }
        }

        // Each segment between ring i and ring i+1 gets ten quads of two triangles; the modulo
        // closes the ring, e.g. i=0, j=9 uses vertices 9, 0, 19, 10.
        for(int i=0;i<_tNodes.Length-1;i++)
        {
            // tri
            for(int j=0;j<_iVertexPerNodeNB;j++)
            {
                int[] iInds= new int[4];
                iInds[0] = i*_iVertexPerNodeNB                  + j%_iVertexPerNodeNB;
                iInds[1] = i*_iVertexPerNodeNB                  +(j+1)%_iVertexPerNodeNB;
                iInds[2] = iInds[0]+_iVertexPerNodeNB;
                iInds[3] = iInds[1]+_iVertexPerNodeNB;
                _tTriList.AddRange(new int[]{iInds[0],iInds[2],iInds[1]});
                _tTriList.AddRange(new int[]{iInds[1],iInds[2],iInds[3]});
            }
        }
        // Vertices go in before triangles so that every index refers to an existing vertex.
        _tMesh.vertices = _tVertList.ToArray();
        _tMesh.triangles = _tTriList.ToArray();
        _tMesh.RecalculateNormals();

        transform.rotation = _tSaveRot;
    }

}
