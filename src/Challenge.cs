using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Challenge : MonoBehaviour
{
    //Used to restart - set from Start form children
    public List<Target> _TargetList = new List<Target>();
    //Remaining objectives
    public List<Target> _RemainingTargets = new List<Target>();

    /// <summary>
    /// Only targets still in the remaining list count, so a second call for the same target, or a
    /// target from another challenge, is ignored and the finish fires at most once per fill of the
    /// list.
    /// </summary>
    public void CompleteObjective(Target target)
    {
        //There is something to consume
        if (_RemainingTargets.Contains(target))
        {
            //Object is correct remove it
            _RemainingTargets.Remove(target);
            //What is left
            if (_RemainingTargets.Count == 0)
            {
                OnFinish();
            }
        }
    }

    //Init list and targets
    void Start()
    {
        // Duplicates are skipped so each target counts once; each target is given this challenge
        // so it can report back to it.
        foreach (var target in GetComponentsInChildren<Target>())
        {
            if (!_RemainingTargets.Contains(target))
            {
                _RemainingTargets.Add(target);
            }
            target._Challenge = this;
        }
        // The full list is kept apart from the remaining list so Restart can refill it.
        _TargetList.AddRange(_RemainingTargets.ToArray());
    }

    void OnFinish()
    {
        GameManager._Instance.GoToNextChallenge();
    }

    /// <summary>
    /// Refills the objectives and puts every target back under this challenge, since the mouth
    /// reparents targets it grabs.
    /// </summary>
    public void Restart()
    {
        _RemainingTargets.Clear();
        _RemainingTargets.AddRange(_TargetList.ToArray());
        for(int i=0;i<_TargetList.Count;i++)
        {
            _TargetList[i].transform.SetParent(transform);
            _TargetList[i].Reset();
        }
    }
}
