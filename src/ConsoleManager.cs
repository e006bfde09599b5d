/*
 * Keeps an on-screen debug console of seven channels, each a 1000-slot ring of lines created by
 * OpenConsole and dropped by CloseConsole. OutputToConsole writes into a channel's ring and, for
 * the active channel, rebuilds the GUIText text from the newest ConsoleMaxShowLine entries. While
 * open, OnGUI draws buttons for paging, cycling channels, pausing time and clearing, plus a box
 * showing that text. Every per-channel array is indexed by EW_OUTPUT_TYPE cast to int, and the
 * ring methods act only while _isActive, which OpenConsole sets.
 */
using UnityEngine;

/// <summary>
/// Holds one channel's ring of lines.
/// </summary>
public class OutputString
{
    public string[]	_content = null;
}

public class ConsoleManager : MonoBehaviour 
{
	public GUIText			_output			= null;
	
		
	private static	ConsoleManager	_instance	= null;
	public static ConsoleManager Instance
	{
		get 
		{
			// Both tests use Unity's object checks, so a destroyed instance also triggers a fresh
			// FindObjectOfType search.
			if (_instance == null || _instance == false)
			{
				_instance = FindObjectOfType( typeof( ConsoleManager ) ) as ConsoleManager;
			}
			return _instance;
		}
	}
	
	private void OnDestroy()
	{
		_instance = null;
	}
	
	private EW_OUTPUT_TYPE	_activeOutput;
	/// <summary>
	/// Changing channel redraws before the field is stored, so ShowOutput gets the new channel
	/// through its argument.
	/// </summary>
	public EW_OUTPUT_TYPE ActiveOutput
	{
		set
		{
			if( _activeOutput != value )
			{
				ShowOutput( value );
			}
			_activeOutput = value;
		}
		get
		{
			return _activeOutput;
		}
	}
	
	private bool	_isActive			= false;
	public bool IsActive
	{
		get
		{
			return _isActive;
		}
	}
	
	private bool	_isPause			= false;
	
	/// <summary>
	/// Seven entries per channel: _currentIdx is the slot last written, _currentChannelLength
	/// counts stored lines up to the ring size, and _currentChannelLengthPoint is the paging
	/// position, equal to the length when the newest lines show.
	/// </summary>
	private int[]	_currentIdx			= new int[7];
	private int[]	_currentChannelLength	= new int[7];
	private int[]	_currentChannelLengthPoint	= new int[7];
	private OutputString[]	_outputContent	= new OutputString[7];
	
	
	
	/// <summary>
	/// _displayWidth is both the button column's width and the top offset of both boxes; the text
	/// box starts 10 pixels right of the column.
	/// </summary>
	public int						_displayWidth = 80;
	public int						_displayHeight = 200;
	public int						_displayContentWidth = 800;
	
	
	private Vector2 			_scrollPosition = Vector2.zero;
	
	
	private GUIStyle 			box_style = new GUIStyle();
	
	//-----------------------------------
	// Function
	//-----------------------------------
	private void Awake()
	{
		_isActive = false;
		_output.enabled = false;
	}
	
	private void Start()
	{
		_activeOutput = EW_OUTPUT_TYPE.FLURRY;
	}
	
	/// <summary>
	/// Each press toggles Time.timeScale between 0 and 1.
	/// </summary>
	public void ProcessPause()
	{
		if (GUILayout.Button("Pause", GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)))
		{
			if(_isPause == true)
			{
				Time.timeScale = 1;
				_isPause = false;
			}
			else
			{
				Time.timeScale = 0;
				_isPause = true;
			}
		}
	}
	
	public void ProcessClear()
	{
		if (GUILayout.Button("Clear", GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)))
        {
			ClearConsole();
		}
	}
	
	public void ProcessNextRecord()
	{
		if (GUILayout.Button("NextRecord", GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)))
        {
			ShowOutput(ActiveOutput, NextRecord(ActiveOutput));
		}
	}
	
	public void ProcessPreRecord()
	{
		if (GUILayout.Button("PreRcord", GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)))
        {
			ShowOutput(ActiveOutput, PreRecode(ActiveOutput));
		}
	}
	
	public void ProcessNextChannel()
	{
		if (GUILayout.Button("NextChannel", GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)))
        {
			NextChannel();
		}
	}
	
	/// <summary>
	/// Cycles channels 0 to 6 and wraps to 0; an empty channel gets a notice line, otherwise paging
	/// snaps to the newest line before redrawing.
	/// </summary>
	void NextChannel()
	{
		int channel = (int)ActiveOutput;
		if(channel < 6)
		{
			channel++;
		}
		else
		{
			channel = 0;
		}
		ActiveOutput = (EW_OUTPUT_TYPE)channel;
		if(_currentChannelLength[(int)ActiveOutput] == 0)
		{
			OutputToConsole("Set to next Channel", ActiveOutput);
		}
		else
		{
			_currentChannelLengthPoint[(int)ActiveOutput] = _currentChannelLength[(int)ActiveOutput];
		    ShowOutput( ActiveOutput );
		}
	}
	
	void OnGUI()
	{
		if(_isActive)
		{
			GUI.BeginGroup( new Rect( 0f, _displayWidth, _displayWidth, _displayHeight ) );
			GUILayout.BeginArea (new Rect (0, 0, _displayWidth, _displayHeight));
			GUI.Box(new Rect (0, 0, _displayWidth, _displayHeight), string.Empty);
			GUILayout.BeginVertical();
			{
				ProcessNextRecord();
				ProcessPreRecord();
				ProcessNextChannel();
				ProcessPause();
				ProcessClear();
			}
			GUILayout.EndVertical();
			GUILayout.EndArea();
			GUI.EndGroup();
			
			// The GUIText stays disabled here; its text is drawn through the box below.
			_output.enabled = false;
			// GUI.skin.box is the skin's shared style object, so these alignment and wrap settings
			// apply to every box using it.
			box_style = GUI.skin.box;
			box_style.alignment = TextAnchor.UpperLeft;
			box_style.wordWrap = true;
			GUI.Box( new Rect( _displayWidth + 10, _displayWidth, _displayContentWidth, _displayHeight ), _output.text, box_style);
			
		}

	}
	
	/// <summary>
	/// Shows up to ConsoleMaxShowLine lines ending at the last written slot, oldest first, skipping
	/// empty slots. Example with 20 lines: last slot 5 gives 5-19 = -14, wrapped to 986, reading
	/// 986..999 then 0..5.
	/// </summary>
	public void ShowOutput( EW_OUTPUT_TYPE otType )
	{
		if(_isActive)
		{
			int	index = _currentIdx[(int)otType];
			index -= GameManager.Instance.LateGameConst.ConsoleMaxShowLine - 1;
			if(index < 0)
			{
				index += _outputContent[(int)otType]._content.Length;
			}
			string TotalString = string.Empty;
			for(int i = 0; i < GameManager.Instance.LateGameConst.ConsoleMaxShowLine; i++)
			{
				if(_outputContent[(int)otType]._content[index] != null && _outputContent[(int)otType]._content[index].Length > 0)
				{
					TotalString += "(" + otType.ToString() + ")" + _outputContent[(int)otType]._content[index] + "\n";
				}
				index++;
				if(index >= _outputContent[(int)otType]._content.Length)
				{
					index = 0;
				}
			}
			_output.text = TotalString;
		}
	}
	
	/// <summary>
	/// Pages one line newer, capped at the stored length, and returns the newest slot minus how far
	/// paging lags. Example: slot 50, length 60, point 55 becomes 56 and returns 46.
	/// </summary>
	int NextRecord( EW_OUTPUT_TYPE otType )
	{
		if(_currentChannelLengthPoint[(int)otType] < _currentChannelLength[(int)otType])
		{
			_currentChannelLengthPoint[(int)otType]++;
		}
		return _currentIdx[(int)otType] + _currentChannelLengthPoint[(int)otType] - _currentChannelLength[(int)otType];
	}
	
	/// <summary>
	/// Pages one line older but keeps the point above ConsoleMaxShowLine, so a full window of
	/// stored lines remains.
	/// </summary>
	int	PreRecode( EW_OUTPUT_TYPE otType )
	{
		if(_currentChannelLengthPoint[(int)otType] > GameManager.Instance.LateGameConst.ConsoleMaxShowLine)
		{
			_currentChannelLengthPoint[(int)otType]--;
		}
		return _currentIdx[(int)otType] + _currentChannelLengthPoint[(int)otType] - _currentChannelLength[(int)otType];
	}
	
	/// <summary>
	/// Same window logic as the one-argument form, ending at idx from paging instead of the newest
	/// slot.
	/// </summary>
	public	void ShowOutput( EW_OUTPUT_TYPE otType, int idx )
	{
		if(_isActive)
		{
			int	index = idx;
			index -= GameManager.Instance.LateGameConst.ConsoleMaxShowLine - 1;
			if(index < 0)
			{
				index += _outputContent[(int)otType]._content.Length;
			}
			string TotalString = string.Empty;
			for(int i = 0; i < GameManager.Instance.LateGameConst.ConsoleMaxShowLine; i++)
			{
				if(_outputContent[(int)otType]._content[index] != null && _outputContent[(int)otType]._content[index].Length > 0)
				{
					TotalString += "(" + otType.ToString() + ")" + _outputContent[(int)otType]._content[index] + "\n";
				}
				index++;
				if(index >= _outputContent[(int)otType]._content.Length)
				{
					index = 0;
				}
			}
			_output.text = TotalString;
		}
	}
	
	/// <summary>
	/// MAX means the active channel. The slot advances before writing, so slot 0 is first written
	/// after a wrap, and after 1000 lines the oldest are overwritten.
	/// </summary>
	public void OutputToConsole(string ot, EW_OUTPUT_TYPE otType)
	{
		if(_isActive)
		{
			if(otType == EW_OUTPUT_TYPE.MAX)
			{
				otType = ActiveOutput;
			}
			_currentIdx[(int)otType]++;
			if(_currentIdx[(int)otType] >= _outputContent[(int)otType]._content.Length)
			{
				_currentIdx[(int)otType] = 0;
			}
			_outputContent[(int)otType]._content[_currentIdx[(int)otType]] = ot;
			
			/*Show only current channel*/
			if(otType == ActiveOutput)
			ShowOutput(otType);
			
			// Length saturates at the ring size, and each new line returns paging to the newest
			// entry.
			if(_currentChannelLength[(int)otType] < _outputContent[(int)otType]._content.Length)
			{
				_currentChannelLength[(int)otType]++; 
			}
			_currentChannelLengthPoint[(int)otType] = _currentChannelLength[(int)otType];
		}
	}
	
	/// <summary>
	/// Allocates fresh rings and resets the write slots; channel lengths and paging points keep
	/// their values.
	/// </summary>
	public void OpenConsole()
	{
		_output.enabled = true;
		_isActive = true;
		for(int i = 0; i < 7; i++)
		{
			_outputContent[i] = new OutputString();
			_outputContent[i]._content = new string[1000];
			_currentIdx[i] = 0;
		}
	}
	
	/// <summary>
	/// Clearing _isActive makes OutputToConsole and ShowOutput do nothing until OpenConsole runs
	/// again.
	/// </summary>
	public void CloseConsole()
	{
		_isActive = false;
		_output.enabled = false;
		for(int i = 0; i < _outputContent.Length; i++)
		{
			_outputContent[i] = null;
		}
	}
	
	/// <summary>
	/// Blanks each open channel's slots, zeroes every counter, then redraws the active channel.
	/// </summary>
	public void ClearConsole()
	{
		if(_outputContent != null)
		{
			for(int i = 0; i < _outputContent.Length; i++)
			{	
				if(_outputContent[i] != null)
				{
					for(int j = 0; j < _outputContent[i]._content.Length; j++)
					{
						_outputContent[i]._content[j] = string.Empty;
					}
				}
				_currentIdx[i] = 0;
				_currentChannelLength[i] = _currentIdx[i];
				_currentChannelLengthPoint[i] = _currentChannelLength[i];
			}
		}
		
		ShowOutput(ActiveOutput);
	}
}
