/*
 * Loads a scene for a networked session behind a shutter overlay. The static loadLevel creates one
 * persistent overlay from a prefab, records the target scene and restarts a 20-second timer; a new
 * target that differs from the current one shows the overlay and arms Update. Once the shutter
 * animation ends (or a shutter already existed), the doLoadLevel coroutine passes through
 * EmptyScene, loads the target, sets levelLoaded, notifies NetworkLobby and plays the shutter
 * back. Whenever 20 seconds pass since the last loadLevel call, Update reports the time limit and
 * requests NetworkChecker.sceneToLoad again.
 */
using UnityEngine;
using System.Collections;

public class ProgressLoadingMultiLevel : MonoBehaviour {

    /// <summary>
    /// Single overlay instance, cleared in OnDestroy when it points at the destroyed object.
    /// </summary>
    private static GameObject progressBar = null;

    private ShutterClass shutterObject;
    private bool shutterAlreadyApplied = false;

    /// <summary>
    /// Shutter spawned by this overlay, if any; OnDestroy destroys it with the overlay.
    /// </summary>
    private GameObject shutterGO=null;

    void Start () {
        DontDestroyOnLoad(gameObject);
    }

    void ShowHide(bool val) {
        // enableUpdate follows visibility, so Update checks the shutter only while the overlay is
        // shown.
        enableUpdate = val;
        this.gameObject.SetActiveRecursively(val);
        if (val) {
            shutterObject = FindObjectOfType(typeof(ShutterClass)) as ShutterClass;
            shutterAlreadyApplied = shutterObject != null;

            if (shutterAlreadyApplied == false) {
                shutterGO = Resources.Load("prefs/UI Root (2D) (Shutter2)", typeof(GameObject)) as GameObject;
                shutterGO = GameObject.Instantiate(shutterGO) as GameObject;
                shutterGO.name = "Shutter Object";
                shutterObject = shutterGO.GetComponentInChildren<ShutterClass>();
                shutterObject.back_Anim = true;
                DontDestroyOnLoad(shutterGO);
                GuiManager.DestroyLastProgress();
            }
        } else {
            if (shutterAlreadyApplied == false) {
                ShutterClass shutterComp = shutterObject;
                if (shutterComp == null) {
                    shutterGO = Resources.Load("prefs/UI Root (2D) (Shutter2)", typeof(GameObject)) as GameObject;
                    shutterGO = GameObject.Instantiate(shutterGO) as GameObject;
                    shutterGO.name = "Shutter Object";
                    shutterComp = shutterGO.GetComponentInChildren<ShutterClass>();
                    DontDestroyOnLoad(shutterGO);
                    GuiManager.DestroyLastProgress();
                }
                shutterComp.back_Anim = false;
                shutterComp.backAnim();
            }
            shutterAlreadyApplied = false;
        }
    }


    /// <summary>
    /// Set by each loadLevel call; Update measures the 20-second limit from it.
    /// </summary>
    private float startingTime;

    /// <summary>
    /// False from a loadLevel call until doLoadLevel has issued the load of the target scene.
    /// </summary>
    public static bool levelLoaded;

    void Update() {

        // Runs even while updates are disabled; the loadLevel call below restarts the timer, so
        // this fires again only after another 20 seconds.
        if (Time.time - startingTime > 20) {
            GuiManager.ShowTimeLimitExceeded();
            loadLevel(NetworkChecker.sceneToLoad);
        }


        if (enableUpdate == false) {
            return;
        }

        if (shutterObject.animFinished || shutterAlreadyApplied) {
            // Starting the coroutine and clearing enableUpdate together make it start once per
            // show.
            StartCoroutine("doLoadLevel");
            enableUpdate = false;
        }
    }

    /// <summary>
    /// Waits while the target is still EmptyScene, which loadLevel replaces with the real name,
    /// then holds EmptyScene for one frame before loading the target.
    /// </summary>
    IEnumerator doLoadLevel() {
        while (levelToLoad == "EmptyScene") {
            yield return new WaitForEndOfFrame();
        }
        Application.LoadLevel("EmptyScene");
        yield return new WaitForEndOfFrame();
        Application.LoadLevel(levelToLoad);
        levelLoaded = true;
        NetworkLobby.Instance.OnLevelLoaded();
        ShowHide(false);
    }

    /// <summary>
    /// Starts true; ShowHide sets it to the visibility, and Update clears it after starting the
    /// load.
    /// </summary>
    private bool enableUpdate = true;
    /// <summary>
    /// OnDisable sets this to null, so once the overlay hides, any name counts as new in loadLevel.
    /// </summary>
    private string levelToLoad = string.Empty;

    public static void loadLevel(string levelName) {
        levelLoaded = false;
        if (progressBar == null) {
            GameObject obj = Resources.Load("prefs/progressBarMeshedMulti", typeof(GameObject)) as GameObject;
            progressBar = GameObject.Instantiate(obj) as GameObject;
        }
        ProgressLoadingMultiLevel progress = progressBar.GetComponent<ProgressLoadingMultiLevel>();
        progress.startingTime = Time.time;

        // When the target is still EmptyScene, the name is swapped in without showing again;
        // repeating the current name only resets the timer.
        if (progress.levelToLoad == "EmptyScene") {
            progress.levelToLoad = levelName;
        } else if (progress.levelToLoad != levelName) {
            progress.levelToLoad = levelName;
            progress.ShowHide(true);
        }
    }
    void OnDestroy() {
        if (shutterGO) {
            DestroyImmediate(shutterGO, true);
        }

        if (progressBar == gameObject) {
            progressBar = null;
        }
    }

    void OnDisable() {
        levelToLoad = null;
    }

    /// <summary>
    /// Destroys the overlay object at once, with asset destruction allowed.
    /// </summary>
    public static void DoDestroy() {
        if (progressBar) {
            DestroyImmediate(progressBar, true);
        }
    }
}
