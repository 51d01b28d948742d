/*
 * Holds one weapon's data: type and image ids, frame size, speed, name, damage, and five-entry
 * arrays of per-frame offsets and collision values.
 */
using System;

namespace Castlevania_OoS
{
    public class Weapon
    {
        #region Variables
        internal int wtype, frameWidth, frameHeight, imgID, speed, type;
        internal String name;
        internal int damage;
        internal int[] frameOffsetsX = new int[5];
        internal int[] frameOffsetsY = new int[5];
        internal int[] frameCollisionX = new int[5];
        internal int[] frameCollisionY = new int[5];

        #endregion

    }
}
