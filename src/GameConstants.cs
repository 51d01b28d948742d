/*
 * Holds the primary screen's pixel size, read when an instance is created, plus static strings for
 * the executing assembly's directory and a backslash-prefixed resource folder.
 */
namespace Castlevania_OoS 
{
    using System;
    
    
    public class GameConstants
    {
        
        // Screen Constants
        public int SCREEN_WIDTH = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
        
        public int SCREEN_HEIGHT = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
        
        // System Constants
        public static System.String APP_PATH = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);
        public static System.String RES_PATH = "\\res";
    }
}
