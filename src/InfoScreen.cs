/*
 * Shows either the instructions texture or the game-over texture on this object's material, and
 * keeps a static instance for GameManager to call.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoScreen : MonoBehaviour
{
    public static InfoScreen _Instance;
    public Texture _GameOverTexture;
    public Texture _Instructions;
    private Material _Mat;

    private void Awake() 
    {
        _Instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        // _Mat exists only from here on, so a call made earlier does nothing; calling
        // ShowInstructions here still puts the instructions up.
        _Mat = GetComponent<Renderer>().material;
        ShowInstructions();
    }

    public void ShowGameOver(){
        if(_GameOverTexture && _Mat)
        _Mat.SetTexture("_MainTex",_GameOverTexture);
    }

    public void ShowInstructions(){
        if(_Instructions && _Mat)
        _Mat.SetTexture("_MainTex",_Instructions);
    }
}
