/*
 * Shows buff icons in per-player layouts and handles timer callbacks that warn of a buff ending or
 * remove it. The timer ID packs an end flag, the player index and the buff type into one integer.
 */
using UnityEngine;

public class BuffUI : MonoBehaviour,TimerCallBack {
	
	public UILayout[] _layout;
	public AnimationClip _anim;
	public const int PRE_ALERT = 3;
	// Use this for initialization
	void Awake () {
	}
	
	void Start () {
	}
	
	void Update () {
	}
	
	/// <summary>
	/// Icons are keyed in the layout by buff type, which removeBuff and alterBuff use to find them
	/// later.
	/// </summary>
	public void addBuff(EW_BUFFER_TYPE type, int index)
	{
		PlayerBuffData db =  GameManager.Instance._buffDataBase._buffList[(int)type];
		GameObject go = GameObject.Instantiate(db.PicPrefab) as GameObject;
		Transform _trans = go.transform;
		go.animation.AddClip(_anim,"show");
		_trans.parent = _layout[index].gameObject.transform;
		_layout[index].addObj(_trans,(int)type);
		go.animation.Play("show");
		SoundManager.Instance.PlaySoundEffect(db._sound);

	}
	
	public void removeBuff(int playerIndex, EW_BUFFER_TYPE type)
	{
		_layout[playerIndex].removeObjByID((int)type);
	}
	
	public void alterBuff(int playerIndex, EW_BUFFER_TYPE type)
	{
		GameObject go = _layout[playerIndex].getObjeByID((int)type) as GameObject;
		BreathEffect be = go.GetComponent<BreathEffect>();
		be._isStart = true;
	}
	
	
	public void onTimeUp(int id, float passTime)
	{
		// Example: 1205 gives thousands 1, so not the end; it becomes 205 with player 2 and type
		// 5, and is registered again; when 205 fires, 205/1000 is 0 and the buff is removed.
		bool isEnd = id/1000 == 0;
		id = id%1000;
		int playerIndex = id/100;
		int typeId = id%100;
		
		if(isEnd)
		    removeBuff(playerIndex,(EW_BUFFER_TYPE)typeId);
		else{
		   // Waits out the rest of the PRE_ALERT seconds, minus the time that already passed.
		   TimerManager.Instance.register(PRE_ALERT-passTime,this,id);
		   alterBuff(playerIndex,(EW_BUFFER_TYPE)typeId);
		}
	}
}
