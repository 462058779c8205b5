/*
 * Checks that a new DataSet reads a row of its item table, and that loading Title leaves the
 * DataSet object alive, sets the vChecking flag and has no signed-in user.
 */
using UnityEngine;
using Xunit;

public class StartTests : Play {
	[Fact]
	public void TheStartLoadsTheTablesAndTheVersionCheckOpensTheTitle() {
		DataSet dataSet = NewDataSet();
		Assert.Equal("DataSet", dataSet.gameObject.name);
		Assert.Equal(new[] { "material" }, dataSet.readXML(dataSet.itemListXML, "id,rock-a,type"));
		Application.LoadLevel("Title");
		Engine.Run(3);
		Assert.Equal("Title", Application.loadedLevelName);
		Assert.True(GameObject.Find("DataSet"));
		Assert.Equal(1, PlayerPrefs.GetInt("vChecking"));
		Assert.False(Social.localUser.authenticated);
		NoErrors();
	}
}
