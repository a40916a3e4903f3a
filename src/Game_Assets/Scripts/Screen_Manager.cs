/*
 * Scene and overlay navigation called from the UI. Screen_ methods set GameManager's in-game and
 * garage flags, update StateManager's dialog and loading state, and then load a scene. Element_
 * methods show or remove overlay prefabs through GameManager. The chosen city scene is kept in the
 * static SCENE_NAME_CITY, so Screen_VehicleSelection reloads whichever city Screen_MainGame last
 * picked.
 */
using UnityEngine;

public class Screen_Manager : MonoBehaviour
{

    public const string SCENE_NAME_DRIFTCITY = "scene_TheCity";
    public const string SCENE_NAME_STUNTCITY = "scene_TheCrazy";
    public const string SCENE_NAME_MAIN = "scene_Main";
    public const string SCENE_NAME_GARAGE = "scene_Garage";
    public const string SCENE_NAME_DEBUG = "scene_Debug";
    public const string SCENE_NAME_LEVELEND = "scene_LevelEnd";

    /// <summary>
    /// Starts as the drift city; Screen_MainGame switches it together with currentlyStunt.
    /// </summary>
    public static string SCENE_NAME_CITY = SCENE_NAME_DRIFTCITY;

    public static Screen_Manager Instance;
    public static bool currentlyStunt = true;
    float lastGarageTime = 0;
    public static bool initialTimeFix = false;
    void Awake()
    {
        // The first instance keeps Instance; later ones leave it unchanged.
        if (!Instance) Instance = this;
    }

    public void Screen_MainGame(bool isStunt=false)
    {
        // Loading is marked as started before the scene request; Element_MobileHUD is the method
        // here that marks it finished.
        StateManager.loadingStarted();
        StateManager.carSelectClosed();
        if (isStunt)
        {
            currentlyStunt = true;
            SCENE_NAME_CITY = SCENE_NAME_STUNTCITY;
        }
        else
        {
            currentlyStunt = false;
            SCENE_NAME_CITY = SCENE_NAME_DRIFTCITY;
        }
        GameManager.Instance.playerInGame = true;
        IAS_Manager.Instance.ResetMainBanners();
        GameManager.Instance.loadScene(SCENE_NAME_CITY);
    }

    public void Screen_ReturnToGame()
    {
        Element_RemoveLast();
        StateManager.returnButtonClosed();
    }

    void log_garage()
    {
        // Seconds since lastGarageTime, rounded up, e.g. 2.1 becomes 3.
        float dif = RealTime.time - lastGarageTime;
        int gameTime = Mathf.CeilToInt(dif);
    }

    public void openDebug()
    {
        GameManager.Instance.playerInGarage = false;
        GameManager.Instance.playerInGame = false;
        StateManager.returnButtonClosed();
        StateManager.loadingStarted();
        GameManager.Instance.loadScene(SCENE_NAME_DEBUG);
    }

    public void Screen_Garage()
    {
        // Does nothing while car selection is unavailable.
        if (!StateManager.carSelectAvailable) return;
        log_garage();
        GameManager.Instance.playerInGarage = true;
        GameManager.Instance.playerInGame = false;
        StateManager.returnButtonClosed();
        StateManager.loadingStarted();
        GameManager.Instance.loadScene(SCENE_NAME_GARAGE);
    }

    public void Screen_MainMenu()
    {
        StateManager.returnButtonClosed();
        StateManager.loadingStarted();
        GameManager.Instance.playerInGame = false;

        GameManager.Instance.loadScene(SCENE_NAME_MAIN);
    }

    public void Screen_VehicleSelection()
    {
        GameManager.Instance.playerInGame = false;
        GameManager.Instance.loadScene(SCENE_NAME_CITY);
    }

    public void Screen_LevelEnd()
    {
        GameManager.Instance.playerInGame = false;
        StateManager.returnButtonClosed();
        // The combo score is submitted before the level-end scene is requested.
        Combo_Handler.Instance.submitComboScore();

        GameManager.Instance.loadScene(SCENE_NAME_LEVELEND);
    }

    public void Element_RetryLevel()
    {
        AdHandler.hideAdvert();
         // The retry dialog coroutine runs on this component after the advert is hidden, while
         // Element_ChangeControls runs its coroutine on GameManager.
         StartCoroutine(GameManager.Instance.loadingCompleteDialogs("RetryLevel"));
    }

    public void Element_MobileHUD()
    {
        // Removes the last prefab before showing the HUD, then adds the bonus and combo text
        // overlays only when those features are enabled.
        GameManager.Instance.removeLastPrefab();
        GameManager.Instance.displayPrefab(GameManager.Instance.MobileHUD_Prefab);
        if (GameManager.Instance.stuntsEnabled)
            GameManager.Instance.displayPrefab(GameManager.Instance.BonusText_Prefab);
        if (GameManager.Instance.combosEnabled)
            GameManager.Instance.displayPrefab(GameManager.Instance.ComboText_Prefab);
        StateManager.controlSelectClosed();
        StateManager.loadingFinished();
    }

    public void Element_ManualTutorial()
    {
        // Lowers the stored tutorial counter by one before showing the HUD, e.g. 2 becomes 1.
        GameManager.Instance.setIntData("tutorial", GameManager.Instance.getIntData("tutorial") - 1);
        Element_MobileHUD();
    }

    public void Element_ConfirmEndLevel()
    {
        // returnButtonOpen blocks further confirmations until Screen_ReturnToGame or a Screen_
        // method that calls returnButtonClosed clears it.
        if (!StateManager.returnButtonAvailable) return;
        StateManager.returnButtonOpen();
        GameManager.Instance.displayPrefab(GameManager.Instance.ConfirmLevelEnd_Prefab);
    }

    public void Element_ChangeControls()
    {
        if (!StateManager.controlSelectAvailable) return;
        GameManager.Instance.StartCoroutine(GameManager.Instance.loadingCompleteDialogs("TheCityControls"));
    }

    public void Element_ConfirmVehicleSelect()
    {
        GameManager.Instance.displayPrefab(GameManager.Instance.ConfirmVehicleSelect_Prefab);
    }

    public void Element_ToggleRadio()
    {
        if (!GameManager.Instance.isRadioOpen)
        {
            GameManager.Instance.isRadioOpen = true;
            GameManager.Instance.displayPrefab(GameManager.Instance.Radio_Prefab);
            GoogleAnalytics.Instance.LogEvent("Radio Show/Hide", "Radio Shown");
        }
        else
        {
            GameManager.Instance.removeLastPrefab();
            GoogleAnalytics.Instance.LogEvent("Radio Show/Hide", "Radio Hidden");
        }
    }

    public void Element_RemoveLast()
    {
        GameManager.Instance.removeLastPrefab();
    }

    public void Element_MoreGames()
    {
        GoogleAnalytics.Instance.LogEvent("MoreGames Clicks", "Game start screen");
        Application.OpenURL(GameManager.Instance.MoreGames_URL);
    }
}
