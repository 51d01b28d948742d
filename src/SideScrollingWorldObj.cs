using System;

namespace Castlevania_OoS
{
    //base of everything that lives in a SideScrollingWorld: the player, enemies, projectiles, containers, boss bodies
    //the world moves it: SideScrollingWorld.ResolveStaticCollision adds gravity and velX/velY to pos and raises the events
    public class SideScrollingWorldObj
    {
        //x,y = top left in world pixels, dx,dy = size of the hit box
        public AEERect pos;
        /// <summary>
        /// added to pos by the world on each collision pass, so the sign gives the direction of
        /// travel
        /// </summary>
        public int velX;
        public int velY;
        public bool facingRight;
        public bool onGround;
        public bool ignoreGravity;

        public SideScrollingWorldObj()
        {
            // created here so setPos and the world can write into pos right after construction,
            // before Init runs
            pos = new AEERect();
        }

        /// <summary>
        /// only x and y change; the hit box size dx,dy is kept
        /// </summary>
        public virtual void setPos(int x, int y)
        {
            pos.x = x;
            pos.y = y;
        }

        public virtual void Init()
        {
        }

        public virtual void Update()
        {
        }

        public virtual void draw(GraphicsEngine g, int offsetX, int offsetY)
        {
        }

        public virtual void handleAction(int wParam, bool start)
        {
        }

        //landed or standing on something this frame (onGround is still the old value while this runs)
        public virtual void eventHitGround()
        {
        }

        //blocked by a wall this frame (velX is left as it was)
        public virtual void eventHitWall()
        {
        }

        //dir 1 = up right, 3 = up left: a staircase starts at stairBottom
        public virtual void eventCanUseStairs(bool yesorno, AEERect stairBottom, int dir)
        {
        }

        //dir 1 up right, 2 down left, 3 up left, 4 down right: the staircase goes on (or starts downward) from stairBottom
        public virtual void eventCanContinueClimbing(bool yesorno, AEERect stairBottom, int dir)
        {
        }
    }
}
