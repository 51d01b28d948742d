/*
 * Keeps a static table of rectangular touch regions, one row per menu item, and reports which row
 * a point falls in. Callers set MENUCOUNT, call InitMenuArray, add regions in order with
 * FillMenuArray, then hit-test with IsOnMenu. A row holds x, y, the mWidth argument and y plus
 * height. The hit tests use the third column directly as the upper bound for x.
 */
using System;

namespace Castlevania_OoS
{
    public class DashStylus
    {

        private static int[,] menuArray;
        private static int MenuCount;
        private static int fillCount;
        public static int currMenu;
        public static int pressedMenu;
        public static int preIndex;
        public static int totalIndex;
        public static int MENUCOUNT
        {
            get
            {
                return MenuCount;
            }
            set
            {
                MenuCount = value;
            }
        }

        /// <summary>
        /// Replaces any earlier regions with MENUCOUNT zeroed rows and restarts filling at row 0.
        /// </summary>
        public static void InitMenuArray()
        {
            currMenu = 0;
            pressedMenu = 0;
            fillCount = 0;
            if (menuArray != null)
            {
                menuArray = null;
            }
            menuArray = new int[MENUCOUNT, 4];
            for (int i = 0; i < MENUCOUNT; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    menuArray[i, j] = 0;
                }
            }
        }
        /// <summary>
        /// Rows fill in call order and the method returns false once MENUCOUNT rows are used. The
        /// fourth column is stored as a bottom edge, so y 40 with height 16 stores 56.
        /// </summary>
        public static bool FillMenuArray(int x, int y, int mWidth, int mHeight)
        {
            if (fillCount >= MENUCOUNT)
            {
                return false;
            }
            menuArray[fillCount, 0] = x;
            menuArray[fillCount, 1] = y;
            menuArray[fillCount, 2] = mWidth;
            menuArray[fillCount, 3] = y + mHeight;
            fillCount++;
            return true;
        }
        /// <summary>
        /// Bounds are inclusive and the first matching row wins. An unfilled all-zero row matches
        /// only the point (0, 0). If the table was never allocated, the caught
        /// NullReferenceException yields -1.
        /// </summary>
        public static int IsOnMenu(int x, int y)
        {
            try
            {
                for (int i = 0; i < MENUCOUNT; i++)
                {
                    if (x >= menuArray[i, 0] && x <= menuArray[i, 2] && y >= menuArray[i, 1]
                        && y <= menuArray[i, 3])
                    {
                        return i;
                    }
                }
                return -1;
            }
            catch (NullReferenceException)
            {
                return -1;
            }
        }

        /// <summary>
        /// With checkInto it returns 1 when inside the row and -1 otherwise. Without it, it returns
        /// 2 when y is above the row's top, 3 when below, and -1 when y equals the top. Nothing is
        /// caught here, so index must be valid.
        /// </summary>
        public static int IsOnMenu(int index, int x, int y,bool checkInto)
        {
               if (checkInto)
               {
                   if (x >= menuArray[index , 0] 
                 && x <= menuArray[index , 2] 
                 && y >= menuArray[index , 1]
                  && y <= menuArray[index , 3])
                   {
                       return 1;
                   }
               }
               else
               {
                   if (y < menuArray[index , 1])
                   {
                       return 2;
                   }
                   else if (y > menuArray[index , 1])
                   {
                       return 3;
                   }
               }
               return -1;
        }
        
        public static void ByPassToAction(int key)
        {
           
        }
        public static bool PressRightSoftKey()
        {
            return false;
        }
        /// <summary>
        /// Resets the counters but keeps menuArray, so the next FillMenuArray overwrites from row
        /// 0.
        /// </summary>
        public static bool DisposeStylus()
        {
            currMenu = 0;
            pressedMenu = 0;
            fillCount = 0;
            return true;
        }
    }
}
