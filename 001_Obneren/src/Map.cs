using DG.Tweening;
using QFramework;
using UnityEngine;
using UnityEngine.Events;
using ResolutionMagic;

public class Map : NormalQController
{
    /// <summary>
    /// Set in Awake; with more than one Map, the last to wake wins.
    /// </summary>
    public static Map Instance;

    [SerializeField] private Camera mainCamera;
    [SerializeField] private float dragSpeed = 2f;
    [SerializeField] private float smoothTime = 0.1f;
    /// <summary>
    /// Must be ordered left to right, because the first and last x values are used as the drag
    /// bounds.
    /// </summary>
    [SerializeField] private Transform[] maps;
    [SerializeField] private float map1Width = 25.3f; // Map1的实际宽度
    [SerializeField] private float map2Width = 25.96f; // Map2的实际宽度

    private Vector3 cameraVelocity;
    private bool isDragging = false;
    private Vector3 lastMousePosition;
    private float cameraX;
    private float cameraHorizontalExtent;
    private float deltaX; // 用于控制拖动方向
    private float map1InitialXPos; // Map1初始位置的X坐标
    private float map2InitialXPos; // Map2初始位置的X坐标
    private float mapDistance; // 两个地图之间的距离
    private bool canDrag;
    public bool ClickCustomer = false;

    [SerializeField] private GameObject littleGames;
    [SerializeField] private GameObject frontLittleGames;
    [SerializeField] private GameObject littleGamesComingSoon;
    [SerializeField] private GameObject frontLittleGamesComingSoon;

    /// <summary>
    /// Passes 1 near the last map's end and 0 near the first map's end.
    /// </summary>
    public UnityAction<int> OnDragToEdge;

    private Vector3 currentMousePosition;
    private Vector3 targetPosition;

    private void Awake()
    {
        Instance = this;
        ResolutionMagic.ResolutionManager.CameraZoomChanged += OnCameraZoomChanged;
    }

    // The event is static, so the handler is removed with the map.
    private void OnDestroy()
    {
        ResolutionMagic.ResolutionManager.CameraZoomChanged -= OnCameraZoomChanged;
    }

    private void Start()
    {
        var model = this.GetModel<TaskModel>();
        model.CurTaskSort.RegisterWithInitValue(sort=>
        {
            // Recomputed on each task change, and once at start through the init value.
            canDrag = model.IsFeatureUnlock(UnlockFeatureType.Backyard);
        }).UnRegisterWhenGameObjectDestroyed(this.gameObject);
        
        bool isDemoOrPlayTest = GameManager.Instance.IsDemo || GameManager.Instance.IsPlaytest;
        // Demo and playtest builds hide the mini-games and show the "coming soon" objects; other
        // builds do the reverse.
        littleGames.SetActive(!isDemoOrPlayTest);
        frontLittleGames.SetActive(!isDemoOrPlayTest);
        
        littleGamesComingSoon.SetActive(isDemoOrPlayTest);
        frontLittleGamesComingSoon.SetActive(isDemoOrPlayTest);
    }

    public void ChangeMap(int index, System.Action callback)
    {
        // Only x is tweened, over 0.5 seconds; the callback runs after arrival, and index must be
        // inside `maps`.
        mainCamera.transform.DOMoveX(maps[index].position.x, 0.5f)
            .OnComplete(() => { callback?.Invoke(); });
    }
    //屏幕缩放后 重置地图 背景扩宽
    private void OnCameraZoomChanged(float previousSize, float newSize)
    {
        float cameraPosY = mainCamera.transform.position.y;
        float cameraPosX = mainCamera.transform.position.x;
        float halfScreenHeight = mainCamera.orthographicSize;
        // Visible half-width is the orthographic size times the aspect ratio; for example, size 5
        // at 1920x1080 gives about 8.89.
        float halfScreenWidth = mainCamera.orthographicSize * (float)Screen.width / Screen.height;
        float bottomY = cameraPosY - halfScreenHeight;
        float leftX = cameraPosX - halfScreenWidth;
        // 更新地图位置
        transform.position = new Vector3(leftX + map1Width / 2 - 0.5f, bottomY, transform.position.z);
    }

    private void Update()
    {
        if (GameManager.Instance.IsUIOverlay() || !canDrag || ClickCustomer)
            return;
        HandleDragInput();
    }

    private void HandleDragInput()
    {
        // Above 300 pixels of screen height the whole frame is skipped, press and release checks
        // included.
        if (Input.mousePosition.y > 300) return;
        if (Input.GetMouseButtonDown(0))
        {
            isDragging = true;
            lastMousePosition = Input.mousePosition;
        }

        // A release counts either from the up event or from the button no longer being held.
        if (Input.GetMouseButtonUp(0) || isDragging && !Input.GetMouseButton(0))
        {
            isDragging = false;
        }

        if (isDragging)
        {
            currentMousePosition = Input.mousePosition;
            // Pixel movement is scaled by dragSpeed and frame time; for example, 50 px at speed 2
            // and 0.016 s gives a deltaX of 1.6.
            deltaX = (currentMousePosition.x - lastMousePosition.x) * dragSpeed * Time.deltaTime;

            // 计算新的摄像机位置
            targetPosition = this.mainCamera.transform.position;
            // Dragging the mouse right moves the camera left, so the scene follows the finger.
            targetPosition.x -= deltaX; // 摄像机移动方向与鼠标移动方向相反
            targetPosition.x = Mathf.Clamp(targetPosition.x, maps[0].position.x,
                maps[^1].position.x);

            //往右滑
            if (deltaX < 0)
            {
                // A negative deltaX moves the camera right; within 5 units of the last anchor, the
                // edge event fires with 1.
                if (targetPosition.x > maps[^1].position.x - 5)
                {
                    OnDragToEdge?.Invoke(1);
                }
            }
            else
            {
                // Only a real rightward mouse move within 5 units of the first anchor fires with
                // 0; zero movement fires nothing.
                if (deltaX > 0 && targetPosition.x < maps[0].position.x + 5)
                {
                    OnDragToEdge?.Invoke(0);
                }
            }

            // Eases toward the target instead of snapping; cameraVelocity carries the damping
            // state between frames.
            this.mainCamera.transform.position =
                Vector3.SmoothDamp(this.mainCamera.transform.position, targetPosition, ref cameraVelocity, smoothTime);

            // Stored every frame, so each delta measures only one frame's movement.
            lastMousePosition = currentMousePosition;
        }
    }
}
