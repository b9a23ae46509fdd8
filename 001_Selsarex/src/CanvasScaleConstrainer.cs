/*
 * Keeps a canvas fitted to the screen. For screen-space canvases, FixedUpdate makes the
 * CanvasScaler match width or height depending on whether the screen is narrower than the
 * reference resolution. For world-space canvases, Update rescales the rect each frame so it fills
 * the world camera's view at planeDistance, and OnEnable switches the canvas to ScreenSpaceCamera
 * for one frame before returning it to WorldSpace.
 */
using UnityEngine;
using UnityEngine.UI;
using MyBox;
using Cysharp.Threading.Tasks;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(CanvasScaler))]
public class CanvasScaleConstrainer : MonoBehaviour
{
    [SerializeField]
    private bool worldSpaceToScreenSpace = true;

    [SerializeField]
    [MustBeAssigned]
    private RectTransform rectTransform;

    [SerializeField]
    [MustBeAssigned]
    private Canvas canvas;

    [SerializeField]
    [MustBeAssigned]
    private CanvasScaler canvasScaler;

    void ConstrainCanvasScaler()
    {
        if (canvas.renderMode == RenderMode.WorldSpace)
            return;

        float screenAspectRatio = (float)Screen.width / Screen.height;
        float referenceAspectRatio = canvasScaler.referenceResolution.x / canvasScaler.referenceResolution.y;

        // A 4:3 screen (1.33) against a 1920x1080 reference (1.78) is narrower, so width is
        // matched (0); a wider screen matches height (1).
        if (screenAspectRatio < referenceAspectRatio)
        {
            canvasScaler.matchWidthOrHeight = 0f;
        }
        else
        {
            canvasScaler.matchWidthOrHeight = 1f;
        }
    }
    /// <summary>
    /// Returns false on every path, including after the mode switch, so the result carries no
    /// information.
    /// </summary>
    public async UniTask<bool> TryCalibrateWorldSpaceToScreenSpaceScale()
    {
        if (!worldSpaceToScreenSpace)
            return false;

        if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
            return false;

        if (canvas.renderMode == RenderMode.ScreenSpaceCamera)
            return false;

        // Only reached when the canvas is in WorldSpace, since the other two modes return above,
        // so setting WorldSpace afterward restores the mode it had.
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        await UniTask.WaitForEndOfFrame(this);
        canvas.renderMode = RenderMode.WorldSpace;

        return false;
    }

    void TryUpdateWorldSpaceToScreenSpaceScale()
    {
        if (!worldSpaceToScreenSpace)
            return;

        if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
            return;

        if (canvas.renderMode == RenderMode.ScreenSpaceCamera)
            return;

        // The camera's aspect is forced to the current screen ratio before being read below, so
        // the scale follows window resizes.
        canvas.worldCamera.aspect = (float)Screen.width / Screen.height;

        float cameraFOV = canvas.worldCamera.fieldOfView;
        float cameraAspect = canvas.worldCamera.aspect;

        // Camera.fieldOfView is the vertical angle, so this is the visible height at
        // planeDistance: FOV 60 at distance 10 gives 2*10*tan(30°) ≈ 11.55, and times a 16:9
        // aspect gives a width of about 20.53.
        float canvasHorizontalScale = (2.0f * canvas.planeDistance * Mathf.Tan(cameraFOV * 0.5f * Mathf.Deg2Rad));
        float canvasVerticalScale = canvasHorizontalScale * cameraAspect;

        // Each visible extent is divided by the rect's size in canvas units, e.g. 20.53 / 1920 ≈
        // 0.0107 per unit; z reuses the x factor.
        float scaleXAmount = canvasVerticalScale / rectTransform.rect.size.x;
        float scaleYAmount = canvasHorizontalScale / rectTransform.rect.size.y;

        rectTransform.localScale = new Vector3(scaleXAmount, scaleYAmount, scaleXAmount);
    }

    void OnEnable()
    {
        TryCalibrateWorldSpaceToScreenSpaceScale().Forget();
    }

    void FixedUpdate()
    {
        ConstrainCanvasScaler();
    }

    void Update()
    {
        TryUpdateWorldSpaceToScreenSpaceScale();
    }
}
