// Stand-in for UnityEngine.RectTransformUtility (Unity engine API): screen points to a RectTransform's
// local space, through the camera's orthographic mapping (or pixels as world units when there is no camera).
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>
        /// cam null means a Screen Space Overlay canvas, whose world units are screen pixels. With a camera,
        /// the point is taken where its ray meets the rectangle's plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam,
            out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (rect == null)
            {
                return false;
            }
            Vector3 world;
            if (cam == null)
            {
                world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            }
            else
            {
                float depth = rect.position.z - cam.transform.position.z;
                world = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, depth));
            }
            Vector3 local = rect.InverseTransformPoint(world);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }
    }
}
