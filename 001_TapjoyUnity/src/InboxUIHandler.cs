/*
 * Controls the inbox screen. Show gates on sign-in and ban state, turns on the GUI camera and runs
 * Refresh, which picks the tab to open; the tab, chat and news methods switch which page object is
 * active, and OnBack and OnClose unwind them. The static isVisible flag and lastTabSelected carry
 * state between openings, and closing schedules the garage banner ad to be removed.
 */
using UnityEngine;

using GoogleMobileAds.Api;

public class InboxUIHandler : MonoBehaviour {
	public static bool isVisible = false;

	private static InboxUIHandler _instance = null;
	/// <summary>
	/// Found lazily with FindObjectOfType on first access and cached; null if none is in the scene.
	/// </summary>
	public static InboxUIHandler instance {
		get {
			if(_instance == null) {
				_instance = FindObjectOfType(typeof(InboxUIHandler)) as InboxUIHandler;
			}

			return _instance;
		}
	}

	public GameObject guiCamera;

	public GameObject globalChatRoom;
	public InboxPage inbox;
	public FriendsPage friends;
	public NewsPage news;
	public NewsDetails newsDetails;
	public SettingsPage settings;
	public InboxChatRoom chatRoom;
					
	public GameObject globalChatButton;
	public GameObject inboxButton;
	public GameObject friendsReqButton;
	public GameObject newsButton;

	public Transform tabs;
	public GameObject adBannerBg;
	public GameObject bgGarage;

	/// <summary>
	/// Set when Refresh opens a tab because of unread items; cleared on disable and when falling
	/// back to global chat.
	/// </summary>
	public bool enableInboxTab = false;

	private GameObject lastTabSelected = null;
	private GameObject lastPage = null;

	void OnEnable() {
		Refresh();
	}

	void OnDisable() {
		Reset();
		enableInboxTab = false;
		Invoke("HideAd", 1.0f);
	}

	public void Refresh() {
		if(!gameObject.activeSelf) {
			return;
		}

		if(NetworkChecker.CheckInternetConnection()) {
			Tab[] checkTabs = tabs.GetComponentsInChildren<Tab>();
			// Every tab loses activateOnStart first so only the chosen one starts active.
			foreach(Tab checkTab in checkTabs) {
				checkTab.activateOnStart = false;
			}
		
			// Tab order: the last tab picked, then unread messages, friend requests, unread news,
			// and global chat when nothing is pending. With no saved tab, 0 unread messages and 2
			// requests, the friend requests tab opens.
			if(lastTabSelected != null) {
				lastTabSelected.GetComponent<Tab>().activateOnStart = true;
				lastTabSelected.SendMessage("OnClick");
			} else if(InboxManager.instance.totalUnreadMsgsCount > 0) {
				if(ChatView.instance != null && ChatView.instance.anchor != null) {
					ChatView.instance.anchor.SetActive(false);
				}
				enableInboxTab = true;
				inboxButton.GetComponent<Tab>().activateOnStart = true;
				inboxButton.SendMessage("OnClick");
			} else if(InboxManager.instance.totalRequestsCount > 0) {
				if(ChatView.instance != null && ChatView.instance.anchor != null) {
					ChatView.instance.anchor.SetActive(false);
				}
				enableInboxTab = true;
				friendsReqButton.GetComponent<Tab>().activateOnStart = true;
				friendsReqButton.SendMessage("OnClick");
			} else if(InboxManager.instance.totalUnreadNewsCount > 0) {
				if(ChatView.instance != null && ChatView.instance.anchor != null) {
					ChatView.instance.anchor.SetActive(false);
				}
				enableInboxTab = true;
				newsButton.GetComponent<Tab>().activateOnStart = true;
				newsButton.SendMessage("OnClick");
			} else {
				enableInboxTab = false;
				globalChatButton.GetComponent<Tab>().activateOnStart = true;
				globalChatButton.SendMessage("OnClick");
			}
		} else {
			// OFFLINE MODE
			GuiManager.DestroyLastProgress();
			// Offline, every page is turned off and the GUI stack cleared instead of opening a
			// tab.
			DisableAll();
			GuiManager.ClearGui();
		}
	}

	void CloseChatView() {
		if(ChatView.instance) ChatView.instance.anchor.SetActive(false);
	}
	
	public void DisableAll() {
		globalChatRoom.gameObject.SetActive(false);
		inbox.gameObject.SetActive(false);
		friends.gameObject.SetActive(false);
		news.gameObject.SetActive(false);
		newsDetails.gameObject.SetActive(false);
		settings.gameObject.SetActive(false);
		chatRoom.gameObject.SetActive(false);
	}

	void OnTabSelect(GameObject tab) {
		// Remembered so the next Refresh reopens this tab.
		lastTabSelected = tab;
		if(tab == globalChatButton && ChatView.instance != null) {
			ChatView.instance.Drag(Vector2.zero);
		}
		Reset();
	}
	
	public void OpenChat(IMResponeFriend frnd, GameObject page) {
		// Remembered so CloseChat can turn that page back on.
		lastPage = page;
		DisableAll();
		chatRoom.gameObject.SetActive(true);
		chatRoom.LoadChat(frnd, InboxManager.instance.GetUserMessages(frnd.friendID));
	}
	
	public void CloseChat() {
		chatRoom.gameObject.SetActive(false);
		if(lastPage != null) lastPage.SetActive(true);
	}
	
	public void OpenNews(IMNews news) {
		DisableAll();
		newsDetails.Setup(news);
		InboxManager.instance.MarkNewsAsRead(news);
	}
	
	public void Reset() {
		chatRoom.gameObject.SetActive(false);
		newsDetails.gameObject.SetActive(false);
	}

	public void Show() {
		// Checks run in order: sign-in, then ban, then an already visible screen, which drops the
		// saved tab so Refresh chooses by unread counts again.
		if(!InboxManager.instance.authenticated) {
			NetworkChecker.Instance.AskSignIn();
			return;
		}

		if(PlayerConfig.isBanned) {
			GuiManager.ShowBanMessage(gameObject, PlayerConfig.message, PlayerConfig.timeLeft, PlayerConfig.banType);
			return;
		}

		if(isVisible) {
			lastTabSelected = null;
			Refresh();
			return;
		}

		GuiManager.ClearGui();
		guiCamera.SetActive(true);
		isVisible = true;
		// OnEnable is called directly so Refresh runs once the camera is on.
		OnEnable();
		ShowAd();
	}

	private void ShowAd() {
		// Ads appear only in garage scenes; the banner is shown a second later and only when one
		// is available and allowed.
		bool isGarage = NetworkChecker.IsGarage(Application.loadedLevelName);
		if(isGarage) {
			if(AdManager.IsBannerAdAvailable(AdPosition.Top) && AdManager.ShouldShowPMBannerAds()) {
				Invoke("ShowBannerAd", 1.0f);
				adBannerBg.SetActive(true);
			} else {
				adBannerBg.SetActive(false);
			}
			bgGarage.SetActive(true);
		} else {
			adBannerBg.SetActive(false);
			bgGarage.SetActive(false);
		}
	}

	private void ShowBannerAd() {
		AdManager.ShowPMBannerAd(AdPosition.Top);
	}

	public void HideAd() {
		bool isGarage = NetworkChecker.IsGarage(Application.loadedLevelName);
		if(isGarage) {
			AdManager.DestroyBannerAd();
		}
	}

	public void OnBack() {
		// Back steps out one layer: chat to the page it came from, news details to the news list,
		// otherwise it closes the inbox as OnClose does.
		if(chatRoom.gameObject.activeSelf)
			CloseChat();
		else if(newsDetails.gameObject.activeSelf) {
			newsDetails.gameObject.SetActive(false);
			news.gameObject.SetActive(true);
		} else {
			guiCamera.SetActive(false);
			isVisible = false;
			// OnDisable is called directly to hide the chat and news pages and schedule HideAd.
			OnDisable();
			if(GUIManager.instance != null)
				GUIManager.instance.EnableChat();
		}
	}

	public void OnClose() {
		guiCamera.SetActive(false);
		isVisible = false;
		OnDisable();
		if(GUIManager.instance != null)
			GUIManager.instance.EnableChat();
	}
}
