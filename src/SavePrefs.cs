/*
 * Saves and restores the preference values and a ten-entry high score table as one binary file
 * under the app path. serialize writes three ints, then each entry's initials and score;
 * unserialize reads them back in the same order into the existing entries, so both methods must
 * keep the same field order. Any I/O or format error is swallowed, leaving fields as they were or
 * partly read.
 */
using System;
using System.IO;

namespace Castlevania_OoS
{
    // the persistent preferences and unlocks, kept in saveprefs.txt beside savedata.txt
    public class SavePrefs
    {
        private const int MAX_HIGHSCORES = 10;

        public int progression;
        public int useOldSounds;
        public int prefSoundOn;
        /// <summary>
        /// The constructor fills every slot, so unserialize can assign into the entries without
        /// creating them.
        /// </summary>
        public highScoreEntry[] highScores = new highScoreEntry[MAX_HIGHSCORES];

        public SavePrefs()
        {
            prefSoundOn = DashResourceProvider.SOUND_MUSIC;
            for (int i = 0; i < MAX_HIGHSCORES; i++)
            {
                highScores[i] = new highScoreEntry();
            }
        }

        public virtual void serialize()
        {
            try
            {
                using (FileStream bufoutf = new FileStream(GraphicsEngine.APP_PATH + "/saveprefs.txt", FileMode.Create))
                {
                    BinaryWriter bufout = new BinaryWriter(bufoutf);
                    bufout.Write(progression);
                    bufout.Write(useOldSounds);
                    bufout.Write(prefSoundOn);
                    for (int i = 0; i < MAX_HIGHSCORES; i++)
                    {
                        bufout.Write(highScores[i].initials);
                        bufout.Write(highScores[i].score);
                    }
                    bufout.Close();
                }
            }
            catch (System.Exception)
            {
            }
        }

        // fills this object in place
        public virtual void unserialize()
        {
            try
            {
                using (FileStream bufInF = new FileStream(GraphicsEngine.APP_PATH + "/saveprefs.txt", FileMode.Open))
                {
                    BinaryReader bufIn = new BinaryReader(bufInF);
                    progression = bufIn.ReadInt32();
                    useOldSounds = bufIn.ReadInt32();
                    prefSoundOn = bufIn.ReadInt32();
                    for (int i = 0; i < MAX_HIGHSCORES; i++)
                    {
                        highScores[i].initials = bufIn.ReadString();
                        // The score is read as eight bytes, so its written form must stay an
                        // 8-byte integer for the layout to line up.
                        highScores[i].score = bufIn.ReadInt64();
                    }
                    bufIn.Close();
                }
            }
            catch (System.Exception)
            {
            }
        }
    }
}
