using System;
using System.Collections;
using System.Text;

namespace Castlevania_OoS
{
    //the level of a gs_SideScrolling: tile map, entity lists, camera, and the physics that moves every SideScrollingWorldObj
    //coordinates are world pixels; screen = world + (m_offsetX, m_offsetY)
    public class SideScrollingWorld
    {
        //collisionFlag bits of a tile (the characters are those of the BIN file, see LoadLevel)
        public const int TILE_PLATFORM = 1;     // '=' stood on from above, passed from below and the sides
        public const int TILE_SOLID = 2;        // '#' wall, floor and ceiling
        public const int TILE_STAIR_LEFT = 4;   // with TILE_STAIR: '\' a staircase rising to the left
        public const int TILE_STAIR = 8;        // '/' a stair step (rising to the right unless TILE_STAIR_LEFT)
        public const int TILE_LANDING = 16;     // '^' floor at the top of a staircase, stood on like a platform
        public const int TILE_STANDABLE = TILE_PLATFORM | TILE_SOLID | TILE_LANDING;

        //stair directions of eventCanUseStairs / eventCanContinueClimbing (what AvatarSimon expects)
        public const int STAIRS_UP_RIGHT = 1;
        public const int STAIRS_DOWN_LEFT = 2;
        public const int STAIRS_UP_LEFT = 3;
        public const int STAIRS_DOWN_RIGHT = 4;

        //entity lists, in file order (see SideScrollingEntityList for why they are not plain ArrayLists)
        public ArrayList m_enemies;
        public ArrayList m_projectiles;
        public ArrayList m_containers;
        public ArrayList m_powerUps;
        public ArrayList m_levelWarps;
        public EntityContainer m_bossBattle;
        public cAnimationTrap m_animScenes;

        //the map, row by row: m_tiles[x + y * Width]
        public SideScrollingTile[] m_tiles;
        //optional pre-rendered background; the tiles are drawn directly, so it stays null
        public SideScrollingPixBuffer m_pixBuff;

        public int m_offsetX;
        public int m_offsetY;

        protected internal gs_SideScrolling m_gameState;
        protected internal int m_tileSize;
        protected internal int m_width;
        protected internal int m_height;
        protected internal AEERect m_viewableArea;
        protected internal AEERect m_visibleWorld;
        protected internal int m_camX;
        protected internal int m_camY;
        protected internal DashImage m_tileset;

        //breakable walls: rect in tiles, and the flags their tiles had before the wall made them solid
        protected internal ArrayList m_walls;
        protected internal ArrayList m_wallFlags;
        protected internal DashImage m_imgWall;

        protected internal int m_gravity;
        protected internal int m_maxFallSpeed;

        protected internal bool m_shaking;
        protected internal long m_shakeStart;
        protected internal long m_shakeDuration;
        protected internal int m_shakeAmpX;
        protected internal int m_shakeAmpY;
        protected internal int m_shakeX;
        protected internal int m_shakeY;

        protected internal int m_prevClipX;
        protected internal int m_prevClipY;
        protected internal int m_prevClipW;
        protected internal int m_prevClipH;

        protected internal AEERect m_noStairs = new AEERect();

        public SideScrollingWorld(AEERect screenArea, int tileSize, gs_SideScrolling gameState)
        {
            m_gameState = gameState;
            // A tile size of 0 or less falls back to 16. For 16: gravity 2 per frame, and fall
            // speed capped at 14, under one tile a frame.
            m_tileSize = (tileSize > 0) ? tileSize : 16;
            m_gravity = m_tileSize / 8;
            // Tiles smaller than 8 pixels would give gravity 0, and nothing would fall.
            if (m_gravity < 1)
            {
                m_gravity = 1;
            }
            m_maxFallSpeed = m_tileSize - m_tileSize / 8;

            m_enemies = new SideScrollingEntityList();
            m_projectiles = new SideScrollingEntityList();
            m_containers = new SideScrollingEntityList();
            m_powerUps = new SideScrollingEntityList();
            m_levelWarps = new SideScrollingEntityList();
            m_walls = new ArrayList();
            m_wallFlags = new ArrayList();
            m_bossBattle = null;
            m_animScenes = null;
            m_pixBuff = null;

            m_width = 0;
            m_height = 0;
            // Empty until LoadLevel; drawWorld skips the tiles while the array length and Width *
            // Height differ.
            m_tiles = new SideScrollingTile[0];

            m_viewableArea = new AEERect(screenArea);
            m_camX = 0;
            m_camY = 0;
            m_visibleWorld = new AEERect(0, 0, m_viewableArea.dx, m_viewableArea.dy);
            m_offsetX = m_viewableArea.x;
            m_offsetY = m_viewableArea.y;
            m_shaking = false;
        }

        //world rect now on screen (world pixels)
        public virtual AEERect VisibleWorldCoords
        {
            get
            {
                return new AEERect(m_visibleWorld);
            }

        }

        //part of the screen the world is drawn in (screen pixels)
        public virtual AEERect ViewableArea
        {
            get
            {
                return new AEERect(m_viewableArea);
            }

        }

        //level width in tiles
        public virtual int Width
        {
            get
            {
                return m_width;
            }

        }

        //level height in tiles
        public virtual int Height
        {
            get
            {
                return m_height;
            }

        }

        public virtual gs_SideScrolling GameState
        {
            get
            {
                return m_gameState;
            }

        }

        public virtual bool Shaking
        {
            get
            {
                return m_shaking;
            }

        }

        public virtual int GetTileSize()
        {
            return m_tileSize;
        }

        //----------------------------------------------------------------------------------------------------------
        // level loading
        //
        // Form: BIN and DAT are UTF-8 text.
        // BIN: a line "W H", then H lines of W characters, one per tile:
        //      . air   # solid   = platform   / stair rising right   \ stair rising left   ^ stair landing
        // DAT: one object a line, numbers in tiles, blank lines and lines starting with # are skipped:
        //      warp <id> <x> <y> <w> <h> <destLevel> <destPortal> <door 0|1>
        //      candle <x> <y> <imgResID> <value1> <loot>
        //      wall <x> <y> <w> <h>
        //      enemy <type> <imgResID> <x> <y> <facingR 0|1> <worldCollision 0|1> <projType> <loot>
        //      boss <id> <x> <y> <w> <h>
        //      scene <id> <x> <y> <w> <h>
        //----------------------------------------------------------------------------------------------------------
        public virtual void LoadLevel(int imgResID, int binResID, int datResID)
        {
            // Tiles are parsed before objects because addBreakableWall reads and rewrites tile
            // flags, and SetCamTarget needs the level size.
            m_tileset = DashResourceProvider.getImage(imgResID);
            parseTiles(readText(binResID), binResID);
            parseObjects(readText(datResID), datResID);

            //a valid camera until the player is placed
            SetCamTarget(m_width * m_tileSize / 2, m_height * m_tileSize / 2);
        }

        protected internal virtual string readText(int resID)
        {
            sbyte[] data = DashResourceProvider.getBinary(resID);
            if (data == null)
            {
                throw new System.SystemException("level data " + resID + " not found\n");
            }
            byte[] bytes = new byte[data.Length];
            Buffer.BlockCopy(data, 0, bytes, 0, data.Length);
            string text = Encoding.UTF8.GetString(bytes);
            // A leading byte order mark is dropped, and every \r is removed so Windows line ends
            // do not lengthen the rows.
            if (text.Length > 0 && text[0] == '\uFEFF')
            {
                text = text.Substring(1);
            }
            return text.Replace("\r", "");
        }

        protected internal virtual void parseTiles(string text, int resID)
        {
            string[] lines = text.Split('\n');
            int first = 0;
            // Blank lines before the size line are skipped; the rows follow the size line
            // directly.
            while (first < lines.Length && lines[first].Trim().Length == 0)
            {
                first++;
            }
            string[] size = (first < lines.Length) ? lines[first].Split((char[])null, StringSplitOptions.RemoveEmptyEntries) : new string[0];
            int w, h;
            if (size.Length < 2 || !int.TryParse(size[0], out w) || !int.TryParse(size[1], out h) || w <= 0 || h <= 0)
            {
                throw new System.SystemException("level map " + resID + ": first line must be \"W H\"\n");
            }

            m_width = w;
            m_height = h;
            m_tiles = new SideScrollingTile[w * h];
            for (int y = 0; y < h; y++)
            {
                // Missing rows are air; after a warning, short rows are padded with air and long
                // rows cut to W. With W 5, the row "##" becomes "##...".
                string row = (first + 1 + y < lines.Length) ? lines[first + 1 + y] : "";
                if (row.Length != w)
                {
                    Console.Error.WriteLine("level map " + resID + ": row " + y + " has " + row.Length + " tiles, not " + w);
                }
                for (int x = 0; x < w; x++)
                {
                    char ch = (x < row.Length) ? row[x] : '.';
                    m_tiles[x + y * w] = makeTile(ch);
                }
            }
        }

        protected internal virtual SideScrollingTile makeTile(char ch)
        {
            // The second argument is the tileset frame; any other character, including '.', is air
            // with frame 0.
            switch (ch)
            {
                case '#':
                    return new SideScrollingTile(TILE_SOLID, 1);
                case '=':
                    return new SideScrollingTile(TILE_PLATFORM, 2);
                case '/':
                    return new SideScrollingTile(TILE_STAIR, 3);
                case '\\':
                    return new SideScrollingTile(TILE_STAIR | TILE_STAIR_LEFT, 4);
                case '^':
                    return new SideScrollingTile(TILE_LANDING, 5);
                default:
                    return new SideScrollingTile(0, 0);
            }
        }

        protected internal virtual void parseObjects(string text, int resID)
        {
            int T = m_tileSize;
            string[] lines = text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0 || line[0] == '#')
                {
                    continue;
                }
                string[] tok = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                // tok has at least one entry since the line is not empty; n holds the numbers
                // after the keyword.
                int[] n = new int[tok.Length - 1];
                bool ok = true;
                for (int k = 1; k < tok.Length; k++)
                {
                    // One bad number rejects the whole line.
                    if (!int.TryParse(tok[k], out n[k - 1]))
                    {
                        ok = false;
                    }
                }
                int need;
                switch (tok[0])
                {
                    case "warp":
                    case "enemy":
                        need = 8;
                        break;
                    case "candle":
                    case "boss":
                    case "scene":
                        need = 5;
                        break;
                    case "wall":
                        need = 4;
                        break;
                    default:
                        need = -1;
                        break;
                }
                // Unknown keywords and lines with too few numbers are skipped with a warning;
                // extra numbers are ignored.
                if (!ok || need < 0 || n.Length < need)
                {
                    Console.Error.WriteLine("level objects " + resID + " line " + (i + 1) + " skipped: " + line);
                    continue;
                }

                switch (tok[0])
                {
                    case "warp":
                        {
                            EntityContainer warp = new EntityContainer(EntityContainer.KIND_WARP, n[0], -1);
                            // File values are in tiles; positions and sizes become pixels by
                            // multiplying by the tile size.
                            AEERect.SETAEERECT(warp.pos, n[1] * T, n[2] * T, n[3] * T, n[4] * T);
                            warp.Value2 = n[5];
                            warp.Value3 = n[6];
                            warp.Door = (n[7] != 0);
                            m_levelWarps.Add(warp);
                        }
                        break;
                    case "candle":
                        {
                            // The constructor takes value1 (n[3]) before imgResID (n[2]), the
                            // reverse of the file order.
                            EntityContainer candle = new EntityContainer(EntityContainer.KIND_CONTAINER, n[3], n[2]);
                            candle.pos.x = n[0] * T;
                            candle.pos.y = n[1] * T;
                            candle.Value2 = n[4];
                            m_containers.Add(candle);
                        }
                        break;
                    case "wall":
                        // Walls stay in tile units.
                        addBreakableWall(n[0], n[1], n[2], n[3]);
                        break;
                    case "enemy":
                        // imgResID comes first here and type (n[0]) later, unlike the file order.
                        m_enemies.Add(new Enemy(n[1], n[2] * T, n[3] * T, n[4] != 0, n[5] != 0, m_gameState.Ninja, m_gameState, n[0], n[6], n[7]));
                        break;
                    case "boss":
                        // A later boss or scene line replaces the earlier one; a level holds one
                        // of each.
                        m_bossBattle = new EntityContainer(EntityContainer.KIND_BOSS, n[0], -1);
                        AEERect.SETAEERECT(m_bossBattle.pos, n[1] * T, n[2] * T, n[3] * T, n[4] * T);
                        break;
                    case "scene":
                        m_animScenes = new cAnimationTrap();
                        m_animScenes.id = n[0];
                        AEERect.SETAEERECT(m_animScenes.area, n[1] * T, n[2] * T, n[3] * T, n[4] * T);
                        break;
                }
            }
        }

        //the wall's tiles are solid until clearBrokenWall
        protected internal virtual void addBreakableWall(int x, int y, int w, int h)
        {
            // Loaded only for the first wall.
            if (m_imgWall == null)
            {
                m_imgWall = DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_WALL);
            }
            int[] flags = new int[w * h];
            for (int ty = 0; ty < h; ty++)
            {
                for (int tx = 0; tx < w; tx++)
                {
                    // Tiles outside the level are skipped and keep 0 in flags. When two walls
                    // overlap, the second saves TILE_SOLID for the shared tiles, so those stay
                    // solid after clearBrokenWall.
                    SideScrollingTile t = getTile(x + tx, y + ty);
                    if (t != null)
                    {
                        flags[tx + ty * w] = t.collisionFlag;
                        t.collisionFlag = TILE_SOLID;
                    }
                }
            }
            m_walls.Add(new AEERect(x, y, w, h));
            m_wallFlags.Add(flags);
        }

        //the container with Value1 == 2 was broken: the breakable wall goes away
        public virtual void clearBrokenWall()
        {
            // Restores every wall, not only one, writing the saved flags back in the order the
            // walls were added.
            for (int i = 0; i < m_walls.Count; i++)
            {
                AEERect r = (AEERect)m_walls[i];
                int[] flags = (int[])m_wallFlags[i];
                for (int ty = 0; ty < r.dy; ty++)
                {
                    for (int tx = 0; tx < r.dx; tx++)
                    {
                        SideScrollingTile t = getTile(r.x + tx, r.y + ty);
                        if (t != null)
                        {
                            t.collisionFlag = flags[tx + ty * r.dx];
                        }
                    }
                }
            }
            // New lists instead of Clear: drawWorld holds its own reference to the old m_walls, so
            // a frame being drawn keeps a list that does not change under it.
            m_walls = new ArrayList();
            m_wallFlags = new ArrayList();
        }

        //----------------------------------------------------------------------------------------------------------
        // camera
        //----------------------------------------------------------------------------------------------------------

        //centre the view on world point (x, y), kept inside the level
        public virtual void SetCamTarget(int x, int y)
        {
            int viewW = m_viewableArea.dx;
            int viewH = m_viewableArea.dy;
            int levelW = m_width * m_tileSize;
            int levelH = m_height * m_tileSize;

            int camX = x - viewW / 2;
            int camY = y - viewH / 2;
            // A level no larger than the view is centred, so camX goes negative: a level 200 wide
            // in a view 240 wide gives camX -20 and a 20 pixel border on each side.
            if (levelW <= viewW)
            {
                camX = (levelW - viewW) / 2;
            }
            else if (camX < 0)
            {
                camX = 0;
            }
            else if (camX > levelW - viewW)
            {
                camX = levelW - viewW;
            }
            if (levelH <= viewH)
            {
                camY = (levelH - viewH) / 2;
            }
            else if (camY < 0)
            {
                camY = 0;
            }
            else if (camY > levelH - viewH)
            {
                camY = levelH - viewH;
            }

            m_camX = camX;
            m_camY = camY;
            m_visibleWorld = new AEERect(camX, camY, viewW, viewH);
            applyOffset();
        }

        protected internal virtual void applyOffset()
        {
            // Screen = world + offset: view at x 0, camera at 100 and shake 2 give offset -98, so
            // world x 100 is drawn at 2.
            m_offsetX = m_viewableArea.x - m_camX + m_shakeX;
            m_offsetY = m_viewableArea.y - m_camY + m_shakeY;
        }

        //the window changed size: take the new screen area, keep the same centre
        public virtual void RemapWorldentities()
        {
            // The centre is taken from the old area before it is replaced.
            int centreX = m_camX + m_viewableArea.dx / 2;
            int centreY = m_camY + m_viewableArea.dy / 2;
            m_viewableArea = DashResourceProvider.getScreenArea();
            SetCamTarget(centreX, centreY);
        }

        //earthquake for durationMs; ampX and ampY are the shake amplitudes in pixels (0 = an eighth of a tile)
        public virtual void shakeWorld(int ampX, int ampY, int durationMs)
        {
            // With 16 pixel tiles the default amplitude is 2.
            m_shakeAmpX = (ampX > 0) ? ampX : Math.Max(1, m_tileSize / 8);
            m_shakeAmpY = (ampY > 0) ? ampY : Math.Max(1, m_tileSize / 8);
            m_shakeStart = DashResourceProvider.getTime(1);
            m_shakeDuration = durationMs;
            m_shaking = true;
        }

        //once a frame
        public virtual void Update()
        {
            if (m_shaking)
            {
                long now = DashResourceProvider.getTime(1);
                // A clock that went backwards also ends the shake instead of keeping it running.
                if (now - m_shakeStart >= m_shakeDuration || now < m_shakeStart)
                {
                    m_shaking = false;
                    m_shakeX = 0;
                    m_shakeY = 0;
                }
                else
                {
                    m_shakeX = DashResourceProvider.getRand(-m_shakeAmpX, m_shakeAmpX);
                    m_shakeY = DashResourceProvider.getRand(-m_shakeAmpY, m_shakeAmpY);
                }
                // Runs on the last frame too, so the offset loses the shake when it ends.
                applyOffset();
            }
        }

        //----------------------------------------------------------------------------------------------------------
        // drawing (UI thread)
        //----------------------------------------------------------------------------------------------------------

        //the visible tiles and the breakable wall; the clip is set to the viewable area until restoreClip
        public virtual void drawWorld(GraphicsEngine g)
        {
            // Saved for restoreClip; every drawWorld needs a matching restoreClip afterwards.
            m_prevClipX = g.getClipX();
            m_prevClipY = g.getClipY();
            m_prevClipW = g.getClipWidth();
            m_prevClipH = g.getClipHeight();
            AEERect view = m_viewableArea;
            g.setClip(view.x, view.y, view.dx, view.dy);

            int T = m_tileSize;
            int offX = m_offsetX;
            int offY = m_offsetY;
            // Fields are copied to locals once, so a frame uses one map, tileset and offset even
            // if they are replaced on the game thread meanwhile.
            SideScrollingTile[] tiles = m_tiles;
            DashImage tileset = m_tileset;
            if (tileset != null && tiles.Length == m_width * m_height)
            {
                // Only tiles touching the view are drawn; floorDiv keeps negative positions right.
                // Tile 16, view at x 0 and 240 wide, offset -100: columns 6 to 21.
                int c0 = Math.Max(0, floorDiv(view.x - offX, T));
                int c1 = Math.Min(m_width - 1, floorDiv(view.x + view.dx - 1 - offX, T));
                int r0 = Math.Max(0, floorDiv(view.y - offY, T));
                int r1 = Math.Min(m_height - 1, floorDiv(view.y + view.dy - 1 - offY, T));
                for (int r = r0; r <= r1; r++)
                {
                    for (int c = c0; c <= c1; c++)
                    {
                        tileset.draw(g, c * T + offX, r * T + offY, tiles[c + r * m_width].imgIndex, 20);
                    }
                }
            }

            ArrayList walls = m_walls;
            DashImage wall = m_imgWall;
            if (wall != null && wall.Width > 0 && wall.Height > 0)
            {
                for (int i = 0; i < walls.Count; i++)
                {
                    AEERect r = (AEERect)walls[i];
                    for (int y = r.y * T; y < (r.y + r.dy) * T; y += wall.Height)
                    {
                        for (int x = r.x * T; x < (r.x + r.dx) * T; x += wall.Width)
                        {
                            wall.draw(g, x + offX, y + offY, 0, 20);
                        }
                    }
                }
            }
        }

        public virtual void restoreClip(GraphicsEngine g)
        {
            g.setClip(m_prevClipX, m_prevClipY, m_prevClipW, m_prevClipH);
        }

        //draws obj at its world position (every caller culls already)
        public virtual void drawEntity(GraphicsEngine g, SideScrollingWorldObj obj, bool inWorld)
        {
            if (obj != null)
            {
                obj.draw(g, m_offsetX, m_offsetY);
            }
        }

        //frame of img with its top left at world (x, y), mirrored when !facingRight
        public virtual void drawImage(GraphicsEngine g, int x, int y, DashImage img, int frame, bool inWorld, bool facingRight)
        {
            if (img == null)
            {
                return;
            }
            if (facingRight)
            {
                img.draw(g, x + m_offsetX, y + m_offsetY, frame, 20);
            }
            else
            {
                img.drawFlipped(g, x + m_offsetX, y + m_offsetY, frame, 20);
            }
        }

        //world rect in colour 0xRRGGBB
        public virtual void drawRect(GraphicsEngine g, AEERect r, int rgb, bool filled)
        {
            if (r == null)
            {
                return;
            }
            // 0xFF8000 gives red 255, green 128, blue 0.
            g.setColor((rgb >> 16) & 0xFF, (rgb >> 8) & 0xFF, rgb & 0xFF);
            if (filled)
            {
                g.fillRect(r.x + m_offsetX, r.y + m_offsetY, r.dx, r.dy);
            }
            else
            {
                g.drawRect(r.x + m_offsetX, r.y + m_offsetY, r.dx, r.dy);
            }
        }

        //----------------------------------------------------------------------------------------------------------
        // collision
        //----------------------------------------------------------------------------------------------------------

        //rects share some area (touching edges do not count)
        public virtual bool testRectOverlap(AEERect a, AEERect b)
        {
            if (a == null || b == null)
            {
                return false;
            }
            return a.x < b.x + b.dx && b.x < a.x + a.dx && a.y < b.y + b.dy && b.y < a.y + a.dy;
        }

        //true if r overlaps a tile with (collisionFlag & mask) != 0; left and right of the level count as solid
        public virtual bool QueryStaticCollision(AEERect r, int mask)
        {
            if (r == null || r.dx <= 0 || r.dy <= 0)
            {
                return false;
            }
            int T = m_tileSize;
            // Rows above and below the level are left out, so they never collide; columns outside
            // it count as TILE_SOLID and match any mask with that bit. With T 16, r.x -4 reaches
            // column -1 and hits.
            int r0 = Math.Max(0, floorDiv(r.y, T));
            int r1 = Math.Min(m_height - 1, floorDiv(r.y + r.dy - 1, T));
            int c0 = floorDiv(r.x, T);
            int c1 = floorDiv(r.x + r.dx - 1, T);
            for (int row = r0; row <= r1; row++)
            {
                for (int c = c0; c <= c1; c++)
                {
                    int flag = (c < 0 || c >= m_width) ? TILE_SOLID : m_tiles[c + row * m_width].collisionFlag;
                    if ((flag & mask) != 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        //the physics step, with the player kept inside the visible area during a boss fight
        public virtual void ResolveStaticCollision(SideScrollingWorldObj obj, bool ignoreWorld, bool bossFight)
        {
            ResolveStaticCollision(obj, ignoreWorld);
            if (bossFight && obj != null)
            {
                AEERect view = m_visibleWorld;
                // Right edge first, then left: an object wider than the view ends at the left
                // edge.
                if (obj.pos.x + obj.pos.dx > view.x + view.dx)
                {
                    obj.pos.x = view.x + view.dx - obj.pos.dx;
                }
                if (obj.pos.x < view.x)
                {
                    obj.pos.x = view.x;
                }
            }
        }

        //the physics step: gravity, moving by velX/velY, walls, floors, ceilings, platforms, and the stair events
        //ignoreWorld: only gravity and moving
        public virtual void ResolveStaticCollision(SideScrollingWorldObj obj, bool ignoreWorld)
        {
            if (obj == null)
            {
                return;
            }
            AEERect p = obj.pos;

            // Gravity is added before moving, so a resting object moves one step into the landing
            // check each frame and is grounded again.
            if (!obj.ignoreGravity)
            {
                obj.velY += m_gravity;
                if (obj.velY > m_maxFallSpeed)
                {
                    obj.velY = m_maxFallSpeed;
                }
            }

            if (ignoreWorld)
            {
                p.x += obj.velX;
                p.y += obj.velY;
                return;
            }

            int T = m_tileSize;
            // A zero or negative size counts as one pixel so the edge sums below stay inside the
            // rect.
            int w = (p.dx > 0) ? p.dx : 1;
            int h = (p.dy > 0) ? p.dy : 1;

            //sideways: stop at the first solid column in the way
            if (obj.velX > 0)
            {
                int right = p.x + w;
                bool blocked = false;
                // Only columns newly entered this step are scanned. T 16, x 10, width 12, velX 20:
                // right edge 22, column 2 only; if it is solid, x becomes 32 - 12 = 20.
                for (int c = floorDiv(right - 1, T) + 1; c <= floorDiv(right + obj.velX - 1, T) && !blocked; c++)
                {
                    // Beyond the last column counts as a wall.
                    if (c >= m_width || columnSolid(c, p.y, h))
                    {
                        blocked = true;
                        // Never pushes the object back against its direction of travel.
                        if (c * T - w > p.x)
                        {
                            p.x = c * T - w;
                        }
                    }
                }
                // velX is left as is; the object decides what to do in eventHitWall.
                if (blocked)
                {
                    obj.eventHitWall();
                }
                else
                {
                    p.x += obj.velX;
                }
            }
            else if (obj.velX < 0)
            {
                bool blocked = false;
                // Mirror of the right case; column -1 and below is a wall.
                for (int c = floorDiv(p.x, T) - 1; c >= floorDiv(p.x + obj.velX, T) && !blocked; c--)
                {
                    if (c < 0 || columnSolid(c, p.y, h))
                    {
                        blocked = true;
                        if ((c + 1) * T < p.x)
                        {
                            p.x = (c + 1) * T;
                        }
                    }
                }
                if (blocked)
                {
                    obj.eventHitWall();
                }
                else
                {
                    p.x += obj.velX;
                }
            }

            //feet inside solid ground (placed, or grown, into it): stand on top of it
            if (!obj.ignoreGravity && obj.velY >= 0)
            {
                // Only the centre column and the lower half of the body are tested, so a wall
                // touched at the side or head does not lift the object.
                int cc = floorDiv(p.x + w / 2, T);
                for (int r = floorDiv(p.y + h / 2, T); r <= floorDiv(p.y + h - 1, T); r++)
                {
                    if ((tileFlag(cc, r) & TILE_SOLID) != 0)
                    {
                        p.y = r * T - h;
                        break;
                    }
                }
            }

            int c0 = floorDiv(p.x, T);
            int c1 = floorDiv(p.x + w - 1, T);
            bool grounded = false;
            if (obj.velY > 0)
            {
                //falling: land on the first row with something to stand on (platforms and landings only from above)
                int bottom = p.y + h;
                // Only rows below the current bottom are tested, so a platform or landing the body
                // already overlaps is passed through and caught only from above. T 16, bottom 30,
                // velY 14: row 2 only, and landing puts the bottom at 32.
                for (int r = floorDiv(bottom - 1, T) + 1; r <= floorDiv(bottom + obj.velY - 1, T) && !grounded; r++)
                {
                    if (rowHas(c0, c1, r, TILE_STANDABLE))
                    {
                        grounded = true;
                        p.y = r * T - h;
                    }
                }
                if (!grounded)
                {
                    p.y += obj.velY;
                }
            }
            else if (obj.velY < 0)
            {
                //rising: only solid tiles stop it
                bool hitCeiling = false;
                for (int r = floorDiv(p.y, T) - 1; r >= floorDiv(p.y + obj.velY, T) && !hitCeiling; r--)
                {
                    if (rowHas(c0, c1, r, TILE_SOLID))
                    {
                        hitCeiling = true;
                        p.y = (r + 1) * T;
                    }
                }
                if (hitCeiling)
                {
                    obj.velY = 0;
                }
                else
                {
                    p.y += obj.velY;
                }
            }

            if (grounded)
            {
                // velY is cleared before eventHitGround, so the handler sees the object at rest.
                obj.velY = 0;
                obj.eventHitGround();
                obj.onGround = true;
            }
            else if (!obj.ignoreGravity || obj.velY != 0)
            {
                //nothing under it (something without gravity and at rest, like the player on stairs, keeps its state)
                obj.onGround = false;
            }

            // Runs after the position is final, so stair decisions use this frame's place; every
            // object gets the events, and for non-players they are always negative.
            resolveStairs(obj);
        }

        //----------------------------------------------------------------------------------------------------------
        // stairs
        //
        // A staircase is a diagonal of step tiles. "/" rises to the right: steps (x, y), (x+1, y-1), ... The foot step
        // stands on the floor; the top step is level with the floor or landing ('^') beside it on the high side
        // (a landing one row higher, on the diagonal, also works). AvatarSimon climbs one tile per step and takes its
        // places from the rect sent here (r): going up it snaps to x = r.x - T ("/") or r.x ("\") with its bottom at
        // r.y + T, going down to x = r.x - T (dir 2) or r.x (dir 4) with its bottom at r.y + T. So while on stairs its
        // reference tile r is ((x + T) / T, bottom / T - 1) for "/" and (x / T, bottom / T - 1) for "\".
        //----------------------------------------------------------------------------------------------------------
        protected internal virtual void resolveStairs(SideScrollingWorldObj obj)
        {
            AvatarSimon climber = obj as AvatarSimon;
            if (climber == null)
            {
                //only the player climbs
                obj.eventCanUseStairs(false, m_noStairs, 0);
                obj.eventCanContinueClimbing(false, m_noStairs, 0);
                return;
            }

            int T = m_tileSize;
            AEERect p = obj.pos;
            int bottom = p.y + p.dy;

            if (climber.m_onStairs)
            {
                obj.eventCanUseStairs(false, m_noStairs, 0);

                // The slope comes from the last direction received, and facing picks up or down:
                // on a '\' staircase facing left is up.
                bool risesLeft = (climber.m_stairEventDir == STAIRS_UP_LEFT || climber.m_stairEventDir == STAIRS_DOWN_RIGHT);
                bool up = risesLeft ? !obj.facingRight : obj.facingRight;
                int dir = risesLeft ? (up ? STAIRS_UP_LEFT : STAIRS_DOWN_RIGHT) : (up ? STAIRS_UP_RIGHT : STAIRS_DOWN_LEFT);
                int sx = risesLeft ? -1 : 1;
                bool goOn = false;
                // Between whole steps the event is negative with the empty rect.
                AEERect r = m_noStairs;

                //only at a whole step (not halfway through one) is there something to decide
                if (floorMod(p.x, T) == 0 && floorMod(bottom, T) == 0)
                {
                    // Reference tile of the current step, as in the section comment: '/' with T
                    // 16, x 32 and bottom 64 gives tile (3, 3).
                    int rc = risesLeft ? floorDiv(p.x, T) : floorDiv(p.x + T, T);
                    int rr = floorDiv(bottom, T) - 1;
                    // Either the reference tile is a step, or the step one place down the slope
                    // is, as on the floor beside the top step.
                    if (isStairStep(rc, rr, risesLeft) || isStairStep(rc - sx, rr + 1, risesLeft))
                    {
                        r = tileRect(rc, rr);
                        if (up)
                        {
                            //one more step unless the next place already stands on a floor or landing
                            goOn = (isStairStep(rc, rr, risesLeft) || isStairStep(rc + sx, rr - 1, risesLeft))
                                && !rowHas(floorDiv(p.x + sx * T, T), floorDiv(p.x + sx * T + Math.Max(p.dx, 1) - 1, T), rr, TILE_STANDABLE);
                        }
                        else
                        {
                            //down while there is a step below, then walk off onto the floor
                            goOn = isStairStep(rc - sx, rr + 1, risesLeft);
                        }
                    }
                }
                obj.eventCanContinueClimbing(goOn, r, dir);
                return;
            }

            AEERect foot = null;
            int footDir = 0;
            AEERect top = null;
            int topDir = 0;
            // Stairs are only offered to a player on the ground with its feet exactly on a tile
            // boundary.
            if (obj.onGround && floorMod(bottom, T) == 0)
            {
                int br = floorDiv(bottom, T);
                int cx = floorDiv(p.x, T);
                int bestFoot = T;
                int bestTop = T;
                // Columns cx-2 to cx+3 are searched and the nearest place wins; it must be less
                // than one tile away, and on a tie the leftmost stays.
                for (int c = cx - 2; c <= cx + 3; c++)
                {
                    //the foot: a step standing on the player's floor
                    if (isStairStep(c, br - 1, false) && Math.Abs(p.x - (c * T - T)) < bestFoot)
                    {
                        bestFoot = Math.Abs(p.x - (c * T - T));
                        foot = tileRect(c, br - 1);
                        footDir = STAIRS_UP_RIGHT;
                    }
                    if (isStairStep(c, br - 1, true) && Math.Abs(p.x - c * T) < bestFoot)
                    {
                        bestFoot = Math.Abs(p.x - c * T);
                        foot = tileRect(c, br - 1);
                        footDir = STAIRS_UP_LEFT;
                    }

                    //the top of a flight going down in the direction the player faces
                    if (!obj.facingRight && Math.Abs(p.x - c * T) < bestTop)
                    {
                        // A '/' step in the floor's row means a flight going down to the left from
                        // here; the rect is the tile above and right of it.
                        if (isStairStep(c, br, false))
                        {
                            bestTop = Math.Abs(p.x - c * T);
                            top = tileRect(c + 1, br - 1);
                            topDir = STAIRS_DOWN_LEFT;
                        }
                        else if (isStairStep(c, br + 1, false) && (tileFlag(c + 1, br) & TILE_LANDING) != 0)
                        {
                            bestTop = Math.Abs(p.x - c * T);
                            top = tileRect(c + 1, br);
                            topDir = STAIRS_DOWN_LEFT;
                        }
                    }
                    if (obj.facingRight && Math.Abs(p.x - (c * T - T)) < bestTop)
                    {
                        if (isStairStep(c, br, true))
                        {
                            bestTop = Math.Abs(p.x - (c * T - T));
                            top = tileRect(c - 1, br - 1);
                            topDir = STAIRS_DOWN_RIGHT;
                        }
                        else if (isStairStep(c, br + 1, true) && (tileFlag(c - 1, br) & TILE_LANDING) != 0)
                        {
                            bestTop = Math.Abs(p.x - (c * T - T));
                            top = tileRect(c - 1, br);
                            topDir = STAIRS_DOWN_RIGHT;
                        }
                    }
                }
            }

            // A foot found anywhere in range wins over a top.
            if (foot != null)
            {
                //both events carry the foot, so UP climbs even if it comes between this and the player's Update
                obj.eventCanUseStairs(true, foot, footDir);
                obj.eventCanContinueClimbing(true, foot, footDir);
            }
            else if (top != null)
            {
                obj.eventCanUseStairs(false, m_noStairs, 0);
                obj.eventCanContinueClimbing(true, top, topDir);
            }
            else
            {
                obj.eventCanUseStairs(false, m_noStairs, 0);
                obj.eventCanContinueClimbing(false, m_noStairs, 0);
            }
        }

        protected internal virtual bool isStairStep(int c, int r, bool risesLeft)
        {
            int flag = tileFlag(c, r);
            // The stair bit must be set and the left bit must equal risesLeft; outside the level
            // the flag is 0, so never a step.
            return (flag & TILE_STAIR) != 0 && ((flag & TILE_STAIR_LEFT) != 0) == risesLeft;
        }

        //----------------------------------------------------------------------------------------------------------
        // tiles
        //----------------------------------------------------------------------------------------------------------

        protected internal virtual SideScrollingTile getTile(int c, int r)
        {
            // Null outside the level; callers treat that as air.
            if (c < 0 || c >= m_width || r < 0 || r >= m_height)
            {
                return null;
            }
            return m_tiles[c + r * m_width];
        }

        //flag of a tile, 0 outside the level
        protected internal virtual int tileFlag(int c, int r)
        {
            SideScrollingTile t = getTile(c, r);
            return (t == null) ? 0 : t.collisionFlag;
        }

        protected internal virtual bool rowHas(int c0, int c1, int r, int mask)
        {
            for (int c = c0; c <= c1; c++)
            {
                if ((tileFlag(c, r) & mask) != 0)
                {
                    return true;
                }
            }
            return false;
        }

        protected internal virtual bool columnSolid(int c, int y, int h)
        {
            int T = m_tileSize;
            // Tests every row the span y to y + h - 1 touches; rows outside the level read as 0,
            // not solid.
            for (int r = floorDiv(y, T); r <= floorDiv(y + h - 1, T); r++)
            {
                if ((tileFlag(c, r) & TILE_SOLID) != 0)
                {
                    return true;
                }
            }
            return false;
        }

        protected internal virtual AEERect tileRect(int c, int r)
        {
            return new AEERect(c * m_tileSize, r * m_tileSize, m_tileSize, m_tileSize);
        }

        /// <summary>
        /// Division rounded down, unlike C# /, which rounds toward zero: -1 / 16 is 0 in C# but -1
        /// here, so pixels just left of or above the level fall in tile -1. b must not be 0.
        /// </summary>
        protected internal static int floorDiv(int a, int b)
        {
            int q = a / b;
            if ((a % b != 0) && ((a < 0) != (b < 0)))
            {
                q--;
            }
            return q;
        }

        protected internal static int floorMod(int a, int b)
        {
            // The result has the sign of b: floorMod(-1, 16) is 15.
            return a - floorDiv(a, b) * b;
        }
    }
}
