using UnityEngine;
using Xunit;

public class StreetStyleTests : EngineTest
{
	// An L: 3 along x, then 4 up y; total 7.
	static SplineData MakeL()
	{
		SplineData data = ScriptableObject.CreateInstance<SplineData>();
		data.m_Segments = new[] { new Vector3(0f, 0f, 0f), new Vector3(3f, 0f, 0f), new Vector3(3f, 4f, 0f) };
		return data;
	}

	[Fact]
	public void SplineLengthsAreCumulativeAlongThePoints()
	{
		SplineData data = MakeL();

		Assert.Equal(new[] { 0f, 3f, 7f }, data.m_SegmentsLength);
		Assert.Equal(7f, data.m_TotalSegmentsLength);
	}

	[Fact]
	public void ClosestTIsTheShareOfLengthUpToTheNearestPointClampedAtTheEnds()
	{
		SplineData data = MakeL();

		Assert.Equal(1.5f / 7f, data.closestTOnSpline(new Vector3(1.5f, -1f, 0f)), 4);
		Assert.Equal(3f / 7f, data.closestTOnSpline(new Vector3(3.5f, -0.5f, 0f)), 4);
		Assert.Equal(5f / 7f, data.closestTOnSpline(new Vector3(4f, 2f, 0f)), 4);
		Assert.Equal(0f, data.closestTOnSpline(new Vector3(-5f, 0f, 0f)), 4);
		Assert.Equal(1f, data.closestTOnSpline(new Vector3(3f, 10f, 0f)), 4);
		// A touch lies on the camera's plane, not the spline's: depth does not count.
		Assert.Equal(5f / 7f, data.closestTOnSpline(new Vector3(2.5f, 2f, -4.9f)), 4);
	}

	[Fact]
	public void ClosestPointIsOnTheNearestSegment()
	{
		SplineData data = MakeL();

		Assert.Equal(new Vector3(1.5f, 0f, 0f), data.closestPointOnSpline(new Vector3(1.5f, 0.9f, 0f)));
		Assert.Equal(new Vector3(3f, 2f, 0f), data.closestPointOnSpline(new Vector3(2f, 2f, 0f)));
		Assert.Equal(new Vector3(3f, 4f, 0f), data.closestPointOnSpline(new Vector3(5f, 6f, 0f)));
	}
}
