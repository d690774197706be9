using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// The claim screen of the rewards won: it lists them, and OK claims them from the server
/// (claim_rewards.jsp, which answers with the rewards given). A given boost product ("nos_5",
/// "dws_smoke_3", ...) adds to the player's stock of that boost; a car product unlocks that car and
/// selects it in the cars grid. Close leaves them to be claimed later.
/// </summary>
public class RewardClaimGui : MonoBehaviour
{
	public List<RewardsChecker.MergedReward> rewards;
	public UIGridSelected carsGrid;
	public ToggleUnlockButton unlockToggleButton;
	public UITexture CompetitionImage;
	public UILabel rewardsLabel;

	public void Initialize()
	{
		List<string> lines = new List<string>();
		foreach (RewardsChecker.MergedReward m in rewards)
		{
			if (m.count > 0)
				lines.Add(m.count + " x " + m.type);
			else
				foreach (RewardsChecker.Reward r in m.Merged)
					lines.Add(r.Name + ": " + r.Message);
		}
		rewardsLabel.text = string.Join("\n", lines.ToArray());
	}

	void OnClaim()
	{
		StartCoroutine(claim());
	}

	IEnumerator claim()
	{
		List<string> ids = new List<string>();
		foreach (RewardsChecker.MergedReward m in rewards)
			foreach (int id in m.GetIdsArray())
				ids.Add(id.ToString());

		WWWForm form = new WWWForm();
		form.AddField("userID", ConfigFile.UserId);
		form.AddField("accessToken", ConfigFile.UserToken);
		form.AddField("bundle", GameConfig.bundleIdentifier);
		form.AddField("ids", string.Join(",", ids.ToArray()));
		GuiManager.ShowPleaseWait(gameObject);
		WWW www = new WWW(ConfigFile.InAppVerificationServer + "claim_rewards.jsp", form);
		yield return www;
		GuiManager.DestroyLastProgress();

		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError(www.error);
			GuiManager.ShowFailedToGetRewards(gameObject);
			yield break;
		}
		RewardsChecker.RewardsReplay given = JsonMapper.ToObject<RewardsChecker.RewardsReplay>(www.text);
		if (!string.IsNullOrEmpty(given.Error))
		{
			Debug.LogError("claim rewards : " + given.Error);
			GuiManager.ShowFailedToGetRewards(gameObject);
			yield break;
		}
		foreach (RewardsChecker.Reward r in given.WinRewards)
			foreach (string product in r.Rewards)
				Give(product);
		PlayerPrefsWrapper.Save();
		GuiManager.Pop();
	}

	void Give(string product)
	{
		// "DWS_" and "dws_" name the same boosts in one bundle: "dws_nos_3" gives 3 NOS.
		string[] parts = product.ToLower().Replace("dws_", string.Empty).Split('_');
		string[] boosts = { "nos", "smoke", "effect" };
		int count;
		if (parts.Length == 2 && Array.IndexOf(boosts, parts[0]) >= 0 && int.TryParse(parts[1], out count))
		{
			string key = parts[0].ToUpper();
			PlayerPrefsWrapper.SetInt(key, PlayerPrefsWrapper.GetInt(key) + count);
			return;
		}
		foreach (CarInformations car in FindObjectsOfType<CarInformations>())
		{
			if (car.carID.ToLower() == product.ToLower())
			{
				PlayerPrefsWrapper.SetString(car.carName + "_locked_status", "false");
				if (carsGrid != null)
					carsGrid.Selected = car.gameObject;
				return;
			}
		}
		Debug.LogError("unknown reward " + product);
	}
}
