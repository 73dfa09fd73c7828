/*
 * Tests UTGameList and UTUIGameList. A new UTGameList holds UT3 as its current game, and the tests
 * check XML round trips, names looked up ignoring case, refused duplicates, unknown names and
 * removals, merging a UI list into a game list, and a clone that stands apart from its source.
 */
using System.IO;
using System.Xml.Serialization;
using DorriTia.Unreal;
using Xunit;

namespace DorriTia.Tests
{
    public class GameListTests
    {
        [Fact]
        public void GameListRoundTripsThroughXml()
        {
            UTGameList list = new UTGameList();
            Assert.True(list.Contains("UT3"));
            Assert.Equal("UT3", list.CurrentGame);
            ((UT3GameSettings)list["ut3"]).SetBaseDirectories(@"C:\Games\UT3\", @"C:\Users\Me\UT3\");
            list.Add("Mine");
            list.CurrentGame = "Mine";

            XmlSerializer serializer = new XmlSerializer(typeof(UTGameList));
            StringWriter xml = new StringWriter();
            serializer.Serialize(xml, list);
            // The round trip must keep the order of names, the current game and each entry's
            // concrete settings type.
            UTGameList loaded = (UTGameList)serializer.Deserialize(new StringReader(xml.ToString()));

            Assert.Equal(new string[] { "UT3", "Mine" }, loaded.Games);
            Assert.Equal("Mine", loaded.CurrentGame);
            UT3GameSettings ut3 = (UT3GameSettings)loaded["UT3"];
            Assert.Equal(@"C:\Games\UT3", ut3.GetFilePath(UT3GameFolders.GameBase));
            // UserConfig is derived from the user base as UTGame\Config.
            Assert.Equal(@"C:\Users\Me\UT3\UTGame\Config", ut3.GetFilePath(UT3GameFolders.UserConfig));
            Assert.IsType<UT3GameSettings>(loaded.CurrentGameSettings);

            // GetUIGameList yields one item per game in list order, so item 1 is Mine, with UT3
            // settings.
            UTUIGameList uiList = loaded.GetUIGameList();
            Assert.Equal(2, uiList.Count);
            Assert.Equal(typeof(UT3GameSettings), uiList[1].SettingsType);
        }

        [Fact]
        public void GameListRefusesDuplicatesUnknownNamesAndRemovingUT3()
        {
            UTGameList list = new UTGameList();
            Assert.Throws<UTDuplicateGameException>(() => list.Add("ut3"));
            // UT3 can't be removed in any spelling, and an unknown name throws for Remove, the
            // CurrentGame setter and the indexer alike; the failed set leaves CurrentGame as it
            // was.
            Assert.Throws<UTApplicationInvalidOperationException>(() => list.Remove("Ut3"));
            Assert.Throws<UTApplicationInvalidOperationException>(() => list.Remove("Nope"));
            Assert.Throws<UTApplicationInvalidOperationException>(() => list.CurrentGame = "Nope");
            Assert.Throws<UTApplicationInvalidOperationException>(() => list["Nope"]);
            Assert.Equal("UT3", list.CurrentGame);

            UTUIGameList uiList = new UTUIGameList();
            uiList.Add(new UTUIGameItem("Mine", new UT3GameSettings()));
            // The UI list trims names and ignores case when it checks for duplicates, so " MINE"
            // clashes with Mine.
            Assert.Throws<UTDuplicateGameException>(() => uiList.Add(new UTUIGameItem(" MINE", new UT3GameSettings())));

            list.Add("Other");
            list.Remove("other");
            Assert.False(list.Contains("Other"));
        }

        [Fact]
        public void MergeAddsNewNamesAndCloneStandsApart()
        {
            UTGameList list = new UTGameList();
            UTGameSettings ut3 = list["UT3"];
            UTUIGameList uiList = new UTUIGameList();
            uiList.Add(new UTUIGameItem("ut3", new UT3GameSettings()));
            uiList.Add(new UTUIGameItem("Mine", new UT3GameSettings()));
            // Merge adds only new names: the ut3 item leaves the existing UT3 settings object in
            // place, and Mine arrives with UT3 settings.
            list.Merge(uiList);
            Assert.Equal(2, list.Count);
            Assert.Same(ut3, list["UT3"]);
            Assert.IsType<UT3GameSettings>(list["Mine"]);

            // Removing from the clone leaves the source untouched, and setting CurrentGame in
            // another spelling stores that spelling as given.
            UTGameList clone = list.Clone();
            clone.Remove("Mine");
            Assert.True(list.Contains("Mine"));
            // The clone compares names as its source does, ignoring case.
            Assert.True(clone.Contains("ut3"));
            clone.CurrentGame = "ut3";
            Assert.Equal("ut3", clone.CurrentGame);
        }
    }
}
