/*
 * Fetches the player's daily XP streak and then their pending rewards from the game servers, and
 * opens a claim dialog for what is left. getMyRewards runs both requests in turn inside one
 * coroutine. It drops leading car rewards the player already unlocked, then GroupRewards folds
 * same-kind club consumables into one entry with a summed count before ShowClaim builds the
 * dialog. The coroutine is started by name, so CheckMyRewards can stop a running fetch and restart
 * it in user-initiated mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;

public class RewardsChecker : MonoBehaviour {
	/// <summary>
	/// Filled by LitJson from each server reward entry, matched by field name; Rewards holds
	/// product strings such as "nos_5".
	/// </summary>
	public class Reward
	{
		public string Type;
		public int ID;
		public string Name;
		public string Message;
		public int NumberOfWinners;
		public string Start;
		public string End;
		public string Now;
		public string ImageURL;
		public string ImageURL2;
		public string CompetitionURL;
		public List<string> Rewards = new List<string>();
		public List<int> AllCompetitionID = new List<int>();
        public string Error;
	}
	
	/// <summary>
	/// One row in the claim dialog: either a single Reward or several club consumables of the same
	/// kind, with their quantities summed in count.
	/// </summary>
	public class MergedReward
	{
		public string type;
		public int count;
		public List<Reward> Merged = new List<Reward>();
		
		/// <summary>
		/// Returns the IDs in Merged order, or null rather than an empty array when nothing is
		/// merged.
		/// </summary>
		public int[] GetIdsArray()
		{
			if(Merged.Count == 0)
				return null;
			
			int[] ids = new int[Merged.Count];
			for(int i = 0; i < Merged.Count; i++)
				ids[i] = Merged[i].ID;
			
			return ids;
		}
		
		/// <summary>
		/// Takes only the first product string of each merged reward, so a Reward with an empty
		/// Rewards list would throw here.
		/// </summary>
		public string[] GetProducts()
		{
			if(Merged.Count == 0)
				return null;
			
			string[] products = new string[Merged.Count];
			for(int i = 0; i < Merged.Count; i++)
				products[i] = Merged[i].Rewards[0];
			
			return products;
		}
	}
	
	public class RewardsReplay
	{
		public List<Reward> WinRewards;
        public string Error;
	}
	
	public UIGridSelected carsGrid;
	public ToggleUnlockButton unlockToggleButton;
	public GameObject checkRewardsButton;
	public static RewardsChecker instance;
	
	/// <summary>
	/// Declared but not read or written by any method here.
	/// </summary>
	bool gettingRewards = false;
	
    void Start()
    {
		instance = this;
		
        // Starting by name lets CheckMyRewards stop this same coroutine with
        // StopCoroutine("getMyRewards").
        StartCoroutine("getMyRewards", false);
    }
	
	/// <summary>
	/// Waits for the game-data upload to finish, checking once a second, so the server sees current
	/// data before rewards are fetched again in non-user mode.
	/// </summary>
	public IEnumerator requestVideoClaim()
	{
		GameData.Upload();
		while(GameData.Current.Uploading)
		{
			yield return new WaitForSeconds(1f);
		}
		
		yield return StartCoroutine("getMyRewards", false);
	} 
	
	public IEnumerator getMyRewards(bool clickedByUser)
	{	
		// Get Daily XP stuff first
		{
			WWWForm form = new WWWForm();
			form.AddField("userID", ConfigFile.UserId);
	        form.AddField("accessToken", ConfigFile.UserToken);
	        form.AddField("bundle", GameConfig.bundleIdentifier);
	
	        WWW www = new WWW(ConfigFile.SERVER_URL + "get_daily_xp.jsp", form);
	        yield return www;
			
	        // A failed daily-XP request is only logged; the rewards request below still runs.
	        if (string.IsNullOrEmpty(www.error))
	        {
	            try
	            {
	                DailyXpReply dailyXp = JsonMapper.ToObject<DailyXpReply>(www.text);
	
	                if (string.IsNullOrEmpty(dailyXp.Error))
	                {
	                    PlayerPrefsWrapper.SetInt("RewardDays", dailyXp.RewardDays);
	                    PlayerPrefsWrapper.SetInt("ConsecutiveDays", dailyXp.ConsecutiveDays);
						
	                    if (RewardMeter.instance != null)
						{
							RewardMeter.instance.Refresh();
						}
	                }
	            }
	            catch (Exception e)
	            {
	                Debug.LogException(e);
	            }
	        }
	        else
	        {
				Debug.LogError(www.error);
	        }					
			
			// Two-second pause between the daily-XP request and the rewards request.
			yield return new WaitForSeconds(2);
		}
		
		// Get rewards
		
		{
			
			WWWForm form = new WWWForm();
			form.AddField("userID", ConfigFile.UserId);
	        form.AddField("accessToken", ConfigFile.UserToken);
	        form.AddField("bundleVersion", GameConfig.bundleVersion);
	        form.AddField("bundleVersionCode", GameConfig.androidBundleVersionCode);
	        form.AddField("bundle", GameConfig.bundleIdentifier);
			
	        WWW www = new WWW(ConfigFile.InAppVerificationServer + "get_rewards.jsp", form);
	       yield return www;
	
			// On a network error the failure dialog appears only for user-started checks; the
			// automatic check at startup fails silently apart from the log.
			if(www != null && !string.IsNullOrEmpty(www.error))
			{
			Debug.LogError(www.error);
				if(clickedByUser) 
					GuiManager.ShowFailedToGetRewards(this.gameObject);
				
				yield break;
			}
	        try
	        {
	            string str = www.text;
	
	            RewardsReplay replayTemp = JsonMapper.ToObject<RewardsReplay>(str);
	
	            if (string.IsNullOrEmpty(replayTemp.Error))
	            {
					// An empty or missing list hides the check button and ends the coroutine
					// without showing a dialog.
					if (replayTemp == null || replayTemp.WinRewards == null || 
						  replayTemp.WinRewards.Count == 0)
				{
					Debug.LogError("No claim ");
					checkRewardsButton.SetActive(false);
					yield break;
				}
				else
				{
					
					// Trims only the first WinReward: leading product strings for cars the player
					// has already unlocked are removed, stopping at the first one not owned. For
					// ["car_a","car_b"] with car_a unlocked, only "car_b" is left.
					while(replayTemp.WinRewards[0].Rewards.Count > 0)
					{
						string reward = replayTemp.WinRewards[0].Rewards[0];
						bool i_have_it = IHaveCar(reward);
						
						if(i_have_it)
						{
							replayTemp.WinRewards[0].Rewards.RemoveAt(0);
						}
						else
						{
							break;
						}	
					}
					
					if (replayTemp.WinRewards != null)
					{
						if(replayTemp.WinRewards.Count > 0)
							ShowClaim(GroupRewards(replayTemp.WinRewards), unlockToggleButton, carsGrid);
	
					}
				}
				
				}
				else
				{
					Debug.LogError("RewardsReplay error " + replayTemp.Error);
				}
				
	        }
	        catch (Exception e)
	        {
	            Debug.LogException(e);
	        }
		} // end get rewards
    } 
	
	/// <summary>
	/// Matches carID case-insensitively against CarInformations objects present in the scene. The
	/// car counts as owned only when its "&lt;carName&gt;_locked_status" preference is "false"; the
	/// default "true" means locked. An ID with no matching object counts as not owned.
	/// </summary>
	bool IHaveCar(string carId)
	{
		CarInformations[] carInfos = FindObjectsOfType<CarInformations>();
		for(int i = 0; i < carInfos.Length; i++)
		{
			if(carInfos[i].carID.ToLower() == carId.ToLower())
			{
				return PlayerPrefsWrapper.GetString(carInfos[i].carName + "_locked_status", "true") == "false";
			}
		}
		return false;
	}
	
	/// <summary>
	/// Club rewards with exactly one product string are grouped by consumable kind; every other
	/// reward gets its own entry with count 0.
	/// </summary>
	List<MergedReward> GroupRewards(List<Reward> rewardsBeforeMerge)
	{
		List<MergedReward> groupedRewards = new List<MergedReward>();
		
		for(int i = 0; i < rewardsBeforeMerge.Count; i++)
		{
			Reward reward = rewardsBeforeMerge[i];
			MergedReward m = new MergedReward();

			if(reward.Type.Equals("ClubOwn") || reward.Type.Equals("ClubMemberXP") || reward.Type.Equals("ClubMemberDaily") || reward.Type.Equals("ClubEvent"))
			{
				if(reward.Rewards.Count == 1)
				{
							// The driftwars bundle uses "dws_"-prefixed kind names for matching
							// and grouping.
							string nos_str = "nos";
							if(GameConfig.bundleIdentifier == "com.norvotor.driftwars")
							{
								nos_str = "dws_nos";
							}
							string smoke_str = "smoke";
							if(GameConfig.bundleIdentifier == "com.norvotor.driftwars")
							{
								smoke_str = "dws_smoke";
							}
							string effect_str = "effect";
							if(GameConfig.bundleIdentifier == "com.norvotor.driftwars")
							{
								effect_str = "dws_effect";
							}
					
							// The "DWS_" prefix is masked so its underscore does not split. For
							// "DWS_nos_5": "|||nos_5" splits to ["|||nos","5"], and the first part
							// is restored to "DWS_nos". parsedString[1] is then the quantity.
							string crazyTest = reward.Rewards[0].Replace("DWS_", "|||"); 
							string [] parsedString = crazyTest.Split(new char[] {'_'}); 
					
							if(parsedString != null && parsedString.Length > 0)
							{
								parsedString[0] = parsedString[0].Replace("|||", "DWS_");	
							}
					
							// Kinds are tested in order: nos, then smoke, then effect; the first
							// substring match wins. Two "nos_5" and one "nos_3" make one entry
							// with three merged rewards and count 13.
							if(reward.Rewards[0].ToLower().Contains(nos_str))
							{
								MergedReward nosM = groupedRewards.Find(x => x.type == nos_str);
								if(nosM != null)
								{
									nosM.Merged.Add(reward);
									nosM.count += Int32.Parse(parsedString[1]);
								}
								else
								{
									m.type = nos_str;
									m.Merged.Add(reward);
									groupedRewards.Add(m);
									m.count += Int32.Parse(parsedString[1]);
									
								}
								continue;
							}

							if(reward.Rewards[0].ToLower().Contains(smoke_str))
							{
								MergedReward nosM = groupedRewards.Find(x => x.type == smoke_str);
								if(nosM != null)
								{
									nosM.Merged.Add(reward);
									nosM.count += Int32.Parse(parsedString[1]);
								}
								else
								{
									m.type = smoke_str;
									m.Merged.Add(reward);
									groupedRewards.Add(m);
									m.count += Int32.Parse(parsedString[1]);
								}
								continue;
							}

							if(reward.Rewards[0].ToLower().Contains(effect_str))
							{
								MergedReward nosM = groupedRewards.Find(x => x.type == effect_str);
								if(nosM != null)
								{
									nosM.Merged.Add(reward);
									nosM.count += Int32.Parse(parsedString[1]);
								}
								else
								{
									m.type = effect_str;
									m.Merged.Add(reward);
									groupedRewards.Add(m);
									m.count += Int32.Parse(parsedString[1]);

								}
								continue;
							}

							// A single-product club reward of none of the three kinds gets its own
							// entry.
							m.type = reward.Type;
							m.Merged.Add(reward);
							groupedRewards.Add(m);
				}
				else
				{
					m.type = reward.Type;
					m.Merged.Add(reward);
					groupedRewards.Add(m);
				}
			}
			else
			{
				m.type = reward.Type;
				m.Merged.Add(reward);
				groupedRewards.Add(m);
			}
		}
		
		return groupedRewards;
	}
	
	/// <summary>
	/// With nothing to show it hides the scene's check button instead of opening a dialog.
	/// </summary>
	public static void ShowClaim(List<MergedReward> rewards, ToggleUnlockButton toggle, UIGridSelected carsGrid)
	{
		if(rewards == null || rewards.Count == 0)
		{
			RewardsChecker rc = FindObjectOfType<RewardsChecker>();
			if(rc != null)
			{
				rc.checkRewardsButton.SetActive(false);
			}
			return;
		}

		// The grid and toggle are assigned before Initialize runs.
		RewardClaimGui rcg = GuiManager.ShowRewardClaim(rewards);
		rcg.carsGrid = carsGrid;
		rcg.unlockToggleButton = toggle;

		rcg.Initialize();



		// Only the first merged reward's Type picks the banner texture; a Type not listed here
		// leaves the dialog's current texture unchanged.
		if(rewards[0].Merged[0].Type.Equals("Daily"))
		{
			rcg.CompetitionImage.material.mainTexture = 
					(Resources.Load<Texture2D>("theme1/HD/earn_car"));


		}
		else if(rewards[0].Merged[0].Type.Equals("Weekly"))
		{

			rcg.CompetitionImage.material.mainTexture = 
					(Resources.Load<Texture2D>("theme1/HD/earn_Smoke"));
		}
		else if(rewards[0].Merged[0].Type.Equals("AdWatch"))
		{

			rcg.CompetitionImage.material.mainTexture = 
					(Resources.Load<Texture2D>("theme1/HD/earn_nos"));

		}
		else if(rewards[0].Merged[0].Type.Equals("Score"))
		{
			rcg.CompetitionImage.material.mainTexture = 
					(Resources.Load<Texture2D>("theme1/HD/loadingcomp1"));
		} 
		else if(rewards[0].Merged[0].Type.Equals("ClubOwn") || rewards[0].Merged[0].Type.Equals("ClubMemberXP") || rewards[0].Merged[0].Type.Equals("ClubMemberDaily") || rewards[0].Merged[0].Type.Equals("ClubEvent"))
		{

			rcg.CompetitionImage.material.mainTexture =
					(Resources.Load<Texture2D>("theme1/HD/club_reward"));

		}
		else if(rewards[0].Merged[0].Type.Equals("FreeReward"))
		{
			
			rcg.CompetitionImage.material.mainTexture = 
					(Resources.Load<Texture2D>("theme1/HD/pw_earn_car"));
		}
	}
	
	/// <summary>
	/// Hides the button, stops any fetch still running, and starts a new one in user mode so
	/// failures produce a dialog.
	/// </summary>
	void CheckMyRewards()
	{
		checkRewardsButton.SetActive(false);
		StopCoroutine("getMyRewards");
		StartCoroutine("getMyRewards", true);
	}
	
	/// <summary>
	/// Shows the check button again.
	/// </summary>
	void OnOK()
	{
		checkRewardsButton.SetActive(true);
	}
}
