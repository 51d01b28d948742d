/*
 * Checks what is kept between sessions: SaveGame and SavePrefs are written with serialize and read
 * back into fresh objects with unserialize, the record store opens through either overload, and
 * starting a new game over a save ranks that save's points in the high-score table. Most tests
 * start a hub first, and the prefs test restarts one to see the file read on start-up.
 */
using System.Windows.Forms;
using Castlevania_OoS;
using Xunit;

namespace Castlevania_OoS.Tests
{
    public class SaveRulesTests
    {
        [Fact]
        public void SaveGameRoundTripsThroughItsFile()
        {
            TestGame.Start();
            // a fresh SaveGame writes the values set here, and a second fresh one must read all of
            // them back
            SaveGame save = new SaveGame();
            save.warpLevel = 12;
            save.warpPortal = 3;
            save.ps.points = 4321;
            save.sInventory[4] = 7;
            save.bossFights[2] = true;
            save.initials = "ZQ";
            save.serialize();
            SaveGame back = new SaveGame();
            back.unserialize();
            Assert.Equal(12, back.warpLevel);
            Assert.Equal(3, back.warpPortal);
            Assert.Equal(4321, back.ps.points);
            Assert.Equal(7, back.sInventory[4]);
            Assert.True(back.bossFights[2]);
            Assert.Equal("ZQ", back.initials);
        }

        // each way of opening the record store gives the store, also before the two-argument one was called
        [Fact]
        public void EveryOpenOfTheRecordStoreGivesTheStore()
        {
            // clearing the cached store makes each call open it anew
            NRecordStore._RecordStore = null;
            Assert.NotNull(NRecordStore.openRecordStore("rms0", true, 0, true));
            NRecordStore._RecordStore = null;
            Assert.NotNull(NRecordStore.openRecordStore("rms0", "vendor", "suite"));
        }

        [Fact]
        public void PrefsRoundTripAndFillInPlace()
        {
            TestGame.Start();
            SavePrefs prefs = new SavePrefs();
            prefs.progression = 3;
            prefs.useOldSounds = 1;
            prefs.prefSoundOn = DashResourceProvider.SOUND_SE;
            prefs.highScores[9].initials = "XYZ";
            prefs.highScores[9].score = 99;
            prefs.serialize();
            SavePrefs back = new SavePrefs();
            back.unserialize();
            Assert.Equal(3, back.progression);
            Assert.Equal(1, back.useOldSounds);
            Assert.Equal(DashResourceProvider.SOUND_SE, back.prefSoundOn);
            Assert.Equal("XYZ", back.highScores[9].initials);
            Assert.Equal(99, back.highScores[9].score);

            // a restarted hub reads the prefs written above
            Switcher hub = TestGame.Restart();
            Assert.Equal(3, hub.m_savedPrefs.progression);
        }

        [Theory]
        [InlineData(0, 0)]
        [InlineData(1, 5)]
        public void OverwritingASaveRanksItsScoreInTheTableOfItsMode(int mode, int first)
        {
            Switcher hub = TestGame.Start();
            hub.m_savedPrefs.progression = 1;
            long[] scores = { 1000, 400, 300, 200, 100 };
            for (int i = 0; i < 5; i++)
                hub.m_savedPrefs.highScores[first + i].score = scores[i];
            hub.m_savedGame.mode = (sbyte)mode;
            hub.m_savedGame.ps.points = 500;
            hub.m_savedGame.initials = "OLD";
            TestGame.Go(hub, "gs_NewGame");
            // Return on the new-game screen replaces the save: 500 enters at the second rank, 400,
            // 300 and 200 move down one, 100 drops out, and the save's initials go beside 500
            TestGame.Engine.Press(Keys.Return);
            long[] ranked = { 1000, 500, 400, 300, 200 };
            for (int i = 0; i < 5; i++)
                Assert.Equal(ranked[i], hub.m_savedPrefs.highScores[first + i].score);
            Assert.Equal("OLD", hub.m_savedPrefs.highScores[first + 1].initials);
            // the new game then starts from zero points
            Assert.Equal(0, hub.m_savedGame.ps.points);
        }
    }
}
