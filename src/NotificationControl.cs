/*
 * Shows queued notifications one at a time on a panel, stepping each frame through idle, show and
 * wait. While idle it polls NotificationConfig.next() and, for a non-null entry, sets the text and
 * the display time and brings the panel in. Once that time has passed it dismisses the panel, then
 * waits WAIT_TIME seconds before polling again.
 */
using UnityEngine;

public class NotificationControl : MonoBehaviour
{
    public SpriteText _messageText;
    public UIPanel _panel;

    /// <summary>
    /// Pause in seconds between dismissing one notification and polling for the next. For example,
    /// a 2 s entry followed by another brings the second in about 2.5 s after the first appeared.
    /// </summary>
    const float WAIT_TIME = 0.5f;
    private float _time;

    private float _showTime;

    private NotificationStep _step;

    private static NotificationControl _instance = null;

    public static NotificationControl Instance
    {
        get
        {
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;

        _step = NotificationStep.E_IDLE_NS;
    }

	// Use this for initialization
	void Start ()
    {
	}

    void OnDestroy()
    {
        _instance = null;
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (_step == NotificationStep.E_SHOW_NS)
        {
            _time += Time.deltaTime;
            if (_time > _showTime)
            {
                hide();
            }
        }
        else if (_step == NotificationStep.E_IDLE_NS)
        {
            NotificationConfig config = NotificationConfig.next();
            if (config != null)
            {
                _showTime = config._time;
                _messageText.Text = config._message;
                show();
            }
        }
        else if (_step == NotificationStep.E_WAIT_NS)
        {
            _time += Time.deltaTime;
            if (_time > WAIT_TIME)
            {
                _step = NotificationStep.E_IDLE_NS;
            }
        }
	}

    public void show()
    {
        _panel.BringIn();
        _step = NotificationStep.E_SHOW_NS;
        _time = 0;
    }

    public void hide()
    {
        _panel.Dismiss();
        _step = NotificationStep.E_WAIT_NS;
        _time = 0;
    }
}
