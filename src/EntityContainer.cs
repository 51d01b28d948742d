using System;

namespace Castlevania_OoS
{
    //a simple world entity: breakable container (candle), dropped power up, level warp or boss trigger
    //the meaning of Value1..3 depends on the kind:
    //  container: Value1 = 2 breaks the breakable wall, Value2 = loot table
    //  power up:  Value1 = item id (-1 = nothing)
    //  warp:      Value1 = portal id, Value2 = destination level (counted from 1, 0 = never warps), Value3 = destination portal, Door
    //  boss:      Value1 = boss id, pos = trigger area
    public class EntityContainer : SideScrollingWorldObj
    {
        public const int KIND_CONTAINER = 1;
        public const int KIND_POWERUP = 2;
        public const int KIND_WARP = 3;
        public const int KIND_BOSS = 4;

        public const int CONTAINER_ANIM_SPEED = 150;

        public int Value1;
        public int Value2;
        public int Value3;
        public bool Door;

        protected internal int m_kind;
        protected internal DashImage m_img;
        protected internal int m_frame;
        protected internal long m_lastAnimTime;

        public EntityContainer(int kind, int value1, int imgResID)
        {
            m_kind = kind;
            Value1 = value1;
            Value2 = 0;
            Value3 = 0;
            Door = false;
            m_frame = 0;
            m_img = null;

            //only containers and power ups are drawn, the size is one frame of their image
            if ((kind == KIND_CONTAINER || kind == KIND_POWERUP) && imgResID >= 0)
            {
                m_img = DashResourceProvider.getImage(imgResID);
                pos.dx = m_img.Width;
                pos.dy = m_img.Height;
            }
            // Starts the flicker timer at creation, so the first frame change comes one
            // CONTAINER_ANIM_SPEED after spawning.
            m_lastAnimTime = DashResourceProvider.getTime(1);
        }

        public override void Update()
        {
            //candles flicker
            if (m_kind == KIND_CONTAINER && m_img != null && m_img.NumFrames > 1)
            {
                long now = DashResourceProvider.getTime(1);
                // A clock that reads earlier than the last step (reset or wrapped) also advances
                // and resyncs; otherwise the flame would freeze until time caught up.
                if (now - m_lastAnimTime > CONTAINER_ANIM_SPEED || now < m_lastAnimTime)
                {
                    m_lastAnimTime = now;
                    // Wraps back to frame 0; with 3 frames the sequence is 0, 1, 2, 0.
                    m_frame = (m_frame + 1) % m_img.NumFrames;
                }
            }
        }

        public override void draw(GraphicsEngine g, int offsetX, int offsetY)
        {
            // Warps and bosses never load an image, so they are invisible and stop here.
            if (m_img == null)
            {
                return;
            }

            if (m_kind == KIND_POWERUP)
            {
                //a failed loot roll (-1) is still dropped, it just shows nothing
                if (Value1 >= 0 && Value1 < m_img.NumFrames)
                {
                    m_img.draw(g, pos.x + offsetX, pos.y + offsetY, Value1, 20);
                }
            }
            else
            {
                m_img.draw(g, pos.x + offsetX, pos.y + offsetY, m_frame, 20);
            }
        }

        public override void eventHitGround()
        {
            // Zeroing both velocities makes a dropped item rest where it lands.
            velX = 0;
            velY = 0;
            onGround = true;
        }
    }
}
