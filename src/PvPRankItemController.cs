/*
 * Drives one row of a PvP leaderboard. It positions the row, shows score and rank as text, and
 * swaps the name material. When asked, it fills a label with the player's display name on their
 * own row, or with a localized placeholder plus the rank on other rows.
 */
using UnityEngine;
using Zenmetor.Plugins.ASocial;

public class PvPRankItemController : MonoBehaviour 
{
	private Transform _trans;
	
	public SpriteBase _bg;
	
	public SpriteText _score;
	
	public SpriteText _rank;
	
	public GameObject _name;
	
	public SpriteText _failText;
	
	void Awake ()
	{
		_trans = transform;
	}
	
	public void setPosition (Vector3 v)
	{
		_trans.localPosition = new Vector3(v.x, v.y, v.z);
	}
	
	void Start ()
	{
	}
	
	void Update ()
	{	
	}
	
	public float getHeight()
	{
		return _bg.height;
	}
	
	public void setScore (int score) 
	{
		_score.Text = "" + score;
	}
	
	public void setMaterial (Material mat)
	{
		_name.renderer.material	= mat;
	}
	
	public void setRank(int rank, bool fillName = false, bool allTimeRank = false)
	{
		_rank.Text = "#" + rank;
		if(fillName)
		{
			
			// The row counts as the local player's when the shown rank minus one equals the stored
			// rank, so a shown #5 matches a stored 4. The allTimeRank flag picks which stored rank
			// to compare.
			int preRank = allTimeRank ? PvPManager.Instance.AllTimeRank : PvPManager.Instance.Rank;
			if(rank-1 != preRank )
			{
				_failText.Text = LanguageTextManager.GetString("IDS_PLAYER_ANDROID") + rank;
			}
			else 
			{
				if( !string.IsNullOrEmpty(PlayGameServices.GetDisplayName()) )
				{	
					_failText.Text = PlayGameServices.GetDisplayName();	
				}
				else 
				{
					_failText.Text = LanguageTextManager.GetString("IDS_PLAYER_ANDROID") + rank;
				}	
			}
		}		
	}
}
