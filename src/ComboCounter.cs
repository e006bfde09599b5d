using UnityEngine;

/// <summary>
/// Counts the local player's hits in a row; a hit taken sets the count back to 0. The combo
/// level is the number of _levelCounts the count has reached, and each level raises the critical
/// chance, the critical damage and the rage gained per hit by that level's entry of the tables.
/// </summary>
public class ComboCounter : MonoBehaviour
{
	private static ComboCounter _instance = null;
	public static ComboCounter Instance
	{
		get
		{
			return _instance;
		}
	}

	/// <summary>
	/// Hits in a row needed for combo levels 1, 2, 3 ...
	/// </summary>
	public int[] _levelCounts = new int[] { 10, 20, 30 };
	// One entry per level, starting at level 0.
	public float[] _criChanceIncrease = new float[] { 0f, 0.05f, 0.1f, 0.15f };
	public float[] _criDamageIncrease = new float[] { 0f, 0.1f, 0.2f, 0.3f };
	public float[] _powerPointIncrease = new float[] { 0f, 1f, 2f, 3f };

	[HideInInspector]
	public int CurrentCount = 0;

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public int CurrentCriLevel
	{
		get
		{
			int level = 0;
			while (level < _levelCounts.Length && CurrentCount >= _levelCounts[level])
			{
				level++;
			}
			return level;
		}
	}

	public float CurrentCriChaIncrease
	{
		get { return ForLevel(_criChanceIncrease); }
	}

	public float CurrentCriDamIncrease
	{
		get { return ForLevel(_criDamageIncrease); }
	}

	public float CurrentPowerPointIncrease
	{
		get { return ForLevel(_powerPointIncrease); }
	}

	private float ForLevel(float[] table)
	{
		if (table.Length == 0)
		{
			return 0f;
		}
		return table[Mathf.Min(CurrentCriLevel, table.Length - 1)];
	}
}
