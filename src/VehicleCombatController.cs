/*
 * Runs an airship battle whose turns are already decided in the given ServiceVehicleCombatData.
 * InitializeCombat fills the labels, spawns both ships, records their start charges and opens the
 * VS popup. The popup's finish message calls IntroFinished, which loads the ship models and
 * schedules every turn at once. Each turn loads its equipment art, has the acting AirshipUnit
 * animate the attack, which calls back into TakeDamage and SpawnEffectText, and adds a log line.
 * Update drives pause, background scrolling and camera cuts, and starts the outcome once every
 * turn has run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class VehicleCombatController : MonoBehaviour
{
    /// <summary>
    /// Replaced by CombatData.BattleData in InitializeCombat; Update compares its count with
    /// currentRound.
    /// </summary>
    [SerializeField]
    private List<ServiceVehicleBattleData> BattleData;

    [SerializeField]
    private SynTextMeshPro PlayerNameLabel;

    [SerializeField]
    private SynTextMeshPro EnemyNameLabel;

    [SerializeField]
    private AirshipUnit AirshipTemplate;

    [SerializeField]
    private Transform PlayerSpawn;

    [SerializeField]
    private Transform EnemySpawn;

    [SerializeField]
    private List<Camera> cameras;

    [SerializeField]
    private FloatingCombatText CombatTextTemplatePlayer;

    [SerializeField]
    private FloatingCombatText CombatTextTemplateEnemy;

    [SerializeField]
    private Canvas canvas;

    [SerializeField]
    private CombatLogItem LogTemplate;

    [SerializeField]
    private Transform LogRoot;

    [SerializeField]
    private Image PlayerHealthFill;

    [SerializeField]
    private Image EnemyHealthFill;

    [SerializeField]
    private Animator combatAnimator;

    [SerializeField]
    private List<ScrollingBackground3D> background3Ds;

    [SerializeField]
    private ToggleButton pauseButtons;

    [SerializeField]
    private Image fadecloth;

    private bool isAR = false;

    public Vector2 boundsX;

    public Vector2 boundsY;

    public Vector2 boundsZ;

    /// <summary>
    /// Counts turns whose log line has been written; reaching BattleData.Count ends the battle.
    /// </summary>
    private int currentRound;

    public AirshipUnit PlayerShip;

    public AirshipUnit EnemyShip;

    private ServiceVehicleDefinition PlayerVehicleData;

    private ServiceUserVehicleData PlayerUserData;

    private ServiceVehicleDefinition EnemyVehicleData;

    private ServiceUserVehicleData EnemyUserData;

    private EquipmentArtAsset equipmentArtAsset;

    /// <summary>
    /// The start charges are the denominators of the health bars; the current charges fall by each
    /// turn's ChargeLost.
    /// </summary>
    private float playerStartCharge;
    private float enemyStartCharge;

    private float playerCurrentCharge;
    private float enemyCurrentCharge;

    private ServiceVehicleCombatData CombatData;

    private bool isBattleOver = false;
    private Coroutine outcome;

    private float CurrentCameraShotTime;

    private float CameraCutTimer;

    public bool isPaused = false;

    private int CurrentCam = 0;

    private void OnEnable() {
        Managers.Vehicle.ReadyToClaim = false;
        // The VS popup's finish message starts the fight, so this listener must be in place before
        // InitializeCombat opens the popup.
        Messenger.AddListener("VS_POPUP_FINISHED", IntroFinished);
    }

    private void OnDisable() {
        Messenger.RemoveListener("VS_POPUP_FINISHED", IntroFinished);
    }

    public void InitializeCombat( ServiceVehicleCombatData data) {
        Managers.Audio.PlayMusic(AudioKeys.MUSIC_BATTLE);
        CombatData = data;

        isBattleOver = false;
        VSPopup popup = ResourcePopup.StaticLoadAndOpenPopup<VSPopup>();
        popup.Populate(CombatData);
        BattleData = CombatData.BattleData;
        PlayerUserData = CombatData.PlayerData;
        EnemyUserData = CombatData.EnemyData;
        PlayerVehicleData = Managers.Vehicle.GetVehicle(PlayerUserData.TypeID);
        EnemyVehicleData = Managers.Vehicle.GetVehicle(EnemyUserData.TypeID);
        PlayerNameLabel.text = PlayerUserData.Name;
        EnemyNameLabel.text = EnemyUserData.Name;
        // Both ships get their data and models only later, in IntroFinished.
        PlayerShip = AssetUtils.CreateChild<AirshipUnit>(PlayerSpawn, AirshipTemplate, true);
        
        EnemyShip = AssetUtils.CreateChild<AirshipUnit>(EnemySpawn, AirshipTemplate, true);

        playerStartCharge = Managers.Vehicle.GetCurrentCharge(PlayerUserData);
        enemyStartCharge = Managers.Vehicle.GetCurrentCharge(EnemyUserData);
        playerCurrentCharge = playerStartCharge;
        enemyCurrentCharge = enemyStartCharge;
    }

    public void IntroFinished() {
        PlayerShip.Populate(PlayerVehicleData, true);
        EnemyShip.Populate(EnemyVehicleData, false);

        // All turns start together and each waits its own Time plus one second, so turn order
        // comes from those times, not list order; a turn with Time 3 acts about 4 seconds after
        // the intro.
        foreach (ServiceVehicleBattleData turnData in BattleData) {
            StartCoroutine(CreateTurn(turnData));
        }

        // The first cut comes after 6 or 7 seconds.
        CameraCutTimer = UnityEngine.Random.Range(6, 8); 
    }

    private IEnumerator CreateTurn(ServiceVehicleBattleData turnData) {
        while(isPaused) {
            yield return null;
        }
        // isPaused is checked only before and after this wait; the wait itself keeps counting
        // while paused.
        yield return new WaitForSeconds(turnData.Time + 1);
        ServiceVehicleEquipmentDefinition equip = Managers.Vehicle.GetEquipment(turnData.EquipmentID);

        while(isPaused) {
            yield return null;
        }

        // The action starts once this turn's equipment art has loaded, with that art.
        bool isPlayerTurn = turnData.UserID == PlayerUserData.UserID;
        // equipmentArtAsset keeps only the last loaded art; the acting ship's DoAction receives
        // the art directly.
        Managers.Vehicle.LoadEquipment(equip, delegate (EquipmentArtAsset equipment) {
            equipmentArtAsset = equipment;
            if (isPlayerTurn) {
                StartCoroutine(PlayerShip.DoAction(EnemyShip.transform, equipment, turnData));
            } else {
                StartCoroutine(EnemyShip.DoAction(PlayerShip.transform, equipment, turnData));
            }
        });

        string log;
        if (isPlayerTurn) {
            log = "<color=\"green\">" + PlayerVehicleData.Name + "</color> hit <color=\"orange\">" + EnemyVehicleData.Name + "</color> for <color=\"red\">" + turnData.Damage + "</color> using <color=\"yellow\">" + equip.Name + "</color>";
        } else {
            log = "<color=\"orange\">" + EnemyVehicleData.Name + "</color> hit <color=\"green\">" + PlayerVehicleData.Name + "</color> for <color=\"red\">" + turnData.Damage + "</color> using <color=\"yellow\">" + equip.Name + "</color>";
        }
        // The line uses TextMeshPro rich-text color tags and is written as soon as the art is
        // requested, before the attack plays.
        CombatLogItem logItem = AssetUtils.CreateChild<CombatLogItem>(LogRoot, LogTemplate, true);
        logItem.Populate(log);

        // The round counts up when the log is written, so the outcome can begin while the last
        // attack is still animating.
        currentRound++;
    }

    private void Update() {
        if(isPaused) {
            // Pausing freezes the combat animator and makes the backgrounds kinematic and
            // disabled, which stops their Rigidbody motion.
            combatAnimator.speed = 0;
            foreach(var background in background3Ds) {
                background.GetComponent<Rigidbody>().isKinematic = true;
                background.enabled = false;
                background.speed = 0f;
            }
        }else {
            // Only the first background is checked; when it is disabled the pause branch has run.
            // speed is set before enabling because OnEnable reads it into the velocity.
            if(!background3Ds[0].enabled) {
                foreach (var background in background3Ds) {
                    background.GetComponent<Rigidbody>().isKinematic = false;
                    background.speed = 50;
                    background.enabled = true;
                }
            }

            CurrentCameraShotTime += 1 * Time.deltaTime;
            combatAnimator.speed = 1;
        }

        if (!isPaused) {
            // An empty BattleData starts the outcome on the first unpaused frame.
            if (!isBattleOver && BattleData != null && currentRound >= BattleData.Count) {
                outcome = StartCoroutine(HasOutcome());
            }
            // CurrentCameraShotTime advances only while unpaused, so a pause does not bring a cut
            // closer.
            if (CurrentCameraShotTime > CameraCutTimer && !isAR) {
                SwapCamera();
            }
        }
    }

    public void OnTapPause() {
        isPaused = !isPaused;
        pauseButtons.Toggle();
        // The fade overlay is shown exactly while paused.
        fadecloth.gameObject.SetActive(isPaused);
    }

    public void TakeDamage(bool isPlayer, float chargeLoss) {
        // isPlayer names the attacker, so false lowers the player's charge. Start 200, current 200
        // and a loss of 50 give a bar target of 150/200 = 0.75, tweened over half a second.
        if (!isPlayer) {
            playerCurrentCharge = playerCurrentCharge - chargeLoss;
            // Each step, iTween calls the onupdate method by name on this object with the tweened
            // value.
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", PlayerHealthFill.fillAmount,
                "to", playerCurrentCharge / playerStartCharge,
                "time", 0.5f,
                "onupdate", "UpdatePlayerFill",
                "onupdatetarget", this.gameObject
            ));
        } else {
            enemyCurrentCharge = enemyCurrentCharge - chargeLoss;
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", EnemyHealthFill.fillAmount,
                "to", enemyCurrentCharge / enemyStartCharge,
                "time", 0.5f,
                "onupdate", "UpdateEnemyFill",
                "onupdatetarget", this.gameObject
            ));
        }

    }

    private void UpdatePlayerFill(float value) {
        PlayerHealthFill.fillAmount = value;
    }

    private void UpdateEnemyFill(float value) {
        EnemyHealthFill.fillAmount = value;
    }

    private IEnumerator HasOutcome() {
        // Set before the first yield, so Update does not start a second outcome.
        isBattleOver = true;
        yield return new WaitForSeconds(2f);

        // IsWin decides which ship sinks; results appear two seconds after that.
        if (CombatData.IsWin) {
            EnemyShip.OnLoss();
        }
        else {
            PlayerShip.OnLoss();
        }

        yield return new WaitForSeconds(2f);

        BattleResultsPopup popup = ResourcePopup.StaticLoadAndOpenPopup<BattleResultsPopup>();
        if (popup) {
            popup.Populate(CombatData);
        }
    }

    /// <summary>
    /// Skipping sets isBattleOver, stops an outcome already under way and shows results; turn
    /// coroutines keep running.
    /// </summary>
    public void OnTapSkip() {
        isBattleOver = true;
        if (outcome != null) {
            StopCoroutine(outcome);
        }
        BattleResultsPopup popup = ResourcePopup.StaticLoadAndOpenPopup<BattleResultsPopup>();
        if (popup) {
            popup.Populate(CombatData);
        }
    }

    public void SwapCamera() {
        // Picks a different camera; with a single camera it stays on that one.
        int newcam = UnityEngine.Random.Range(0, cameras.Count);

        // CurrentCam becomes the index of the active camera, or the last active one if several
        // are, before all cameras are switched off.
        foreach(Camera cam in cameras) {
            if (cam.isActiveAndEnabled) {
                CurrentCam = cameras.IndexOf(cam);
            }
            cam.gameObject.SetActive(false);
        }
        while(cameras.Count > 1 && newcam == CurrentCam) {
            newcam = UnityEngine.Random.Range(0, cameras.Count);
        }
        cameras[newcam].gameObject.SetActive(true);
        // Integer Random.Range excludes the top value, so the next cut comes after 3, 4 or 5
        // seconds.
        CameraCutTimer = UnityEngine.Random.Range(3, 6);
        CurrentCameraShotTime = 0;
    }

    public FloatingCombatText SpawnEffectText(Transform target, bool isPlayer = true) {
        Transform textTransform = isPlayer ?
            AssetUtils.CreateChild<Transform>(canvas.transform, CombatTextTemplatePlayer.transform, true) :
            AssetUtils.CreateChild<Transform>(canvas.transform, CombatTextTemplateEnemy.transform, true);
        textTransform.gameObject.SetActive(true);
        RectTransform CanvasRect = canvas.GetComponent<RectTransform>();
        // Projects with cameras[CurrentCam], the index recorded in SwapCamera.
        Vector2 viewportPosition = cameras[CurrentCam].WorldToViewportPoint(target.position);
        // Maps viewport 0..1 to canvas coordinates centered on the middle, so on a 1920x1080
        // canvas viewport (0.75, 0.5) becomes (480, 0).
        Vector2 proportionalPosition = new Vector2(viewportPosition.x * CanvasRect.sizeDelta.x - CanvasRect.sizeDelta.x * 0.5f, viewportPosition.y * CanvasRect.sizeDelta.y - CanvasRect.sizeDelta.y * 0.5f);
        textTransform.localPosition = proportionalPosition;
        // Then lifts the text 600 world units above that point.
        textTransform.position = new Vector3(textTransform.transform.position.x, textTransform.transform.position.y + 600, textTransform.transform.position.z);
        return textTransform.GetComponent<FloatingCombatText>();
    }
}
