/*
 * Places an object in the side-scrolling world and hands its drawing, per-frame update, event
 * handling and hit rectangles to a DashAnimationController. Each call is keyed by the object's
 * state number and state start time. On update and events the object passes itself to the
 * controller, and after each draw it takes its size from the current state's physical area.
 */
namespace Castlevania_OoS
{
    public class DAC_WorldObj : SideScrollingWorldObj
    {
        /// <summary>
        /// Event codes passed to the controller's HandleEvent; this class sends only
        /// EDACPE_HIT_GROUND itself, and EDACPE_COUNT is the number of codes.
        /// </summary>
        public const int EDACPE_STATE_END = 0;
        public const int EDACPE_HIT_GROUND = 1;
        public const int EDACPE_COUNT = 2;
        protected internal DashAnimationController m_pDac;
        protected internal int m_state;
        protected internal long m_stateStart;

        public DAC_WorldObj( DashAnimationController pDac )
        {
            this.m_pDac = pDac;
        }

        public override void draw( GraphicsEngine g, int offsetX, int offsetY )
        {
            this.m_pDac.Draw( g, this.m_state, this.pos.x + offsetX, this.pos.y + offsetY, facingRight );
            // After drawing, the width and height of the current state's physical area become
            // pos.dx/dy, so the object's size follows whichever state was drawn last.
            AEERect r = this.m_pDac.getPhysicalArea( this.m_state );
            this.pos.dx = r.dx;
            this.pos.dy = r.dy;
        }

        public override void eventCanContinueClimbing( bool yesorno, AEERect stairBottom, int dir )
        {
        }

        public override void eventCanUseStairs( bool yesorno, AEERect stairBottom, int dir )
        {
        }

        public override void eventHitGround()
        {
            // The controller is told before any field changes, so on the landing frame it still
            // sees onGround false. Horizontal speed is then cleared only on that first contact,
            // and later ground hits keep velX.
            this.m_pDac.HandleEvent( this.m_state, this.m_stateStart, EDACPE_HIT_GROUND, DashResourceProvider.getTime( 1 ), this );
            this.velY = 0;
            if( !this.onGround )
            {
                this.velX = 0;
            }
            this.onGround = true;
        }

        public override void eventHitWall()
        {
        }

        public virtual bool HandleEvent( int evt, long currTime )
        {
            return this.m_pDac.HandleEvent( this.m_state, this.m_stateStart, evt, currTime, this );
        }

        public override void Update()
        {
            this.m_pDac.UpdateState( this.m_state, this.m_stateStart, DashResourceProvider.getTime( 1 ), this );
        }

        public virtual int CurrentState
        {
            get
            {
                return this.m_state;
            }
        }

        public virtual AEERect AttackArea
        {
            get
            {
                AEERect area = new AEERect( this.m_pDac.getAttackArea( this.m_state, this.facingRight ) );
                // Moves the controller's object-relative rectangle into world space, e.g. a local
                // x of 5 with pos.x 100 gives 105; facingRight is passed here but not for the
                // physical area.
                area.x += this.pos.x;
                area.y += this.pos.y;
                return area;
            }
        }

        public virtual AEERect PhysicalArea
        {
            get
            {
                AEERect area = new AEERect( this.m_pDac.getPhysicalArea( this.m_state ) );
                area.x += this.pos.x;
                area.y += this.pos.y;
                return area;
            }
        }
    }
}
