// Stand-in for EZ GUI's AutoSpriteControlBase (EZ GUI is not on this machine): the base of the tappable controls.
// A control keeps its text, data and enabled state; OnInput is how a pointer event reaches it (a test taps a
// control with OnInput and a TAP event). A tap on an enabled, shown, active control hands the event to its input
// delegate and calls scriptWithMethodToInvoke's method named methodToInvoke, at once; while the gamepad drives the
// UI (UIManager._padCtrlEnabled) and someone listens to OnClickedWhenGamepad, the tap goes to those listeners instead.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class AutoSpriteControlBase : SpriteBase, IUIObject
{
    public MonoBehaviour scriptWithMethodToInvoke;
    public string methodToInvoke = "";
    public SpriteText spriteText;
    public EZInputDelegate InputDelegate;

    public event Action OnClickedWhenGamepad;

    bool m_ControlIsEnabled = true;
    string m_Text = "";
    object m_Data;

    // A control is touched through a collider on its own GameObject, which it brings along.
    protected override void Awake()
    {
        base.Awake();
        if (GetComponent<Collider>() == null)
        {
            gameObject.AddComponent<BoxCollider>();
        }
    }

    public Collider collider
    {
        get { return GetComponent<Collider>(); }
    }

    public virtual bool controlIsEnabled
    {
        get { return m_ControlIsEnabled; }
        set { m_ControlIsEnabled = value; }
    }

    public string Text
    {
        get { return m_Text; }
        set
        {
            m_Text = value ?? "";
            if (spriteText != null)
            {
                spriteText.Text = m_Text;
            }
        }
    }

    public object Data
    {
        get { return m_Data; }
        set { m_Data = value; }
    }

    // The control's label is hidden and shown with it.
    public override void Hide(bool tf)
    {
        base.Hide(tf);
        if (spriteText != null)
        {
            spriteText.Hide(tf);
        }
    }

    public void AddInputDelegate(EZInputDelegate del)
    {
        InputDelegate += del;
    }

    public void OnInput(POINTER_INFO ptr)
    {
        if (!m_ControlIsEnabled || IsHidden() || !enabled || !gameObject.activeInHierarchy)
        {
            return;
        }
        ptr.targetObj = this;
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && UIManager._padCtrlEnabled && OnClickedWhenGamepad != null)
        {
            OnClickedWhenGamepad();
            return;
        }
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            OnTapped();
        }
        if (InputDelegate != null)
        {
            InputDelegate(ref ptr);
        }
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            InvokeMethod();
        }
    }

    // What a tap changes in the control itself before its handlers run (a toggle's state, a tab's value).
    protected virtual void OnTapped()
    {
    }

    const BindingFlags DeclaredInstanceMethods =
        BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    void InvokeMethod()
    {
        if (scriptWithMethodToInvoke == null || string.IsNullOrEmpty(methodToInvoke))
        {
            return;
        }
        MethodInfo method = null;
        for (Type t = scriptWithMethodToInvoke.GetType(); t != null && method == null; t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(DeclaredInstanceMethods))
            {
                if (m.Name == methodToInvoke && m.GetParameters().Length == 0)
                {
                    method = m;
                    break;
                }
            }
        }
        if (method == null)
        {
            Debug.LogError(name + ": " + scriptWithMethodToInvoke.GetType().Name + " has no method "
                + methodToInvoke + "()");
            return;
        }
        try
        {
            method.Invoke(scriptWithMethodToInvoke, null);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
        }
    }
}
