/*
 * Exercises the pause menu and the screens it opens, through key presses, stylus taps and renders
 * sent to the test engine. Paused opens the menu from a running level and moves its selection;
 * TestGame.Sub reports which sub-state the level shows, and the assertions read selections,
 * inventory, stats, sound settings and saved files after each input. Entries count from 0 at the
 * top: 0 resumes, 1 stats, 2 equip, 3 inventory, 4 help, 5 options, 6 quit. Coming back from help
 * or from the quit question selects entry 0 again.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Castlevania_OoS;
using Xunit;

namespace Castlevania_OoS.Tests
{
    public class PauseMenuTests
    {
        static TestEngine E { get { return TestGame.Engine; } }

        /// <summary>
        /// reads a private instance field by name through reflection; GetField gives null for a
        /// name it does not find, so a wrong name ends in a NullReferenceException rather than a
        /// default
        /// </summary>
        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>
        /// the scroll offset of a DashScrollableText, read through Field
        /// </summary>
        static int Scroll(DashScrollableText t)
        {
            return Field<int>(t, "scrollPosition");
        }

        // a level entered and paused, the pause menu moved down this many entries; menus left behind reset
        // DashStylus when they are finalized (~ss_PauseMenu), so that is done before the new one opens
        static gs_SideScrolling Paused(gs_SideScrolling level, int downs)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // F2 opens the pause menu on entry 0; each Down then moves one entry, stopping at the
            // last as the theory at the end checks
            E.Press(Keys.F2);
            for (int i = 0; i < downs; i++)
                E.Press(Keys.Down);
            // the level is handed back so a caller can wrap StartLevel in Paused and keep the
            // result
            return level;
        }

        [Fact]
        public void PauseMovesWithTheSoundResumesWhereItWasAndTakesTaps()
        {
            gs_SideScrolling level = TestGame.StartLevel(1, 1);
            Switcher hub = E.Hub;
            int x = level.Ninja.pos.x;
            TestGame.WithSound(DashResourceProvider.SOUND_SE, () =>
            {
                Paused(level, 1);
                // with effects on, moving the selection plays SE_12
                Assert.Equal(SPDefines_Fields.SE_12, DashResourceProvider.m_currSound);
            });
            Assert.Equal(1, Assert.IsType<ss_PauseMenu>(TestGame.Sub(level)).m_options.m_selected);
            // ten frames of Right leave the player where it was: play is stopped under the menu
            E.Hold(Keys.Right, 10);
            Assert.Equal(x, level.Ninja.pos.x);
            // Up back to entry 0 and Return resume play; F2 on an open menu closes it the same way
            E.Press(Keys.Up);
            E.Press(Keys.Return);
            Assert.Null(TestGame.Sub(level));

            Paused(level, 0);
            E.Press(Keys.F2);
            Assert.Null(TestGame.Sub(level));

            Paused(level, 0);
            TestGame.Render(hub);
            Point help = TestGame.StylusBox(4);
            // the first tap on entry 4's box only selects it; after the next render DashStylus
            // follows, and a second tap on the same box opens it as state 1 of gs_MultiState
            E.Tap(help.X, help.Y);
            Assert.Equal(4, ((ss_PauseMenu)TestGame.Sub(level)).m_options.m_selected);
            TestGame.Render(hub);
            Assert.Equal(4, DashStylus.currMenu);
            E.Tap(help.X, help.Y);
            Assert.Equal(1, ((gs_MultiState)TestGame.Sub(level)).m_whichState);
        }

        [Fact]
        public void StatsShowThePlayersNumbersAndGoBack()
        {
            gs_SideScrolling level = Paused(TestGame.StartLevel(1, 1), 1);
            Switcher hub = E.Hub;
            playerStats ps = hub.m_savedGame.ps;
            // HP is changed while the menu is open, so the stats screen built on Return must read
            // the live numbers
            ps.currHP = 77;
            E.Press(Keys.Return);
            ss_StatsMenu stats = Assert.IsType<ss_StatsMenu>(TestGame.Sub(level));
            TestGame.Render(hub);
            string text = string.Join("\n", stats.m_options.m_text);
            // the level shown is ps.level plus one, so a stored 0 reads LEVEL 1; NEXT AT 50 is
            // what the stats of a newly entered level give
            foreach (string s in new[] { "HP 77/" + ps.maxHP, "MP " + ps.currMP, "LEVEL " + (ps.level + 1), "XP " + ps.currXP, "NEXT AT 50",
                                         "ATTACK POWER " + ps.attackPower, "DAMAGE ABSORB " + ps.damageReduction, "STAMINA " + ps.stamina,
                                         "INTELLECT " + ps.intelligence, "STRENGTH " + ps.strength, "DEFENSE " + ps.defense })
                Assert.Contains(s, text);
            // the text (and where it is scrolled to) is kept from frame to frame
            DashScrollableText shown = stats.m_options;
            E.Press(Keys.Down);
            TestGame.Render(hub);
            Assert.Same(shown, stats.m_options);
            E.Press(Keys.F2);
            Assert.IsType<ss_PauseMenu>(TestGame.Sub(level));
        }
    
        [Fact]
        public void InventoryUsesAPotionThenAnAlchemyItemThatReturnsToPlay()
        {
            gs_SideScrolling level = TestGame.StartLevel(1, 1);
            AvatarSimon p = level.Ninja;
            // three of item 0 and one of item 12; HP is lowered to 20 so the heal shows
            p.m_inventory[0] = 3;
            p.m_inventory[12] = 1;
            p.m_pStats.currHP = 20;
            Paused(level, 3);
            E.Press(Keys.Return);
            ss_InventoryMenu inv = Assert.IsType<ss_InventoryMenu>(TestGame.Sub(level));
            // Return uses the selected item 0, adding a fifth of MaxHealth: with MaxHealth 100, HP
            // goes from 20 to 40 and the count from 3 to 2
            E.Press(Keys.Return);
            Assert.Equal(20 + p.MaxHealth / 5, p.m_pStats.currHP);
            Assert.Equal(2, p.m_inventory[0]);
            // Right moves to the next held item, 12, past the empty slots between
            E.Press(Keys.Right);
            Assert.Equal(12, inv.m_itemSelected);
            Assert.StartsWith("ICE TOME", inv.m_txt.m_text[0]);
            // using item 12 sets projectile 1, empties the slot and closes the menu straight back
            // to play
            E.Press(Keys.Return);
            Assert.Equal(0, p.m_inventory[12]);
            Assert.Equal(1, p.m_projectile);
            Assert.Null(TestGame.Sub(level));
        }

        [Theory]
        [InlineData(0, 5, 999, 999, 0)]   // unlimited items are not used up
        [InlineData(0, 5, 1, 0, 5)]       // the last one used: the next item held is chosen
        [InlineData(0, -1, 1, 0, -1)]     // nothing left: nothing is chosen
        public void UsingAnItemCountsItDown(int item, int other, int count, int left, int selected)
        {
            gs_SideScrolling level = TestGame.StartLevel(1, 1);
            // the tested item gets count; other, unless -1, gets one so there is a next item for
            // the selection to move to
            level.Ninja.m_inventory[item] = count;
            if (other >= 0)
                level.Ninja.m_inventory[other] = 1;
            level.Ninja.m_pStats.currHP = 10;
            Paused(level, 3);
            E.Press(Keys.Return);
            // the first Return opens the inventory, the second uses the selected item; 999 stays
            // 999, a last one leaves 0 and moves the selection to item 5, or to -1 when nothing
            // else is held
            E.Press(Keys.Return);
            Assert.Equal(left, level.Ninja.m_inventory[item]);
            Assert.Equal(selected, ((ss_InventoryMenu)TestGame.Sub(level)).m_itemSelected);
        }

        [Fact]
        public void InventoryWithNothingHeldSaysSo()
        {
            gs_SideScrolling level = Paused(TestGame.StartLevel(1, 1), 3);
            E.Press(Keys.Return);
            Bitmap before = TestGame.Render(E.Hub);
            // -1 means no item is selected; Return and Right then must change nothing on screen,
            // checked by comparing whole renders
            Assert.Equal(-1, ((ss_InventoryMenu)TestGame.Sub(level)).m_itemSelected);
            E.Press(Keys.Return);
            E.Press(Keys.Right);
            Assert.True(TestGame.SameImage(before, TestGame.Render(E.Hub)));
        }

        // the whips unlocked are leather (0) and vampire killer (2): list index 1 is whip 2
        [Fact]
        public void EquipChoosesAWhipAndAnOffhandThatPlayUsesAndTheSaveKeeps()
        {
            Switcher hub = TestGame.Start();
            // whip 2 is unlocked beside the leather one, and the saved inventory holds two of item
            // 5
            hub.m_savedGame.weaponsUnlocked[2] = true;
            hub.m_savedGame.sInventory[5] = 2;
            // Go starts the level from this saved game, so the changes above are in play
            TestGame.Go(hub, "level");
            TestGame.Skip(hub, 3100);
            gs_SideScrolling level = (gs_SideScrolling)hub.m_gameState;
            level.Ninja.m_pStats.currHP = 10;
            Paused(level, 2);
            E.Press(Keys.Return);
            ss_EquipMenu equip = Assert.IsType<ss_EquipMenu>(TestGame.Sub(level));
            E.Press(Keys.Return);
            E.Press(Keys.Down);
            // Right opens the description page of the highlighted whip, whose text must hold the
            // part of description 34 before the first '^'
            E.Press(Keys.Right);
            string[] descriptions = DashResourceProvider.getStringArray(SPDefines_Fields.TXT_ITEMDESCRIPTIONS);
            Assert.Contains(descriptions[34].Split('^')[0], string.Join(" ", equip.m_txt.m_text));
            E.Press(Keys.Left);
            for (int i = 0; i < 20; i++)
                TestGame.Render(hub); // the page slides back as it is drawn
            // Return equips list index 1, so whip 2 becomes current and the weapon's type follows
            // it
            E.Press(Keys.Return);
            Assert.Equal(2, level.Ninja.m_currWhip);
            Assert.Equal(2, level.Ninja.m_weapon.wtype);
            E.Press(Keys.Return);
            Assert.Equal(1, equip.m_listSelected);
            E.Press(Keys.Return);
            E.Press(Keys.Down);
            E.Press(Keys.Return);
            // actualList maps a list position to its item id, here item 5
            Assert.Equal(5, equip.actualList[equip.m_listSelected]);
            E.Press(Keys.Return);
            Assert.Equal(5, level.Ninja.m_offhand);
            // the first F2 leaves the equip menu for the pause menu, the second closes that too
            E.Press(Keys.F2);
            E.Press(Keys.F2);
            Assert.Null(TestGame.Sub(level));
            // D9 in play uses the offhand, adding half of MaxHealth: with MaxHealth 100, HP 10
            // becomes 60
            E.Press(Keys.D9);
            Assert.Equal(10 + level.Ninja.MaxHealth / 2, level.Ninja.m_pStats.currHP);

            // going to level 2 through Go saves the game, so the file keeps whip 2, offhand 5 and
            // one of the two item 5 left
            hub.m_savedGame.warpLevel = 2;
            TestGame.Go(hub, "level");
            SaveGame read = new SaveGame();
            read.unserialize();
            Assert.Equal(2, read.selectedWeapon);
            Assert.Equal(5, read.selectedOffhand);
            Assert.Equal(1, read.sInventory[5]);
        }
    
        [Fact]
        public void HelpAndOptionsReturnToThePauseMenuAndOptionsRestartTheTrack()
        {
            gs_SideScrolling level = Paused(TestGame.StartLevel(2, 1), 4);
            E.Press(Keys.Return);
            // entry 4 opens help, and F2 there goes back to the pause menu
            Assert.Equal(gs_MultiState.GSMS_Help, ((gs_MultiState)TestGame.Sub(level)).m_whichState);
            E.Press(Keys.F2);
            Assert.IsType<ss_PauseMenu>(TestGame.Sub(level));
            // the menu comes back on entry 0: from 4, five Downs would stop at 6, so reaching
            // options shows the reset
            for (int i = 0; i < 5; i++)
                E.Press(Keys.Down);
            E.Press(Keys.Return);
            Assert.Equal(gs_MultiState.GSMS_Options, ((gs_MultiState)TestGame.Sub(level)).m_whichState);
            TestGame.WithSound(DashResourceProvider.SOUND_SE, () =>
            {
                // the current sound is cleared so the SND_1 check proves the option change started
                // the track again
                DashResourceProvider.m_currSound = -1;
                // each Right steps the sound setting: from effects to off, then from off to music
                E.Press(Keys.Right);
                Assert.Equal(DashResourceProvider.SOUND_OFF, DashResourceProvider.getSoundOn());
                E.Press(Keys.Right);
                Assert.Equal(DashResourceProvider.SOUND_MUSIC, DashResourceProvider.getSoundOn());
                Assert.Equal(SPDefines_Fields.SND_1, DashResourceProvider.m_currSound);
            });
            E.Press(Keys.F2);
            Assert.IsType<ss_PauseMenu>(TestGame.Sub(level));
        }

        [Fact]
        public void QuitAsksThenGoesToTheTitleAndLoadContinuesTheLastLevel()
        {
            // entry 6 is quit, which asks before leaving
            gs_SideScrolling level = Paused(TestGame.StartLevel(3, 1), 6);
            Switcher hub = E.Hub;
            E.Press(Keys.Return);
            Assert.Equal(gs_MultiState.GSMS_QuitConfirm, ((gs_MultiState)TestGame.Sub(level)).m_whichState);
            Assert.Contains("QUIT TO MENU?", string.Join(" ", Field<DashScrollableText>(TestGame.Sub(level), "m_stext").m_text));
            // Left then Return answer no, back to the pause menu on entry 0
            E.Press(Keys.Left);
            E.Press(Keys.Return);
            Assert.IsType<ss_PauseMenu>(TestGame.Sub(level));
            for (int i = 0; i < 6; i++)
                E.Press(Keys.Down);
            // Return opens the question again and a second Return, with the answer not moved,
            // confirms; the title splash follows, Return goes on to the main menu and one more
            // loads the save
            E.Press(Keys.Return);
            E.Press(Keys.Return);
            Assert.Equal(gs_MultiState.GSMS_Splash, TestGame.Screen(hub));
            E.Press(Keys.Return);
            Assert.Equal(gs_MultiState.GSMS_Menu, TestGame.Screen(hub));
            E.Press(Keys.Return);
            TestGame.Skip(hub, 3100);
            // the save holds the level started as 3, which a running level reports as 2
            Assert.Equal(2, ((gs_SideScrolling)hub.m_gameState).Level);
        }

        [Fact]
        public void EquipAndInventoryAreUnavailableWhileDead()
        {
            gs_SideScrolling level = TestGame.StartLevel(1, 1);
            // HP 0 makes the player dead before the menu opens
            level.Ninja.m_pStats.currHP = 0;
            Paused(level, 2);
            // Return on equip leaves the pause menu open; Down to inventory and Return do the
            // same, and HandleAction(4) answers -1 there where the theory below gets the entry id
            E.Press(Keys.Return);
            E.Press(Keys.Down);
            E.Press(Keys.Return);
            ss_PauseMenu menu = Assert.IsType<ss_PauseMenu>(TestGame.Sub(level));
            Assert.Equal(3, menu.m_options.m_selected);
            Assert.Equal(-1, menu.m_options.HandleAction(4));
        }

        [Fact]
        public void LosingFocusPausesAndRegainingItComesBackThroughThePauseMenu()
        {
            gs_SideScrolling level = TestGame.StartLevel(1, 1);
            int time = DashResourceProvider.AppTime;
            // OnDeactivate and OnActivated are protected Form methods, invoked on the engine
            // window to act out losing and regaining focus
            MethodInfo on = typeof(Form).GetMethod("OnDeactivate", BindingFlags.NonPublic | BindingFlags.Instance);
            MethodInfo back = typeof(Form).GetMethod("OnActivated", BindingFlags.NonPublic | BindingFlags.Instance);
            on.Invoke(E, new object[] { EventArgs.Empty });
            // losing focus pauses the system and records a timer pause, but opens no menu yet
            Assert.True(DashEngine.systemPause);
            Assert.NotEqual(0, DashResourceProvider.m_timerPauses[1]);
            Assert.Null(TestGame.Sub(level));
            back.Invoke(E, new object[] { EventArgs.Empty });
            // regaining focus opens the pause menu; AppTime has moved less than 1000 over the
            // pause, and the timer pause stays recorded until Return leaves the menu
            Assert.IsType<ss_PauseMenu>(TestGame.Sub(level));
            Assert.InRange(DashResourceProvider.AppTime, time, time + 1000);
            Assert.NotEqual(0, DashResourceProvider.m_timerPauses[1]);
            Assert.False(DashEngine.SystemInterrupted);
            E.Press(Keys.Return);
            Assert.Null(TestGame.Sub(level));
            Assert.False(DashEngine.systemPause);
            Assert.Equal(0, DashResourceProvider.m_timerPauses[1]);

            // in the menus too the time runs again
            TestGame.Start("gs_Menu");
            // outside a level the same focus cycle clears the first timer's pause at once, with no
            // menu in between
            on.Invoke(E, new object[] { EventArgs.Empty });
            back.Invoke(E, new object[] { EventArgs.Empty });
            Assert.Equal(0, DashResourceProvider.m_timerPauses[0]);
        }

        [Theory]
        [InlineData(new[] { Keys.Down, Keys.Down }, 2)]
        [InlineData(new[] { Keys.D8, Keys.D8, Keys.D2 }, 1)]
        [InlineData(new[] { Keys.Up }, 0)]                 // no wrap at the top
        [InlineData(new[] { Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down }, 6)] // nor at the bottom
        public void PauseMenuMovesOneEntryAKeyAndReturnsItsId(Keys[] keys, int id)
        {
            // D8 and D2 act as Up and Down: 0, still 0, then 1
            gs_SideScrolling level = Paused(TestGame.StartLevel(1, 1), 0);
            foreach (Keys k in keys)
                E.Press(k);
            DashMenu menu = ((ss_PauseMenu)TestGame.Sub(level)).m_options;
            // after a render DashStylus follows the keyboard selection; HandleAction(12) and (4)
            // return the entry id, (7) returns -1, and a point in the entry's stylus box maps back
            // to the same id
            TestGame.Render(E.Hub);
            Assert.Equal(id, DashStylus.currMenu);
            Assert.Equal(id, menu.HandleAction(12));
            Assert.Equal(id, menu.HandleAction(4));
            Assert.Equal(-1, menu.HandleAction(7));
            Assert.Equal(id, DashStylus.IsOnMenu(TestGame.StylusBox(id).X, TestGame.StylusBox(id).Y));
        }
    }
}
