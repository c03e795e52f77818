/*
 * Owns the single gameplay CameraController and switches what it follows through game events.
 * Level init attaches it to the scene camera named "Main Camera" and starts battle updates. A
 * player spawn makes it follow that player, while player death or a game-mode change hand it to a
 * safe root. LateUpdate and FixedUpdate forward only while a battle is active.
 */
using ArrayExtension;
using UnityEngine;

public class CameraManager
{
    public CameraController MainCamera;

    public CamTrackPlayer CamTrackPlayer;

    /// <summary>
    /// Parented to the host; it holds a fixed pose for the camera whenever no live player is
    /// followed.
    /// </summary>
    Transform m_MainCameraSafeRoot;

    bool m_IsBattleActive;

    public CameraManager(Transform host)
    {
        m_IsBattleActive = false;

        m_MainCameraSafeRoot = new GameObject("CameraSafeRoot").transform;
        m_MainCameraSafeRoot.SetParent(host);

        SpawnMainCamera();
    }

    void SpawnMainCamera()
    {
        MainCamera = new CameraController();

        SetCameraDefaults(MainCamera);

        MainCamera.Initialize();

        GameEvents.OnPlayerSpawn.Subscribe(GameEventFlag.Global, p =>
        {
            MainCamera.RootTransform = p.Player.transform;
            MainCamera.Reset();
            MainCamera.SetupInitialRotation(p.Player.transform.rotation.eulerAngles);

            // One-shot battle subscription: on death the safe root copies the player's last pose
            // and the camera follows it instead.
            p.Player.OnDeath.Subscribe(GameEventFlag.BattleOneCall, e =>
            {
                m_MainCameraSafeRoot.position = p.Player.transform.position;
                m_MainCameraSafeRoot.rotation = p.Player.transform.rotation;
                MainCamera.RootTransform = m_MainCameraSafeRoot;
            });
        });

        // Stops forwarded updates and removes Battle-flagged camera handlers before the mode
        // switch.
        GameEvents.OnPreChangeGameMode.Subscribe(GameEventFlag.Global, e =>
        {
            m_IsBattleActive = false;
            MainCamera.RootTransform = m_MainCameraSafeRoot;
            MainCamera.OnCameraUpdate.CleanUp(GameEventFlag.Battle);
            MainCamera.OnCameraOverride.CleanUp(GameEventFlag.Battle);
            MainCamera.Reset();
        });

        GameEvents.OnLevelInit.Subscribe(GameEventFlag.Global, e =>
        {
            // Looks up the scene camera by its exact name and copies its pose into the safe root
            // before attaching.
            var mainCamera = Camera.allCameras.Find(cam => (cam.name.Equals("Main Camera")));
            m_IsBattleActive = true;
            m_MainCameraSafeRoot.position = mainCamera.transform.position;
            m_MainCameraSafeRoot.rotation = mainCamera.transform.rotation;

            SetCameraDefaults(MainCamera);
            MainCamera.SetupInitialRotation(m_MainCameraSafeRoot.rotation.eulerAngles);
            MainCamera.Attach(mainCamera);
        });
    }

    /// <summary>
    /// Also reapplied at level init, which points the camera back at the safe root.
    /// </summary>
    void SetCameraDefaults(CameraController camera)
    {
        camera.Distance = 2.5f;
        camera.MinXRotation = -60f;
        camera.MaxXRotation = 60;
        camera.MinYRotation = -20f;
        camera.MaxYRotation = 30;
        camera.CamOffsetSpeed = 2f;
        camera.StandartCameraOffset = new Vector3(0, 1.5f, 0);
        camera.DefaultFov = 60;
        camera.FireFov = 25;
        camera.SniperFov = 12.0f;
        camera.FovTime = 0.2f;
        camera.AimZoomFactor = 0.5f;
        camera.RootTransform = m_MainCameraSafeRoot;
    }

    public void LateUpdate()
    {
        if (m_IsBattleActive)
        {
            MainCamera.LateUpdate();
        }
    }

    public void FixedUpdate()
    {
        if (m_IsBattleActive)
        {
            MainCamera.FixedUpdate();
        }
    }
}
