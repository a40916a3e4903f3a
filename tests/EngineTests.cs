/*
 * Adds RotateMe to a fresh object, runs the host loop and expects a narrow y-angle band and no
 * logged errors.
 */
using UnityEngine;
using Xunit;

public class EngineTests
{
	[Fact]
	public void RotateMe_turns_its_object_over_frames()
	{
		Start.Fresh();
		GameObject spinner = new GameObject("spinner");
		spinner.AddComponent<RotateMe>();
		Host.Run(1f, 0.1f);
		Assert.InRange(spinner.transform.localEulerAngles.y, 4.2f, 4.35f);
		Assert.Empty(Host.Errors);
	}
}
