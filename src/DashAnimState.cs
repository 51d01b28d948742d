/*
 * Groups per-state values: two ints, physical and attack rectangles created empty, and a draw-info
 * array whose length is set by the constructor argument.
 */
using Castlevania_OoS;

namespace Castlevania_OoS
{
    public class DashAnimState
    {
        public int period;
        public int transitionTable;
        public AEERect physicalArea;
        public AEERect attackArea;
        public DashAnimDrawInfo[] drawInfos;
        
        public DashAnimState( int numDrawInfos )
        {
            physicalArea = new AEERect();
            attackArea = new AEERect();
            drawInfos = new DashAnimDrawInfo[numDrawInfos];
        }
    }
}
