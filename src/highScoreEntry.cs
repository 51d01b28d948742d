/*
 * Holds one high score row: three-character initials and a score, either blank defaults or copied
 * from another entry.
 */
namespace Castlevania_OoS
{
    public class highScoreEntry
    {
        public string initials;
        public long score;

        public highScoreEntry()
        {
            initials = "---";
            score = 0;
        }

        public highScoreEntry(highScoreEntry other)
        {
            initials = other.initials;
            score = other.score;
        }
    }
}
