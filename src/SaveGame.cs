/*
 * Holds the player's progress (unlock flags, current selections, inventory slot counts, story and
 * boss flags, and initials) and stores it in or restores it from savedata.txt under
 * GraphicsEngine.APP_PATH. The constructor calls Init for starting defaults, and unserialize calls
 * it again when loading fails. serialize writes every field with a BinaryWriter and returns the
 * written bytes; unserialize reads them back in exactly the same order and widths. A field added
 * to one method must therefore go at the same position in the other, including inside playerStats,
 * whose own serialize and unserialize run second in both.
 */
using System;
using System.IO;

namespace Castlevania_OoS
{
    public class SaveGame : Game_Defines
    {
        private const int IDM_WHIP_SHORT = 0;
        private const int IDM_WHIP_MORNINGSTAR = 1;
        private const int IDM_WHIP_HELLFIRE = 8;
        /// <summary>
        /// Length of the whip unlock array, covering indices 0 through 8.
        /// </summary>
        private const int IDM_WHIP_TOTAL = 9;
        private const int IDM_MAGIC_LIGHTNING = 0;
        private const int IDM_MAGIC_SS = 1;
        private const int IDM_MAGIC_EXPLOSIVEFINISH = 13;
        /// <summary>
        /// Highest magic index, so the magic flags span 0 through 13 and the save loops run
        /// IDM_MAGIC_LAST + 1 = 14 times, matching the 14-entry array.
        /// </summary>
        private const int IDM_MAGIC_LAST = 13;
        private const int IDM_SUB_NOTHING = 0;
        private const int IDM_SUB_CANDLE = 1;
        private const int IDM_SUB_DROP = 9;
        /// <summary>
        /// Highest subweapon index, so the save loops cover all 10 subweapon flags.
        /// </summary>
        private const int IDM_SUB_LAST = 9;
        /// <summary>
        /// Slot count of sInventory; the inventory screen uses the same value.
        /// </summary>
        private const int MAX_INVENTORY = 21;
        /// <summary>
        /// Length of doNotDrop; every entry is written and read in the save loops.
        /// </summary>
        private const int MAX_ENT = 39;

        public bool unlimitedItems;
        public playerStats ps;
        public bool[] weaponsUnlocked = new bool[IDM_WHIP_TOTAL];
        public bool[] magicUnlocked = new bool[14];
        public bool [] subweaponsUnlocked = new bool [10];
        public bool [] doNotDrop = new bool [MAX_ENT];
        public sbyte mode;
        public int warpPortal;
        public int warpLevel;
        public int selectedWeapon;
        public int selectedMagic;
        public int selectedSubweapon;
        /// <summary>
        /// After Init, -1 in a slot marks it as empty.
        /// </summary>
        public int[] sInventory = new int[MAX_INVENTORY];
        public int selectedOffhand;
        public bool facingR;
        public bool[] cinematics = new bool[12];
        public bool[] bossFights = new bool[5];
        public bool [] movesUnlocked = new bool [3];
        public string initials;

        public SaveGame()
        {
            Init();
        }

        /// <summary>
        /// Resets every saved field to its starting value and builds a fresh playerStats, so it
        /// also clears whatever a failed load had already read.
        /// </summary>
        public virtual void Init()
        {
            unlimitedItems = false;
            warpPortal = 1;
            warpLevel = 1;
            ps = new playerStats();
            ps.Init();
            weaponsUnlocked[IDM_WHIP_SHORT] = true;
            selectedWeapon = IDM_WHIP_SHORT;
            // Clears whips 1 through 8, leaving only the short whip unlocked.
            for (int i = IDM_WHIP_MORNINGSTAR; i <= IDM_WHIP_HELLFIRE; i++)
            {
                weaponsUnlocked[i] = false;
            }
            magicUnlocked[IDM_MAGIC_LIGHTNING] = true;
            selectedMagic = IDM_MAGIC_LIGHTNING;
            facingR = true;
            // Unlike whips and subweapons, magic entries 1 through 13 are set unlocked here, so
            // after Init all 14 magic flags are true.
            for (int i = IDM_MAGIC_SS; i <= IDM_MAGIC_EXPLOSIVEFINISH; i++)
            {
                magicUnlocked[i] = true;
            }
            // Subweapon 0 is cleared as well, so no subweapon flag is set after Init.
            subweaponsUnlocked[IDM_SUB_NOTHING] = false;
            selectedSubweapon = IDM_SUB_NOTHING;
            for (int i = IDM_SUB_CANDLE; i <= IDM_SUB_DROP; i++)
            {
                subweaponsUnlocked[i] = false;
            }
            for (int i = 0; i < MAX_INVENTORY; i++)
            {
                sInventory[i] = -1;
            }
            selectedOffhand = -1;
            for (int i = 0; i < MAX_ENT; i++)
            {
                doNotDrop[i] = false;
            }
            for (int i = 0; i < 12; i++)
            {
                cinematics[i] = false;
            }
            for (int i = 0; i < 5; i++)
            {
                bossFights[i] = false;
            }
            for (int i = 0; i < 3; i++)
            {
                movesUnlocked[i] = false;
            }
            // Three spaces, so initials always has a value to write as a length-prefixed string.
            initials = "   ";
        }

        /* serialize() method:
         * This method serializes all the variables in memory into a 
         * string of bytes and returns it.
         */
        public virtual sbyte[] serialize()
        {
            try
            {
                // FileMode.Create replaces any existing save file; opened this way, the stream is
                // both writable and readable, which the read-back below needs.
                using (FileStream bufoutf = new FileStream(GraphicsEngine.APP_PATH + "/savedata.txt", FileMode.Create))
                {
                    BinaryWriter bufout = new BinaryWriter(bufoutf);
                    bufout.Write(unlimitedItems);
                    // playerStats writes its own fields here, between the flag and the mode byte.
                    ps.serialize(bufout);
                    // Written as a single byte. unserialize casts it back to sbyte, so negative
                    // modes survive: -1 is stored as 255 and read back as -1.
                    bufout.Write((byte)mode);
                    bufout.Write(warpPortal);
                    bufout.Write(warpLevel);
                    for (int i = 0; i < IDM_WHIP_TOTAL; i++)
                    {
                        bufout.Write(weaponsUnlocked[i]);
                    }
                    for (int i = 0; i < IDM_MAGIC_LAST + 1; i++)
                    {
                        bufout.Write(magicUnlocked[i]);
                    }
                    for (int i = 0; i < IDM_SUB_LAST + 1; i++)
                    {
                        bufout.Write(subweaponsUnlocked[i]);
                    }
                    bufout.Write(selectedWeapon);
                    bufout.Write(selectedMagic);
                    bufout.Write(selectedSubweapon);
                    bufout.Write(selectedOffhand);
                    bufout.Write(facingR);
                    for (int i = 0; i < MAX_ENT; i++)
                    {
                        bufout.Write(doNotDrop[i]);
                    }
                    for (int i = 0; i < MAX_INVENTORY; i++)
                    {
                        bufout.Write(sInventory[i]);
                    }
                    for (int i = 0; i < 12; i++)
                    {
                        bufout.Write(cinematics[i]);
                    }
                    for (int i = 0; i < 5; i++)
                    {
                        bufout.Write(bossFights[i]);
                    }
                    for (int i = 0; i < 3; i++)
                    {
                        bufout.Write(movesUnlocked[i]);
                    }
                    // BinaryWriter stores the string with a length prefix, which ReadString in
                    // unserialize consumes.
                    bufout.Write(initials);
                    // Flushing pushes buffered writes into the file, so the length read next
                    // counts every byte written.
                    bufout.Flush();

                    byte[] bytestream = new byte[bufoutf.Length];
                    // After writing, the position sits at the end of the file, so it is rewound
                    // before the whole file is read back into memory.
                    bufoutf.Seek(0, SeekOrigin.Begin);
                    bufoutf.Read(bytestream, 0, (int)bufoutf.Length);

                    // The returned array holds the same bytes as the file, passed through
                    // FS.ToSByteArray.
                    sbyte[] data = FS.ToSByteArray(bytestream);
                    bufout.Close();
                    bufoutf.Close();

                    return data;
                }
            }
            catch (System.Exception)
            {
            }
            // Reached only when creating, writing or reading the file threw; callers get null
            // instead of data.
            return null;
        }

        // reads back all those bytes to fill all those empty variables again...
        public virtual void unserialize()
        {
            // FileMode.Open throws if no save exists, and a file shorter than the layout makes the
            // reads throw at end of stream; both cases fall into the catch below.
            try
            {
                using (FileStream bufInF = new FileStream(GraphicsEngine.APP_PATH + "/savedata.txt", FileMode.Open))
                {
                    BinaryReader bufIn = new BinaryReader(bufInF);
                    unlimitedItems = bufIn.ReadBoolean();
                    // playerStats reads its own fields at the same position where serialize wrote
                    // them.
                    ps.unserialize(bufIn);
                    mode = (sbyte)bufIn.ReadByte();
                    warpPortal = bufIn.ReadInt32();
                    warpLevel = bufIn.ReadInt32();
                    for (int i = 0; i < IDM_WHIP_TOTAL; i++)
                    {
                        weaponsUnlocked[i] = bufIn.ReadBoolean();
                    }
                    for (int i = 0; i < IDM_MAGIC_LAST + 1; i++)
                    {
                        magicUnlocked[i] = bufIn.ReadBoolean();
                    }
                    for (int i = 0; i < IDM_SUB_LAST + 1; i++)
                    {
                        subweaponsUnlocked[i] = bufIn.ReadBoolean();
                    }
                    selectedWeapon = bufIn.ReadInt32();
                    selectedMagic = bufIn.ReadInt32();
                    selectedSubweapon = bufIn.ReadInt32();
                    selectedOffhand = bufIn.ReadInt32();
                    facingR = bufIn.ReadBoolean();
                    for (int i = 0; i < MAX_ENT; i++)
                    {
                        doNotDrop[i] = bufIn.ReadBoolean();
                    }
                    for (int i = 0; i < MAX_INVENTORY; i++)
                    {
                        sInventory[i] = bufIn.ReadInt32();
                    }
                    for (int i = 0; i < 12; i++)
                    {
                        cinematics[i] = bufIn.ReadBoolean();
                    }
                    for (int i = 0; i < 5; i++)
                    {
                        bossFights[i] = bufIn.ReadBoolean();
                    }
                    for (int i = 0; i < 3; i++)
                    {
                        movesUnlocked[i] = bufIn.ReadBoolean();
                    }
                    // Reads the length prefix written by BinaryWriter.Write(string), then that
                    // many characters.
                    initials = bufIn.ReadString();
                    bufIn.Close();
                    bufInF.Close();
                }
            }
            catch (System.Exception)
            {
                // if something happens, let's just assume that this is the first playthrough
                // and nothing is saved...
                Init();
            }
        }
    }
}
