/*
 * Renders the HueShift effect. It fetches a property sheet for the hidden HueShift shader, copies
 * each setting into it under the shader's property names, and blits the source to the destination
 * with the sheet's first pass.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;


public sealed class HueShiftRenderer : PostProcessEffectRenderer<HueShift>
{
    public override void Render(PostProcessRenderContext context)
    {
        // The post-processing stack keeps one property sheet per shader, so this call reuses the
        // same sheet each frame.
        var sheet = context.propertySheets.Get(Shader.Find("Hidden/Custom/HueShift"));
        sheet.properties.SetFloat("_FogPower", settings.fogPower);
        sheet.properties.SetColor("_SkyColor", settings.skyCol);
             
        sheet.properties.SetFloat("_DepthWeight", settings.depthWeight);
        sheet.properties.SetFloat("_MaxHeight", settings.maxHeight);
        sheet.properties.SetFloat("_SkyboxOffset", settings.skyboxOffset);
        sheet.properties.SetFloat("_DistanceBlend", settings.distanceBlend);
        sheet.properties.SetFloat("_NearPush", settings.nearPush);

        sheet.properties.SetTexture("_FogTex", settings.depthColour);
        
        // Draws one fullscreen triangle with pass 0, which writes the processed image into the
        // stack's destination.
        context.command.BlitFullscreenTriangle(context.source, context.destination, sheet, 0);
    }
}
