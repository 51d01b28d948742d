/*
 * Builds a 256-entry integer sine table once, at type initialization, for fixed-point angle math.
 */
namespace Castlevania_OoS
{
    public interface Game_Defines
    {
    }

    struct Game_Defines_Fields
    {
        // sine over a full circle of 256 steps, scaled by 256
        public static readonly int[] sinTable = makeSinTable();

        private static int[] makeSinTable()
        {
            int[] table = new int[256];
            for (int i = 0; i < 256; i++)
            {
                // Entry i is sin(i·2π/256)·256 rounded: index 64 gives 256, index 192 gives -256.
                table[i] = (int)System.Math.Round(System.Math.Sin(i * 2 * System.Math.PI / 256) * 256);
            }
            return table;
        }
    }
}
