/*
 * Shows queued text messages one at a time in a sliding message bar. AddMessage queues a message
 * with its display time and brings in the background. Update waits while either text panel is
 * transitioning, then starts MessageMoveIn for the head of the queue, counts its time down, and
 * starts MessageMoveOut, which removes that head and dismisses the background once the queue is
 * empty. ShowMessage and ShowMessageNoName do not queue anything themselves; they hand ids and
 * arguments to the HandleShowMessage delegate, which Awake connects to CombatController, and
 * ResolveString turns ids and arguments into localized text.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MessageController : MonoBehaviour
{
	public delegate void EventHandle(bool showName, float time, bool immediately, string message_ids, params object[] args);

	static MessageController _instance = null;
    /// <summary>
    /// Found with FindObjectOfType on first use and cached; OnDestroy clears the cache, so the next
    /// access searches the scene again.
    /// </summary>
    public static MessageController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (MessageController)FindObjectOfType(typeof(MessageController));
            }
            return _instance;
        }
    }
	
	private EventHandle HandleShowMessage;

    public SpriteText _messageFontMoveIn;
	public SpriteText _messageFontMoveOut;
    
    private UIPanel _panelMoveInController;
    private UIPanel _panelMoveOutController;
    private UIPanel _panelBGController;

    /// <summary>
    /// Index 0 holds the message being moved in or shown, and only MessageMoveOut removes it.
    /// </summary>
    private List<MessageInfo> _messageQueue = new List<MessageInfo>();
    public float SHOW_INTERVAL = 2;

	private bool _isBgShowing = false;
    /// <summary>
    /// Seconds left for the shown message. Above 0 it counts down; at 0 with messages queued,
    /// Update moves the head in.
    /// </summary>
    private float _timerInterval = 0;

    public string[] _equipmentRareColorTags;

    private PackedSprite _messageBg;
    private PackedSprite _messageLeft;
    private PackedSprite _messageRight;

    void OnDestroy()
    {
        // Removing a new delegate built from the same target and method unsubscribes the one added
        // in Awake, because delegates compare by target and method.
        HandleShowMessage -= new EventHandle(CombatController.Instance.OnHandleShowMessage);
		HandleShowMessage = null;
        _equipmentRareColorTags = null;
        _messageQueue = null;
        _instance = null;
    }
    //----------------------------------------------------------
    void Awake()
    {
        _panelMoveInController = transform.FindChild("messageFontMoveIn").GetComponent<UIPanel>();
        _panelMoveOutController = transform.FindChild("messageFontMoveOut").GetComponent<UIPanel>();
        _panelBGController = transform.FindChild("messageScoll").GetComponent<UIPanel>();

		HandleShowMessage += new EventHandle(CombatController.Instance.OnHandleShowMessage);
        _panelBGController.transform.localScale.Scale(new Vector3(0, 0, 0));
        _isBgShowing = false;

        _messageBg = transform.FindChild("messageScoll/messagebg").gameObject.GetComponent<PackedSprite>();
        _messageLeft = transform.FindChild("messageScoll/messageleft").gameObject.GetComponent<PackedSprite>();
        _messageRight = transform.FindChild("messageScoll/messageright").gameObject.GetComponent<PackedSprite>();
    }
    //----------------------------------------------------------
    void Start()
    {
        _messageFontMoveIn.Text = String.Empty;
		_messageFontMoveOut.Text = String.Empty;

        // The background starts collapsed to zero width.
        _panelBGController.transform.localScale = new Vector3(0, 1, 1);

    }
    //----------------------------------------------------------
    void Update()
    {
        // Nothing advances during a panel transition, so a message's display time only starts
        // counting once its move-in has finished.
        if (IsPanelMoveTransitioning())
        {
            return;
        }
        if( _timerInterval > 0)
        {
            // With 2 s left and 0.016 s frames, the timer drops a little each frame. On the frame
            // where deltaTime reaches the remainder, it snaps to 0 and the move-out starts.
            if (Time.deltaTime < _timerInterval)
            {
                _timerInterval -= Time.deltaTime;
            }
            else
            {
                _timerInterval = 0;
                if (_messageQueue.Count > 0)
                {
                    StartCoroutine(MessageMoveOut());
                }
            }
        }
        else if (_timerInterval < -1f)
        {
        }
        else
        {
            if (_messageQueue.Count > 0)
            {
                StartCoroutine(MessageMoveIn());
            }
        }

    }
    //---------------------------------------------------------
    bool IsPanelMoveTransitioning()
    {
        bool ret = false;
        if (_panelMoveInController.IsTransitioning)
            ret = true;
        if (_panelMoveOutController.IsTransitioning)
            ret = true;

        return ret;
    }

    public void AddMessage(string message)
    {
        AddMessage(message, SHOW_INTERVAL);
    }
    public void AddMessage(string message, float time)
    {
        AddMessage(message, time, false);
    }
    /// <summary>
    /// immediatle puts the message right after index 0, the one being shown, instead of at the end:
    /// queue [A, B, C] plus an immediate D gives [A, D, B, C]. With zero or one message queued, it
    /// is simply appended.
    /// </summary>
    public void AddMessage(string message, float time, bool immediatle)
    {
        // The background is brought in once per run of messages; the flag is reset when the queue
        // empties or is cleared.
        if( _isBgShowing == false)
        {
            _panelBGController.BringIn();
            _isBgShowing = true;
        }

        MessageInfo info = new MessageInfo();
        info._message = message;
        info._time = time;
        if( immediatle)
        {
            if( _messageQueue.Count <= 1)
            {               
                _messageQueue.Add(info);
            }
            else
            {
                _messageQueue.Insert(1, info);
            }
        }
        else
        {
            _messageQueue.Add(info);
        }
    }

    /// <summary>
    /// A message that matches the move-in text is the one being shown, so it is ended at once
    /// through MessageMoveOut. Otherwise the first queued message with equal text is removed, and
    /// returning right after Remove stops the foreach from continuing over the changed list.
    /// </summary>
    public void RemoveMessage(string message)
    {
        if(_messageFontMoveIn.Text.Equals(message))
        {
			_timerInterval = 0;
			StartCoroutine(MessageMoveOut());
        }
        else
        {
            foreach (MessageInfo info in _messageQueue)
            {
                if (info._message.Equals(message))
                {
                    _messageQueue.Remove(info);
                    return;
                }
            }
        }
    }
    /// <summary>
    /// StartCoroutine runs MessageMoveOut up to its first yield straight away, so the shown message
    /// is copied out and removed before the rest of the queue is cleared.
    /// </summary>
    public void ClearAllMessage()
    {
        _timerInterval = 0;
		if(_messageQueue.Count > 0)
		{			
			StartCoroutine(MessageMoveOut());
		}
        _messageQueue.Clear();
        _panelBGController.transform.localScale = new Vector3(0, 1, 1);
        _isBgShowing = false;

    }
    /// <summary>
    /// Hides or shows the parts of the bar without touching the queue or the timer, so messages
    /// keep cycling while the bar is hidden.
    /// </summary>
    public void HideMessageBar()
    {
        _messageBg.Hide(true);
        _messageLeft.Hide(true);
        _messageRight.Hide(true);
        _messageFontMoveIn.Hide(true);
        _messageFontMoveOut.Hide(true);
    }
    public void ShowMessageBar()
    {
        _messageBg.Hide(false);
        _messageLeft.Hide(false);
        _messageRight.Hide(false);
        _messageFontMoveIn.Hide(false);
        _messageFontMoveOut.Hide(false);
    }
    [ContextMenu("ShowTestMessage")]
    public void ShowTestMessage()
    {
        AddMessage("Test Message");
    }

    public void ShowMessage(string message_ids)
    {
        ShowMessage(message_ids, null);
    }

    public void ShowMessage(string message_ids, params object[] messageParams)
    {
        // Passes showName true, the default interval and no queue jump to the delegate.
        HandleShowMessage(true, SHOW_INTERVAL, false, message_ids, messageParams);
    }

    public void ShowMessageNoName(float time, bool immediatle,string message_ids, params object[] messageParams)
    {
        HandleShowMessage(false, time, immediatle, message_ids, messageParams);
    }
	
    /// <summary>
    /// Shows the head without removing it and starts its timer. Dismissing, waiting one frame and
    /// then calling BringIn restarts the panel's move-in for each new message.
    /// </summary>
    private IEnumerator MessageMoveIn()
    {
        MessageInfo messageInfo = _messageQueue[0];
        _messageFontMoveIn.Text = String.Empty;
        _messageFontMoveIn.Text = messageInfo._message;
        _timerInterval = messageInfo._time;

        _panelMoveInController.Dismiss();
        yield return null;
        _panelMoveInController.BringIn();
    }
    /// <summary>
    /// Copies the head into the move-out text, clears the move-in text and drops the head; if that
    /// empties the queue, the background is dismissed.
    /// </summary>
    private IEnumerator MessageMoveOut()
    {
        if (_messageQueue.Count == 0)
            yield break;

        MessageInfo messageInfo = _messageQueue[0];
        _messageFontMoveIn.Text = String.Empty;
        _messageFontMoveOut.Text = String.Empty;
        _messageFontMoveOut.Text = messageInfo._message;
        _messageQueue.RemoveAt(0);

        if (_messageQueue.Count == 0)
        {
            _panelBGController.Dismiss();
            _isBgShowing = false;
        }

        _panelMoveOutController.Dismiss();
        yield return null;
        _panelMoveOutController.BringIn();
    }

    //---------------------------------------------------------
    public String ResolveString(object args)
    {
        string ret = String.Empty;
        if (args != null)
        {
            ret = args.ToString();
            if (ret.Contains("IDS_"))
                ret = LanguageTextManager.GetString(ret);
        }
        return ret;
    }
    //---------------------------------------------------------
    public String ResolveString(String message_ids, params object[] args)
    {
        if (args != null && args.Length > 0)
        {
            List<string> _list = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] != null)
                {
                    string str = String.Empty;
                    if (args[i].GetType() == typeof(object[]))
                    {
                        object[] objs = (object[])args[i];
                        for (int j = 0; j < objs.Length; j++)
                            _list.Add(ResolveString(objs[j]));
                    }
                    else
                    {
                        str = args[i].ToString();
                    }
                    if (!str.Contains("IDS_")) _list.Add(str);

                    else _list.Add(LanguageTextManager.GetString(str));

                }
            }

            string messages = String.Format(LanguageTextManager.GetString(message_ids), _list.ToArray());
            _list = null;
            return messages;
        }
        return LanguageTextManager.GetString(message_ids);
    }
    //-----------------------------------------------
}
