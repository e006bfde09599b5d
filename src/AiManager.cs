/*
 * Caps how many AI units may count as attacking at once, using a single shared counter limited by
 * _maxTicketsCanHave. AI code checks ApplyAttackTicket before pressing attack, takes a ticket with
 * AddAttackTicket when it enters its attack state, and returns it with RemoveAttackTicket when it
 * leaves. Units with _ignoreTicket set get true from all three methods, and the counter does not
 * change.
 */
using UnityEngine;

public class AiManager : MonoBehaviour
{
	private static AiManager _instance = null;
    public static AiManager Instance
    {
		get
        {
            if (_instance == null || !_instance)
            {
                _instance = FindObjectOfType(typeof(AiManager)) as AiManager;
            }
            return _instance;
        }
    }

    public int _maxTicketsCanHave;
    private int _currentTicketsCount;
    public int CurrentTicketsCount { set { _currentTicketsCount = value; } }

    void OnDestroy()
    {
        _instance = null;
    }

    void Start()
    {
        _currentTicketsCount = 0;
    }

    void Update()
    {
    }

    public bool ApplyAttackTicket(AI aiModule)
    {
        if (aiModule._ignoreTicket)
        {
            return true;
        }
        // This only checks the count and does not change it, so a later AddAttackTicket can still
        // return false once others have taken the remaining tickets.
        if (_currentTicketsCount < _maxTicketsCanHave)
        {
            return true;
        }
        return false;
    }

    public bool AddAttackTicket(AI aiModule)
    {
        if (aiModule._ignoreTicket)
        {
            return true;
        }
        if (_currentTicketsCount < _maxTicketsCanHave)
        {
            _currentTicketsCount++;
            return true;
        }
        return false;
    }

    public bool RemoveAttackTicket(AI aiModule)
    {
        if (aiModule._ignoreTicket)
        {
            return true;
        }
        if (_currentTicketsCount > 0)
        {
            _currentTicketsCount--;
            return true;
        }
        return false;
    }
}
