/*
 * Runs the equipment screen, where the player picks a whip or an off-hand item or sub-weapon from
 * lists built out of the player's inventory and save data, and can slide a detail panel in to read
 * about the highlighted entry. The constructor lays out the panels and builds the entry list.
 * KeyPressed and MouseDown change the shared selection state (m_selected, m_focus, m_listSelected,
 * m_itemOffset, m_inTransit), Update advances the long-name marquee, and Render draws each frame
 * from that state. For the slide, FillBuffer paints the list panel and the detail panel side by
 * side into a double-width off-screen bitmap, and Render shifts that bitmap 10 pixels per frame.
 * Render also rebuilds the DashStylus menu rectangles on every frame, so MouseDown hit-tests
 * against the layout of the last drawn frame.
 */
namespace Castlevania_OoS
{
	using System;
	public class ss_EquipMenu : AppState, Game_Defines, SPDefines
	{
		/// <summary>
		/// The ES_ values index the two top rows, weapon then off-hand. ES_TOTAL is the wrap bound
		/// when cycling between them.
		/// </summary>
		public const int ES_WEAPON = 0;
		public const int ES_MAGIC = 1;
		public const int ES_TOTAL = 2;
		/// <summary>
		/// The EP_ values are the states of m_inTransit. 0 means the list is showing, GOING and
		/// COMING are the two slide directions, and ATDETAIL means the detail panel fills the
		/// screen.
		/// </summary>
		public const int EP_GOING = 1;
		public const int EP_COMING = 2;
		public const int EP_ATDETAIL = 3;
		protected internal DashBorderedRect m_weapon;
		protected internal DashBorderedRect m_infoes;
		protected internal DashBorderedRect m_detail;
		protected internal DashScrollableText m_txt;
		protected internal DashScrollableText m_error;
		/// <summary>
		/// Which top row is current, as an ES_ value.
		/// </summary>
		protected internal int m_selected;
		/// <summary>
		/// True while the list under the top rows has keyboard focus. False while the user is only
		/// choosing between the two top rows.
		/// </summary>
		protected internal bool m_focus;
		/// <summary>
		/// Index of the first list entry drawn in the top visible row.
		/// </summary>
		protected internal int m_itemOffset;
		/// <summary>
		/// Index of the highlighted entry. In magic mode it indexes actualList; in weapon mode it
		/// indexes whips.
		/// </summary>
		protected internal int m_listSelected;
		protected internal int m_visibleBoxes;
		/// <summary>
		/// Holds 0 or one of the EP_ constants.
		/// </summary>
		protected internal int m_inTransit;
		/// <summary>
		/// Character offset of the marquee for a name too wide to fit. It is advanced by Update and
		/// reset by Render when the window runs past the end of the name.
		/// </summary>
		protected internal int m_itemNameScroll;
		/// <summary>
		/// AppTime of the last marquee step, or -1 while no marquee is running. Render arms it the
		/// first time a long name is drawn, and any navigation key disarms it again.
		/// </summary>
		protected internal long m_itemNameScrollTimer;
		/// <summary>
		/// Index of the first actualList entry that is not a section header. It stays 0 when every
		/// entry is a header, and KeyPressed reads that as an empty inventory.
		/// </summary>
		protected internal int m_itemStart;
		protected internal int TILE_SIZE;
		protected internal AvatarSimon m_player;
		protected internal AEERect m_Rweapon;
		protected internal AEERect m_Ritem;
		protected internal int actualListSize;
		protected internal int whipsSize;
		protected internal AppStateHandler m_handler;
		/// <summary>
		/// Double-width off-screen image. FillBuffer puts the list panel in its left half and the
		/// detail panel in its right half.
		/// </summary>
		public System.Drawing.Image t_buffer;
		/// <summary>
		/// Drawing engine bound to the Graphics of t_buffer. It is recreated whenever the buffer is
		/// reallocated.
		/// </summary>
		public GraphicsEngine bg;
		
		/// <summary>
		/// Indexed by whip number 0 to 2, the same numbers stored in whips and m_currWhip.
		/// </summary>
		protected internal System.String[] weaponDescriptions = new System.String[]{"LEATHER WHIP", "FLAME WHIP", "VAMPIRE KILLER"};
		/// <summary>
		/// Powerup icon frame for each whip number. Render uses it for the equipped-weapon row.
		/// </summary>
		protected internal int[] weaponToIconMapping = new int[]{32, 33, 34};
		/// <summary>
		/// Holds at most 34 entries: three section headers, up to 21 inventory slots and up to 10
		/// sub-weapon entries.
		/// </summary>
		protected internal int[] actualList = new int[34];
		/// <summary>
		/// Numbers of the unlocked whips in ascending order. Only the first whipsSize entries are
		/// filled.
		/// </summary>
		protected internal int[] whips = new int[3];
		
		private int _bdrW;
		private int _bdrH;
		private int _scrW;
		/// <summary>
		/// Horizontal draw offset of t_buffer. It is 0 when the list half shows and -ScreenWidth
		/// when the detail half shows.
		/// </summary>
		private int _buffX;
		/// <summary>
		/// Set by MouseDown while it replays several up or down steps for one tap. While it is set,
		/// the header-skipping loops in KeyPressed stop on a header instead of passing over it.
		/// </summary>
		public bool bmode;
		
		public bool renderFlag = true;
		
		public ss_EquipMenu(AppStateHandler handler)
		{
			m_handler = handler;
			
			// Unlock order of the sub-weapons. The entry added for position j is 22 + j, so it
			// depends on the position in this array, not on the flag index read there.
			int[] subweaponsList = new int[]{1, 7, 8, 9, 6, 2, 4, 3, 5, 0};
			
			m_player = ((AvatarSimon) handler.getAsset("AVATAR"));
			
			// R starts one border corner in from the top-left. Its height is one icon row plus 2
			// pixels.
			var R = new AEERect();
			int BDRWidth = DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Width;
			int BDRHeight = DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Height;
			R.x = BDRWidth;
			R.y = BDRHeight;
			R.dx = DashResourceProvider.ScreenWidth - BDRWidth * 2;
			R.dy = 2 + DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).Height;
			
			m_Rweapon = new AEERect();
			m_Rweapon.x = R.x;
			// The weapon row is raised by half a border. The off-hand row sits directly beneath it
			// at the same size.
			m_Rweapon.y = R.y - BDRHeight / 2;
			m_Rweapon.dx = R.dx;
			m_Rweapon.dy = R.dy;
			
			m_Ritem = new AEERect();
			m_Ritem.x = m_Rweapon.x;
			m_Ritem.y = m_Rweapon.y + m_Rweapon.dy;
			m_Ritem.dx = m_Rweapon.dx;
			m_Ritem.dy = m_Rweapon.dy;
			
			m_weapon = new DashBorderedRect(R, SPDefines_Fields.IMG_BDR_CVSML_CNR, SPDefines_Fields.IMG_BDR_CVSML_HORIZ, SPDefines_Fields.IMG_BDR_CVSML_VERT, false, 0);
			
			R.x = m_Ritem.x;
			// The info panel starts two border heights below the top row rectangle and reaches
			// down to one border height above the screen bottom.
			R.y = BDRHeight * 2 + R.y + R.dy;
			R.dy = DashResourceProvider.ScreenHeight - R.y - BDRHeight;
			
			m_infoes = new DashBorderedRect(R, SPDefines_Fields.IMG_BDR_CVSML_CNR, SPDefines_Fields.IMG_BDR_CVSML_HORIZ, SPDefines_Fields.IMG_BDR_CVSML_VERT, false, 0);
			
			m_error = new DashScrollableText(R, 0xFFFFFF, 0xFF00FF, DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE));
			
			// The detail panel has the same size as the info panel but is shifted one screen width
			// to the right. That places it in the right half of t_buffer for the slide.
			R.x += DashResourceProvider.ScreenWidth;
			
			m_detail = new DashBorderedRect(R, SPDefines_Fields.IMG_BDR_CVSML_CNR, SPDefines_Fields.IMG_BDR_CVSML_HORIZ, SPDefines_Fields.IMG_BDR_CVSML_VERT, false, 0);
			
			TILE_SIZE = DashResourceProvider.getImage(SPDefines_Fields.IMG_LEVEL_01).Height;
			// The scrolling text sits inside the detail panel and is taller by one border height.
			R.x -= BDRWidth * 2;
			R.y += BDRHeight * 2;
			R.dy += BDRHeight;
			m_txt = new DashScrollableText(R, 0xFFFFFF, 0xFF00FF, DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE));
			m_txt.DrawCellOutline = false;
			
			m_itemStart = 0;
			actualListSize = 0;
			// Entries at 0x270d and above are section headers. Render and FillBuffer draw them as
			// ITEMS, ALCHEMY and SUB-WEAPONS.
			actualList[actualListSize++] = 0x270d;
			for (int i = 0; i < 21; i++)
			{
				// The ALCHEMY header goes in front of inventory slot 12, splitting the 21 slots
				// into 12 items and 9 alchemy entries.
				if (i == 21 - 9)
				{
					actualList[actualListSize++] = 0x270e;
				}
				// Slots with a count of 0 are still listed. Render draws them with a grey
				// highlight and KeyPressed refuses to equip them.
				if (m_player.m_inventory[i] >= 0)
				{
					actualList[actualListSize++] = i;
				}
			}
			SaveGame Game = (SaveGame) m_handler.getAsset("SaveGame");
			actualList[actualListSize++] = 0x270f;
			for (int j = 0; j < 10; j++)
			{
				if (Game.subweaponsUnlocked[subweaponsList[j]])
				{
					actualList[actualListSize++] = 21 + j + 1;
				}
			}
			// Finds the first entry that is not a header. Entry 0 is always the ITEMS header, so a
			// non-empty inventory gives m_itemStart at least 1.
			for (int j = 0; j < actualListSize; j++)
			{
				if (actualList[j] < 0x270d)
				{
					m_itemStart = j;
					break;
				}
			}
			
			whipsSize = 0;
			for (int j = 0; j < 3; j++)
			{
				if (Game.weaponsUnlocked[j])
				{
					whips[whipsSize++] = j;
				}
			}
			m_focus = false;
			m_itemOffset = 0;
			m_listSelected = m_itemStart;
			DashStylus.preIndex = 2;
			m_inTransit = 0;
			m_itemNameScroll = 0;
			m_itemNameScrollTimer = - 1L;
			
			int IB_width = m_infoes.Area.dx;
			
			// Each list row holds a name line above an icon, plus 6 pixels of padding. For
			// example, a 200-pixel panel with 50-pixel rows gives 4 visible rows, and integer
			// division drops any remainder.
			int BoxHeight = 6 + DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Height + DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).Height;
			m_visibleBoxes = m_infoes.Area.dy / BoxHeight;
			
			PreInit();
		}
		
		/// <summary>
		/// Releases the off-screen bitmap when the object is finalized.
		/// </summary>
		~ss_EquipMenu()
		{
			this.t_buffer.Dispose();
			this.t_buffer = null;
		}
		
		/// <summary>
		/// Allocates t_buffer at twice the screen width and one screen height, and wraps its
		/// Graphics in bg. Also caches the screen width and border size that Render uses to place
		/// the panels when a slide ends.
		/// </summary>
		void  PreInit()
		{
			if (t_buffer != null)
			{
				t_buffer = null;
			}
			t_buffer = new System.Drawing.Bitmap(DashResourceProvider.ScreenWidth * 2, DashResourceProvider.ScreenHeight);
			System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(t_buffer);
			bg = new GraphicsEngine();
			bg.SetGraphics(g);
			
			_scrW = DashResourceProvider.ScreenWidth;
			_bdrW = DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Width;
			_bdrH = DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Height;
			_buffX = 0;
		}
		
		public void  Render(GraphicsEngine g)
		{
			// Clears the whole screen to black on every frame before drawing.
			g.setColor(0);
			g.fillRect(0, 0, DashResourceProvider.ScreenWidth, DashResourceProvider.ScreenHeight);
			
			// A pending resize rebuilds the layout. At the detail view only the rectangles are
			// rebuilt, because the panels are drawn directly there. Otherwise the buffer is
			// rebuilt too and refilled through FillBuffer.
			if (DashEngine.ReSizeMenuFlag)
			{
				DashEngine.ReSizeMenuFlag = false;
				if (m_inTransit != EP_ATDETAIL)
				{
					ppcResizeEquipMenu();
					if (m_selected != ES_MAGIC)
					{
						m_txt.Text = DashResourceProvider.getStringArray(SPDefines_Fields.TXT_ITEMNAMES)[32 + whips[m_listSelected]] + "\n\n" + DashResourceProvider.getStringArray(SPDefines_Fields.TXT_ITEMDESCRIPTIONS)[32 + whips[m_listSelected]].Replace('^', '\n');
					}
					FillBuffer();
					// If a slide back is under way, or the view is offset while not just starting
					// to slide out, the offset jumps to the fully shifted position. The slide then
					// continues from a whole screen width, because the rebuilt buffer no longer
					// matches the old partial offset.
					if (m_inTransit != EP_GOING && _buffX != 0 || m_inTransit == EP_COMING)
					{
						_buffX = - GraphicsEngine.SCREEN_WIDTH;
					}
				}
				else
				{
					ppcResizeDetailTale(g);
					if (m_selected != ES_MAGIC)
					{
						m_txt.Text = DashResourceProvider.getStringArray(SPDefines_Fields.TXT_ITEMNAMES)[32 + whips[m_listSelected]] + "\n\n" + DashResourceProvider.getStringArray(SPDefines_Fields.TXT_ITEMDESCRIPTIONS)[32 + whips[m_listSelected]].Replace('^', '\n');
					}
				}
			}
			
			// Sliding out moves the buffer 10 pixels left per frame. On a 240-pixel screen the
			// detail view arrives after 24 frames, when the list panel is moved off-screen and the
			// detail panel and its text move to the left border.
			if (m_inTransit == EP_GOING)
			{
				_buffX -= 10;
				if (System.Math.Abs(_buffX) >= DashResourceProvider.ScreenWidth)
				{
					_buffX = - DashResourceProvider.ScreenWidth;
					DashImage.drawImage(g, t_buffer, _buffX, 0, 0, 0, DashResourceProvider.ScreenWidth * 2, DashResourceProvider.ScreenHeight, - 1);
					m_infoes.setPos(- (m_infoes.Area.dx + _bdrW), m_infoes.Area.y);
					m_detail.setPos(_bdrW, m_detail.Area.y);
					m_txt.setPos(_bdrW + TILE_SIZE, m_detail.Area.y - _bdrH / 2);
					m_inTransit = EP_ATDETAIL;
				}
				DashImage.drawImage(g, t_buffer, _buffX, 0, 0, 0, DashResourceProvider.ScreenWidth * 2, DashResourceProvider.ScreenHeight, - 1);
			}
			else if (m_inTransit == EP_COMING)
			{
				_buffX += 10;
				if (_buffX >= 0)
				{
					_buffX = 0;
					DashImage.drawImage(g, t_buffer, _buffX, 0, 0, 0, DashResourceProvider.ScreenWidth * 2, DashResourceProvider.ScreenHeight, - 1);
					m_infoes.setPos(_bdrW, m_infoes.Area.y);
					m_detail.setPos(_bdrW + _scrW, m_detail.Area.y);
					m_txt.setPos(_bdrW + _scrW + TILE_SIZE, m_detail.Area.y - _bdrH / 2);
					m_inTransit = 0;
				}
				DashImage.drawImage(g, t_buffer, _buffX, 0, 0, 0, DashResourceProvider.ScreenWidth * 2, DashResourceProvider.ScreenHeight, - 1);
			}
			m_weapon.Draw(g);
			// The top row always shows the equipped whip, with its icon frame from
			// weaponToIconMapping and its name from weaponDescriptions.
			DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).draw(g, m_Rweapon.x, m_Rweapon.y, weaponToIconMapping[m_player.m_currWhip], 20);
			DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).drawString(g, weaponDescriptions[m_player.m_currWhip], m_Rweapon.x + DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).Width, m_Rweapon.y + m_Rweapon.dy / 2, 6);
			
			// An off-hand value of -1 means nothing is equipped, so the second row stays empty.
			// Otherwise the item id is used both as the icon frame and as the index into the item
			// names.
			if (m_player.m_offhand != - 1)
			{
				DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).draw(g, m_Ritem.x, m_Ritem.y, m_player.m_offhand, 20);
				System.String s = DashResourceProvider.getStringArray(SPDefines_Fields.TXT_ITEMNAMES)[m_player.m_offhand];
				// When the name is wider than the row space beside the icon, the visible character
				// count is that space divided by the font Width. The name marquees only while the
				// off-hand row is current and the list is closed; otherwise it is cut at that
				// count.
				if (DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).stringWidth(s) > m_Ritem.dx - (DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).Width))
				{
					
					if (!m_focus && m_selected == ES_MAGIC)
					{
						
						if (m_itemNameScrollTimer == - 1)
						{
							m_itemNameScrollTimer = DashResourceProvider.AppTime;
							m_itemNameScroll = 0;
						}
						bool BReset = false;
						
						// Worked example: with room for 21 characters and a 25-character name,
						// scroll values 0 to 4 show a moving window. At 5, 21 + 5 exceeds 25, so
						// the first 21 characters are shown and the scroll restarts at 0.
						if (((m_Ritem.dx - (DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).Width))) / DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Width + m_itemNameScroll > s.Length)
						{
							s = s.Substring(0, ((m_Ritem.dx - (DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).Width))) / DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Width);
							BReset = true;
						}
						else
						{
							s = s.Substring(m_itemNameScroll, ((m_Ritem.dx - (DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).Width))) / DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Width + m_itemNameScroll - m_itemNameScroll);
						}
						
						if (BReset)
						{
							m_itemNameScroll = 0;
						}
					}
					else
					{
						s = s.Substring(0, ((m_Ritem.dx - (DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).Width))) / DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Width);
					}
				}
				DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).drawString(g, s, m_Ritem.x + DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).Width, m_Ritem.y + m_Ritem.dy / 2, 6);
			}
			
			// During a slide only the buffer and the top rows are drawn. No menu rectangles are
			// registered, so taps hit nothing until the slide finishes.
			if (m_inTransit == EP_GOING || m_inTransit == EP_COMING)
			{
				return ;
			}
			
			// MENUCOUNT is sized for the current mode: the two top rows, plus one slot per whip,
			// or per list entry plus two more in magic mode. The detail view has a single slot.
			if (!m_focus && m_inTransit == 0)
			{
				DashStylus.MENUCOUNT = 2;
			}
			if (m_focus && m_selected == ES_WEAPON)
			{
				DashStylus.MENUCOUNT = 2 + whipsSize + 1;
			}
			if (m_focus && m_selected == ES_MAGIC)
			{
				DashStylus.MENUCOUNT = 2 + actualListSize + 1 + 1;
			}
			if (m_inTransit == EP_ATDETAIL)
			{
				DashStylus.MENUCOUNT = 1;
			}
			
			DashStylus.InitMenuArray();
			// The two top rows are always added first, so they take stylus slots 0 and 1.
			// MouseDown relies on that order.
			DashStylus.FillMenuArray(m_Rweapon.x + 1, m_Rweapon.y + 1, m_Rweapon.dx - 1, m_Rweapon.dy - 2);
			DashStylus.FillMenuArray(m_Ritem.x + 1, m_Ritem.y + 1, m_Ritem.dx - 1, m_Ritem.dy - 2);
			
			// Only the list state reaches this point, because both slide states returned above.
			if (m_inTransit < EP_ATDETAIL)
			{
				m_infoes.Draw(g);
			}
			
			// At the detail view the panel and its text are drawn directly. The menu array is
			// reset to one large rectangle over the detail panel, and MouseDown treats any hit on
			// it as going back.
			if (m_inTransit > EP_GOING)
			{
				m_detail.Draw(g);
				m_txt.Draw(g);
				DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).drawString(g, "f", m_detail.Area.x, m_detail.Area.y + m_detail.Area.dy / 2, 6);
				DashStylus.MENUCOUNT = 1;
				DashStylus.InitMenuArray();
				int IB_width = m_infoes.Area.dx - 10;
				int BoxHeight = 6 + DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Height + DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).Height;
				DashStylus.FillMenuArray(m_detail.Area.x / 4, m_detail.Area.dy / 2 + m_detail.Area.y - BoxHeight / 2, m_detail.Area.x * 2 + IB_width, BoxHeight);
			}
			
			// The magic list re-initialises the menu array at its own size before its rows are
			// added.
			if (m_focus && m_selected == ES_MAGIC && m_inTransit != EP_ATDETAIL)
			{
				DashStylus.MENUCOUNT = 2 + actualListSize + 1 + 1;
				DashStylus.InitMenuArray();
			}
			
			if (m_focus)
			{
				if (actualListSize == 0 && m_selected == ES_MAGIC)
				{
					DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).drawString(g, "INVENTORY EMPTY!", m_infoes.Area.x + m_infoes.Area.dx / 2, m_infoes.Area.y + m_infoes.Area.dy / 2, 3);
					return ;
				}
				
				int IB_width = m_infoes.Area.dx - 10;
				int BoxHeight = 6 + DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Height + DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).Height;
				m_visibleBoxes = m_infoes.Area.dy / BoxHeight;
				// The visible row count caps DashStylus.preIndex when KeyPressed moves down.
				DashStylus.totalIndex = m_visibleBoxes;
				int iD = m_infoes.Area.y;
				// Length of the list being shown: whip count in weapon mode, entry count including
				// headers in magic mode.
				int finiteList = 0;
				if (m_selected == ES_WEAPON)
				{
					finiteList = whipsSize;
				}
				if (m_selected == ES_MAGIC)
				{
					finiteList = actualListSize;
				}
				bool BcanDisplayScroller = false;
				// The weapon list shows a scroller only when fewer than three rows fit, three
				// being the largest possible whip count.
				if (actualListSize > m_visibleBoxes && m_selected == ES_MAGIC)
				{
					BcanDisplayScroller = true;
				}
				else if (3 > m_visibleBoxes && m_selected == ES_WEAPON)
				{
					BcanDisplayScroller = true;
				}
				if (BcanDisplayScroller)
				{
					g.setColor(0xFFFFFF);
					int SB_width = 6;
					AEERect SB_area = new AEERect(m_infoes.Area.x + m_infoes.Area.dx - (SB_width + 2), m_infoes.Area.y + 2, SB_width, m_infoes.Area.dy - 4);
					g.drawRect(SB_area.x, SB_area.y, SB_area.dx, SB_area.dy);
					DashStylus.FillMenuArray(SB_area.x, SB_area.y, SB_area.x + SB_area.dx, SB_area.dy);
					// Thumb height is the inner track height divided by the entry count, but never
					// less than 2. Its offset uses a ×1000 fixed-point fraction: inner track 192,
					// 24 entries and selection 12 give 12×1000/24 = 500, then 192×500/1000 = 96.
					int thumbSize = (SB_area.dy - 4) / finiteList;
					if (thumbSize < 2)
					{
						thumbSize = 2;
					}
					int thumbOffset = (SB_area.dy - 4) * (m_listSelected * 1000 / finiteList) / 1000;
					// The first selectable entry pins the thumb to the top and the last entry pins
					// it to the bottom. This way the ends meet the track edges despite the
					// rounding.
					if (m_listSelected == m_itemStart)
					{
						thumbOffset = 0;
					}
					else if (m_listSelected == finiteList - 1)
					{
						thumbOffset = SB_area.dy - thumbSize - 4;
					}
					g.fillRect(SB_area.x + 1, SB_area.y + 2 + thumbOffset, SB_width - 2, thumbSize);
					DashStylus.FillMenuArray(SB_area.x + 1, SB_area.y + 2 + thumbOffset, SB_area.x + 1 + SB_width - 2, thumbSize);
					
					g.setColor(0);
				}
				for (int i = 0; i < m_visibleBoxes; i++)
				{
					if (i + m_itemOffset < finiteList)
					{
						int ii = actualList[i + m_itemOffset];
						// In weapon mode every row takes this branch whatever value the actualList
						// entry holds. Only in magic mode does the entry decide between a real
						// item and a header.
						if (ii < 0x270d || m_selected == ES_WEAPON)
						{
							if (m_selected == ES_MAGIC)
							{
								System.String tmp = DashResourceProvider.getStringArray(SPDefines_Fields.TXT_ITEMNAMES)[actualList[i + m_itemOffset]];
								if (DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).stringWidth(tmp) > IB_width)
								{
									
									// Only the highlighted row's long name marquees. The rows
									// around it are cut to the width that fits.
									if (i + m_itemOffset == m_listSelected)
									{
										if (m_itemNameScrollTimer == - 1)
										{
											m_itemNameScrollTimer = DashResourceProvider.AppTime;
											m_itemNameScroll = 0;
										}
										bool BReset = false;
										if ((IB_width) / DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Width + m_itemNameScroll > tmp.Length)
										{
											tmp = tmp.Substring(0, (IB_width) / DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Width);
											BReset = true;
										}
										else
										{
											tmp = tmp.Substring(m_itemNameScroll, (IB_width) / DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Width + m_itemNameScroll - m_itemNameScroll);
										}
										if (BReset)
										{
											m_itemNameScroll = 0;
										}
									}
									else
									{
										tmp = tmp.Substring(0, (IB_width) / DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Width);
									}
								}
								DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).drawString(g, tmp, m_infoes.Area.x + 1, iD + 1, 20);
								// Item ids are used directly as powerup icon frames.
								DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).draw(g, m_infoes.Area.x + 1, iD + DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Height + 3, ii, 20);
								System.String title = DashResourceProvider.getStringArray(SPDefines_Fields.TXT_ITEMNAMES)[actualList[i + m_itemOffset]];
								// Every row adds exactly one menu entry, so slot numbers stay one
								// per row. Title rows get a zero-size rectangle.
								if (title.Equals("items") || title.Equals("alchemy") || title.Equals("sub-weapons"))
								{
									DashStylus.FillMenuArray(0, 0, 0, 0);
								}
								else
								{
									DashStylus.FillMenuArray(m_infoes.Area.x + 1, iD, m_infoes.Area.x + IB_width, BoxHeight);
								}
								// Ids below 21 are inventory slots and show their count. A count
								// of 999 is drawn as the "}" glyph instead of digits.
								if (ii < 21)
								{
									int count = m_player.m_inventory[actualList[i + m_itemOffset]];
									System.String cntTxt;
									if (count == 999)
									{
										cntTxt = "}";
									}
									else
									{
										cntTxt = System.Convert.ToString(count);
									}
									DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).drawString(g, "X" + cntTxt, m_infoes.Area.x + (DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).Width), iD + BoxHeight - DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Height, 20);
								}
							}
							else if (m_selected == ES_WEAPON)
							{
								// Weapon rows are skipped at the detail view, where the list panel
								// is off-screen.
								if (m_inTransit != EP_ATDETAIL)
								{
									DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).drawString(g, weaponDescriptions[whips[i + m_itemOffset]], m_infoes.Area.x + 1, iD + 1, 20);
									DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).draw(g, m_infoes.Area.x + 1, iD + DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Height + 3, whips[i + m_itemOffset] + 32, 20);
									
									DashStylus.FillMenuArray(m_infoes.Area.x + 1, iD, m_infoes.Area.x + IB_width, BoxHeight);
								}
							}
						}
						else
						{
							// A header row takes a zero-size menu rectangle, again keeping the
							// slot numbering at one per row, and its title is centred in the row.
							System.String cntTxt = "";
                            switch (ii)
							{
								
								case 0x270d: 
									cntTxt = "ITEMS";
									DashStylus.FillMenuArray(0, 0, 0, 0);
									break;
								
								case 0x270e: 
									cntTxt = "ALCHEMY";
									DashStylus.FillMenuArray(0, 0, 0, 0);
									break;
								
								case 0x270f: 
									cntTxt = "SUB-WEAPONS";
									DashStylus.FillMenuArray(0, 0, 0, 0);
									break;
							}
							DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).drawString(g, cntTxt, m_infoes.Area.x + m_infoes.Area.dx / 2, iD + BoxHeight / 2, 3);
						}
					}
					// The highlight box is grey for an inventory slot with a count of 0, since
					// KeyPressed won't equip it. Otherwise it is red.
					if (m_inTransit != EP_ATDETAIL && i + m_itemOffset == m_listSelected)
					{
						int M_INDEX = actualList[i + m_itemOffset];
						if (m_selected != ES_WEAPON && M_INDEX < 21 && m_player.m_inventory[M_INDEX] == 0)
						{
							g.setColor(180, 180, 180);
							g.drawRect(m_infoes.Area.x, iD, IB_width, BoxHeight);
							g.setColor(0, 0, 0);
						}
						else
						{
							// Keeps DashStylus.preIndex equal to the highlighted row's slot, so
							// that MouseDown can tell a tap on the highlighted row from a tap on
							// another row.
							if (DashStylus.preIndex != i + 1)
							{
								DashStylus.preIndex = i + 1;
							}
							g.setColor(0xff, 0x2d, 0x1d);
							g.drawRect(m_infoes.Area.x, iD, IB_width, BoxHeight);
							g.setColor(0, 0, 0);
						}
						DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).drawString(g, "e", m_infoes.Area.x + IB_width - DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Width - 3, iD + BoxHeight / 2, 6);
					}
					iD += BoxHeight;
				}
			}
			else
			{
				// 16723229 is 0xFF2D1D, the same components as the red list highlight. It outlines
				// whichever top row is current while the list is closed.
				g.setColor(16723229);
				switch (m_selected)
				{
					
					case ES_WEAPON: 
						g.drawRect(m_Rweapon.x, m_Rweapon.y, m_Rweapon.dx, m_Rweapon.dy - 1);
						break;
					
					case ES_MAGIC: 
						g.drawRect(m_Ritem.x, m_Ritem.y, m_Ritem.dx, m_Ritem.dy - 1);
						break;
					}
				g.setColor(0);
				// The error text holds the message set by KeyPressed when the inventory has
				// nothing to select.
				if (m_error.TextSet)
				{
					m_error.Draw(g);
				}
			}
		}
		
		/// <summary>
		/// Recomputes the constructor's layout for the current screen size and reallocates the
		/// double-width buffer, disposing the old Graphics and bitmap first. The detail panel is
		/// placed at the left border here, and FillBuffer moves it to the right half afterwards.
		/// </summary>
		public void  ppcResizeEquipMenu()
		{
			var R = new AEERect();
			int BDRWidth = DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Width;
			int BDRHeight = DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Height;
			R.x = BDRWidth;
			R.y = BDRHeight;
			R.dx = DashResourceProvider.ScreenWidth - BDRWidth * 2;
			R.dy = 2 + DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).Height;
			
			m_Rweapon = new AEERect();
			m_Rweapon.x = R.x;
			m_Rweapon.y = R.y - BDRHeight / 2;
			m_Rweapon.dx = R.dx;
			m_Rweapon.dy = R.dy;
			
			m_Ritem = new AEERect();
			m_Ritem.x = m_Rweapon.x;
			m_Ritem.y = m_Rweapon.y + m_Rweapon.dy;
			m_Ritem.dx = m_Rweapon.dx;
			m_Ritem.dy = m_Rweapon.dy;
			
			m_weapon = new DashBorderedRect(R, SPDefines_Fields.IMG_BDR_CVSML_CNR, SPDefines_Fields.IMG_BDR_CVSML_HORIZ, SPDefines_Fields.IMG_BDR_CVSML_VERT, false, 0);
			
			R.x = m_Ritem.x;
			R.y = BDRHeight * 2 + R.y + R.dy;
			R.dy = DashResourceProvider.ScreenHeight - R.y - BDRHeight;
			
			m_infoes = new DashBorderedRect(R, SPDefines_Fields.IMG_BDR_CVSML_CNR, SPDefines_Fields.IMG_BDR_CVSML_HORIZ, SPDefines_Fields.IMG_BDR_CVSML_VERT, false, 0);
			
			m_error = new DashScrollableText(R, 0xFFFFFF, 0xFF00FF, DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE));
			R.x = m_Ritem.x;
			
			m_detail = new DashBorderedRect(R, SPDefines_Fields.IMG_BDR_CVSML_CNR, SPDefines_Fields.IMG_BDR_CVSML_HORIZ, SPDefines_Fields.IMG_BDR_CVSML_VERT, false, 0);
			R.x -= BDRWidth * 2;
			R.y += BDRHeight * 2;
			R.dy += BDRHeight;
			// Only the width of the detail text is updated. Its position is set later by
			// FillBuffer or by the slide logic.
			m_txt.dx = GraphicsEngine.SCREEN_WIDTH - BDRWidth * 2;
			
			int IB_width = m_infoes.Area.dx;
			
			int BoxHeight = 6 + DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Height + DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).Height;
			m_visibleBoxes = m_infoes.Area.dy / BoxHeight;
			
			if (t_buffer != null)
			{
				bg.GetGraphics().Dispose();
				t_buffer.Dispose();
				t_buffer = null;
			}
			t_buffer = new System.Drawing.Bitmap(DashResourceProvider.ScreenWidth * 2, DashResourceProvider.ScreenHeight);
			System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(t_buffer);
			bg = new GraphicsEngine();
			bg.SetGraphics(g);
			
			_scrW = DashResourceProvider.ScreenWidth;
			_bdrW = DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Width;
			_bdrH = DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Height;
		}
		/// <summary>
		/// Rebuilds the same rectangles as ppcResizeEquipMenu, without touching the buffer, for a
		/// resize that happens at the detail view. The detail panel lands at the left border, where
		/// that view shows it.
		/// </summary>
		public void  ppcResizeDetailTale(GraphicsEngine g)
		{
			var R = new AEERect();
			int BDRWidth = DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Width;
			int BDRHeight = DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Height;
			R.x = BDRWidth;
			R.y = BDRHeight;
			R.dx = DashResourceProvider.ScreenWidth - BDRWidth * 2;
			R.dy = 2 + DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).Height;
			
			m_Rweapon = new AEERect();
			m_Rweapon.x = R.x;
			m_Rweapon.y = R.y - BDRHeight / 2;
			m_Rweapon.dx = R.dx;
			m_Rweapon.dy = R.dy;
			
			m_Ritem = new AEERect();
			m_Ritem.x = m_Rweapon.x;
			m_Ritem.y = m_Rweapon.y + m_Rweapon.dy;
			m_Ritem.dx = m_Rweapon.dx;
			m_Ritem.dy = m_Rweapon.dy;
			
			m_weapon = new DashBorderedRect(R, SPDefines_Fields.IMG_BDR_CVSML_CNR, SPDefines_Fields.IMG_BDR_CVSML_HORIZ, SPDefines_Fields.IMG_BDR_CVSML_VERT, false, 0);
			
			R.x = m_Ritem.x;
			R.y = BDRHeight * 2 + R.y + R.dy;
			R.dy = DashResourceProvider.ScreenHeight - R.y - BDRHeight;
			
			m_infoes = new DashBorderedRect(R, SPDefines_Fields.IMG_BDR_CVSML_CNR, SPDefines_Fields.IMG_BDR_CVSML_HORIZ, SPDefines_Fields.IMG_BDR_CVSML_VERT, false, 0);
			
			m_error = new DashScrollableText(R, 0xFFFFFF, 0xFF00FF, DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE));
			
			R.x = m_Ritem.x;
			
			m_detail = new DashBorderedRect(R, SPDefines_Fields.IMG_BDR_CVSML_CNR, SPDefines_Fields.IMG_BDR_CVSML_HORIZ, SPDefines_Fields.IMG_BDR_CVSML_VERT, false, 0);
			
			m_txt.dx = GraphicsEngine.SCREEN_WIDTH - BDRWidth * 2;
		}
		/// <summary>
		/// Paints the off-screen slide image: the list panel at the left border of the left half,
		/// and the detail panel with its text one screen width further right. The list rows repeat
		/// Render's drawing but register no stylus rectangles. Render must follow it with a slide
		/// that shifts the image by _buffX.
		/// </summary>
		public void  FillBuffer()
		{
			
			bg.setColor(0);
			// Only the left screen width of the buffer is cleared here.
			bg.fillRect(0, 0, DashResourceProvider.ScreenWidth, DashResourceProvider.ScreenHeight);
			
			m_infoes.setPos(DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Width, m_infoes.Area.y);
			m_detail.setPos(DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Width + DashResourceProvider.ScreenWidth, m_detail.Area.y);
			m_txt.setPos(_bdrW + _scrW + TILE_SIZE, m_detail.Area.y - _bdrH / 2);
			
			m_infoes.Draw(bg);
			m_detail.Draw(bg);
			m_txt.Draw(bg);
			DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).drawString(bg, "f", m_detail.Area.x, m_detail.Area.y + m_detail.Area.dy / 2, 6);
			
			if (m_focus)
			{
				if (actualListSize == 0 && m_selected == ES_MAGIC)
				{
					DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).drawString(bg, "INVENTORY EMPTY!", m_infoes.Area.x + m_infoes.Area.dx / 2, m_infoes.Area.y + m_infoes.Area.dy / 2, 3);
					return ;
				}
				
				int IB_width = m_infoes.Area.dx - 10;
				int BoxHeight = 6 + DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Height + DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).Height;
				m_visibleBoxes = m_infoes.Area.dy / BoxHeight;
				
				int iD = m_infoes.Area.y;
				int finiteList = 0;
				if (m_selected == ES_WEAPON)
				{
					finiteList = whipsSize;
				}
				if (m_selected == ES_MAGIC)
				{
					finiteList = actualListSize;
				}
				for (int i = 0; i < m_visibleBoxes; i++)
				{
					if (i + m_itemOffset < finiteList)
					{
						int ii = actualList[i + m_itemOffset];
						if (ii < 0x270d || m_selected == ES_WEAPON)
						{
							if (m_selected == ES_MAGIC)
							{
								System.String tmp = DashResourceProvider.getStringArray(SPDefines_Fields.TXT_ITEMNAMES)[actualList[i + m_itemOffset]];
								if (DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).stringWidth(tmp) > IB_width)
								{
									
									if (i + m_itemOffset == m_listSelected)
									{
										if (m_itemNameScrollTimer == - 1)
										{
											m_itemNameScrollTimer = DashResourceProvider.AppTime;
											m_itemNameScroll = 0;
										}
										bool BReset = false;
										if ((IB_width) / DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Width + m_itemNameScroll > tmp.Length)
										{
											tmp = tmp.Substring(0, (IB_width) / DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Width);
											BReset = true;
										}
										else
										{
											tmp = tmp.Substring(m_itemNameScroll, (IB_width) / DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Width + m_itemNameScroll - m_itemNameScroll);
										}
										if (BReset)
										{
											m_itemNameScroll = 0;
										}
									}
									else
									{
										tmp = tmp.Substring(0, (IB_width) / DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Width);
									}
								}
								DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).drawString(bg, tmp, m_infoes.Area.x + 1, iD + 1, 20);
								DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).draw(bg, m_infoes.Area.x + 1, iD + DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Height + 3, ii, 20);
								
								if (ii < 21)
								{
									int count = m_player.m_inventory[actualList[i + m_itemOffset]];
									System.String cntTxt;
									if (count == 999)
									{
										cntTxt = "}";
									}
									else
									{
										cntTxt = System.Convert.ToString(count);
									}
									DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).drawString(bg, "X" + cntTxt, m_infoes.Area.x + (DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).Width), iD + BoxHeight - DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Height, 20);
								}
							}
							else if (m_selected == ES_WEAPON)
							{
								
								DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).drawString(bg, weaponDescriptions[whips[i + m_itemOffset]], m_infoes.Area.x + 1, iD + 1, 20);
								DashResourceProvider.getImage(SPDefines_Fields.IMG_ENT_POWERUPS).draw(bg, m_infoes.Area.x + 1, iD + DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Height + 3, whips[i + m_itemOffset] + 32, 20);
							}
						}
						else
						{
							System.String cntTxt = "";
                            switch (ii)
							{
								
								case 0x270d: 
									cntTxt = "ITEMS";
									break;
								
								case 0x270e: 
									cntTxt = "ALCHEMY";
									break;
								
								case 0x270f: 
									cntTxt = "SUB-WEAPONS";
									break;
							}
							DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).drawString(bg, cntTxt, m_infoes.Area.x + m_infoes.Area.dx / 2, iD + BoxHeight / 2, 3);
						}
					}
					// Unlike in Render, the highlight is drawn even when the detail view is
					// active, because this image is the one that slides back into view.
					if (i + m_itemOffset == m_listSelected)
					{
						int M_INDEX = actualList[i + m_itemOffset];
						if (m_selected != ES_WEAPON && M_INDEX < 21 && m_player.m_inventory[M_INDEX] == 0)
						{
							
							bg.setColor(180, 180, 180);
							bg.drawRect(m_infoes.Area.x, iD, IB_width, BoxHeight);
							bg.setColor(0, 0, 0);
						}
						else
						{
							
							bg.setColor(0xff, 0x2d, 0x1d);
							bg.drawRect(m_infoes.Area.x, iD, IB_width, BoxHeight);
							bg.setColor(0, 0, 0);
						}
						
						DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).drawString(bg, "e", m_infoes.Area.x + IB_width - DashResourceProvider.getFont(SPDefines_Fields.FNT_LARGE).Width - 3, iD + BoxHeight / 2, 6);
					}
					iD += BoxHeight;
				}
				
				// The scroller is drawn after the rows here. It uses the same thumb size and
				// fixed-point offset as Render.
				bool BcanDisplayScroller = false;
				if (actualListSize > m_visibleBoxes && m_selected == ES_MAGIC)
				{
					BcanDisplayScroller = true;
				}
				else if (3 > m_visibleBoxes && m_selected == ES_WEAPON)
				{
					BcanDisplayScroller = true;
				}
				
				if (BcanDisplayScroller)
				{
					bg.setColor(0xFFFFFF);
					int SB_width = 6;
					AEERect SB_area = new AEERect(m_infoes.Area.x + m_infoes.Area.dx - (SB_width + 2), m_infoes.Area.y + 2, SB_width, m_infoes.Area.dy - 4);
					bg.drawRect(SB_area.x, SB_area.y, SB_area.dx, SB_area.dy);
					
					int thumbSize = (SB_area.dy - 4) / finiteList;
					if (thumbSize < 2)
					{
						thumbSize = 2;
					}
					int thumbOffset = (SB_area.dy - 4) * (m_listSelected * 1000 / finiteList) / 1000;
					if (m_listSelected == m_itemStart)
					{
						thumbOffset = 0;
					}
					else if (m_listSelected == finiteList - 1)
					{
						thumbOffset = SB_area.dy - thumbSize - 4;
					}
					bg.fillRect(SB_area.x + 1, SB_area.y + 2 + thumbOffset, SB_width - 2, thumbSize);
					
					bg.setColor(0);
				}
			}
		}
		
		/// <summary>
		/// Advances the marquee while Render has armed the timer: the first step comes after 1500
		/// ms, and later steps every 500 ms. Render wraps the offset back to 0 once the window
		/// passes the end of the name.
		/// </summary>
		public virtual void  Update()
		{
			if (m_itemNameScrollTimer > - 1)
			{
				if (DashResourceProvider.AppTime - m_itemNameScrollTimer > (m_itemNameScroll == 0?1500:500))
				{
					m_itemNameScroll++;
					m_itemNameScrollTimer = DashResourceProvider.AppTime;
				}
			}
		}
		
		/// <summary>
		/// Turns a tap into the matching key actions according to the current mode. It returns true
		/// when the tap was handled.
		/// </summary>
		public virtual bool MouseDown(int x, int y)
		{
			// With the list closed, tapping the current top row acts like Select and opens its
			// list. Tapping the other top row only makes it current.
			if (!m_focus && m_inTransit == 0)
			{
				DashStylus.pressedMenu = DashStylus.IsOnMenu(x, y);
				
				if (DashStylus.pressedMenu == m_selected)
				{
					
					KeyPressed(DashEngine.KEY_SELECT);
					return true;
				}
				else if (DashStylus.pressedMenu != - 1)
				{
					
					m_selected = DashStylus.pressedMenu;
					return true;
				}
				return false;
			}
			else if (m_focus && m_inTransit == 0 && m_selected == ES_WEAPON)
			{
				
				// In the weapon list, slots 0 and 1 are the top rows, so slot minus 2 is the row
				// index. Tapping the highlighted row opens the detail view, and tapping another
				// row selects it.
				DashStylus.pressedMenu = DashStylus.IsOnMenu(x, y);
				if (DashStylus.pressedMenu > 1)
				{
					DashStylus.pressedMenu -= 2;
					if (DashStylus.pressedMenu == m_listSelected)
					{
						
						KeyPressed(DashEngine.KEY_RIGHT);
						return true;
					}
					else
					{
						m_listSelected = DashStylus.pressedMenu;
						return true;
					}
				}
				else
				{
					return false;
				}
			}
			else if (m_focus && m_inTransit == 0 && m_selected == ES_MAGIC)
			{
				DashStylus.pressedMenu = DashStylus.IsOnMenu(x, y);
				// In the magic list, a slot one above preIndex is the highlighted row, and tapping
				// it opens the detail view.
				if (DashStylus.pressedMenu - 1 == DashStylus.preIndex)
				{
					
					KeyPressed(DashEngine.KEY_RIGHT);
					return true;
				}
				else if (DashStylus.IsOnMenu(0, x, y, true) == 1)
				{
					if (DashStylus.IsOnMenu(1, x, y, true) == 1)
					{
						if (DashStylus.IsOnMenu(1, x, y, false) == 2)
						{
							
							KeyPressed(DashEngine.KEY_UP);
							return true;
						}
						else if (DashStylus.IsOnMenu(1, x, y, false) == 3)
						{
							
							KeyPressed(DashEngine.KEY_DOWN);
							return true;
						}
						else
						{
							return false;
						}
					}
					else
					{
						if (DashStylus.IsOnMenu(1, x, y, false) == 2)
						{
							
							KeyPressed(DashEngine.KEY_UP);
							return true;
						}
						else if (DashStylus.IsOnMenu(1, x, y, false) == 3)
						{
							
							KeyPressed(DashEngine.KEY_DOWN);
							return true;
						}
						else
						{
							return false;
						}
					}
				}
				else if (DashStylus.pressedMenu != - 1)
				{
					// A tap on another row is replayed as one key step per slot of distance, with
					// bmode set so that headers count as steps. Example: preIndex 3 and a tap on
					// slot 6 give newSelectIndex 5, so two down steps.
					int newSelectIndex = 0;
					newSelectIndex = DashStylus.pressedMenu - 1;
					if (newSelectIndex != DashStylus.preIndex)
					{
						if (newSelectIndex > DashStylus.preIndex)
						{
							int moveCount2 = newSelectIndex - DashStylus.preIndex;
							bmode = true;
							for (int i = 1; i <= moveCount2; i++)
							{
								
								KeyPressed(DashEngine.KEY_DOWN);
							}
							bmode = false;
						}
						else
						{
							int moveCount2 = DashStylus.preIndex - newSelectIndex;
							bmode = true;
							for (int i = 1; i <= moveCount2; i++)
							{
								
								KeyPressed(DashEngine.KEY_UP);
							}
							bmode = false;
						}
					}
					return true;
				}
				else
				{
					return false;
				}
			}
			else if (m_inTransit == EP_ATDETAIL)
			{
				if (DashStylus.IsOnMenu(x, y) != - 1)
				{
					KeyPressed(DashEngine.KEY_LEFT);
					return true;
				}
				return false;
			}
			else
			{
				return false;
			}
		}
		
		public virtual bool MouseUp()
		{
			return false;
		}
		
		public virtual bool MouseMove(int x, int y)
		{
			return false;
		}
		
		/// <summary>
		/// Handles all input for the screen and returns true when a key was consumed. Left and
		/// Right fall through to the end and return false even after they act.
		/// </summary>
		public virtual bool KeyPressed(int key)
		{
			if (key == DashEngine.KEY_CLR)
			{
				// Clear leaves the screen when the list is closed. With the list open it closes
				// the list, resets the selection to the first selectable entry, and snaps straight
				// back from the detail view if it is showing.
				if (!m_focus)
				{
					m_handler.RequestStateChange("ss_PauseMenu");
				}
				else
				{
					m_itemNameScrollTimer = - 1;
					m_itemNameScroll = 0;
					m_focus = !m_focus;
					m_itemOffset = 0;
					if (m_selected == ES_MAGIC)
					{
						m_listSelected = m_itemStart;
					}
					else
					{
						m_listSelected = 0;
					}
					if (m_inTransit == EP_ATDETAIL)
					{
						m_infoes.setPos(DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Width, m_infoes.Area.y);
						m_detail.setPos(DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Width + DashResourceProvider.ScreenWidth, m_detail.Area.y);
						m_txt.setPos(DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Width + DashResourceProvider.ScreenWidth + TILE_SIZE, m_detail.Area.y);
						m_inTransit = 0;
						_buffX = 0;
					}
				}
				return true;
			}
			else if (key == DashEngine.KEY_LEFT || key == DashEngine.KEY_RIGHT || key == DashEngine.KEY_4 || key == DashEngine.KEY_6)
			{
				
				if (m_focus)
				{
					m_itemNameScrollTimer = - 1;
					m_itemNameScroll = 0;
					if (key == DashEngine.KEY_RIGHT || key == DashEngine.KEY_6)
					{
						// Right opens the detail view. It sets the text for the highlighted entry
						// (from the entry id in magic mode, or 32 plus the whip number in weapon
						// mode) and paints the buffer before the slide starts, because Render only
						// shifts the already-painted image.
						if (m_inTransit == 0)
						{
							m_inTransit = EP_GOING;
							if (m_selected == ES_MAGIC)
							{
								m_txt.Text = DashResourceProvider.getStringArray(SPDefines_Fields.TXT_ITEMNAMES)[actualList[m_listSelected]] + "\n\n" + DashResourceProvider.getStringArray(SPDefines_Fields.TXT_ITEMDESCRIPTIONS)[actualList[m_listSelected]].Replace('^', '\n');
							}
							else
							{
								m_txt.Text = DashResourceProvider.getStringArray(SPDefines_Fields.TXT_ITEMNAMES)[32 + whips[m_listSelected]] + "\n\n" + DashResourceProvider.getStringArray(SPDefines_Fields.TXT_ITEMDESCRIPTIONS)[32 + whips[m_listSelected]].Replace('^', '\n');
							}
							m_txt.resetScrollbar();
							FillBuffer();
						}
					}
					else if (key == DashEngine.KEY_LEFT || key == DashEngine.KEY_4)
					{
						// Left starts the slide back only from the finished detail view. Mid-slide
						// it does nothing.
						if (m_inTransit == EP_ATDETAIL)
						{
							m_inTransit = EP_COMING;
						}
					}
				}
			}
			
			if (key == DashEngine.KEY_UP || key == DashEngine.KEY_DOWN || key == DashEngine.KEY_2 || key == DashEngine.KEY_8)
			{
				m_itemNameScrollTimer = - 1;
				m_itemNameScroll = 0;
				// With the list closed, Up and Down cycle between the two top rows, wrapping at
				// either end.
				if (!m_focus)
				{
					if (key == DashEngine.KEY_UP || key == DashEngine.KEY_2)
					{
						m_selected --;
						if (m_selected < 0)
						{
							m_selected = ES_MAGIC;
						}
						DashResourceProvider.playSound(SPDefines_Fields.SE_12, 1, true);
					}
					if (key == DashEngine.KEY_DOWN || key == DashEngine.KEY_8)
					{
						m_selected ++;
						if (m_selected >= ES_TOTAL)
						{
							m_selected = ES_WEAPON;
						}
						DashResourceProvider.playSound(SPDefines_Fields.SE_12, 1, true);
					}
				}
				else if (m_inTransit == 0)
				{
					int finiteList = 0;
					if (m_selected == ES_WEAPON)
					{
						finiteList = whipsSize;
					}
					if (m_selected == ES_MAGIC)
					{
						finiteList = actualListSize;
					}
					if (key == DashEngine.KEY_UP || key == DashEngine.KEY_2)
					{
						m_listSelected --;
						// preIndex follows the selection but never goes below 2, the first slot
						// after the two top rows.
						DashStylus.preIndex --;
						if (DashStylus.preIndex < 2)
						{
							DashStylus.preIndex = 2;
						}
						// Wrapping above the top selects the last entry and scrolls so the last
						// page fills the view.
						if (m_listSelected < 0)
						{
							m_listSelected = finiteList - 1;
							m_itemOffset = finiteList - m_visibleBoxes;
						}
						// In magic mode the loop steps over headers. Under bmode it stops on the
						// header instead, so a replayed tap moves exactly one entry per step. In
						// weapon mode it exits at once.
						while (actualList[m_listSelected] >= 0x270d)
						{
							if (m_selected == ES_MAGIC)
							{
								m_listSelected --;
								if (bmode)
								{
									m_listSelected ++;
									break;
								}
								DashStylus.preIndex --;
								if (DashStylus.preIndex < 2)
								{
									DashStylus.preIndex = 2;
								}
								if (m_listSelected < 0)
								{
									m_listSelected = finiteList - 1;
									m_itemOffset = finiteList - m_visibleBoxes;
								}
								continue;
							}
							break;
						}
						// Scrolls up until the selection is at least one row below the top, so the
						// entry above it (often a header) stays visible. Example: selection 5 with
						// offset 5 becomes offset 4.
						for (; m_listSelected - m_itemOffset <= 0 ; m_itemOffset --)
						{
						}
						if (m_itemOffset < 0)
						{
							m_itemOffset = 0;
						}
						// With a single visible row the offset must equal the selection, or the
						// selection would be off-screen.
						if (m_visibleBoxes == 1)
						{
							m_itemOffset = m_listSelected;
						}
					}
					else if (key == DashEngine.KEY_DOWN || key == DashEngine.KEY_8)
					{
						m_listSelected ++;
						DashStylus.preIndex ++;
						// preIndex is capped at totalIndex, the visible row count Render stored.
						if (DashStylus.preIndex >= DashStylus.totalIndex)
						{
							DashStylus.preIndex = DashStylus.totalIndex;
						}
						// Wrapping past the end returns to the first selectable entry in magic
						// mode, or to the first whip, and scrolls to the top.
						if (m_listSelected >= finiteList)
						{
							if (m_selected == ES_MAGIC)
							{
								m_listSelected = m_itemStart;
							}
							else
							{
								m_listSelected = 0;
							}
							m_itemOffset = 0;
						}
						while (actualList[m_listSelected] >= 0x270d)
						{
							if (m_selected == ES_MAGIC)
							{
								m_listSelected ++;
								if (bmode)
								{
									m_listSelected --;
									break;
								}
								DashStylus.preIndex ++;
								if (DashStylus.preIndex >= DashStylus.totalIndex)
								{
									DashStylus.preIndex = DashStylus.totalIndex;
								}
								if (m_listSelected >= finiteList)
								{
									if (m_selected == ES_MAGIC)
									{
										m_listSelected = m_itemStart;
									}
									else
									{
										m_listSelected = 0;
									}
									m_itemOffset = 0;
								}
								continue;
							}
							break;
						}
						// Scrolls down until the selection is inside the window. Example: 4
						// visible rows, selection 6 and offset 2 give 6 − 2 = 4 ≥ 4, so the offset
						// becomes 3. The offset is then clamped so the last page stays full.
						for (;m_listSelected - m_itemOffset >= m_visibleBoxes; m_itemOffset ++)
						{
						}
						if (m_itemOffset > finiteList - m_visibleBoxes)
						{
							m_itemOffset = finiteList - m_visibleBoxes;
						}
						if (m_itemOffset < 0)
						{
							m_itemOffset = 0;
						}
					}
					DashResourceProvider.playSound(SPDefines_Fields.SE_12, 1, true);
				}
				else if (m_inTransit == EP_ATDETAIL)
				{
					// At the detail view Up and Down scroll the description text instead of moving
					// the selection.
					m_txt.HandleAction(key);
				}
				return true;
			}
			else if (key == DashEngine.KEY_SELECT || key == DashEngine.KEY_5)
			{
				// Select is ignored during a slide.
				if (m_inTransit != 0 && m_inTransit != EP_ATDETAIL)
				{
					return true;
				}
				m_itemNameScrollTimer = - 1;
				m_itemNameScroll = 0;
				m_focus = !m_focus;
				
				// Losing focus here means the highlighted entry is confirmed.
				if (!m_focus)
				{
					if (m_selected == ES_WEAPON)
					{
						// If the equipped weapon's wtype is above 2, only m_currWhip is changed.
						// Otherwise the player switches weapon and m_currWhip is read back from
						// the new weapon's wtype.
						if (m_player.m_weapon.wtype > 2)
						{
							m_player.m_currWhip = whips[m_listSelected];
						}
						else
						{
							m_player.switchWeapon(whips[m_listSelected]);
							m_player.m_currWhip = m_player.m_weapon.wtype;
						}
					}
					else if (m_selected == ES_MAGIC && actualListSize != 0)
					{
						// An inventory slot with a count of 0 can't be equipped, so focus is
						// restored and the list stays open.
						if (actualList[m_listSelected] < 21 && m_player.m_inventory[actualList[m_listSelected]] == 0)
						{
							m_focus = true;
							return true;
						}
						m_player.m_offhand = actualList[m_listSelected];
					}
				}
                
				// Opening the list starts on the currently equipped off-hand entry or whip, when
				// it is found.
				if (m_focus)
				{
					m_error.Text = "";
					if (m_selected == ES_MAGIC)
					{
						int i;
						
						for (i = 0; i < actualListSize; i++)
						{
							if (actualList[i] == m_player.m_offhand)
								break;
						}
						// The equipped off-hand entry is not in the list. With no selectable
						// entry, the list stays closed and the error text is shown. Otherwise the
						// first selectable entry is highlighted.
						if (i >= actualListSize)
						{
							
							if (m_itemStart == 0)
							{
								m_focus = false;
								m_error.Text = "INVENTORY EMPTY!";
								return true;
							}
							
							m_itemOffset = 0;
							for (; m_itemOffset + m_visibleBoxes < m_itemStart + 1; m_itemOffset++)
							{
							}
							m_listSelected = m_itemStart;
						}
						else
						{
							m_itemOffset = 0;
							// Uses the smallest offset that brings entry i into view, which puts
							// it on the bottom row. Example: 4 visible rows and i = 9 give offset
							// 6.
							for (; m_itemOffset + m_visibleBoxes < i + 1; m_itemOffset++)
							{
							}
							m_listSelected = i;
						}
						// A non-zero offset is clamped so the view never scrolls past the last
						// page.
						if (m_itemOffset != 0 && m_itemOffset > actualListSize - m_visibleBoxes)
						{
							m_itemOffset = actualListSize - m_visibleBoxes;
						}
					}
					else
					{
						m_itemOffset = 0;
						// IndexOf searches only the filled part of whips and returns -1 if the
						// equipped whip is not among them.
						m_listSelected = System.Array.IndexOf(whips, m_player.m_currWhip, 0, whipsSize);
						for (; m_itemOffset + m_visibleBoxes < m_listSelected + 1; m_itemOffset++)
						{
						}
					}
				}
				else
				{
					m_itemOffset = 0;
					if (m_selected == ES_MAGIC)
					{
						m_listSelected = m_itemStart;
					}
					else
					{
						m_listSelected = 0;
					}
				}
				// Confirming from the detail view snaps the panels back and clears the slide
				// offset without animation.
				if (m_inTransit == EP_ATDETAIL)
				{
					m_infoes.setPos(DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Width, m_infoes.Area.y);
					m_detail.setPos(DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Width + DashResourceProvider.ScreenWidth, m_detail.Area.y);
					m_txt.setPos(DashResourceProvider.getImage(SPDefines_Fields.IMG_BDR_CVSML_CNR).Width + DashResourceProvider.ScreenWidth + TILE_SIZE, m_detail.Area.y);
					m_inTransit = 0;
					_buffX = 0;
				}
				return true;
			}
			return false;
		}
		
		public virtual bool KeyReleased(int key)
		{
			return false;
		}
		
		public virtual void  Pause()
		{
		}
		
		public virtual void  Resume()
		{
			// Clears the engine's interrupted flag when the state resumes.
			DashEngine.SystemInterrupted = false;
		}
		
		public virtual void  init(AppStateHandler handler)
		{
		}
		
		/// <summary>
		/// Releases the off-screen bitmap, forces a garbage collection and resets the engine's GC
		/// call counter.
		/// </summary>
		public virtual void  Destroy()
		{
			this.t_buffer.Dispose();
			System.GC.Collect();
			DashEngine.nGCCollectCall = 0;
		}
	}
}
