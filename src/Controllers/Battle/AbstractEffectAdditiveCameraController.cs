/*
 * A base for battle-screen components that stretch a monitor mesh over a camera's view. Initialize
 * resets the mesh object's transform, then moves the mesh's first four vertices onto the corners
 * of the given camera's viewport in world space.
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Utils.Extensions;

/// <summary>
/// このクラスの継承クラスは、戦闘画面のAdditiveカメラにAttachすることを前提としています。
/// </summary>
namespace Selririx.Moefan.Controllers.Battle
{
    public abstract class AbstractEffectAdditiveCameraController : SelririxMonoBehaviour
    {
        public Camera camera;
        public MeshFilter monitorMeshFilter;

        public void Initialize(Camera cam)
        {
            // 状態を初期化
            monitorMeshFilter.transform.position = Vector3.zero;
            // An identity transform makes local vertex coordinates equal world coordinates.
            // Without it, the world points written below would not line up with the camera.
            monitorMeshFilter.transform.rotation = Quaternion.identity;
            monitorMeshFilter.transform.localScale = Vector3.one;

            // 頂点情報を取得
            var vertices = monitorMeshFilter.mesh.vertices;

            // The sign of each vertex picks its corner. For example, a vertex at (-0.5, 0.5) maps
            // to viewport (0, 1), the top-left corner. Only x and y are replaced and z is kept.
            // The mesh needs at least four vertices.
            for (var i = 0; i < 4; i++)
            {
                Debug.Log("old vertices[{0}]: {1}".Formats(i, vertices[i]));
                var resultViewportPoint = new Vector2(vertices[i].x > 0 ? 1 : 0, vertices[i].y > 0 ? 1 : 0);
                var resultWorldPoint = cam.ViewportToWorldPoint(resultViewportPoint);
                vertices[i].x = resultWorldPoint.x;
                vertices[i].y = resultWorldPoint.y;
                Debug.Log("new vertices[{0}]: {1}".Formats(i, vertices[i]));
            }

            // The edited array has to be assigned back to the mesh to take effect.
            // RecalculateBounds then updates the bounds to the new extent.
            monitorMeshFilter.mesh.vertices = vertices;
            monitorMeshFilter.mesh.RecalculateBounds();
        }
    }
}
