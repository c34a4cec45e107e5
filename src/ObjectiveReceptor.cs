/*
 * When a Target enters this trigger and names this receptor as its _Receptor, it is told it has
 * been plugged in; Target.OnPlug acts only for Plug objectives.
 */
using UnityEngine;

public class ObjectiveReceptor : MonoBehaviour
{
    public Target _Target;

    private void OnTriggerEnter(Collider other) 
    {
        Target t = other.GetComponent<Target>();
        if(t && t._Receptor == this)
        {
            t.OnPlug();
        }    
    }
}
