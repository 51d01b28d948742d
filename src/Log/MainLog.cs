/*
 * Exposes one static Logger, shared program-wide and created at class initialisation.
 */
namespace Castlevania_OoS.Log
{	
    public class MainLog
    {
        public MainLog() { }

        public static Logger logger = new Logger();
    }

}
