/*
 * A debug display that shows mMat's shader name and the main camera's rendering path in two
 * on-screen text fields.
 */
using UnityEngine;

public class ShaderTest : MonoBehaviour
{
    public string shaderName;
    public Material mMat;

    // Use this for initialization
    void Start()
    {
        shaderName = mMat.shader.name;
    }

    void OnGUI()
    {
        GUI.TextField(new Rect(0,0,100,100),shaderName);
        GUI.TextField (new Rect (0, 100, 100, 100), Camera.main.renderingPath.ToString());
    }
}
