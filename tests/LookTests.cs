/*
 * Checks three parts of the look in one run. Each fog setting must appear unchanged in the
 * HueShift sheet's properties, and the blit must go from source to destination with pass 0. The
 * camera pass must publish a clip-to-world matrix and request depth, and a Spinner must turn at a
 * steady rate.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

public class LookTests
{
	[Fact]
	public void TheFogHandsItsSettingsToTheShaderTheCameraPassesItsMatrixAndSpinnersSpin()
	{
		var world = new World();
		world.Run("hold Space 1", "hold MouseX=3 MouseY=1 20", "wait 30");
		var fog = world.Host.Fog.settings;
		var sheet = world.Host.Context.command.LastSheet;
		Assert.Equal("Hidden/Custom/HueShift", sheet.shader.name);
		var values = sheet.properties.Values;
		Assert.Equal((float)fog.fogPower, values["_FogPower"]);
		Assert.Equal((Color)fog.skyCol, values["_SkyColor"]);
		Assert.Equal((float)fog.depthWeight, values["_DepthWeight"]);
		Assert.Equal((float)fog.maxHeight, values["_MaxHeight"]);
		Assert.Equal((float)fog.skyboxOffset, values["_SkyboxOffset"]);
		Assert.Equal((float)fog.distanceBlend, values["_DistanceBlend"]);
		Assert.Equal((float)fog.nearPush, values["_NearPush"]);
		Assert.Same(fog.depthColour.value, values["_FogTex"]);
		var command = world.Host.Context.command;
		// The context's identifiers carry the names "source" and "destination", so comparing names
		// is enough.
		Assert.Equal(("source", "destination", 0), (command.LastSource.name, command.LastDestination.name, command.LastPass));

		var pass = Object.FindObjectsOfType<CameraPassThrough>().Single();
		// Clip-to-world is camera-to-world times the inverse projection; each of the 16 entries
		// may differ from it by 0.01.
		var expected = pass.cam.cameraToWorldMatrix * pass.cam.projectionMatrix.inverse;
		var actual = Shader.GetGlobalMatrix("_MatrixHClipToWorld");
		for (int r = 0; r < 4; r++)
			for (int c = 0; c < 4; c++) Assert.InRange(actual[r, c] - expected[r, c], -0.01f, 0.01f);
		Assert.Equal(DepthTextureMode.Depth, pass.cam.depthTextureMode);

		var spinner = Object.FindObjectOfType<Spinner>().transform;
		float angle = spinner.localEulerAngles.y;
		world.Run("wait 50");
		// 30 degrees after 50 waits and 390 after 650 keep the same rate of 0.6 per wait;
		// Mathf.Repeat folds the expected angle into 0..360, as Euler angles read back.
		Assert.Equal(Mathf.Repeat(angle + 30f, 360f), spinner.localEulerAngles.y, 1);
		world.Run("wait 600");
		Assert.Equal(Mathf.Repeat(angle + 390f, 360f), spinner.localEulerAngles.y, 1);
		// The spinner's own timer field must also stay within 0..360.
		Assert.InRange(World.Field<float>(spinner.GetComponent<Spinner>(), "timer"), 0f, 360f);
	}
}
