/*
 * Replaces the camera's projection every frame with an off-centre perspective frustum that keeps
 * the frustum size Unity first computed and shifts it by xOffset and yOffset. Awake resets the
 * projection to Unity's own and derives the near-plane width and height from it. LateUpdate then
 * builds the left, right, bottom and top edges from those sizes and the offsets, and writes the
 * matrix from PerspectiveOffCenter. The class also runs in edit mode, so the shifted view appears
 * in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraProjectionMatrix : MonoBehaviour
{
    public Camera perspectiveCamera;
    public float xOffset = -0.045f;
    public float yOffset;
    /// <summary>
    /// w and h are measured once in Awake, so later changes to field of view or aspect are not
    /// picked up.
    /// </summary>
    float w, h;
    float left, right, bottom, top;

    void Awake()
    {
        // Reset projection matrix to get the values from Unity when it creates the initial projection matrix based 
        // on the other Unity camera values
        perspectiveCamera.ResetProjectionMatrix();
        Matrix4x4 retrievedProjectionMatrix = perspectiveCamera.projectionMatrix;

        // As per the answer at: http://gamedev.stackexchange.com/a/121241, you can pull out what the 
        // width and height of the ortho top are, given the projection matrix is of the form of ortho:
        // 2/w  0   0   0
        // 0   2/h  0   0
        // 0    0   A   B
        // 0    0   -1  0
        // where A is a calculation you do (but is Zero when its a 2D projection matrix)
        // and B is a calculation you do (but is not used when its a 2D projection matrix)
        // Reference: http://stackoverflow.com/a/27205041
        w = 2 * perspectiveCamera.nearClipPlane / retrievedProjectionMatrix.m00;
        // For example, a near plane of 0.3 and m11 of 1.732 give h of about 0.346, the height of
        // the near-plane rectangle.
        h = 2 * perspectiveCamera.nearClipPlane / retrievedProjectionMatrix.m11;
    }

    #region Update
    // Update is called once per frame
    void LateUpdate()
    {
        // You can figure out left, right, bottom, top based on the screen center and the screen 
        // width - http://gamedev.stackexchange.com/a/121241 and width and height of the ortho top
        left = -w / 2 - xOffset;
        // The width stays the same and only the centre moves. With w 0.4 and xOffset -0.045, left
        // is -0.155 and right is 0.245.
        right = left + w;
        bottom = -h / 2 - yOffset;
        top = bottom + h;

        Camera cam = perspectiveCamera;
        Matrix4x4 m = PerspectiveOffCenter(left, right, bottom, top, cam.nearClipPlane, cam.farClipPlane);
        cam.projectionMatrix = m;
    }
    #endregion // Update

    static Matrix4x4 PerspectiveOffCenter(float left, float right, float bottom, float top, float near, float far)
    {
        float x = 2.0f * near / (right - left);
        float y = 2.0f * near / (top - bottom);
        float a = (right + left) / (right - left);
        float b = (top + bottom) / (top - bottom);
        // c and d map depth from near to far onto the -1 to 1 clip range, and e copies -z into w
        // for the perspective divide.
        float c = -(far + near) / (far - near);
        float d = -(2.0f * far * near) / (far - near);
        float e = -1.0f;

        Matrix4x4 m = new Matrix4x4();
        m[0, 0] = x; m[0, 1] = 0; m[0, 2] = a; m[0, 3] = 0;
        m[1, 0] = 0; m[1, 1] = y; m[1, 2] = b; m[1, 3] = 0;
        m[2, 0] = 0; m[2, 1] = 0; m[2, 2] = c; m[2, 3] = d;
        m[3, 0] = 0; m[3, 1] = 0; m[3, 2] = e; m[3, 3] = 0;
        return m;
    }
}
