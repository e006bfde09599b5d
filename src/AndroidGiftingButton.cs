/*
 * Wires this object's UIButton to open the Gifting flow and turns received rewards into wallet
 * credit. Awake initializes Gifting once, then subscribes to RewardsReceived, and OnDestroy
 * unsubscribes that same handler. Start sets up the tap and deactivates the object.
 */
using UnityEngine;
using Zenmetor.Plugins.AAds;

public class AndroidGiftingButton : MonoBehaviour
{
	private static bool bInit = false;
	private Transform parentTransform;
	private UIButton AAdsGiftBtn;
	
	private void Awake()
	{
		if (!Gifting.Initialized)
		{
			Gifting.Init();
		}
		Gifting.RewardsReceived += HandleGiftingRewardsReceived;
	}
	
	// Use this for initialization
	private void Start ()
	{
		AAdsGiftBtn = GetComponent<UIButton>();
		AAdsGiftBtn.scriptWithMethodToInvoke = this;
		// UIButton calls the tap handler by this method name, so renaming GiftingButtonTapped
		// means changing this string too.
		AAdsGiftBtn.methodToInvoke = "GiftingButtonTapped";
		gameObject.SetActive (false);
	}
	
	private void GiftingButtonTapped()
	{
		Gifting.Launch ();
	}
	
	void OnDestroy()
	{
		Gifting.RewardsReceived -= HandleGiftingRewardsReceived;
	}
	
	void HandleGiftingRewardsReceived (object sender, RewardsReceivedEventArgs e)
	{
		if (e.Successful)
		{
			foreach (var reward in e.Rewards)
			{
				Debug.Log ("Amount rewarded: " + reward.Amount);
				Debug.Log ("Amount type: " + reward.Type);
				// Only "HC" rewards credit the wallet. Any other type, including "SC", is only
				// logged.
				if (reward.Type == "HC")
				{
					GWalletHelper.AddCurrency ((int) reward.Amount, "CREDIT_GIFTING_AWARD", "Gifting award");
				}
				else if (reward.Type == "SC")
				{
				}
			}
		}
	}
}
