/*
 * Displays a set of names and avatar icons on sprite objects by setting textures on their shared
 * materials, with an optional fail label for each slot. loadName fills the names from a plain
 * string array. onDataLoad fills names and icons from a player list, but only for the matching
 * request id and while loading is unfinished; onLoadFail shows every fail label under the same
 * guard. Index i in _gcNames, _gcIcons and _failTexts refers to the same entry, and slots beyond
 * the data are hidden. clear removes the textures, and show toggles every slot.
 */
using UnityEngine;
using System.Collections.Generic;

public class GCUI : MonoBehaviour {

    public GameObject[] _gcNames;

    public SpriteText[] _failTexts;

    public GameObject[] _gcIcons;

    /// <summary>
    /// Write-only property; setting it also marks the ids as changed.
    /// </summary>
    public string[] GCIds
    {
        set { _ids = value; _hasChangeIds = true; }
    }

    private string[] _ids;

    private bool _hasChangeIds = false;

    /// <summary>
    /// Set by load. When true, setGCIcon restores each icon's previous sprite size after adopting
    /// the texture's size.
    /// </summary>
    private bool _useOriginalSize = false;

    /// <summary>
    /// load sets this to true, and onDataLoad and onLoadFail ignore calls while it is true.
    /// </summary>
    private bool _isLoadingFinish = true;

    public bool IsFinishLoading
    {
        get { return _isLoadingFinish; }
    }

    /// <summary>
    /// Id that a result callback must match. It is reset to -1 once onDataLoad accepts a result.
    /// </summary>
    private int _requestId = -1;

	// Use this for initialization
	void Awake () {
	
	}

    void Start()
    {


    }

    private void OnDestroy()
    {
    }


    /// <summary>
    /// sharedMaterial is the material asset shared by every renderer that uses it, so clearing its
    /// texture also blanks other objects that share that material.
    /// </summary>
    public void clear()
    {
        if (_gcNames.Length > 0)
        {
            foreach (GameObject name in _gcNames)
            {
                if (null != name)
                {
                    name.GetComponent<Renderer>().sharedMaterial.SetTexture("_MainTex", null);
                }
            }
        }

        if (_gcIcons.Length > 0)
        {
            foreach (GameObject icon in _gcIcons)
            {
                if (null != icon)
                {
                    icon.GetComponent<Renderer>().sharedMaterial.SetTexture("_MainTex", null);
                }
            }
        }
    }

    /// <summary>
    /// Ignores stale results: a different id or a finished load leaves the labels unchanged.
    /// </summary>
    private void onLoadFail(string mess, int id)
    {
        if (id != _requestId || _isLoadingFinish == true)
        {
            return;
        }
        if (_failTexts.Length > 0)
        {
            foreach (SpriteText _failText in _failTexts)
            {
                _failText.Hide(false);
            }
        }
    }

	// Update is called once per frame
	void Update () {
	
	}


    public void show(bool isShow)
    {
        if (_gcNames.Length > 0)
        {
            foreach (GameObject name in _gcNames)
            {
                if (null != name)
                {
                    name.SetActive(isShow);
                }
            }
        }

        if (_gcIcons.Length > 0)
        {
            foreach (GameObject icon in _gcIcons)
            {
                if (null != icon)
                {
                    icon.SetActive(isShow);
                }
            }
        }
    }

    public void load()
    {
        load(false);
    }

    public void load(bool useOriginalSize)
    {
        _useOriginalSize = useOriginalSize;

        _isLoadingFinish = true;
    }

    /// <summary>
    /// Slots past the end of nickNames are hidden. Null slots are skipped but still advance the
    /// index, so slot i always pairs with nickNames[i].
    /// </summary>
    public void loadName(string[] nickNames)
    {
        int i = 0;
        foreach (GameObject name in _gcNames)
        {
            if (null != name)
            {
                if (i >= nickNames.Length)
                {
                    name.SetActive(false);
                }
                else
                {
                    name.SetActive(true);
                    setGCName(nickNames[i], name, i);
                }
            }
            i++;
        }
    }
    /// <summary>
    /// Uses the same guard as onLoadFail. Once a result is accepted, the id and the finished flag
    /// are reset, so a repeated callback for that id is ignored.
    /// </summary>
    public void onDataLoad(List<GameCenterPlayer> playerList, int id)
    {
        if (id != _requestId || _isLoadingFinish == true)
        {
            return;
        }
        _requestId = -1;
        _isLoadingFinish = true;
        int c = 0;

        if (_gcNames.Length > 0)
        {
            foreach (GameObject name in _gcNames)
            {
                if (null != name)
                {
                    // With 2 players and 4 name slots, slots 0 and 1 are filled, and slots 2 and 3
                    // are hidden along with their fail texts.
                    if (c >= playerList.Count)
                    {
                        name.SetActive(false);
                        // Only slots that have a matching fail text hide it.
                        if (c < _failTexts.Length)
                        {
                            _failTexts[c].Hide(true);
                        }
                    }
                    else
                    {
                        name.SetActive(true);
                        setGCName(playerList[c].alias, name, c);
                    }
                }
                c++;
            }
        }
        if (_gcIcons.Length > 0)
        {
            // The counter restarts, so icon slot i shows playerList[i] just as name slot i does.
            c = 0;
            foreach (GameObject icon in _gcIcons)
            {
                if (null != icon)
                {
                    if (c >= playerList.Count)
                    {
                        icon.SetActive(false);
                    }
                    else
                    {
                        icon.SetActive(true);
                        setGCIcon(playerList[c].playerId, icon);
                    }
                }
                c++;
            }
        }

    }

    private void setGCName(string nickName, GameObject name, int index)
    {
        // A null texture means the name could not be rendered. The slot is then hidden and its
        // fail text shown, but only if that slot has a fail text; otherwise the slot is left as it
        // was.
        Texture2D texture = AppInterface.GetTextTexture(nickName);

        SpriteText failText = null;
        if (index < _failTexts.Length)
        {
            failText = _failTexts[index];
        }
        if (null != texture)
        {
            name.SetActive(true);
            name.GetComponent<Renderer>().sharedMaterial.SetTexture("_MainTex", texture);
            // The sprite takes the texture's pixel size before init rebuilds it.
            PackedSprite sprite = name.GetComponent<PackedSprite>();
            sprite.width = texture.width;
            sprite.height = texture.height;
            sprite.init();

            if (null != failText)
            {
                failText.Hide(true);
            }
        }
        else if (null != failText)
        {
            name.SetActive(false);
            failText.Hide(false);
        }
    }

    private void setGCIcon(string nickName, GameObject icon)
    {
        Texture2D texture = AppInterface.GetAvatarTextrueWithName(nickName);
        if (null != texture)
        {
            icon.GetComponent<Renderer>().sharedMaterial.SetTexture("_MainTex", texture);
            PackedSprite sprite = icon.GetComponent<PackedSprite>();
            // The old size is kept so that _useOriginalSize can restore it. For example, a 64 by
            // 64 slot given a 128 by 128 avatar still displays at 64 by 64.
            float oldWidth = sprite.width;
            float oldHeight = sprite.height;
            sprite.width = texture.width;
            sprite.height = texture.height;
            sprite.init();
            if (_useOriginalSize)
            {
                sprite.SetSize(oldWidth, oldHeight);
            }
        }
    }

}
