/*
 * Plays each feature through GameRunner: a test seeds the save with a count of unlocked maps or
 * leaves it empty, moves through the menus by pad presses, and checks private game fields. The
 * menus are reached by fixed button sequences from the main menu's first button: Down leads to the
 * last map, Down twice to map select, Up to exit, and Up twice to instructions. Some tests skip
 * the menus and call Game1 methods such as startMaps or setMultiplayer directly, then Step once so
 * the map is in place.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace Brittle2.Tests
{
    // A test for each thing the game does, played through Game1 with a gamepad.
    public class PlayTests
    {
        [Fact]
        public void StartOnTheSplashScreenOpensTheMainMenuWithLoopingMusic()
        {
            using (GameRunner runner = new GameRunner())
            {
                Assert.Equal("SplashScreen", runner.State);
                // Start leaves the splash screen. Other tests leave it with A.
                runner.Press(GameRunner.Start);
                Assert.Equal("Start", runner.State);
                SoundEffectInstance music = runner.Get<SoundEffectInstance>("menuSoundInstance");
                Assert.True(music.IsLooped);
                Assert.Equal(SoundState.Playing, music.State);
            }
        }

        [Fact]
        public void UpAndDownMoveThePointerOverTheMenuButtons()
        {
            using (GameRunner runner = new GameRunner())
            {
                // A only leaves the splash screen, so Down moves from the first button to y 121.
                runner.Press(GameRunner.A, GameRunner.Down);
                Assert.Equal(new Point(101, 121), runner.Get<Point>("currentSelection"));
                // Axis 1 is the stick's y axis and down is positive, so -32000 tilts it up. Two
                // moves up from y 121 end at y 361, below the start, so the pointer wraps round
                // from the top.
                runner.Stick(1, -32000);
                runner.Stick(1, -32000);
                Assert.Equal(new Point(101, 361), runner.Get<Point>("currentSelection"));
            }
        }

        [Fact]
        public void StartPlaysTheFirstMapAndAFullMeterFadesIntoTheNext()
        {
            using (GameRunner runner = new GameRunner())
            {
                // The first A leaves the splash screen and the second picks the first menu button.
                runner.Press(GameRunner.A, GameRunner.A);
                Assert.Equal("InGame", runner.State);
                Assert.Equal(0, runner.CurrentMap);
                // Fourteen moves give a meter of 14, which is full for the first map.
                runner.Play("RRRRRDDLLLLLUU");
                Assert.Equal(14, runner.Meter);
                // About 45 frames pass before the next map is loaded and fading in. About 25 more
                // finish the fade, empty the meter and save.
                runner.Step(45);
                Assert.Equal("InGame", runner.State);
                Assert.Equal(1, runner.CurrentMap);
                Assert.True(runner.Manager.checkIfFading());
                runner.Step(25);
                Assert.False(runner.Manager.checkIfFading());
                Assert.Equal(0, runner.Meter);
                // The save holds one more than the zero-based map index it unlocks: map 1 is
                // opened and "2" is written.
                Assert.Equal("2", GameRunner.ReadSave());
                Assert.Equal(1, runner.MapSelection.getLastMapOpened());
            }
        }

        [Fact]
        public void StartLastMapPlaysTheHighestUnlockedMap()
        {
            // A save of "3" unlocks maps 0 to 2, so the last map is 2.
            using (GameRunner runner = new GameRunner("3"))
            {
                runner.Press(GameRunner.A, GameRunner.Down, GameRunner.A);
                Assert.Equal("InGame", runner.State);
                Assert.Equal(2, runner.CurrentMap);
            }
        }

        [Fact]
        public void MapSelectScrollsTheUnlockedMapsAndPlaysOne()
        {
            using (GameRunner runner = new GameRunner("3"))
            {
                runner.Press(GameRunner.A, GameRunner.Down, GameRunner.Down, GameRunner.A);
                Assert.Equal("MapSelect", runner.State);
                Assert.Equal(2, runner.MapSelection.getLastMapOpened());
                // With three maps, two steps down come back round to map 2.
                runner.Press(GameRunner.Down, GameRunner.Down, GameRunner.A);
                Assert.Equal("InGame", runner.State);
                Assert.Equal(2, runner.CurrentMap);
            }
        }

        [Fact]
        public void MapSelectOptionsPlayOneMapFastThenReturnToTheMenu()
        {
            using (GameRunner runner = new GameRunner())
            {
                runner.Press(GameRunner.A, GameRunner.Down, GameRunner.Down, GameRunner.A);
                // These presses change map-select options and then start a map. The following
                // checks show that the speed is fast and that only one map is played.
                runner.Press(GameRunner.Right, GameRunner.A, GameRunner.Down, GameRunner.A, GameRunner.Left, GameRunner.A);
                Assert.Equal("InGame", runner.State);
                // Right right after the start leaves the player ready again, as one press is
                // enough for a fast move.
                runner.Press(GameRunner.Right);
                Assert.True(runner.Manager.getPlayer().checkIfReady());
                runner.Play("RRRRDDLLLLLUU");
                // After the map ends, the game goes straight back to the main menu rather than on
                // to the next map.
                runner.Step(5);
                Assert.Equal("Start", runner.State);
                // Opens map select again and leaves it with B.
                runner.Press(GameRunner.Down, GameRunner.Down, GameRunner.A, GameRunner.B);
                Assert.Equal("Start", runner.State);
                runner.MapSelection.selectMap(new Vector2(530, 110));
                Assert.Equal("Speed: Slow", GameRunner.Get<string>(runner.MapSelection, "movementSpeed"));
                Assert.False(runner.MapSelection.isMultiplayer());
            }
        }

        [Fact]
        public void InstructionsScreenReturnsToTheMenuOnB()
        {
            using (GameRunner runner = new GameRunner())
            {
                runner.Press(GameRunner.A, GameRunner.Up, GameRunner.Up, GameRunner.A);
                Assert.Equal("Instructions", runner.State);
                runner.Press(GameRunner.B);
                Assert.Equal("Start", runner.State);
            }
        }

        [Fact]
        public void ExitButtonQuits()
        {
            using (GameRunner runner = new GameRunner())
            {
                // Up from the first button wraps to exit.
                runner.Press(GameRunner.A, GameRunner.Up, GameRunner.A);
                Assert.True(runner.Exiting);
            }
        }

        [Fact]
        public void DPadMovesOntoAConnectedTileAndFillsTheMeter()
        {
            using (GameRunner runner = new GameRunner())
            {
                runner.Press(GameRunner.A, GameRunner.A);
                Tile start = runner.Manager.getPlayer().getCurrentTile();
                // The start tile has no connected tile above it, so U leaves the player where it
                // was.
                runner.Play("U");
                Assert.Same(start, runner.Manager.getPlayer().getCurrentTile());
                runner.Play("R");
                Assert.Same(runner.Tiles[1], runner.Manager.getPlayer().getCurrentTile());
                Assert.Equal(1, runner.Meter);
            }
        }

        [Fact]
        public void TheEnemyChasesThePlayerEachMove()
        {
            // A save of "2" unlocks map 1, which has an enemy.
            using (GameRunner runner = new GameRunner("2"))
            {
                runner.Game.startMaps(1);
                runner.Step();
                Enemy enemy = runner.Enemies[0];
                Tile before = enemy.getCurrentTile();
                runner.Play("R");
                Assert.NotSame(before, enemy.getCurrentTile());
                Assert.Contains(enemy.getCurrentTile(), before.getNeighbors());
                // The enemy's distance in x to the player after the move is smaller than its
                // distance before to Tiles[0], the tile this test takes as the player's start.
                Assert.True(Math.Abs(enemy.getCurrentTile().getLocation().X - runner.Manager.getPlayer().getCurrentTile().getLocation().X)
                    < Math.Abs(before.getLocation().X - runner.Tiles[0].getLocation().X));
            }
        }

        [Fact]
        public void HotSeatMultiplayerMovesThePlayerThenTheEnemyFromOnePad()
        {
            using (GameRunner runner = new GameRunner("2"))
            {
                runner.Press(GameRunner.A);
                // From here one pad drives both sides: the player moves, then the enemy waits for
                // its own move.
                runner.Game.setMultiplayer(true);
                runner.Game.startMaps(1);
                runner.Step();
                Enemy enemy = runner.Enemies[0];
                Tile enemyTile = enemy.getCurrentTile();
                runner.Play("R");
                Assert.Same(enemyTile, enemy.getCurrentTile());
                Assert.False(runner.Manager.getPlayer().isActive());
                Assert.True(enemy.isActive());
                // The direction depends on the enemy tile's height so that the move has a tile to
                // go to. The test relies on that move happening.
                runner.Play(enemyTile.getLocation().Y < 150 ? "D" : "U");
                Assert.NotSame(enemyTile, enemy.getCurrentTile());
                // After the enemy's move ends, the turn passes back to the player within 12
                // frames.
                runner.Step(12);
                Assert.True(runner.Manager.getPlayer().isActive());
            }
        }

        [Fact]
        public void PauseMenuResumesRetriesAndQuitsToTheMenu()
        {
            using (GameRunner runner = new GameRunner())
            {
                runner.Press(GameRunner.A, GameRunner.A);
                runner.Play("R");
                // Back opens the pause menu and B closes it.
                runner.Press(GameRunner.Back);
                Assert.True(runner.Get<bool>("drawMenu"));
                runner.Press(GameRunner.B);
                Assert.False(runner.Get<bool>("drawMenu"));
                // Start also opens it, and A (retry) restarts the map, so the meter goes back to
                // 0.
                runner.Press(GameRunner.Start, GameRunner.A);
                Assert.Equal(0, runner.Meter);
                Assert.False(runner.Get<bool>("drawMenu"));
                runner.Press(GameRunner.Start, GameRunner.Down, GameRunner.A);
                Assert.Equal("Start", runner.State);
            }
        }

        [Fact]
        public void GameOverScreenRetriesOrQuitsToTheMenu()
        {
            using (GameRunner runner = new GameRunner("2"))
            {
                runner.Press(GameRunner.A);
                runner.Game.startMaps(1);
                // Eight moves right end map 1 in GameOver. A then retries the same map, and Down,
                // A quits.
                runner.Play("RRRRRRRR");
                Assert.Equal("GameOver", runner.State);
                runner.Press(GameRunner.A);
                Assert.Equal("InGame", runner.State);
                Assert.Equal(1, runner.CurrentMap);
                runner.Play("RRRRRRRR");
                runner.Press(GameRunner.Down, GameRunner.A);
                Assert.Equal("Start", runner.State);
            }
        }

        [Fact]
        public void TrialEndsAfterTheFifthMapAndItsPurchaseButtonShowsTheMarketplaceError()
        {
            using (GameRunner runner = new GameRunner("5"))
            {
                StringWriter error = new StringWriter();
                TextWriter standardError = Console.Error;
                // Console.Error is swapped for a StringWriter because Guide.BeginShowMessageBox
                // writes its title and text there. It is restored in finally even if an assertion
                // fails.
                Console.SetError(error);
                try
                {
                    runner.Press(GameRunner.A, GameRunner.Down, GameRunner.Down, GameRunner.A);
                    runner.Press(GameRunner.Right, GameRunner.Down, GameRunner.A, GameRunner.Left);
                    runner.Press(GameRunner.Down, GameRunner.Down, GameRunner.Down, GameRunner.Down, GameRunner.A);
                    Assert.Equal(4, runner.CurrentMap);
                    // The enemy's start tile differs between runs, so a move list is chosen that
                    // ends the map for either start.
                    runner.Play(runner.Enemies[0].getCurrentTile() == runner.Tiles[35]
                        ? "RLDURLDDUDDDRRRRRRRRRUULLLLLUURRRRRDDLLLLLUURRRR"
                        : "RLDURLDDUDDDUDRRRRRRRRRUULLLLLUURRRRRDDLLLLDDRRR");
                    runner.Step(3);
                    Assert.Equal("TrialEnd", runner.State);
                    // The purchase button stays on TrialEnd and reports the failure through the
                    // message box.
                    runner.Press(GameRunner.A);
                    Assert.Equal("TrialEnd", runner.State);
                    Assert.Contains("Cannot access marketplace", error.ToString());
                    runner.Press(GameRunner.Down, GameRunner.A);
                    Assert.Equal("Start", runner.State);
                }
                finally
                {
                    Console.SetError(standardError);
                }
            }
        }

        [Fact]
        public void ProgressIsReadAtStartAndSaved()
        {
            using (GameRunner runner = new GameRunner("4"))
            {
                Assert.Equal(3, runner.MapSelection.getLastMapOpened());
                // saveData writes the highest count given. A lower count such as 2 leaves "6" in
                // place, but 6 moves the last opened map to 5.
                runner.Game.saveData(6);
                Assert.Equal("6", GameRunner.ReadSave());
                Assert.Equal(5, runner.MapSelection.getLastMapOpened());
                runner.Game.saveData(2);
                Assert.Equal("6", GameRunner.ReadSave());
            }
        }

        [Fact]
        public void LosingFocusPausesTheMusicAndTheGame()
        {
            using (GameRunner runner = new GameRunner())
            {
                runner.Press(GameRunner.A, GameRunner.A);
                SoundEffectInstance music = GameRunner.Get<SoundEffectInstance>(runner.Manager, "backgroundMusicInstance");
                // While the window has no focus, the music is paused and moves are ignored, so the
                // meter stays at 0. Regaining focus resumes both.
                runner.Focus(false);
                Assert.Equal(SoundState.Paused, music.State);
                runner.Play("R");
                Assert.Equal(0, runner.Meter);
                runner.Focus(true);
                Assert.Equal(SoundState.Playing, music.State);
                runner.Play("R");
                Assert.Equal(1, runner.Meter);
            }
        }

        [Fact]
        public void LoadSaveDataReadsTheSaveFromTheStorageDevice()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Brittle save file");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, GameRunner.SaveFile), "4");
            try
            {
                using (GameRunner runner = new GameRunner())
                {
                    runner.Game.loadSaveData();
                    Assert.Equal(3, runner.MapSelection.getLastMapOpened());
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
