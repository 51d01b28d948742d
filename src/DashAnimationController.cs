/*
 * Loads animation states and their event transitions from a binary resource, then draws, times and
 * switches an object's animation by state index. Load fills m_transitionTables first and then
 * m_animStateTable, so Load must have returned true before any other method indexes them.
 * UpdateState and HandleEvent never return a state; they write the new state and its start time
 * into the DAC_WorldObj passed in. The target ANIMSTATE_NEXT is turned into the current state plus
 * one. DRACULA_Header_Fields maps names to event and state numbers.
 */
using System;

namespace Castlevania_OoS
{
    interface DRACULA_Header
    {
    }
    /// <summary>
    /// The fields are static readonly rather than const, so they cannot serve as switch case
    /// labels.
    /// </summary>
    struct DRACULA_Header_Fields
    {
        public readonly static int ANIM_EVT_DRACULA_END = 0;
        public readonly static int ANIM_EVT_DRACULA_GROUNDED = 1;
        public readonly static int ANIM_EVT_DRACULA_IDLE = 2;
        public readonly static int ANIM_EVT_DRACULA_PATROL = 3;
        public readonly static int ANIM_EVT_DRACULA_ATTACKA = 4;
        public readonly static int ANIM_EVT_DRACULA_ATTACKB = 5;
        public readonly static int ANIM_EVT_DRACULA_ASCEND = 6;
        public readonly static int ANIM_EVT_DRACULA_DESCEND = 7;
        public readonly static int ANIM_EVT_DRACULA_BOSS_DIED = 8;
        public readonly static int ANIM_EVT_DRACULA_HIDE = 9;
        public readonly static int ANIM_EVT_DRACULA_VAMP = 10;
        public readonly static int ANIM_ST_DRACULA_idle1 = 0;
        public readonly static int ANIM_ST_DRACULA_walk1 = 1;
        public readonly static int ANIM_ST_DRACULA_walk2 = 2;
        public readonly static int ANIM_ST_DRACULA_ascend1 = 3;
        public readonly static int ANIM_ST_DRACULA_ascend2 = 4;
        public readonly static int ANIM_ST_DRACULA_ascend3 = 5;
        public readonly static int ANIM_ST_DRACULA_ascend4 = 6;
        public readonly static int ANIM_ST_DRACULA_hidden = 7;
        public readonly static int ANIM_ST_DRACULA_descend1 = 8;
        public readonly static int ANIM_ST_DRACULA_descend2 = 9;
        public readonly static int ANIM_ST_DRACULA_descend3 = 10;
        public readonly static int ANIM_ST_DRACULA_descend4 = 11;
        public readonly static int ANIM_ST_DRACULA_attackA1 = 12;
        public readonly static int ANIM_ST_DRACULA_attackA2 = 13;
        public readonly static int ANIM_ST_DRACULA_attackB1 = 14;
        public readonly static int ANIM_ST_DRACULA_attackB2 = 15;
        public readonly static int ANIM_ST_DRACULA_death1 = 16;
        public readonly static int ANIM_ST_DRACULA_vamp1 = 17;
        public readonly static int ANIM_ST_DRACULA_vamp2 = 18;
        public readonly static int ANIM_ST_DRACULA_vamp3 = 19;
        /// <summary>
        /// The generic ANIM_EVT_END and ANIM_EVT_GROUNDED share the values 0 and 1 with the
        /// Dracula-specific end and grounded events.
        /// </summary>
        public readonly static int ANIM_EVT_END = 0;
        public readonly static int ANIM_EVT_GROUNDED = 1;
    }

    public class DashAnimationController
    {
        public DashAnimationController()
        {
        }
        /// <summary>
        /// When a transition target equals this value, UpdateState and HandleEvent replace it with
        /// the current state plus one, so state 3 moves to 4.
        /// </summary>
        public const int ANIMSTATE_NEXT = 999999;
        /// <summary>
        /// Indexed by state ID; each state's transitionTable field is an index into
        /// m_transitionTables.
        /// </summary>
        protected internal DashAnimState[] m_animStateTable;
        protected internal TransitionTable[] m_transitionTables;
        /// <summary>
        /// Returns false if the 16-character tag does not match or if any read throws; after a
        /// throw the tables may be only partly filled.
        /// </summary>
        public virtual bool Load(int resID)
        {
            sbyte[] fbuff = DashResourceProvider.getBinary(resID);
            // Each of the first 16 values becomes one char, and the comparison includes the
            // trailing spaces.
            string headerType = new string(FS.ToCharArray(fbuff), 0, 16);
            if (!headerType.Equals("DAC v1.0        "))
            {
                return false;
            }

            System.IO.MemoryStream ms = new System.IO.MemoryStream(FS.ToByteArray(fbuff));
            System.IO.BinaryReader br = new System.IO.BinaryReader(ms);

            try
            {
                // The reader starts at offset 0, so these four Int32 reads consume the same 16
                // bytes that were compared as the tag.
                br.ReadInt32();  // skip header
                br.ReadInt32();  // skip flags
                br.ReadInt32();  //skip action states
                br.ReadInt32();  //skip ending state	
                // Layout: the table count, then for each table its size followed by that many
                // (event, new state) Int32 pairs, stored in file order.
                int numTransitionTables = br.ReadInt32();
                m_transitionTables = new TransitionTable[numTransitionTables];
                for (int TTID = 0; TTID < numTransitionTables; TTID++)
                {
                    int transitionTableSize = br.ReadInt32();
                    m_transitionTables[TTID] = new TransitionTable(transitionTableSize);
                    for (int ttasset = 0; ttasset < transitionTableSize; ttasset++)
                    {
                        int evt = br.ReadInt32();
                        int newStateID = br.ReadInt32();
                        AddTransition(TTID, ttasset, evt,newStateID);
                    }
                }
                // skip GA header
                br.ReadInt32();
                // Four Int32s in all, including the read above, are skipped before the state
                // count.
                br.ReadInt32();
                br.ReadInt32();
                br.ReadInt32();

                // Each state record holds a period, a transition table ID, the physical rectangle
                // (x, y, w, h), the attack rectangle, a draw-info count, and that many (resource,
                // offsetX, offsetY, frame) quadruples.
                int numAnimationStates = br.ReadInt32();
                m_animStateTable = new DashAnimState[numAnimationStates];

                int period, transitionTable;
                int x, y, w, h;
                int numDrawInfos;
                for (int ctr = 0; ctr < numAnimationStates; ctr++)
                {
                    period = br.ReadInt32();
                    transitionTable = br.ReadInt32();
                    x = br.ReadInt32(); y = br.ReadInt32(); w = br.ReadInt32(); h = br.ReadInt32();
                    AEERect physicalArea = new AEERect(x, y, w, h);
                    x = br.ReadInt32(); y = br.ReadInt32(); w = br.ReadInt32(); h = br.ReadInt32();
                    AEERect attackArea = new AEERect(x, y, w, h);
                    numDrawInfos = br.ReadInt32();
                    // This call must come before the inner loop because it allocates the drawInfos
                    // array that AddAnimStateDrawInfo fills by index.
                    AddAnimState(ctr, numDrawInfos, period,transitionTable,physicalArea,attackArea);
                    int offx, offy, frame, resource;
                    for (int drawCtr = 0; drawCtr < numDrawInfos; drawCtr++)
                    {
                        resource = br.ReadInt32();
                        offx = br.ReadInt32();
                        offy = br.ReadInt32();
                        frame = br.ReadInt32();
                        AddAnimStateDrawInfo(ctr, drawCtr, resource,offx,offy,frame);
                    }
                }
                br.Close();
                ms.Close();
            }
            catch (Exception)
            {
                // Any failure closes the reader and the stream, ignores errors raised while
                // closing, and reports false.
                try
                {
                    if (br != null) br.Close();
                    if (ms != null) ms.Close();
                }
                catch (Exception) { }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Draws the state's draw infos in array order, so later entries paint over earlier ones.
        /// Facing left mirrors x inside the physical width and passes a different anchor value. For
        /// example, with width 32 and offsetX 4, the image is placed at x_origin + 28.
        /// </summary>
        public virtual void Draw(GraphicsEngine g, int state, int x_origin, int y_origin, bool facingRight)
        {
            for (int i = 0; i < m_animStateTable[state].drawInfos.Length; i++)
            {
                DashAnimDrawInfo iter = m_animStateTable[state].drawInfos[i];
                if (facingRight)
                {
                    DashResourceProvider.getImage(iter.resID).draw(g,
                        x_origin + iter.offsetX,
                        y_origin + iter.offsetY,
                        iter.frame,
                        20);
                }
                else
                {
                    DashResourceProvider.getImage(iter.resID).drawFlipped(g,
                        x_origin + m_animStateTable[state].physicalArea.dx - iter.offsetX,
                        y_origin + iter.offsetY,iter.frame,24);
                }
            }
        }

        /// <summary>
        /// The state advances only when the elapsed time strictly exceeds the period; with period
        /// 100 and a start of 0, a currTime of 100 keeps the state and 101 advances it. The
        /// successor is the first entry of the state's transition table, whatever its event.
        /// Resetting m_stateStart makes the next period count from currTime.
        /// </summary>
        public virtual void UpdateState(int state, long startTime, long currTime, DAC_WorldObj obj)
        {
            if ((currTime - startTime) > m_animStateTable[state].period)
            {
                int ttid = m_animStateTable[state].transitionTable;
                int nextState = m_transitionTables[ttid].transitions[0].item2;

                if (nextState == ANIMSTATE_NEXT) nextState = state + 1;

                obj.m_state = nextState;
                obj.m_stateStart = currTime;
            }
        }

        /// <summary>
        /// getTransition returns -1 when the state's table has no entry for evt; the object is then
        /// left unchanged and the method returns false.
        /// </summary>
        public virtual bool HandleEvent(int state, long stateStart, int evt, long currTime, DAC_WorldObj obj)
        {
            TransitionTable table = m_transitionTables[(m_animStateTable[state].transitionTable)];
            int newState = table.getTransition(evt);

            if (newState == -1)
            {
                return false;
            }
            if (newState == ANIMSTATE_NEXT) newState = state + 1;

            obj.m_state = newState;
            obj.m_stateStart = currTime;

            return true;
        }

        public virtual AEERect getPhysicalArea(int state)
        {
            return m_animStateTable[state].physicalArea;
        }

        /// <summary>
        /// Facing left returns a new rectangle mirrored across the physical width. For example,
        /// with physical dx 40 and attack x 30, dx 8, the new x is 40 - 38 = 2, while y and size
        /// are kept.
        /// </summary>
        public virtual AEERect getAttackArea(int state, bool facingRight)
        {
            DashAnimState animState = m_animStateTable[state];
            if (facingRight)
            {
                return animState.attackArea;
            }
            else
            {
                AEERect tmp = new AEERect();
                tmp.dx = animState.attackArea.dx;
                tmp.dy = animState.attackArea.dy;
                tmp.x = animState.physicalArea.dx - (animState.attackArea.x + animState.attackArea.dx);
                tmp.y = animState.attackArea.y;
                return tmp;
            }
        }

        /// <summary>
        /// The stored rectangles are built with the AEERect(AEERect) constructor from the
        /// arguments, and the new state replaces any earlier entry at animID.
        /// </summary>
        protected internal virtual void AddAnimState(int animID, int numDrawInfos, int period, int transitionTable, AEERect physicalArea,AEERect attackArea)
        {
            DashAnimState myState = new DashAnimState(numDrawInfos);
            myState.period = period;
            myState.transitionTable = transitionTable;
            myState.physicalArea = new AEERect(physicalArea);
            myState.attackArea = new AEERect(attackArea);
            m_animStateTable[animID] = myState;
        }

        protected internal virtual void AddAnimStateDrawInfo(int animStateID, int DIID, int resID, int offsetX, int offsetY, int frame)
        {
            // An animStateID at or past the table length is ignored; DIID must be below the
            // draw-info count given to AddAnimState for that state.
            if (animStateID >= m_animStateTable.Length) return;
            DashAnimDrawInfo drawInfo = new DashAnimDrawInfo();
            drawInfo.resID = resID;
            drawInfo.offsetX = offsetX;
            drawInfo.offsetY = offsetY;
            drawInfo.frame = frame;
            m_animStateTable[animStateID].drawInfos[DIID] = drawInfo;
        }

        protected internal virtual void AddTransition(int TTID, int tid, int evt, int newStateID)
        {
            // A TTID at or past the table count is ignored; tid must be below the size given when
            // that TransitionTable was built.
            if (TTID >= m_transitionTables.Length) return;
            TwoInt transition = new TwoInt();
            transition.item1 = evt;
            transition.item2 = newStateID;
            m_transitionTables[TTID].transitions[tid] = transition;
        }
    }
}
