/*
 * Each frame, even in edit mode, gives shaders a clip-to-world matrix for the camera and sets the
 * camera's depth texture mode.
 */
using UnityEngine;
using UnityEngine.Rendering;

[ExecuteInEditMode]
public class CameraPassThrough : MonoBehaviour {
    public Camera cam;
    public DepthTextureMode depthMode;

    private void Update()
    {
        if (cam == null)
            return;
        
        Matrix4x4 camToWorld = cam.cameraToWorldMatrix;
        Matrix4x4 projMatrix = GL.GetGPUProjectionMatrix(cam.projectionMatrix, false);
        // Inverting the GPU-adjusted projection takes clip space back to view space, and the
        // camera-to-world matrix then carries that into world space.
        Matrix4x4 clipToWorld = camToWorld * projMatrix.inverse;
        
        Shader.SetGlobalMatrix("_MatrixHClipToWorld", clipToWorld);

        cam.depthTextureMode = depthMode;
    }
}
