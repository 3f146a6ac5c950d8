/*
 * Settings for a custom post-processing effect that runs before the built-in stack. Each value is
 * exposed in the inspector, and HueShiftRenderer copies all of them into its shader each time it
 * renders.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

[Serializable]
[PostProcess (typeof(HueShiftRenderer), PostProcessEvent.BeforeStack, "Custom/HueShift", true)]
public sealed class HueShift : PostProcessEffectSettings
{
    [Range(1f, 5f)]
    public FloatParameter fogPower = new FloatParameter() { value = 0.5f };
    
    [Range(0f, 5f)]
    public FloatParameter depthWeight  = new FloatParameter() { value = 0.5f };

    /// <summary>
    /// Sent to the shader as _MaxHeight; the next value goes out as _SkyboxOffset.
    /// </summary>
    public FloatParameter maxHeight  = new FloatParameter() { value = 10.0f };
    public FloatParameter skyboxOffset  = new FloatParameter() { value = 10.0f };
    
    public ColorParameter skyCol = new ColorParameter() {value = new UnityEngine.Color(0,0,0,1)};
    
    [Header("Depth")]
    public FloatParameter distanceBlend  = new FloatParameter() { value = 10.0f };
    public FloatParameter nearPush  = new FloatParameter() { value = 10.0f };
    /// <summary>
    /// The shader receives this texture as _FogTex.
    /// </summary>
    public TextureParameter depthColour = new TextureParameter();

}
