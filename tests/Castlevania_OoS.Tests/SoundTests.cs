using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Castlevania_OoS;
using Xunit;

namespace Castlevania_OoS.Tests
{
    public class SoundTests
    {
        static TestEngine E { get { return TestGame.Engine; } }

        // the length of the open track, as the stand-in keeps it from the track's file; 0 with no track open
        static int TrackLength()
        {
            return new SoundManager().GetLengthofSound(null);
        }

        static long FileLength(int id, string extension)
        {
            // The file under res/ named by the id and extension, such as res/ followed by the id
            // and ".mp3".
            return new FileInfo(GraphicsEngine.APP_PATH + "/res/" + id + extension).Length;
        }

        [Fact]
        public void ALevelOpensItsTrackTheClassicOneOnceChosenAndOffStopsIt()
        {
            TestGame.WithSound(DashResourceProvider.SOUND_MUSIC, () =>
            {
                TestGame.StartLevel(2, 1);
                Assert.Equal(SPDefines_Fields.SND_1, DashResourceProvider.m_currSound);
                Assert.Equal(FileLength(SPDefines_Fields.SND_1, ".mp3"), TrackLength());

                Switcher hub = TestGame.Start();
                // With useOldSounds set to 1, level 2 opens OLD_SND_4 instead of SND_1.
                hub.m_savedPrefs.useOldSounds = 1;
                hub.m_savedGame.warpLevel = 2;
                TestGame.Go(hub, "level");
                Assert.Equal(SPDefines_Fields.OLD_SND_4, DashResourceProvider.m_currSound);
                Assert.Equal(FileLength(SPDefines_Fields.OLD_SND_4, ".mp3"), TrackLength());

                // Turning sound off closes the track, so its length reads 0.
                DashResourceProvider.setSound(DashResourceProvider.SOUND_OFF);
                Assert.Equal(0, TrackLength());
            });
        }

        // a sound played from memory lets go of its data when it is stopped
        [Fact]
        public void ASoundPlayedFromMemoryAndStoppedLetsGoOfItsData()
        {
            long before = GC.GetTotalMemory(true);
            for (int i = 0; i < 10; i++)
            {
                // Ten 4,000,000-byte streams are played and stopped. Memory growth must stay under
                // 8,000,000, so at most about two can still be held.
                SoundManager.Play(new MemoryStream(new byte[4000000]));
                SoundManager.Stop();
            }
            Assert.InRange(GC.GetTotalMemory(true) - before, long.MinValue, 8000000);
        }

        // the effects play from handles kept per effect (the engine's own loop, ended by the tests, releases those opened
        // at start; a released one is opened again when played)
        [Fact]
        public void InSfxModeTheWhipPlaysItsEffectAndNoTrackOpens()
        {
            TestGame.WithSound(DashResourceProvider.SOUND_SE, () =>
            {
                TestGame.StartLevel(2, 1);
                Assert.Equal(0, TrackLength());
                E.Press(Keys.Return);
                TestGame.Play(E.Hub, 15);
                Assert.Equal(SPDefines_Fields.SE_1, DashResourceProvider.m_currSound);
                // arrSoundHandle is a private static array, and entry 0 is the handle used for
                // SE_1.
                IntPtr[] effects = (IntPtr[])typeof(SoundManager).GetField("arrSoundHandle",
                    BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                Assert.Equal(FileLength(SPDefines_Fields.SE_1, ".mp3"), SoundManager.GetLength(effects[0]));
                Assert.Equal(0, TrackLength());
            });
        }
    }
}
