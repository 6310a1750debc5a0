/*
 * Checks that a mission code that does not match the saved id resets progress to mission 0, and
 * that targets grow with the mission level.
 */
using ArabicSupport;
using UnityEngine;
using Xunit;
using static Play;

public class RuleTests
{
    [Fact]
    public void MissionCodeMustMatchTheIdAndTargetsGrowWithTheLevel()
    {
        using Play play = new Play();
        // Mission 12 with its matching code has a target of 90 and the title #13.
        PlayerPrefs.SetInt("mission_id", 12);
        PlayerPrefs.SetString("mission_code", "OERFJWESOWEFBV");
        play.ToGame(tap: false);
        Assert.Equal(90, MissionsManager.instance.GetMissionTarget());
        Assert.Equal(ArabicFixer.Fix("المهمة التالية #13", false, false), Text("txt_mission_details_title"));
        // Changing only the code makes the replay reset to mission 0 and its own code.
        PlayerPrefs.SetString("mission_code", "OERFJWES");
        play.Do("click btn_replay", "wait 0.5");
        Assert.Equal(0, PlayerPrefs.GetInt("mission_id"));
        Assert.Equal("VIWSDFS", PlayerPrefs.GetString("mission_code"));
        Assert.Equal(ArabicFixer.Fix("قم بجمع 50 عملة نقدية", false, false), Text("txt_mission_details"));
    }
}
