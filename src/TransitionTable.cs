/*
 * Maps event codes to state codes through an array of pairs whose first item is the event and
 * second the state.
 */
namespace Castlevania_OoS {
    public class TransitionTable {
        public TwoInt[] transitions;

        public TransitionTable() { }

        public TransitionTable(int numTransitions) {
            this.transitions = new TwoInt[numTransitions];
        }
        /// <summary>
        /// Scans every pair without stopping, so the last matching pair wins; a negative event or
        /// no match gives -1.
        /// </summary>
        public virtual int getTransition(int evt) {
            if (evt < 0) {
                return -1;
            }

            //try and find the transition.
            int newState = -1;
            for (int i = 0; i < this.transitions.Length; i++) {
                if (this.transitions[i].item1 == evt) {
                    newState = this.transitions[i].item2;
                }
            }
            return newState;
        }
    }
}
