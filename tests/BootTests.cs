/*
 * Checks pieces that run outside battle: the boot loading counter and its tips, the console line
 * overlay, and the map's cover clouds, all driven by the Play base class's waits and scene
 * lookups.
 */
using UnityEngine;
using Xunit;

namespace Tests {

	public class BootTests : Play {

		[Fact]
		public void BootCounterCountsAndShowsTips() {
			Do("wait 0.1");
			Assert.Contains("Loading...", Shown);
			Do("wait 0.2");
			Assert.False(At("LoadingCounterInit/BigLoadingLabel").activeSelf);
			Assert.True(At("LoadingCounterInit/Counter").activeSelf);
			Do("wait 2.8");
			// After 3.1 seconds in all, the counter reads 15%, and one more second of Engine.Step
			// brings it to 20.
			Assert.Equal(15, LoadingCounterInit.loadingCounter);
			Assert.Contains("LoadingCounterInit/Counter: 15%", Shown);
			LoadingCounterInit counter = At("LoadingCounterInit").GetComponent<LoadingCounterInit>();
			Assert.Contains(At("LoadingCounterInit/Tip").GetComponent<TextMesh>().text, counter.tips);
			Engine.Step(1f);
			Assert.Equal(20, LoadingCounterInit.loadingCounter);
		}

		[Fact]
		public void ConsoleLineKeepsSixLinesAndHidesOnRealTime() {
			ConsoleLine line = ConsoleLine.line;
			Assert.False(line.gameObject.activeSelf);
			for (int i = 1; i <= 7; i++) {
				line.Show("line " + i, 1f);
			}
			Assert.Equal("\nline 2\nline 3\nline 4\nline 5\nline 6\nline 7", line.label.text);
			Assert.Contains("ConsoleLine/Label: \\nline 2", Shown);
			Time.timeScale = 0;
			// With timeScale at 0, the line still hides once its 1 second has passed, so its timer
			// runs on real time.
			Do("wait 0.9");
			Assert.True(line.gameObject.activeSelf);
			Do("wait 0.2");
			Assert.False(line.gameObject.activeSelf);
			Assert.Equal("", line.label.text);
			line.Show("again");
			line.Clear();
			Assert.Equal("", line.label.text);
		}

		[Fact]
		public void CoverCloudsStayWhereTheyWereLastPut() {
			Engine.LoadScene("map");
			Do("wait 0.5");
			Transform clouds = At("UI Root (2D)/Camera/Anchor/MapPanel/map/StaticCoverClouds").transform;
			CoverClouds cover = clouds.GetComponent<CoverClouds>();
			Vector3 stored = cover.newLocalPosition;
			clouds.localPosition = new Vector3(3, 4, 0);
			Do("wait 0.1");
			Assert.Equal(stored, clouds.localPosition);
			cover.newLocalPosition = new Vector3(0, 120, 0);
			Do("wait 0.1");
			Assert.Equal(new Vector3(0, 120, 0), clouds.localPosition);
		}
	}
}
