/*
 * Wraps one HTTP message, either an outgoing request built from a method name plus parameters or
 * an incoming reply decoded into a Hashtable. Outgoing data goes through encode as JSON, then
 * Base64, then a per-character substitution through HttpManager._encodeMap. Incoming text takes
 * the reverse order: substitution through _decodeMap, Base64 decoding, then JSON parsing. The
 * typed getters read the decoded table. A failed lookup sets a shared error that isError and
 * reportError check later.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class HttpMeta
{
	private string _op;
	/// <summary>
	/// Only created for outgoing messages, where isReceive is false; on a received message it stays
	/// null, so addParam and getParam must not be called there.
	/// </summary>
	private Dictionary<string, string> _param;
	private Hashtable _recTable;
	/// <summary>
	/// Only ever moves from none to server_error; nothing shown resets it, so one bad lookup marks
	/// the whole message as failed.
	/// </summary>
	private HttpManager.HttpError _error = HttpManager.HttpError.none; 
	private bool _inBg;
	
	/// <summary>
	/// Resend settings start at -1 and are only stored here for other code to read and write.
	/// </summary>
	private int _resendTimes = 0;
	private int _resendTimesMax = -1;
	private int _resendDelayID = -1;
	private int _resendTimeoutID = -1;
	private int _resendDelay = -1;
	private int _resendTimeout = -1;
	
	public HttpMeta( string input, bool isReceive )
	{
		if( isReceive )
    	{
    		decode( input );
    	}
    	else
    	{
    		_op = input;
    		_param = new Dictionary<string, string>();
    		// The method name is stored under "method", so a later addParam with that key throws,
    		// because Dictionary.Add rejects duplicate keys.
    		_param.Add( "method", input );
    	}
	}
	
	public bool InBg
	{
		get{ return _inBg; }
		set{ _inBg = value; }
	}
	
	public Hashtable RcvTable
	{
		get{ return _recTable; }
		set{ _recTable = value; }
	}
	
	public int ResendTimesMax
	{
		get{ return _resendTimesMax; }
		set{ _resendTimesMax = value; }
	}
	
	public int ResendTimes
	{
		get{ return _resendTimes; }
		set{ _resendTimes = value; }
	}
	
	public int ResendDelayID
	{
		get{ return _resendDelayID; }
		set{ _resendDelayID = value; }
	}
	
	public int ResendTimeoutID
	{
		get{ return _resendTimeoutID; }
		set{ _resendTimeoutID = value; }
	}
	
	public int ResendDelay
	{
		get{ return _resendDelay; }
		set{ _resendDelay = value; }
	}
	
	public int ResendTimeout
	{
		get{ return _resendTimeout; }
		set{ _resendTimeout = value; }
	}
	
	public HttpManager.HttpError Error
	{
		get{ return _error; }
	}
	
	public string OP
	{
		get{ return _op; }
	}
	
	public void addParam( string key, string v )
	{
		_param.Add( key, v );
	}
	
	public string getParam( string key )
	{
		// Throws KeyNotFoundException for a missing key; check with hasParam first.
		return _param[key];
	}
	
	public bool hasParam( string key )
	{
		return _param.ContainsKey( key );
	}
	
	public bool hasKey( string key )
	{
		return _recTable.ContainsKey( key );
	}

	public ArrayList getArray( string key )
	{
		return getArray( key, _recTable );
	}
	
	public ArrayList getArray( string key, Hashtable ht )
	{
		if( !ht.Contains( key ) )
		{
			_error = HttpManager.HttpError.server_error;
			Debug.Log("9");
			return null;
		}
		
		// The check compares exact types, so a subclass of ArrayList is also rejected.
		if( ht[key].GetType() != typeof( ArrayList ) )
		{
			_error = HttpManager.HttpError.server_error;
			Debug.Log("10");
			return null;
		}
		
		return (ArrayList)ht[key];
	}
	
	public double getDouble( string key )
	{
		return getDouble( key, _recTable );
	}
	
	public double getDouble( string key, Hashtable ht )
	{
		if( !ht.Contains( key ) )
		{
			_error = HttpManager.HttpError.server_error;
			Debug.Log("1");
			return 0;
		}
		
		try
		{
			// Goes through ToString, so a stored number such as 2.5 comes back as 2.5; a value
			// that cannot be parsed is caught and yields 0.
			return System.Convert.ToDouble( ht[key].ToString() );
		}
		catch( Exception e )
		{
			_error = HttpManager.HttpError.server_error;
			Debug.Log("2");
			Debug.Log( "Exception : " + e );
			return 0;
		}
	}
	
	public int getInt( string key )
	{
		return getInt( key, _recTable );
	}
	
	public int getInt( string key, Hashtable ht )
	{
		if( !ht.Contains( key ) )
		{
			_error = HttpManager.HttpError.server_error;
			Debug.Log("3");
			return 0;
		}
		
		try
		{
			// A stored 42 parses to 42, but "3.5" throws FormatException, which sets the error and
			// returns 0.
			return System.Convert.ToInt32( ht[key].ToString() );
		}
		catch( Exception e )
		{
			_error = HttpManager.HttpError.server_error;
			Debug.Log("4");
			Debug.Log( "Exception : " + e );
			
			return 0;
		}
	}
	
	public string getString( string key )
	{
		return getString( key, _recTable );
	}
	
	public string getString( string key, Hashtable ht )
	{
		if( !ht.Contains( key ) )
		{
			_error = HttpManager.HttpError.server_error;
			Debug.Log("5");
			return string.Empty;
		}
		
		return ht[key].ToString();
	}
	
	public Hashtable getHashTable( string key )
	{
		return getHashTable( key, _recTable );
	}
	
	public Hashtable getHashTable( string key, Hashtable ht )
	{
		if( !ht.Contains( key ) )
		{
			_error = HttpManager.HttpError.server_error;
			Debug.Log("6");
			return null;
		}
		
		if( ht[key].GetType() != typeof( Hashtable ) )
		{
			_error = HttpManager.HttpError.server_error;
			Debug.Log("7");
			return null;
		}
		
		return (Hashtable)ht[key];
	}
	
	public string encode()
	{
		string strRtn = MiniJSON.jsonEncode( _param );
		strRtn = Utils.EncodeBase64( "utf-8", strRtn );
		
		string ret = string.Empty;
		// Each Base64 character found in _encodeMap is replaced by its mapped value; any other
		// character is copied unchanged.
		for( int i = 0 ; i < strRtn.Length ; i++ )
		{
			if( HttpManager._encodeMap.ContainsKey( strRtn[i] ) )
			{
				ret += HttpManager._encodeMap[strRtn[i]];
			}
			else
			{
				ret += strRtn[i];
			}
		}
		
		return ret;
	}
	
	private void decode( string input )
	{
		string strRtn = string.Empty;
		for( int i = 0 ; i < input.Length ; i++ )
		{
			if( HttpManager._decodeMap.ContainsKey( input[i] ) )
			{
				strRtn += HttpManager._decodeMap[input[i]];
			}
			else
			{
				strRtn += input[i];
			}
		}

		strRtn = Utils.DecodeBase64("utf-8", strRtn);
		
		Logger.log(LOG_TYPE.PvPLobby, "recevie   :" + strRtn );
		
		// Assumes the JSON root is an object; the cast fails if it is not.
		_recTable = (Hashtable)MiniJSON.jsonDecode( strRtn );
		
		if( !_recTable.Contains( "method" ) )
		{
			_error = HttpManager.HttpError.server_error;
			Debug.Log("8");
			return;
		}
		
		// Sets _op only when "method" is present, so after a failed decode OP stays null.
		_op = _recTable["method"].ToString();
	}
	
	public bool isError()
	{
		return _error == HttpManager.HttpError.none ? false : true;
	}

	public bool reportError()
	{	
		if( _error == HttpManager.HttpError.none )
			return false;
		
		Debug.Log( _op );
		// Logs the method name and then passes the error to HttpManager; it returns true only when
		// an error was set.
		HttpManager.Instance.reportError( _error );
		return true;
	}
}
