// Stand-in for EZ GUI's UIPanelBase (EZ GUI is not on this machine): a panel that is brought in and dismissed.
// BringIn activates the panel's GameObject; there is no animation, so each transition ends at once and the
// temporary transition delegates run then (each once, removed before it is called).
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPanelBase : MonoBehaviour
{
    List<Action<UIPanelBase, EZTransition>> m_TempDelegates = new List<Action<UIPanelBase, EZTransition>>();

    public bool IsTransitioning
    {
        get { return false; }
    }

    public void AddTempTransitionDelegate(Action<UIPanelBase, EZTransition> del)
    {
        m_TempDelegates.Add(del);
    }

    public virtual void BringIn()
    {
        gameObject.SetActive(true);
        TransitionEnded();
    }

    public virtual void Dismiss()
    {
        TransitionEnded();
    }

    void TransitionEnded()
    {
        Action<UIPanelBase, EZTransition>[] dels = m_TempDelegates.ToArray();
        m_TempDelegates.Clear();
        EZTransition transition = new EZTransition();
        foreach (Action<UIPanelBase, EZTransition> del in dels)
        {
            if (del != null)
            {
                del(this, transition);
            }
        }
    }
}
