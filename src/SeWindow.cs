/*
 * Static receiver for fixture data from SeUtil; its method body is empty.
 */
using UnityEngine;

public class SeWindow {

	public SeWindow() {	}

	public static void setFixtureInfo(SeFixtureInfo.SeFixtureInfoData fixtureInfo) {
	}
}
