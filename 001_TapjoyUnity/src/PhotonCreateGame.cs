/*
 * Backs the room-creation form. Checkbox and grid callbacks show or hide parts of the form.
 * OnApply checks the password for private rooms. When the stored gameType is "multiplayer", it
 * saves track, mode, password, cycle-maps and pro settings through PlayerPrefsWrapper, then calls
 * ButtonMultiplayerCreate.Create with createMultiplayerSucceed and createMultiplayerFailed as
 * reply names. Choosing the soccer arena while it is locked subscribes OnBuyArena and stops; a
 * successful purchase reruns OnApply.
 */
using UnityEngine;
using System;

/// <summary>
/// Form for a new online room. OnApply saves the choices through PlayerPrefsWrapper and then asks
/// ButtonMultiplayerCreate to create the room.
/// </summary>
public class PhotonCreateGame : MonoBehaviour {

	public UICheckboxDynamic	privateGame;
	public UICheckboxDynamic	cycleMaps;
	public UICheckboxDynamic	proMode;
        
	public UIGridSelected	arena;
	public UIGridSelected	mode;
	public UIInput		password;

	void Start(){}

	void OnPrivateGame(bool val){
		password.transform.parent.gameObject.SetActive(val);
	}

	void OnCycleMaps(bool val){
	}

	void OnApply(){

		if(privateGame.isChecked){
			// The trimmed text must be at least 3 characters, so " ab " is rejected. The untrimmed
			// text is what gets saved later.
			if( password.label.text.Trim().Length < 3){
				GuiManager.ShowWrongPasswordLength();
				return;
			}
		}
		
		// Both grids need a selected item carrying IndexValue. Its index picks the TrackListData
		// and ModeListData entries.
		int arenaSelected = arena.Selected.GetComponent<IndexValue>().index;
		int modeSelected = mode.Selected.GetComponent<IndexValue>().index;
		
		if(PlayerPrefsWrapper.GetString("gameType", string.Empty) == "multiplayer"){
        		
        		TrackData track = TrackListData.GetDataAt(arenaSelected);
        		if(track != null){
                		if(track.name.Equals("SoccerDrift") && !ToggleUnlockButton.SoccerArena) {
                				Debug.Log("........BUY SOCCER ARENA FIRST.......");
								// Removing before adding keeps a single subscription however often
								// Apply is pressed.
								BuyArena.OnBuyArenaCallback -= OnBuyArena;
                        		BuyArena.OnBuyArenaCallback += OnBuyArena;
                        		GuiManager.ShowYouDontHaveSoccerArena();
                        		return;
                			
                		}
                		
                	PlayerPrefsWrapper.SetString("gameTrack", track.name);
					PlayerPrefsWrapper.SetInt("multiplayerMaxPlayers", track.maxPlayers);
						
						string difficulty 	= PlayerPrefsWrapper.GetString("gameDifficulty", string.Empty);					
						PlayerPrefsWrapper.SetInt("gameTime", 420);

				}
				
				ModeData mData = ModeListData.GetDataAt(modeSelected);
				if(mData != null){
					PlayerPrefsWrapper.SetString("gameMode", mData.name);
					// Only the mode named "Free Mode" sets RoomType to Free; every other mode
					// clears it.
					if(mData.name == "Free Mode"){
						PlayerPrefsWrapper.SetString("RoomType", "Free");
					}else{
						PlayerPrefsWrapper.SetString("RoomType", string.Empty);
					}
				}
				
				PlayerPrefsWrapper.SetString("room_password", password.label.text);
				// A checkbox whose object is inactive counts as off, even if it is checked.
				PlayerPrefsWrapper.SetString("room_cycle_maps", cycleMaps.isChecked && cycleMaps.gameObject.activeSelf ? "true": "false");
				NetworkLobby.isPro = proMode.isChecked && proMode.gameObject.activeSelf;
				
				PlayerPrefsWrapper.Save();

            	CarVisuals.tyreBurstable=false;
				ButtonMultiplayerCreate.Create(gameObject, "createMultiplayerSucceed", "createMultiplayerFailed");
				
				return; 
		}
		
		return;
	}
	
	private void createMultiplayerSucceed(){
		//enter next GUI
		GuiManager.PushGui("photon_multiplayer_players", "photon_multiplayer_menu");
	}
	
	private void createMultiplayerFailed(){
		Debug.LogError("createMultiplayerFailed");
	}
	
	void OnBuyArena(){
		if(!ToggleUnlockButton.SoccerArena){
			Debug.LogError("OnBuy Arena Callback but soccer is not bought, purchase failed");
			return;
		}
			// Unsubscribing before retrying makes each purchase rerun OnApply once.
			BuyArena.OnBuyArenaCallback -= OnBuyArena;
			Debug.Log("OnBuyArena Soccer Callback");
            OnApply();

	}
	
	/// <summary>
	/// The item's enable list is applied before its disable list, so an object listed in both ends
	/// up inactive.
	/// </summary>
	void OnSelectItem(GameObject obj){
		IndexValue val = obj.GetComponent<IndexValue>();
		if(val){
			foreach(GameObject o in val.enableObjects)
				o.SetActive(true);
			
			foreach(GameObject o in val.disableObjects)
				o.SetActive(false);
				
		}
	}
	

}
