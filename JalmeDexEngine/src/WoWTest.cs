/*
 * Feeds a second and a third directional light into shaders through global properties instead of
 * Unity lighting. Both components also run in the editor. Start forces the attached Light to
 * directional and disables it, so only its transform, colour and intensity are read. OnEnable and
 * OnDisable switch a global on/off flag. Update resends direction and colour only when they differ
 * from static cached values, which every instance of the same class shares.
 */
using UnityEngine;
using System.Diagnostics.Tracing;
using UnityEngine.SceneManagement;



[ExecuteInEditMode]
[RequireComponent(typeof(Light))]
public class SecondLight : MonoBehaviour
{
    /// <summary>
    /// Static caches are shared across instances of SecondLight, so several instances write the
    /// same globals.
    /// </summary>
    private static Vector3 m_LightDir = Vector3.zero;
    private static Color m_LightColor = Color.black;
    private static Color m_ShaderColor = Color.black;
    private static float m_Intensity = 0;
    private Light light;
    // Use this for initialization
    void Start()
    {
        light = transform.GetComponent<Light>();
        light.type = LightType.Directional;
        light.enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (enabled)
        {
            //setDirection
            Vector3 dir = transform.TransformDirection(new Vector3(0, 0, -1));
            if (m_LightDir != dir)
            {
                Shader.SetGlobalInt("_SecondLight", 1);
                m_LightDir = dir;
                Shader.SetGlobalVector("_SecondLightDir", m_LightDir);
            }

            //setcolor
            if (light.intensity != m_Intensity || light.color != m_LightColor)
            {
                Shader.SetGlobalInt("_SecondLight", 1);
                m_LightColor = light.color;
                m_Intensity = light.intensity;
                // Colour is premultiplied by intensity and sent in linear space. For example,
                // white at intensity 0.5 gives 0.5 in gamma, which is about 0.214 in linear.
                m_ShaderColor = m_LightColor * m_Intensity;
                Shader.SetGlobalColor("_SecondLightColor", m_ShaderColor.linear);
            }
        }
    }
    void OnEnable()
    {
        Shader.SetGlobalInt("_SecondLight", 1);
    }
    void OnDisable()
    {
        Shader.SetGlobalInt("_SecondLight", 0);
        // Resetting the colour cache makes the next enable resend the colour of any non-black
        // light. The direction cache is kept, so an unchanged direction is not resent.
        m_LightColor = m_ShaderColor = Color.black;
        m_Intensity = 0;
    }

}
/// <summary>
/// Works as SecondLight does, but writes the _ThirdLight properties and keeps its own separate
/// static caches.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(Light))]
public class ThirdLight : MonoBehaviour
{
    private static Vector3 m_LightDir = Vector3.zero;
    private static Color m_LightColor = Color.black;
    private static Color m_ShaderColor = Color.black;
    private static float m_Intensity = 0;
    private Light light;
    // Use this for initialization
    void Start()
    {
        light = transform.GetComponent<Light>();
        light.type = LightType.Directional;
        light.enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (enabled)
        {
            //setDirection
            Vector3 dir = transform.TransformDirection(new Vector3(0, 0, -1));
            if (m_LightDir != dir)
            {
                Shader.SetGlobalInt("_ThirdLight", 1);
                m_LightDir = dir;
                Shader.SetGlobalVector("_ThirdLightDir", m_LightDir);
            }

            //setcolor
            if (light.intensity != m_Intensity || light.color != m_LightColor)
            {
                Shader.SetGlobalInt("_ThirdLight", 1);
                m_LightColor = light.color;
                m_Intensity = light.intensity;
                // Colour is premultiplied by intensity and sent in linear space, as in
                // SecondLight.
                m_ShaderColor = m_LightColor * m_Intensity;
                Shader.SetGlobalColor("_ThirdLightColor", m_ShaderColor.linear);
            }
        }
    }
    void OnEnable()
    {
        Shader.SetGlobalInt("_ThirdLight", 1);
    }
    void OnDisable()
    {
        Shader.SetGlobalInt("_ThirdLight", 0);
        m_LightColor = m_ShaderColor = Color.black;
        m_Intensity = 0;
    }

}
