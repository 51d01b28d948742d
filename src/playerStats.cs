/*
 * Holds the player's attributes and progress, resets them to starting values in Init, and writes
 * and reads them in one fixed binary order.
 */
namespace Castlevania_OoS 
{
    using System;
    
    
    public class playerStats : Game_Defines
    {
        
        public sbyte strength;
        
        public sbyte defense;
        
        public sbyte intelligence;
        
        public sbyte stamina;
        
        public int attackPower;
        
        public int damageReduction;
        
        public int maxHP;
        
        public int maxMP;
        
        public int currHP;
        
        public int currMP;
        
        public int level;
        
        public int currXP;
        
        public long points;
        
        public  playerStats()
        {
            Init();
        }
        
        public virtual void  Init()
        {
            strength = 2;
            defense = 1;
            intelligence = 10;
            stamina = 10;
            attackPower = 1;
            damageReduction = 0;
            // The derived limits use the stats just set: stamina 10 gives 90 HP and intelligence
            // 10 gives 30 MP. The current values start full.
            maxHP = 9 * stamina;
            maxMP = 3 * intelligence;
            currHP = maxHP;
            currMP = maxMP;
            level = 0;
            currXP = 0;
            points = 0;
        }
        
        /// <summary>
        /// Writes 4 single bytes, 8 Int32 values and one Int64, 44 bytes in all; unserialize must
        /// read the same fields in the same order.
        /// </summary>
        public virtual void  serialize(System.IO.BinaryWriter dos)
        {
            dos.Write((System.Byte) strength);
            dos.Write((System.Byte) defense);
            dos.Write((System.Byte) intelligence);
            dos.Write((System.Byte) stamina);
            dos.Write(attackPower);
            dos.Write(damageReduction);
            dos.Write(maxHP);
            dos.Write(maxMP);
            dos.Write(currHP);
            dos.Write(currMP);
            dos.Write(level);
            dos.Write(currXP);
            dos.Write(points);
        }
        
        public virtual void  unserialize(System.IO.BinaryReader dis)
        {
            // Each byte is cast back to sbyte, so a negative stat written as its byte pattern,
            // such as -1 stored as 255, reads back as -1.
            strength = (sbyte) dis.ReadByte();
            defense = (sbyte) dis.ReadByte();
            intelligence = (sbyte) dis.ReadByte();
            stamina = (sbyte) dis.ReadByte();
            attackPower = dis.ReadInt32();
            damageReduction = dis.ReadInt32();
            maxHP = dis.ReadInt32();
            maxMP = dis.ReadInt32();
            currHP = dis.ReadInt32();
            currMP = dis.ReadInt32();
            level = dis.ReadInt32();
            currXP = dis.ReadInt32();
            points = dis.ReadInt64();
        }
    }
}
