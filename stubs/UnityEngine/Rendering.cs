// Stand-in for Unity: camera, shaders, post-processing and UI that keep what is set on them. No renderer.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000, aspect = 16f / 9f;
		public DepthTextureMode depthTextureMode;
		/// <summary>Camera space looks down -z, as in OpenGL.</summary>
		public Matrix4x4 cameraToWorldMatrix => Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one) * Matrix4x4.Scale(new Vector3(1, 1, -1));
		public Matrix4x4 projectionMatrix => Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
	}

	public static class GL
	{
		/// <summary>The stand-in's GPU takes the OpenGL convention as it is.</summary>
		public static Matrix4x4 GetGPUProjectionMatrix(Matrix4x4 proj, bool renderIntoTexture) => proj;
	}

	public class Texture : Object { }

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> Shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, Matrix4x4> Globals = new Dictionary<string, Matrix4x4>();
		/// <summary>
		/// Any name gives a shader, created and cached on first use, while Unity returns null for a
		/// name it cannot find.
		/// </summary>
		public static Shader Find(string name) => Shaders.TryGetValue(name, out var s) ? s : Shaders[name] = new Shader { name = name };
		public static void SetGlobalMatrix(string name, Matrix4x4 value) => Globals[name] = value;
		public static Matrix4x4 GetGlobalMatrix(string name) => Globals.TryGetValue(name, out var m) ? m : Matrix4x4.identity;
		internal static void Reset() => Globals.Clear();
	}

	public class MaterialPropertyBlock
	{
		public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
		public void SetFloat(string name, float value) => Values[name] = value;
		public void SetColor(string name, Color value) => Values[name] = value;
		public void SetTexture(string name, Texture value) => Values[name] = value;
	}

	public class CanvasGroup : Component
	{
		float _alpha = 1;
		/// <summary>Kept within 0..1.</summary>
		public float alpha { get => _alpha; set => _alpha = Mathf.Clamp01(value); }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour { public Color color = Color.white; }
	public class Text : Graphic { public string text = ""; }
	public class Image : Graphic { }

	public static class LayoutRebuilder
	{
		/// <summary>No layout here: the host stacks the rows.</summary>
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
	}
}

namespace UnityEngine.Rendering
{
	public struct RenderTargetIdentifier
	{
		public string name;
		public RenderTargetIdentifier(string name) { this.name = name; }
		public override string ToString() => name;
	}

	public class CommandBuffer
	{
		public RenderTargetIdentifier LastSource, LastDestination;
		public PostProcessing.PropertySheet LastSheet;
		public int LastPass = -1, BlitCount;
	}
}

namespace UnityEngine.Rendering.PostProcessing
{
	public enum PostProcessEvent { BeforeTransparent, BeforeStack, AfterStack }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class PostProcessAttribute : Attribute
	{
		public readonly Type renderer;
		public readonly PostProcessEvent eventType;
		public readonly string menuItem;
		public PostProcessAttribute(Type renderer, PostProcessEvent eventType, string menuItem, bool allowInSceneView = true)
		{ this.renderer = renderer; this.eventType = eventType; this.menuItem = menuItem; }
	}

	public class ParameterOverride<T>
	{
		public T value;
		public static implicit operator T(ParameterOverride<T> p) => p.value;
	}
	[Serializable] public class FloatParameter : ParameterOverride<float> { }
	[Serializable] public class ColorParameter : ParameterOverride<Color> { }
	[Serializable] public class TextureParameter : ParameterOverride<Texture> { }

	public class PostProcessEffectSettings : ScriptableObject { }
	public sealed class Vignette : PostProcessEffectSettings { public FloatParameter opacity = new FloatParameter { value = 1 }; }

	public class PostProcessProfile : ScriptableObject
	{
		public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();
		public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
		{
			outSetting = settings.Find(s => s is T) as T;
			return outSetting != null;
		}
	}

	public class PostProcessVolume : MonoBehaviour { public PostProcessProfile profile; }

	public abstract class PostProcessEffectRenderer<T> where T : PostProcessEffectSettings
	{
		public T settings { get; set; }
		public abstract void Render(PostProcessRenderContext context);
	}

	public class PropertySheet { public readonly MaterialPropertyBlock properties = new MaterialPropertyBlock(); public Shader shader; }

	public class PropertySheetFactory
	{
		readonly Dictionary<Shader, PropertySheet> _sheets = new Dictionary<Shader, PropertySheet>();
		public PropertySheet Get(Shader shader) => _sheets.TryGetValue(shader, out var s) ? s : _sheets[shader] = new PropertySheet { shader = shader };
	}

	public class PostProcessRenderContext
	{
		public PropertySheetFactory propertySheets = new PropertySheetFactory();
		public CommandBuffer command = new CommandBuffer();
		public RenderTargetIdentifier source = new RenderTargetIdentifier("source"), destination = new RenderTargetIdentifier("destination");
	}

	public static class RuntimeUtilities
	{
		/// <summary>
		/// Records the last source, destination, sheet and pass and counts the calls, where the
		/// post-processing package queues a fullscreen draw.
		/// </summary>
		public static void BlitFullscreenTriangle(this CommandBuffer cmd, RenderTargetIdentifier source, RenderTargetIdentifier destination, PropertySheet sheet, int pass)
		{
			cmd.LastSource = source; cmd.LastDestination = destination; cmd.LastSheet = sheet; cmd.LastPass = pass; cmd.BlitCount++;
		}
	}
}
