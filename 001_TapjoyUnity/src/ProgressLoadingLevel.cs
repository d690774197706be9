/*
 * Drives scene changes behind a loading overlay. The static loadLevel creates one persistent
 * progress-bar object from a prefab, pushes the requested scene onto its levelList stack and shows
 * the overlay. Showing the overlay finds or spawns a shutter, switches off its own widgets and
 * every UICamera except its own. Update waits until the shutter animation ends (or a shutter
 * already existed), loads EmptyScene and then the top stack entry, either blocking or
 * asynchronously. When an async load is done, ShowHide(false) plays the shutter back and
 * re-enables the cameras; loadPrevLevel pops the stack to go back one scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ProgressLoadingLevel : MonoBehaviour {

    public static string sceneToBeLoaded = string.Empty;

    /// <summary>
    /// Screen capture made by screenShot; static, so it outlives the scene switch that follows it.
    /// </summary>
    public static Texture2D lastScreenSpace;
    /// <summary>
    /// The one overlay instance, created on demand by loadLevel or loadPrevLevel and cleared in
    /// OnDestroy so the next call recreates it.
    /// </summary>
    public static GameObject progressBar = null;

    /// <summary>
    /// Set only by the asynchronous branch of LoadLevel and cleared in ShowHide(true); Update polls
    /// it to close the overlay.
    /// </summary>
    private AsyncOperation asyncOperation = null;

    /// <summary>
    /// True when a ShutterClass already existed at show time; Update then loads without waiting for
    /// the animation, and ShowHide(false) does not play that shutter back.
    /// </summary>
    private bool shutterAlreadyApplied = false;

    [System.Serializable]
    public class LevelLoadInfo {
        public string name;
        public bool sync;

        public LevelLoadInfo(string LevelName, bool Sync) {
            this.name = LevelName;
            this.sync = Sync;
        }
    }
    /// <summary>
    /// Used as a stack: the last entry is the scene being loaded now, and earlier entries are where
    /// loadPrevLevel goes back to.
    /// </summary>
    public List<LevelLoadInfo> levelList = new List<LevelLoadInfo>();


    void addLevelInfo(string levelName, bool sync) {
        levelList.Add(new LevelLoadInfo(levelName, sync));
    }

    /// <summary>
    /// With [A, B, C], lastIndx is 2: C is removed, B is read and removed, leaving [A], and
    /// loadLevel pushes B again to give [A, B]. With one entry or none, it logs an error and loads
    /// mainMenu asynchronously.
    /// </summary>
    AsyncOperation LoadPrevLevel() {
        string levelToLoad = "mainMenu";
        bool syncLoad = false;

        int lastIndx = levelList.Count - 1;
        if (levelList.Count > 1) {
            levelList.RemoveAt(lastIndx);
            levelToLoad = levelList[lastIndx - 1].name;
            syncLoad = levelList[lastIndx - 1].sync;

            levelList.RemoveAt(lastIndx - 1);
        } else {
            Debug.LogError("no load stack");
        }
        // The static loadLevel always returns null; the scene itself is loaded later from Update.
        return loadLevel(levelToLoad, syncLoad);
    }

    IEnumerator waitForEnd() {
        yield return new WaitForEndOfFrame();
    }

    void screenShot() {
        // The coroutine started here does not hold back the lines below; ReadPixels runs in this
        // same call.
        StartCoroutine("waitForEnd");
        // Create a texture the size of the screen, RGB24 format
        int width = Screen.width;
        int height = Screen.height;
        // Full-screen RGB24 texture without mipmaps.
        lastScreenSpace = new Texture2D(width, height, TextureFormat.RGB24, false);

        // Read screen contents into the texture
        lastScreenSpace.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
        lastScreenSpace.Apply();
        Application.LoadLevel("EmptyScene");
    }
    void Start() {
        // Keeps the overlay alive across the scene switches it performs itself.
        DontDestroyOnLoad(gameObject);
    }

    void ShowHide(bool val) {
        gameObject.SetActiveRecursively(val);
        if (val) {
            // Clears a finished async operation so Update does not close the new overlay at once.
            asyncOperation = null;

            // Reuses a shutter already in the scene; only when none exists is one spawned from
            // Resources, with back_Anim set, and kept across loads.
            shutterObject = FindObjectOfType(typeof(ShutterClass)) as ShutterClass;
            shutterAlreadyApplied = shutterObject != null;

            if (shutterAlreadyApplied == false) {
                GameObject obj = GameObject.Instantiate(Resources.Load("prefs/UI Root (2D) (Shutter2)", typeof(GameObject))) as GameObject;
                shutterObject = obj.GetComponentInChildren<ShutterClass>();
                shutterObject.back_Anim = true;
                DontDestroyOnLoad(obj);
            }
            // Never left null here (an empty array stands in when needed); a non-null
            // AllMyRenderers is what arms the load in Update.
            AllMyRenderers = gameObject.GetComponentsInChildren<UIWidget>();
            if (AllMyRenderers != null) {
                utiles.SetEnabled(AllMyRenderers, false, "Tip");
            } else {
                AllMyRenderers = new UIWidget[0];
            }
            // Disables every UICamera in the scene, then turns back on only the overlay's own
            // camera.
            allUIcameras = FindObjectsOfType(typeof(UICamera)) as UICamera[];
            if (allUIcameras != null) {
                utiles.SetEnabled(allUIcameras, false, "Tip");
            }
            UICamera myCamera = gameObject.GetComponentInChildren<UICamera>();
            if (myCamera) {
                myCamera.enabled = true;
            }
        } else {
            if (!shutterAlreadyApplied) {//now I lead a scene and then Load an async scene.so there is no need to stick to another old shutter object
                // Creates a fresh shutter if the earlier one is gone, so there is always one to
                // play back.
                ShutterClass shutterComp =  shutterObject;
                if (shutterComp == null) {
                    GameObject obj = GameObject.Instantiate(Resources.Load("prefs/UI Root (2D) (Shutter2)", typeof(GameObject))) as GameObject;
                    shutterComp = obj.GetComponentInChildren<ShutterClass>();
                    DontDestroyOnLoad(obj);
                }
                shutterComp.back_Anim = false;
                shutterComp.backAnim();
            }
            // Turns the cameras disabled in ShowHide(true) back on.
            shutterAlreadyApplied = false;
            if (allUIcameras != null) {
                utiles.SetEnabled(allUIcameras, true, string.Empty);
            }
        }
    }

    /// <summary>
    /// Shutter found or spawned in ShowHide(true); Update reads its animFinished every frame.
    /// </summary>
    private ShutterClass shutterObject;

    private bool called;

    void Update() {
        if (shutterObject.animFinished || shutterAlreadyApplied) {
            // AllMyRenderers works as a one-shot flag: nulling it below makes the load run once
            // per ShowHide(true).
            if (AllMyRenderers != null) {
                utiles.SetEnabled(AllMyRenderers, true, "Tip");
                AllMyRenderers = null;
                int idx = levelList.Count - 1;
                // Loads EmptyScene, then the top stack entry with that entry's own sync flag.
                Application.LoadLevel("EmptyScene");
                LoadLevel(levelList[idx].name, levelList[idx].sync);
            }
        }



        // Only asynchronous loads set asyncOperation, so only they close the overlay here.
        if (asyncOperation != null && asyncOperation.isDone) {
            ShowHide(false);
        }
    }

    UICamera[] allUIcameras;
    UIWidget[] AllMyRenderers;

    /// <summary>
    /// Always returns null: pushing the entry and calling ShowHide(true) only arm Update, which
    /// performs the load.
    /// </summary>
    public static AsyncOperation loadLevel(string levelName, bool sync = false) {
        if (progressBar == null) {
            GameObject obj = Resources.Load("prefs/progressBarMeshed", typeof(GameObject)) as GameObject;
            progressBar = GameObject.Instantiate(obj) as GameObject;
        }
        ProgressLoadingLevel progress = progressBar.GetComponent<ProgressLoadingLevel>();
        progress.addLevelInfo(levelName, sync);
        progress.ShowHide(true);
        return null;
    }

    /// <summary>
    /// Creates the overlay the same way as loadLevel before popping its stack.
    /// </summary>
    public static AsyncOperation loadPrevLevel() {
        if (progressBar == null) {
            GameObject obj = Resources.Load("prefs/progressBarMeshed", typeof(GameObject)) as GameObject;
            progressBar = GameObject.Instantiate(obj) as GameObject;
        }
        ProgressLoadingLevel progress = progressBar.GetComponent<ProgressLoadingLevel>();
        return progress.LoadPrevLevel();
    }

    /// <summary>
    /// Blocking loads return null; async loads first disconnect from Photon if connected, then keep
    /// the AsyncOperation for Update to poll.
    /// </summary>
    private AsyncOperation LoadLevel(string levelName, bool sync) {
        if (sync == true) {
            Application.LoadLevel(levelName);
            return null;
        } else {
            if (PhotonNetwork.connected==true) {
                Debug.Log("Disconnecting from Server");
                PhotonNetwork.Disconnect();
            }
            asyncOperation = Application.LoadLevelAsync(levelName);
            return asyncOperation;
        }
    }
    void OnDestroy() {
        // Clears the static only when it points at this object.
        if (progressBar == gameObject) {
            progressBar = null;
        }
    }
}
